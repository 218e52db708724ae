/*
 * Renders a news item as a vertical stack of text paragraphs and link buttons inside a ScrollRect,
 * in the puzzle's text color, and can tint a background image. Each ShowParagraphs call destroys
 * the objects made by the previous call, builds new ones from pool lookups, and sizes the content
 * to their summed heights. Hiding the view also destroys them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ProtoDataModel;
using SolbeVan.Fenvitia.Helpa.Helpers;
using SolbeVan.Fenvitia.Helpa.ExtensionMethods;

namespace CydeRio {
	public class SpotlightNewsView : MonoBehaviour {
		#region Constants

		public static readonly Color COLOR_ORANGE = ColorHelper.CreateColor (0xFF, 0x75, 0x04);
		public static readonly Color COLOR_BLUE = ColorHelper.CreateColor (0x43, 0x6D, 0xBC);

		#endregion
		#region Editor properties
		[SerializeField]
		public Image BackgroundImage;
		[SerializeField]
		public ScrollRect ScrollView;
		#endregion

		#region Fields
		/// <summary>
		/// Objects created by ShowParagraphs, kept so that CleanUp can destroy them on the next
		/// call or when the view is hidden.
		/// </summary>
		private List<GameObject> _paragraphGameObjects = new List<GameObject>();
		#endregion

		#region Private methods
		private void CleanUp() {
			foreach (GameObject go in _paragraphGameObjects) {
				Destroy(go);
			}
			_paragraphGameObjects.Clear();
		}

		#endregion
		#region Public methods

		public void ShowParagraphs(PuzzleContainer puzzle, List<NewsItemParagraph> paragraphs, bool animated) {
			CleanUp();
			SetVisible(true, animated);
			if(paragraphs != null && paragraphs.Count > 0) {
				// 60 units of horizontal margin are taken off the view width; the view height is
				// only the starting text box height, and the real height comes from
				// preferredHeight.
				var width = this.GetRectTransform().rect.width - 60;
				var height = this.GetRectTransform().rect.height;

				float y = 0f;


				var textColor = puzzle.TextColor;
				foreach(NewsItemParagraph paragraph in paragraphs) {
					// A paragraph whose text pool has no item or empty data is skipped entirely,
					// including any button.
					var textRestrictedItem = MarketingBoxManager.GetItem(paragraph.textPool);

					if(textRestrictedItem == null || string.IsNullOrEmpty(textRestrictedItem.data)) {
						continue;
					}

					var text = textRestrictedItem.data;
					var alignment = TextAnchor.MiddleCenter;
					var isBold = false;

					// If both align styles are present, left wins; with neither, the text is
					// centered.
					if (paragraph.styles != null && paragraph.styles.Count > 0) {
						if(paragraph.styles.Contains("align:left")) {
							alignment = TextAnchor.MiddleLeft;
						} else if(paragraph.styles.Contains("align:right")) {
							alignment = TextAnchor.MiddleRight;
						}
						if(paragraph.styles.Contains("weight:bold")) {
							isBold = true;
						}
					}

					if("TEXT".Equals(paragraph.type)) {
						var paragraphText = UIHelper.CreateText (ScrollView.content, "ParagraphText", (int) height);
						paragraphText.color = textColor;
						paragraphText.rectTransform.sizeDelta = new Vector2 (width, height);
						paragraphText.text = text;
						paragraphText.alignment = alignment;
						if(isBold) {
							paragraphText.font = MainMenu.Instance.SerializedAssets.BoldFont;
						}

						float h = Mathf.Ceil(paragraphText.preferredHeight);

						SetLayoutElementSize(paragraphText.gameObject, width, h);

						y += h;
						y += 20f;

						_paragraphGameObjects.Add(paragraphText.gameObject);
					}
					// A missing or empty link ends work on this paragraph, so no BUTTON is created
					// without a link; a TEXT paragraph has already been added by this point.
					var linkRestrictedItem = MarketingBoxManager.GetItem(paragraph.linkPool);
					if(linkRestrictedItem == null || string.IsNullOrEmpty(linkRestrictedItem.data)) {
						continue;
					}

					var url = linkRestrictedItem.data;

					if("BUTTON".Equals(paragraph.type)) {
						var button = UIHelper.CreateImage(ScrollView.content, "ParagraphButton");
						button.type = Image.Type.Tiled;
						button.sprite = MainMenu.Instance.SerializedAssets.GetSprite("button_innner_transparent");
						var buttonText = UIHelper.CreateText (button, "ParagraphButtonText", (int) height);
						buttonText.color = textColor;
						buttonText.rectTransform.sizeDelta = new Vector2 (width - 20, height);
						buttonText.text = text;

						float h = Mathf.Ceil(buttonText.preferredHeight);
						// The button label width is capped at the available width minus 20 and
						// kept at least 60, and the button gets 40 more in each dimension.
						// Example: preferred width 30 and height 24 give a 60 by 24 label and a
						// 100 by 64 button.
						float w = Mathf.Min(width - 20, buttonText.preferredWidth);
						
						float accurateHeight = h;
						float accurateWidth = Mathf.Max(60f, w);
						buttonText.rectTransform.sizeDelta = new Vector2(accurateWidth, accurateHeight);
						
						SetLayoutElementSize(button.gameObject, accurateWidth + 40, accurateHeight + 40);
						var uiButton = button.gameObject.AddComponent<Button>();
						uiButton.transition = Selectable.Transition.Animation;
						var animator = uiButton.gameObject.AddComponent<Animator>(); 
						animator.runtimeAnimatorController = MainMenu.Instance.SerializedAssets.ButtonRuntimeAnimatorController;
						
						
						MainMenu.Connect(uiButton, () => {
							Application.OpenURL(url);

							var newsItem = puzzle.TrackingID;
							AnalyticsManager.LogEvent("Opened external News Link", "URL", url, "News", newsItem);
						}, true, TutorialCommand.None);

						y += h;
						y += 40f; // Spaces between text
						y += 40f; // Spaces inside Button
						
						_paragraphGameObjects.Add(button.gameObject);
					}
				}

				// y sums each item's height plus spacing (20 after text, 80 for a button).
				// Scrolling is enabled only when y exceeds the view height. The content is reset
				// to the top and made at least as tall as the view.
				ScrollView.enabled = y > height;

				ScrollView.content.anchoredPosition = Vector2.zero;
				var targetHeight = Mathf.Max (height, y);
				
				ScrollView.content.SetSizeDeltaHeight(targetHeight);
			}
		}

		private void SetLayoutElementSize(GameObject go, float width, float height) {
			var layoutElement = go.AddComponent<LayoutElement>();
			layoutElement.minWidth = width;
			layoutElement.minHeight = height;
			layoutElement.preferredWidth = width;
			layoutElement.preferredHeight = height;
		}
		
		public void SetBackgroundColor(Color color, bool animated) {
			// Cancels any running color tween first so an older tween cannot overwrite the new
			// color; the animated path fades from the current color over 0.3 seconds.
			LeanTween.cancel(BackgroundImage.gameObject);
			if(animated) {
				var tween = LeanTween.value(BackgroundImage.gameObject, BackgroundImage.color, color, 0.3f);
				tween.setOnUpdateColor(UpdateBackgroundImageColor);
			} else {
				UpdateBackgroundImageColor(color);
			}
		}

		private void UpdateBackgroundImageColor(Color color) {
			BackgroundImage.color = color;
		}

		public void SetVisible(bool visible, bool animated) {
			GameObjectHelper.EnableGameObject(gameObject, visible);
			if(!visible) {
				CleanUp();
			}
		}


		#endregion
	}
}
