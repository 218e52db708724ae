/*
 * Thumbnail strip of the spotlight screen; Initialize starts it inactive, and SetVisible toggles
 * only its child object.
 */
using UnityEngine;
using UnityEngine.UI;
using ProtoDataModel;
using SolbeVan.Fenvitia.Helpa.Helpers;

namespace CydeRio {
	public class SpotlightThumbnailView : ThumbnailScrollView {

		[SerializeField]
		public CanvasGroup CanvasGroup;

		[SerializeField]
		public GameObject ThumbnailsChildGameObject;

		public void Initialize() {
			base.Initialize ();
			gameObject.SetActive (false);
		}

		public void SetVisible(bool visible) {
			GameObjectHelper.EnableGameObject(ThumbnailsChildGameObject, visible);
		}
	}
}
