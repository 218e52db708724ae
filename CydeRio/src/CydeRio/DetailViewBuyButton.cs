/*
 * Shows a puzzle's price on a buy button. A positive price shows the number with a coin icon
 * placed next to it, and the text is shifted further right when a discount label exists and gets
 * filled. A price of 0 or less shows the localized free text centered and hides the coin.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class DetailViewBuyButton : MonoBehaviour
    {
        [SerializeField]
        public Button Button;

        [SerializeField]
        public Image CoinImage;

        [SerializeField]
        public Text PriceText;

        [SerializeField]
        public Text DiscountText;

        public void ShowPrice(PuzzleContainer puzzle)
        {
            var price = puzzle.Price;

            if (price > 0)
            {
                PriceText.text = price.ToString();

                // The plain button has no discount label, so the price sits at offset 25 instead
                // of 90.
                if (DiscountText == null)
                {
                    PriceText.rectTransform.anchoredPosition = new Vector2(25, 0);
                }
                else
                {
                    PriceText.rectTransform.anchoredPosition = new Vector2(90, 0);

                    var discount = puzzle.Discount;
                    DiscountText.text = discount;
                }

                CoinImage.gameObject.SetActive(true);
                UIHelper.AnchorImageRelativeToText(CoinImage, PriceText, new Vector2(-0.5f, 0), new Vector2(-35, 2));
            }
            else
            {
                PriceText.text = InternationalizationManager.GetString("detail_free");
                PriceText.rectTransform.anchoredPosition = Vector2.zero;

                CoinImage.gameObject.SetActive(false);
            }
        }
    }
}
