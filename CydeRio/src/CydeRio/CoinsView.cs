/*
 * Drives the coin counter button in the main menu. It shows the balance with a coin icon anchored
 * to the left of the text, opens the in-app purchase view on tap and tweens the displayed number
 * from one balance to another. If the options view or the purchase view is already open, a tap
 * closes the current overlay instead.
 */
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class CoinsView : MonoBehaviour
    {
        [SerializeField] public Button Button;
        [SerializeField] public Text CoinsText;
        [SerializeField] public Image CoinImage;

        public void Initialize()
        {
            // This call anchors the coin image and refreshes the remaining-coins info. The text is
            // then cleared, so no number shows until a real balance is set.
            SetCoinsValue(580, true);
            CoinsText.text = string.Empty;

            MainMenu.Connect(Button, () => {
                if (MainMenu.Instance.OptionsView.IsVisible)
                {
                    MainMenu.Instance.MainMenuOverlay.CloseCurrentOverlay();
                }
                else
                {
                    bool visible = !MainMenu.Instance.InAppPurchaseView.IsVisible;
                    if (visible)
                    {
                        AudioManager.PlayClick();
                        MainMenu.Instance.InAppPurchaseView.SetVisible(visible);
                    }
                    else
                    {
                        MainMenu.Instance.MainMenuOverlay.CloseCurrentOverlay();
                    }
                }
            }, false, TutorialCommand.InAppPurchaseOpen);
        }

        public void SetCoinsValue(int coins, bool updateRemainingCoins = true)
        {
            // int.MinValue marks an unknown balance: the text is emptied and the icon hidden, and
            // the remaining-coins info is not refreshed.
            if (coins == int.MinValue)
            {
                CoinsText.text = string.Empty;
                CoinImage.gameObject.SetActive(false);
            }
            else
            {
                CoinsText.text = coins.ToString();
                GameObjectHelper.EnableGameObject(CoinImage.gameObject, true);
                UIHelper.AnchorImageRelativeToText(CoinImage, CoinsText, new Vector2(-1, 0), new Vector2(-74, -5));

                if (updateRemainingCoins)
                {
                    MainMenu.Instance.RemainingCoinsInfoView.UpdateTextWithCoins();
                }
            }
        }

        public void AnimateCoinsValueChange(int oldCoinBalance, int newCoinBalance)
        {
            LeanTween.value(
                gameObject,
                oldCoinBalance,
                newCoinBalance,
                1).setOnUpdate((float coin) =>
                {
                    // Intermediate frames pass false, so the remaining-coins info is refreshed
                    // only once, by the call on completion. For example, a change from 100 to 600
                    // counts up over one second.
                    SetCoinsValue(Mathf.RoundToInt(coin), false);
                }).setOnComplete(() =>
                {
                    SetCoinsValue(newCoinBalance);
                });
        }
    }
}
