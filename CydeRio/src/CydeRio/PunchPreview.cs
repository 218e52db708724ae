/*
 * Shows a short preview image for a chosen punch. Initialize maps punch IDs to sprites named
 * "punch_preview_" plus a suffix. ShowPunch then fades the image out, swaps the sprite, fades it
 * in, waits two seconds, fades it out and hides the object.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
	public class PunchPreview : MonoBehaviour
	{
		[SerializeField]
		private Image _image;

		private Dictionary<string, Sprite> _spriteByID;
		private string _nextPunchID;

		public void Initialize()
		{
			_spriteByID = new Dictionary<string, Sprite>();
			LoadPunch("20", "020");
			LoadPunch("40", "042");
			LoadPunch("60", "060");
			LoadPunch("60", "060");
			LoadPunch("100", "100");
			LoadPunch("150", "150");
			LoadPunch("200", "200");
			LoadPunch("300", "300");
			LoadPunch("400", "400");
			LoadPunch("500", "500");
		}

		private void LoadPunch(string id, string nameSuffix)
		{
			string assetName = "punch_preview_" + nameSuffix;
			Sprite sprite = MainMenu.Instance.SerializedAssets.GetSprite(assetName);
			// The indexer assignment lets a repeated ID overwrite the earlier entry instead of
			// throwing.
			_spriteByID[id] = sprite;
		}

		public void SetVisible(bool visible)
		{
			GameObjectHelper.EnableGameObject(gameObject, visible);
		}

		public void ShowPunch(string id)
		{
			SetVisible(true);
			// The ID is stored because the sprite swap runs in the fade-out callback. If ShowPunch
			// is called again, the old tween is cancelled and the latest ID wins.
			_nextPunchID = id;
			LeanTween.cancel(_image.gameObject);
			LeanTween.alpha(_image.rectTransform, 0f, 0.15f).setOnComplete(SwitchSpriteAndFadeIn);
		}

		private void SwitchSpriteAndFadeIn()
		{
			// An ID not loaded in Initialize throws KeyNotFoundException here.
			_image.sprite = _spriteByID[_nextPunchID];
			LeanTween.alpha(_image.rectTransform, 1f, 0.3f).setOnComplete(FadeOutWithDelay);
		}

		private void FadeOutWithDelay()
		{
			LeanTween.alpha(_image.rectTransform, 0f, 0.3f).setDelay(2f).setOnComplete(Hide);
		}

		private void Hide()
		{
			SetVisible(false);
		}
	}
}
