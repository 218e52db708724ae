/*
 * Base for views that show a puzzle container's image in a RawImage. The texture comes from a
 * shared texture pool, from the local cache, or from a load the pool is asked to start. Initialize
 * must run first so that Image and RectTransform are set. LoadPuzzleContainer then switches the
 * container, and ShowTexture applies a texture only while it still matches that container.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Helpa.Helpers;

namespace CydeRio {
	public abstract class AbstractImageView : MonoBehaviour {
		
		[SerializeField]
		public Image LoadingErrorImage;
		/// <summary>
		/// Tint for a loaded image; COLOR_LOADING replaces it while a texture is pending or has
		/// failed to load.
		/// </summary>
		private static Color COLOR_WHITE = Color.white;
		private static Color COLOR_LOADING = ColorHelper.CreateGray(0f, 0.5f);
		
		#region Properties

		public RawImage Image {
			get; 
			set; 
		} 

		public RectTransform RectTransform { 
			get;
			set;
		}

		public PuzzleContainer PuzzleContainer { 
			get;
			set;
		}
		#endregion

		#region Unity methods

		public virtual void Initialize () {
			RectTransform = transform as RectTransform;
			Image = GetComponent<RawImage> ();
		}
		#endregion
		
		#region Methods

		/// <summary>
		/// Releases the previous container's pool entry before switching. With local resources the
		/// texture is read from the cache at once and registered with this view; otherwise the
		/// image is blanked with the loading tint until the pool's load finishes.
		/// </summary>
		protected void LoadPuzzleContainer(PuzzleContainer container) {
			if (PuzzleContainer != null) {
				TexturePoolManager.Instance.DeactivateTexture(PuzzleContainer);
			}

			PuzzleContainer = container;

			var texture = TexturePoolManager.Instance.GetTexture(PuzzleContainer);
			if(texture != null) {
				ShowTexture(PuzzleContainer, texture);
			} else {
				if (PersistenceManager.Instance.DataSource == DataSource.LocalResources) {
					texture = ImageManager.Instance.LoadTextureFromCache(PuzzleContainer, PuzzleContainer.GuessImageCacheType());
					ShowTexture(PuzzleContainer, texture);
					TexturePoolManager.Instance.RegisterTexture(PuzzleContainer, texture, this);
				} else {
					Image.color = COLOR_LOADING;
					Image.texture = null;
					SetLoadingErrorImageVisible(false);
					// Try to load from network
					TexturePoolManager.Instance.LoadTexture(this, PuzzleContainer);
				}
			}
		}

		// Returns true if the texture has to be updated
		public bool ShowTexture(PuzzleContainer container, Texture texture){
			// occurs when the AbstractImageView has left the viewport
			if (Image == null) {
				return false;
			}
			// occurs when an empty thumbnail is required
			if (PuzzleContainer == null) {
				return false;
			}

			// Rejects a texture for a container whose ImageURL differs, such as one requested
			// before the view was reassigned.
			if (container != null && !string.Equals(container.ImageURL, PuzzleContainer.ImageURL)) {
				return false;
			}

			Image.texture = texture;
			Image.color = COLOR_WHITE;
			var showLoadingError = texture == null;
			SetLoadingErrorImageVisible (showLoadingError);
			if (showLoadingError) {
				Image.color = COLOR_LOADING;
			}
			return true;
		}
		
		private void SetLoadingErrorImageVisible (bool visible) {
			if (LoadingErrorImage != null) {
				GameObjectHelper.EnableGameObject(LoadingErrorImage.gameObject, visible);
			}
		}
		#endregion
	}
}
