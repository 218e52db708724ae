/*
 * Runs a vertical punch selector with three modes. In punch selection, a pointer event picks the
 * closest item, shrinks the others, saves the index and raises OnChangedPunch. In store mode,
 * input is ignored and only the items in _visiblePunchItemIfDisabled plus the hyphen entry keep a
 * height. In blocking save-game mode, the first different pick is reported once through
 * OnBlockChangedPunch and the selection does not change. Selecting also moves the view's top and
 * bottom offsets by four units per index. Initialize must run first.
 */
using System;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CydeRio
{
	public class PunchSelectionView : AbstractSelectionView
	{
		[SerializeField]
		public List<PunchSelectionItem> PunchItems;

		[SerializeField]
		private List<PunchSelectionItem> _visiblePunchItemIfDisabled;

		[SerializeField]
		private PunchSelectionItem _hypen;

		[SerializeField]
		private Color _disabledPunchColor;

		/// <summary>
		/// OnChangedPunch is called without a null check, so it must be set before any animated
		/// selection in punch selection mode.
		/// </summary>
		public Action OnChangedPunch;
		public Action<string> OnBlockChangedPunch;

		private PunchSelectionViewMode _mode;
		private PunchSelectionItem _currentPunchItem;

		public string PunchID { 
			get {
				return _currentPunchItem.PunchID;
			}
		}

		public PunchSelectionViewMode Mode
		{
			get
			{
				return this._mode;
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			foreach(PunchSelectionItem punchItem in PunchItems)
			{
				punchItem.Initialize(_disabledPunchColor);
			}

			_hypen.Initialize(_disabledPunchColor);

			// get last selected punch
			int index = PersistenceManager.Instance.LastSelectedPunch;
			// Clamping keeps a stored index in range: a stored 9 with 6 items gives 5, and a
			// negative value gives 0.
			index = Mathf.Clamp(index, 0, PunchItems.Count - 1);
			_currentPunchItem = PunchItems[index];

			SetMode(PunchSelectionViewMode.PunchSelection, false);
		}

		public void SetMode(PunchSelectionViewMode mode, bool animated = true)
		{
			// Requesting the mode already in _mode does nothing.
			bool isSameMode = _mode == mode;
			if (!isSameMode)
			{
				_mode = mode;
				bool isStoreMode = _mode == PunchSelectionViewMode.StoreMode;
				if (isStoreMode)
				{
					foreach (PunchSelectionItem punchItem in PunchItems)
					{
						// Store mode ignores the current selection: every item gets the disabled
						// color and either full sprite height or zero.
						bool isVisible = _visiblePunchItemIfDisabled.Contains(punchItem);
						if (isVisible)
						{
							punchItem.SetStoreMode(true, animated);
						}
						else
						{
							punchItem.SetStoreMode(false, animated);
						}
					}
					_hypen.SetStoreMode(true, animated);
				}
				else
				{
					bool isPunchSelection = _mode == PunchSelectionViewMode.PunchSelection;
					if (isPunchSelection)
					{
						_hypen.SetStoreMode(false, animated);
						// Leaving store mode hides the hyphen and reapplies the remembered item.
						SelectPunchItem(_currentPunchItem, animated);
					}
				}
			}
		}

		public void SetBlockingModeWithSaveGamePunch(bool animated, string punchID, Action<string> callback)
		{
			// _mode is set directly rather than through SetMode, so no store-mode layout runs, and
			// a later SetMode to this same mode does nothing.
			_mode = PunchSelectionViewMode.BlockingSaveGameMode;
			// If no item's ID matches, the current item stays; if several match, the last one
			// wins.
			SetCurrentPunchItem(punchID);
			_hypen.SetStoreMode(false, animated);
			SelectPunchItem(_currentPunchItem, animated);
			// The callback is assigned after SelectPunchItem, which raises OnChangedPunch only in
			// PunchSelection mode, so no callback fires here.
			OnBlockChangedPunch = callback;
		}

		public void SetPunchDirectly(string punchID)
		{
			SetCurrentPunchItem(punchID);
			// Not animated, so the index is not saved and OnChangedPunch is not raised.
			SelectPunchItem(_currentPunchItem, false);
		}

		public void SetCurrentPunchItem(string punchID)
		{
			foreach(var punchitem in PunchItems)
			{
				if(punchitem.PunchID.Equals(punchID))
				{
					this._currentPunchItem = punchitem;
				}
			}
		}

		protected override void OnEvent(BaseEventData eventData, EventTriggerType type)
		{
			bool isStoreMode = this._mode == PunchSelectionViewMode.StoreMode;
			if (!isStoreMode)
			{
				// While a tutorial runs, input is accepted only when it waits for
				// DetailViewSelectPunch.
				bool isBlockedByTutorial = TutorialManager.IsTutorialRunning && !TutorialManager.IsWaitingForCommand(TutorialCommand.DetailViewSelectPunch);
				if (!isBlockedByTutorial)
				{
					PunchSelectionItem closestComponent = base.GetClosestComponent<PunchSelectionItem>(this.PunchItems, eventData);
					// Tapping the item that is already current does nothing.
					bool isNewSelection = closestComponent != null && this._currentPunchItem != closestComponent;
					if (isNewSelection)
					{
						bool isBlocking = _mode == PunchSelectionViewMode.BlockingSaveGameMode;
						if(isBlocking)
						{
							if(OnBlockChangedPunch != null)
							{
								OnBlockChangedPunch(closestComponent.PunchID);
								// The callback is cleared after one call, so later picks in
								// blocking mode are ignored until a new callback is set.
								OnBlockChangedPunch = null;
							}
						}
						else
						{
							SelectPunchItem(closestComponent, true);
						}
					}
				}
			}
		}

		private void SelectPunchItem(PunchSelectionItem selectedPunchItem, bool animated = true)
		{
			this._currentPunchItem = selectedPunchItem;
			int index = 0;
			foreach (PunchSelectionItem punchSelectionItem in this.PunchItems)
			{
				bool isSelected = punchSelectionItem == this._currentPunchItem;
				punchSelectionItem.SetActive(isSelected, animated);
				// Only animated selections write the index to persistence.
				bool storeSelection = isSelected && animated;
				if (storeSelection)
				{
					PersistenceManager.Instance.LastSelectedPunch = index;
				}
				if (isSelected)
				{
					// Offsets move four units per index: index 2 gives top 160 and bottom 94.
					float top = 168f;
					float bottom = 90f;
					float offset = index * 4;
					top -= offset;
					bottom += offset;
					if (animated)
					{
						RectTransform rectTransform = base.transform as RectTransform;
						// The tween starts from the current offsets, taking top as -offsetMax.y,
						// and passes each value to SetTopBottom.
						Vector2 from = new Vector2(-rectTransform.offsetMax.y, rectTransform.offsetMin.y);
						Vector2 to = new Vector2(top, bottom);
						LeanTween.value(base.gameObject, from, to, 0.3f).setOnUpdateVector2(new Action<Vector2>(this.SetTopBottom));
					}
					else
					{
						RectTransformHelper.SetTopBottom(this, top, bottom);
					}
				}
				index++;
			}
			// Blocking and store modes never raise OnChangedPunch from here.
			bool notifyChange = animated && this._mode == PunchSelectionViewMode.PunchSelection;
			if (notifyChange)
			{
				this.OnChangedPunch();
			}
		}

		/// <summary>
		/// Update target for the offset tween: x is the top offset and y is the bottom offset.
		/// </summary>
		public void SetTopBottom(Vector2 topBottom)
		{
			RectTransformHelper.SetTopBottom(this, topBottom.x, topBottom.y);
		}
	}
}
