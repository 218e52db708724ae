/*
 * One spotlight tile that shows the promo's name, optional subtitle and image; its button toggles
 * the spotlight detail for the tile's current container.
 */
using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio {
	public class SpotlightItemView : AbstractImageView {

		[SerializeField]
		private Text _spotlightName;
		[SerializeField]
		private Text _spotlightSubtitle;

		public override void Initialize () {
			base.Initialize ();
			
			var button = GetComponent<Button> ();
			MainMenu.Connect (
				button,
				() => {
					if(PuzzleContainer != null) {
						MainMenu.Instance.SpotlightView.ToggleSpotlightVisibility(PuzzleContainer);
					}
				},
				false,
				TutorialCommand.SpotlightOpen
			);
		}

		public void SetPosition(float x) {
			RectTransform.anchoredPosition = new Vector2(x, 0);
		}

		public void SetSize(Vector2 size) {
			RectTransform.sizeDelta = size;
		}

		/// <summary>
		/// A null spotlight releases the pooled texture and clears the name, the subtitle row and
		/// the container. A spotlight with the same ImageURL as the current one only replaces the
		/// container reference, so the shown texture is kept and not reloaded.
		/// </summary>
		public void ShowPromo(PuzzleContainer spotlight) {
			if (spotlight == null) {
				if (PuzzleContainer != null) {
					TexturePoolManager.Instance.DeactivateTexture (PuzzleContainer);
				}
				_spotlightName.text = null;
				SolbeVan.Fenvitia.Helpa.Helpers.GameObjectHelper.EnableGameObject(_spotlightSubtitle.transform.parent.gameObject, false);
				PuzzleContainer = null;
				ShowTexture (null, null);
				return;
			}

			_spotlightName.text = spotlight.LocalizedName;
			var subtitle = spotlight.LocalizedSubtitle;
			// The subtitle's parent row is hidden when the subtitle is null or empty.
			SolbeVan.Fenvitia.Helpa.Helpers.GameObjectHelper.EnableGameObject(_spotlightSubtitle.transform.parent.gameObject, !string.IsNullOrEmpty(subtitle));
			_spotlightSubtitle.text = subtitle;

			// Prevent the texture to be reloaded when the containers.textrureID is already the correct one
			if (PuzzleContainer != null && PuzzleContainer.ImageURL.Equals (spotlight.ImageURL)) {
				// overwrite the container because here comes more information (e.g. TextColor and Rating)
				PuzzleContainer = spotlight;
			
			// load the container	
			} else {
				LoadPuzzleContainer (spotlight);
			}
		}
	}
}
