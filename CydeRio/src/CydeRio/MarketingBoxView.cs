/*
 * Builds a vertical stack of text, button and image entries inside BackgroundImage from a list of
 * MarketingBoxViewItem. Each entry opens its Link when clicked and logs an analytics event tagged
 * with the puzzle's tracking ID. CreateMarketingBox first calls CleanUp, which destroys the
 * objects and textures kept from the previous build. It then lays the items out top to bottom with
 * a running offset and finally sizes and shifts the background to fit. Initialize wires the close
 * button, and Close tweens the box to zero scale over 0.3 seconds.
 */
using System;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
	public class MarketingBoxView : MonoBehaviour
	{
		/// <summary>
		/// Content width: every item is sized to it, and image heights are derived from it.
		/// </summary>
		private const float WIDTH = 300f;
		
		[SerializeField]
		public Image BackgroundImage;
		[SerializeField]
		public Button CloseButton;

		/// <summary>
		/// Everything in these two lists is destroyed by CleanUp, including the textures taken from
		/// ImageCache.
		/// </summary>
		private List<GameObject> _viewItems = new List<GameObject>();
		private List<Texture> _textures = new List<Texture>();

		public void Initialize()
		{
			MainMenu.Connect(this.CloseButton, new Action(this.Close), true, TutorialCommand.None);
		}

		public void Close()
		{
			LeanTween.scale(gameObject,Vector3.zero,0.3f);
		}

		public void CleanUp()
		{
			foreach(var viewItem in _viewItems)
			{
				Destroy(viewItem);
			}

			_viewItems.Clear();

			foreach(var texture in _textures)
			{
				Destroy(texture);
			}

			_textures.Clear();
		}

		public void CreateMarketingBox(List<MarketingBoxViewItem> viewItems, PuzzleContainer puzzleContainer)
		{
			CleanUp();
			// Running offset below the background's top edge; it starts with a 50-unit top margin.
			float lastItemHeight = 50f;
			foreach( var viewItem in viewItems )
			{
				RectTransform viewItemTransform = null;
				float viewItemHeight = 0f;
				if( viewItem.Type == MarketingBoxViewItemType.Text )
				{
					var textView = UIHelper.CreateText(BackgroundImage, "MarketingBoxText", 40);
					textView.text = viewItem.Data;
					// An 800-tall box lets preferredHeight report the full wrapped height at 300
					// width.
					textView.rectTransform.sizeDelta = new Vector2(WIDTH,800f);
					viewItemHeight = textView.preferredHeight;
					viewItemTransform = textView.rectTransform;
				}
				else if(viewItem.Type == MarketingBoxViewItemType.Button)
				{
					var buttonView = UIHelper.CreateImage(BackgroundImage.transform, "MarketingBoxButton");
					buttonView.type = Image.Type.Sliced;
					buttonView.sprite = MainMenu.Instance.SerializedAssets.GetSprite("button_innner_transparent");
					var text = UIHelper.CreateText(buttonView, "MarketingBoxText", 40);
					text.text = viewItem.Data;
					text.rectTransform.sizeDelta = new Vector2(280f, 800f);
					// The text is measured at 280 wide and then shrunk to its own height; the
					// button is 30 taller than the text.
					var h = text.preferredHeight;
					text.rectTransform.sizeDelta = new Vector2(280f,h);
					viewItemHeight = h + 30f;
					viewItemTransform = buttonView.rectTransform;
				}
				else if(viewItem.IsImage)
				{
					// Any other type with IsImage set becomes a raw image named after its type.
					var imageView = UIHelper.CreateRawImage(BackgroundImage, "MarketingBox" + viewItem.Type);

					var texture = ImageCache.Instance.GetTextureFromCache(ImageCacheType.MarketingBox, viewItem.Data);
					imageView.texture = texture;
					_textures.Add(texture);
					// Height keeps the texture's aspect ratio at 300 width, so a 600x400 texture
					// becomes 300x200.
					float ratio = (float)texture.height / (float)texture.width;
					viewItemHeight = WIDTH * ratio;
					viewItemTransform = imageView.rectTransform;
					if(viewItem.Type == MarketingBoxViewItemType.AppIcon)
					{
						imageView.transform.localRotation = Quaternion.Euler(0f,0f,10f);
						// A first app icon is pulled up by half its height into the top margin; a
						// later one gets 20 extra spacing above it.
						bool isFirst = viewItem == viewItems[0];
						if(isFirst)
						{
							lastItemHeight -= (viewItemHeight/2f);
						}
						else
						{
							lastItemHeight += 20f;
						}
					}
				}

				// An item whose type matches no branch gets no transform and takes no space.
				if(viewItemTransform != null)
				{
					UIHelper.SetAnchor(viewItemTransform,new Vector2(0.5f,1f));
					viewItemTransform.sizeDelta = new Vector2(WIDTH,viewItemHeight);
					// With a top-center anchor, the item's center sits lastItemHeight plus half
					// its height below the top: offset 50 and height 100 give y = -100.
					viewItemTransform.anchoredPosition = new Vector2(0f,-lastItemHeight - viewItemHeight / 2f);
					lastItemHeight += viewItemHeight;
					// Each item is followed by a 20-unit gap, and an app icon by 40.
					lastItemHeight += 20f;
					if(viewItem.Type == MarketingBoxViewItemType.AppIcon)
					{
						lastItemHeight += 20f;
					}

					_viewItems.Add(viewItemTransform.gameObject);
	
					var button = viewItemTransform.gameObject.AddComponent<Button>();
					var animator = button.gameObject.AddComponent<Animator>();
					animator.runtimeAnimatorController = MainMenu.Instance.SerializedAssets.ButtonRuntimeAnimatorController;
					button.transition = Selectable.Transition.Animation;
					// In C# each foreach iteration has its own viewItem, so every button opens its
					// own item's link.
					button.onClick.AddListener(()=>{
						Application.OpenURL(viewItem.Link);
						AnalyticsManager.LogEvent("Opened external Link","URL",viewItem.Link,"Puzzle",puzzleContainer.TrackingID);
					});
				}
			}
			// The last 20-unit gap is swapped for a 50-unit bottom margin: one text of height 100
			// gives 50 + 100 + 20 + 50 - 20 = 200.
			SetBackgroundSize(lastItemHeight + 50f - 20f);
		}

		public void SetBackgroundSize(float height)
		{
			// The band is chosen by height: 200 gives y 50, 700 gives 100 and 1250 gives -150.
			float anchoredPositionY = 0f;
			if(height < 250f) {
				anchoredPositionY = 50f;
			} else if(height < 400f)
			{
				anchoredPositionY = 75f;
			} else if(height < 550f)
			{
				anchoredPositionY = 125f;
			} else if(height < 600f)
			{
				anchoredPositionY = 125f;
			} else if(height < 800f)
			{
				anchoredPositionY = 100f;
			}else if(height < 900f)
			{
				anchoredPositionY = 50f;
			}else if(height < 1000f)
			{
				anchoredPositionY = 0f;
			}else if(height < 1100f)               
			{
				anchoredPositionY = -50f;
			}
			else if(height < 1200f)               
			{
				anchoredPositionY = -100f;
			}	
			else
			{
				anchoredPositionY = -150f;
			}			
			
			BackgroundImage.SetAnchoredPositionY( anchoredPositionY );
			// The width is fixed at 400, leaving 50 on each side of the 300-wide content.
			BackgroundImage.rectTransform.sizeDelta = new Vector2( 400f, height );
		}
	}
}
