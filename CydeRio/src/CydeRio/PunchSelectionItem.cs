/*
 * Controls one entry in the punch selector, and the entry's punch ID is its GameObject name.
 * Initialize caches the Image and LayoutElement, takes the image's starting color as the active
 * color and the sprite height as full size. It must run before the other methods. SetActive and
 * SetStoreMode recolor the entry and set a target preferred height, which SetPreferredHeight
 * applies at once or tweens over 0.3 seconds, deactivating the object when the target is zero.
 */
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
	public class PunchSelectionItem : MonoBehaviour
	{
		private Image _image;

		private LayoutElement _layoutElement;

		private Color _disabledPunchColor;

		private Color _activePunchColor;

		private int _spriteHeight;

		/// <summary>
		/// -1 never matches a real target, so the first SetActive always applies a height.
		/// </summary>
		private int _preferredHeightTweenTarget = -1;

		public string PunchID
		{
			get
			{
				return base.gameObject.name;
			}
		}

		public void Initialize(Color disabledPunchColor)
		{
			_image = GetComponent<Image>();
			_layoutElement = GetComponent<LayoutElement>();
			_disabledPunchColor = disabledPunchColor;
			_activePunchColor = _image.color;
			_spriteHeight = Mathf.RoundToInt(_image.sprite.rect.height);
		}

		public void SetActive(bool active, bool animated)
		{
			GameObjectHelper.EnableGameObject(gameObject, true);
			int targetHeight = _spriteHeight;
			if (active)
			{
				_image.color = _activePunchColor;
			}
			else
			{
				// An inactive entry shrinks to half the sprite height by integer division, so 75
				// becomes 37.
				targetHeight /= 2;
				_image.color = _disabledPunchColor;
			}

			// An unchanged target is skipped so a running tween is not restarted; SetStoreMode has
			// no such check and always reapplies.
			bool isUnchanged = _preferredHeightTweenTarget == targetHeight;
			if (!isUnchanged)
			{
				_preferredHeightTweenTarget = targetHeight;
				SetPreferredHeight(animated);
			}
		}

		public void SetStoreMode(bool visible, bool animated)
		{
			// The object is enabled first so a hidden entry can be shown or animated; a zero
			// target deactivates it again.
			GameObjectHelper.EnableGameObject(gameObject, true);
			_image.color = _disabledPunchColor;
			if (visible)
			{
				_preferredHeightTweenTarget = _spriteHeight;
			}
			else
			{
				_preferredHeightTweenTarget = 0;
			}

			SetPreferredHeight(animated);
		}

		private void SetPreferredHeight(bool animated)
		{
			// Cancelling stops a tween toward an older target from still writing the height.
			LeanTween.cancel(gameObject);
			if (animated)
			{
				LTDescr tween = LeanTween.value(gameObject, _layoutElement.preferredHeight, _preferredHeightTweenTarget, 0.3f).setOnUpdate(delegate(float height)
				{
					UpdatePreferredHeight(height);
				});
				bool isHidden = _preferredHeightTweenTarget == 0;
				if (isHidden)
				{
					tween.setOnComplete(delegate()
					{
						DisableGameObject();
					});
				}
			}
			else
			{
				UpdatePreferredHeight(_preferredHeightTweenTarget);
				bool isHidden = _preferredHeightTweenTarget == 0;
				if (isHidden)
				{
					DisableGameObject();
				}
			}
		}

		private void DisableGameObject()
		{
			gameObject.SetActive(false);
		}

		private void UpdatePreferredHeight(float height)
		{
			_layoutElement.preferredHeight = height;
		}
	}
}
