/*
 * Snaps a horizontal ScrollRect to pages. The scroll listener records that the user moved it, and
 * each frame UpdatePaging waits until the finger or mouse is released. StartPaging then picks a
 * direction from the release velocity and hands a target to the subclass, which animates with
 * ScrollTo. While a paging tween runs, scroll changes are ignored and InteractionSpacer.Block
 * stays true until the tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine.EventSystems;

namespace CydeRio {
	public abstract class AbstractPagingView : MonoBehaviour {
		#region Fields

		private bool _wasScrollRectMoved;
		/// <summary>
		/// -1 means no paging tween is running; otherwise this holds the LeanTween id of the
		/// current tween.
		/// </summary>
		private int _pagingTweenID = -1;

		protected ScrollRect _scrollRect;

		[SerializeField]
		private AnimationCurve _animationCurve;
		#endregion

		#region Properties

		public ScrollRect ScrollRect {
			get {
				return _scrollRect;
			}
		}

		#endregion 
		#region Abstract methods

		protected abstract void OnStartedScrolling();
		protected abstract void OnPagingTo(int direction, float targetX);
		protected abstract void OnPagingCompleted(int direction);

		#endregion

		#region Paging logic
		
		protected void InitializePaging() {
			_scrollRect = GameObjectHelper.GetInactiveComponentInChildren<ScrollRect> (gameObject);
			_scrollRect.onValueChanged.AddListener (normalizedPosition => {
				if(_pagingTweenID == -1) {
					if(!_wasScrollRectMoved){
						OnStartedScrolling();
					}
					_wasScrollRectMoved = true;
				}
			});
		}
		
		void Update() {
			UpdatePaging();
		}

		protected void UpdatePaging() {
			if(_pagingTweenID == -1 && _wasScrollRectMoved) {
				if (IsTouchingScrollRect()) {
					InteractionSpacer.Block = true;
				} else {
					_wasScrollRectMoved = false;
					StartPaging ();
				}
			}
		}
		
		private void StartPaging() {
			var startX = _scrollRect.content.anchoredPosition.x;
			var thumbnailWindowWidth = (_scrollRect.transform as RectTransform).rect.width;
			var velocityX = _scrollRect.velocity.x;
			
			int direction = 0;
			// A release speed over 50 in either direction pages that way; a slower release gives
			// 0, so the subclass settles on the current page. Example: width 800 and velocity 120
			// give direction 1 and targetX = startX + 400.
			if(velocityX > 50) {
				direction = 1;
			} else if(velocityX < -50) {
				direction = -1;
			}
			
			var targetX = startX + (thumbnailWindowWidth * 0.5f) * direction;
			OnPagingTo(direction, targetX);
		}

		protected void ScrollTo(int direction, float targetX, float animationTime = 0.2f) {
			InteractionSpacer.Block = true;
			_scrollRect.StopMovement();
			_scrollRect.enabled = false;
			Vector2 target = new Vector2(targetX, 0);
			
			LeanTween.cancel(_scrollRect.content.gameObject, _pagingTweenID, false);
			var descriptor = LeanTween.move(_scrollRect.content, target, animationTime);
			descriptor.setOnComplete(()=>{
				_pagingTweenID = -1;
				OnPagingCompleted(direction);
				InteractionSpacer.Block = false;
			});
			descriptor.setEase(_animationCurve);
			_pagingTweenID = descriptor.uniqueId;
		}
		
		protected bool IsTouchingScrollRect() {
			return IsPressingView(transform);
		}
	
		/// <summary>
		/// Counts as pressing only when the selected UI object lies under this view and the left
		/// mouse button is held or any touch is active.
		/// </summary>
		private bool IsPressingView(Transform transform) {
			var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
			if(currentSelectedGameObject != null) {
				var isChild = currentSelectedGameObject.transform.IsChildOf(transform);
				if(isChild && HasInput()) {
					return true;
				}
			}
			return false;
		}

		private bool HasInput() {
			if(Input.GetMouseButton(0)) {
				return true;
			}
			if(Input.touchCount > 0) {
				return true;
			}
			return false;
		}

		#endregion
	}
}
