/*
 * Runs the coin store panel. It builds one tappable package per product from the last stored
 * products message, starts purchases through InAppPurchaseManager and sends receipts to the
 * backend for redemption. A tap goes through the temporary-account warning to
 * OnBuyInAppPurchaseWithTempUser, which on Google Play first fetches a developer payload.
 * OnPurchasedProduct and OnPurchasedProductFailed receive the purchase outcome.
 * OnRedeemedInAppPurchase handles the backend answer: it updates the coins, flies a coin to the
 * counter and rebuilds the packages. _redeemingPurchase stays set while a purchase or redemption
 * is pending.
 */
using ProtoDataModel;
using SolbeVan.Fenvitia.Helpa.Helpers;
using SolbeVan.Fenvitia.InAppPurchasia;
using PeldeRen;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class InAppPurchaseView : ViewBase
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private RectTransform _packages;
        [SerializeField] private Text _errorText;
        [SerializeField] private Image FlyingCoinImage;
        
        /// <summary>
        /// Set when a purchase starts or a stored receipt is offered. It is cleared when a
        /// redemption answer or a purchase failure arrives. While it is set,
        /// CheckForOldInAppPurchaseReceipt reports nothing.
        /// </summary>
        private bool _redeemingPurchase;
        /// <summary>
        /// Product chosen on tap. It is read later, when the purchase actually starts, which on
        /// Google Play happens only after the payload request returns.
        /// </summary>
        private string _buyProductID;
        /// <summary>
        /// Local position of the tapped package. It is copied into the flying coin's local position
        /// after a successful redemption.
        /// </summary>
        private Vector3 _pressedButtonPosition;

        public Button CloseButton
        {
            get
            {
                return _closeButton;
            }
        }

        public void Initialize()
        {
            base.Initialize();
            // Closing goes through the overlay, which for this panel also reactivates the main
            // menu canvas and turns the blur off, unless the detail view is open behind it.
            MainMenu.Connect(_closeButton, () => { MainMenu.Instance.MainMenuOverlay.CloseCurrentOverlay(); }, false, TutorialCommand.InAppPurchaseClose);
            // The coin used for the purchase animation stays hidden until a redemption succeeds.
            FlyingCoinImage.gameObject.SetActive(false);
        }

        public void SetVisible(bool visible, bool animated = true)
        {
            if (visible)
            {
                // When the panel opens over the detail view, the blur is not enabled again.
                if (! MainMenu.Instance.DetailView.IsVisible)
                {
                    MainMenu.Instance.BlurredCachedCamera.EnableBlur();
                }
                // Packages are rebuilt on every opening. Any stored unredeemed receipt is then
                // offered for redemption.
                CreateProductPackages();
                CheckForOldInAppPurchaseReceipt();
                // The panel starts at the coin counter and moves to the overlay while scaling up
                // from zero, so it seems to grow out of the counter. Hiding moves it back to the
                // counter while it shrinks.
                transform.position = MainMenu.Instance.CoinsView.transform.position;
                LeanTween.move(gameObject, MainMenu.Instance.MainMenuOverlay.transform, 0.3f).setDelay(0.05f);
                AnalyticsManager.LogEvent("Saw IAPs");
            }
            else
            {
                LeanTween.move(gameObject, MainMenu.Instance.CoinsView.transform, 0.3f);
            }

            // The scale tween's completion reports the opening or closing to the tutorial. The
            // opening delay matches the 0.05 s delay of the move.
            LTDescr ltDescr = SetVisibleWithScale(visible, Vector2.zero, Vector2.one, OnSetVisibleCompleted);
            if (visible)
            {
                ltDescr.setDelay(0.05f);
            }
        }

        private void OnSetVisibleCompleted()
        {
            if (IsVisible)
            {
                TutorialManager.SignalPerformedCommand(TutorialCommand.InAppPurchaseOpen);
            }
            else
            {
                TutorialManager.SignalPerformedCommand(TutorialCommand.InAppPurchaseClose);
            }
        }

        private void OnTappedBuyProduct(Button button, string id)
        {
            // A stored receipt takes priority: if one is found, the user is asked to redeem it and
            // this tap starts no purchase.
            if (! CheckForOldInAppPurchaseReceipt())
            {
                _buyProductID = id;
                _pressedButtonPosition = button.transform.localPosition;
                // OnBuyInAppPurchaseWithTempUser is handed over as the callback that continues the
                // purchase.
                WarnAboutTempAccount.AndAskForGameNetworkLogin("Buying IAP", OnBuyInAppPurchaseWithTempUser);
            }
        }

        private void OnBuyInAppPurchaseWithTempUser(bool useTempAccountAnyway)
        {
            // Set before any asynchronous work, so a receipt check during the purchase does not
            // open a redemption prompt.
            _redeemingPurchase = true;
            MainMenu.Instance.LoadingIndicatorView.SetVisible(true);

            if (HardwareHelper.IsGooglePlay)
            {
                // On Google Play the purchase carries a developer payload fetched from the backend
                // first. If that request fails, no purchase starts and the error is shown.
                CommunicationManager.RequestGoogleDeveloperPayload((message) =>
                {
                    if (message.WasSuccesful)
                    {
                        InAppPurchaseManager.PurchaseProduct(_buyProductID, message.Message);
                    }
                    else
                    {
                        MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
                        MainMenu.Instance.MessageView.ShowError(message);
                    }
                });
            }
            else
            {
                InAppPurchaseManager.PurchaseProduct(_buyProductID, string.Empty);
            }
        }

        public void OnPurchasedProduct(InAppPurchaseReceiptDataFields receipt)
        {
            string redeemableReceipt = receipt.Receipt;
            // Google Play redemption sends ReceiptData instead of Receipt; the signature and user
            // ID are passed along unchanged. The answer arrives in OnRedeemedInAppPurchase, the
            // same handler used for a stored receipt.
            if (HardwareHelper.IsGooglePlay)
            {
                redeemableReceipt = receipt.ReceiptData;
            }
            CommunicationManager.RedeemInAppPurchase(redeemableReceipt, receipt.ProductID, receipt.Signature, receipt.UserID, OnRedeemedInAppPurchase);
        }

        public void OnPurchasedProductFailed(InAppPurchasePurchaseFailedStatus status)
        {
            // Returns early when no main menu instance exists, since everything below goes through
            // it.
            if (MainMenu.Instance == null)
            {
                return;
            }

            _redeemingPurchase = false;
            MainMenu.Instance.LoadingIndicatorView.SetVisible(false);

            // A product request failure gets its own message. A cancel only clears the flag and
            // the spinner. Any other status shows the generic error with the status name appended.
            if (status == InAppPurchasePurchaseFailedStatus.ProductRequestFailed)
            {
                MainMenu.Instance.MessageView.ShowInfo(InternationalizationManager.GetString("communication_error_buy_iap"));
            }
            else if (status == InAppPurchasePurchaseFailedStatus.CanceledByUser)
            {
                // just stop indicator
            }
            else
            {
                string errorText = InternationalizationManager.GetString("communication_error_unknown_error") + " " + status.ToString();
                MainMenu.Instance.MessageView.ShowInfo(errorText);
            }
        }

        /// <summary>
        /// Opening the panel runs the receipt check again, but the flag set by the first check
        /// makes that second check return false, so only one prompt appears.
        /// </summary>
        public bool ShowIfFoundOldInAppPurchaseReceipt()
        {
            if (CheckForOldInAppPurchaseReceipt())
            {
                if (!IsVisible)
                {
                    SetVisible(true);
                }
                return true;
            }
            return false;
        }

        private bool CheckForOldInAppPurchaseReceipt()
        {
            // While a purchase or redemption is pending, nothing is reported, so the same receipt
            // is not offered twice.
            if (_redeemingPurchase)
            {
                return false;
            }

            string receipt, id, signature, userId;
            // The prompt's confirm action starts the redemption. The flag is set now, so later
            // checks stay quiet until the backend answers.
            if (CydeRioInAppPurchaseManager.HasOldInAppPurchaseReceipt(out receipt, out id, out signature, out userId))
            {
                _redeemingPurchase = true;
                string text = InternationalizationManager.GetString("message_unredeemed_iap_receipt");
                MainMenu.Instance.MessageView.ShowInfo(text, () => {
                    MainMenu.Instance.LoadingIndicatorView.SetVisible(true);
                    CommunicationManager.RedeemInAppPurchase(receipt, id, signature, userId, OnRedeemedInAppPurchase);
                });
                return true;
            }
            return false;
        }

        private void OnRedeemedInAppPurchase(AsyncMessage<RedemptionResponseMessage> message)
        {
            // The flag and the spinner are reset for every outcome. Only success and the two
            // receipt errors below delete the receipt; any other failure keeps it.
            MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
            _redeemingPurchase = false;

           if (message.WasSuccesful)
            {
                // The receipt is consumed and deleted only after the backend has confirmed the
                // redemption.
                ConsumeAndDeleteReceipt();

                // The old balance is read before the new one is stored, so the counter can animate
                // from the old value to the new one.
                int oldCoins = PersistenceManager.Instance.Coins;
                int newCoins = message.Message.newCoinsBalance;
                PersistenceManager.Instance.Coins = newCoins;

                MainMenu.Instance.CoinsView.AnimateCoinsValueChange(oldCoins, newCoins);
                AudioPlayer.PlaySound("BuySuccess");
                // The coin starts at double size at the tapped package's position. It shrinks to
                // normal over 0.8 s and eases toward the counter over 1 s, then hides.
                FlyingCoinImage.transform.localPosition = _pressedButtonPosition;
                FlyingCoinImage.transform.localScale = new Vector3(2, 2, 1);
                FlyingCoinImage.gameObject.SetActive(true);
                LeanTween.scale(FlyingCoinImage.gameObject, Vector3.one, 0.8f);
                LeanTween.move(FlyingCoinImage.gameObject, MainMenu.Instance.CoinsView.transform.position, 1).
                    setEase(LeanTweenType.easeInCubic).setOnComplete(() => { FlyingCoinImage.gameObject.SetActive(false); });
                // The backend returns an updated product list. It replaces the stored one before
                // the packages are rebuilt.
                PersistenceManager.Instance.LastStoreProductsMessage = message.Message.newStoreProducts;
                CreateProductPackages();

                StoreProductMessage redeemedProduct = message.Message.redeemedProduct;
                AnalyticsManager.LogInAppPurchase(redeemedProduct);
            }
            else if (message.Exception != null && message.Exception is ReceiptNotValidException)
            {
                DeleteReceiptWithError("application_error_invalid_iap_receipt");
            }
            else if (message.Exception != null && message.Exception is ReceiptAlreadyRedeemedException)
            {
                DeleteReceiptWithError("application_error_already_redeemed_iap_receipt");
            }
            else
            {
                MainMenu.Instance.MessageView.ShowError(message);
            }
        }

        public void ConsumeAndDeleteReceipt()
        {
            // Reads the receipt and ID stored in PersistenceManager, not those from the backend
            // answer, consumes that product and then deletes the stored receipt.
            string receipt = PersistenceManager.Instance.LastInAppPurchaseReceipt;
            string id = PersistenceManager.Instance.LastInAppPurchaseID;
            InAppPurchaseManager.ConsumeProduct(id, receipt);

            CydeRioInAppPurchaseManager.DeleteInAppPurchaseReceipt();
        }

        private void DeleteReceiptWithError(string error)
        {
            ConsumeAndDeleteReceipt();
            string text = InternationalizationManager.GetString(error);
            MainMenu.Instance.MessageView.ShowInfo(text);
        }

        private void CreateProductPackages()
        {
            //remove old packages
            foreach (Transform child in _packages)
            {
                Destroy(child.gameObject);
            }

            StoreProductsMessage storeProducts = PersistenceManager.Instance.LastStoreProductsMessage;

            int productCount = 0;
            if (storeProducts.products != null)
            {
                productCount = storeProducts.products.Count;
            }
            // At most five products are shown, and further products are ignored. No products,
            // including a null list, shows the error text instead of the packages.
            productCount = Mathf.Min(productCount, 5);

            bool showError = productCount == 0;
            _errorText.gameObject.SetActive(showError);
            _packages.gameObject.SetActive(! showError);

            if (showError)
            {
                _errorText.text = InternationalizationManager.GetString("application_error_no_iap_products");
            }
            else
            {
                // background size
                float requiredWidth = 350 * productCount - 34 + 132;
                // Each package takes 350 (316 wide plus 34), minus 34 once, plus 132. For three
                // products: 350 * 3 - 34 + 132 = 1148.
                _background.SetSizeDeltaWidth(requiredWidth);

                // packages
                for (int i = 0; i < productCount; i++)
                {
                    StoreProductMessage product = storeProducts.products[i];

                    string name = PuzzleContainer.GetStringFromLocalizedStringMessages(product.names, string.Empty, false);
                    string topMessage = string.Empty;
                    string regularText = string.Empty;
                    string bonusText = string.Empty;
                  
                    // Only the last description of each known type is kept. Other types are
                    // ignored.
                    foreach (StoreProductDescriptionMessage description in product.descriptions)
                    {
                        string text = PuzzleContainer.GetStringFromLocalizedStringMessages(description.descriptions, string.Empty, false);
                        if (description.type == StoreProductDescriptionType.TOP_MESSAGE)
                        {
                            topMessage = text;
                        }
                        else if (description.type == StoreProductDescriptionType.REWARD_BASE)
                        {
                            regularText = text;
                        }
                        else if (description.type == StoreProductDescriptionType.REWARD_BONUS)
                        {
                            bonusText = text;
                        }
                    }

                    string coins = BackendMessageHelper.GetCoins(product);

                    // The appleProductId field is used on every platform, both to look up the
                    // price and as the ID that a tap buys. When no price is known, the button
                    // shows "???".
                    string productIdentifier = product.appleProductId;
                    string price = InAppPurchaseManager.GetProductPrice(productIdentifier);
                    if (string.IsNullOrEmpty(price))
                    {
                        price = "???";
                    }

                    // If either reward text is missing, the package is drawn short: 310 high
                    // instead of 448, with no top message, reward lines, bonus label or strike.
                    bool noText = string.IsNullOrEmpty(regularText) || string.IsNullOrEmpty(bonusText);
                    //
                    // Package
                    //
                    Image packageImage = UIHelper.CreateImage(_packages, "Product (" + name + ") ");
                    packageImage.sprite = MainMenu.Instance.SerializedAssets.GetSprite("button_generic_white");
                    packageImage.color = new Color32(0, 0, 255, 50);
                    packageImage.type = Image.Type.Sliced;
                    float height = 512 - 64;
                    if (noText)
                    {
                        height = 512 - 64 - 138;
                    }
                    LayoutElement packageLayoutElement = packageImage.gameObject.AddComponent<LayoutElement>();
                    packageLayoutElement.minWidth = 350 - 34;
                    packageLayoutElement.minHeight = height;

                    if (! noText)
                    {
                        //
                        // Top Message
                        //
                        if (! string.IsNullOrEmpty(topMessage))
                        {
                            Image topMessageRedImage = UIHelper.CreateImage(packageImage.transform, "TopMessage");
                            topMessageRedImage.sprite = packageImage.sprite;
                            topMessageRedImage.type = Image.Type.Sliced;
                            topMessageRedImage.color = ColorHelper.CreateColor(233, 66, 82);
                            topMessageRedImage.rectTransform.sizeDelta = new Vector2(300, 60);
                            SetAnchorPositionToTopMiddle(topMessageRedImage.rectTransform, -40, 0);
                            topMessageRedImage.rectTransform.localRotation = Quaternion.Euler(0, 0, 5);

                            Text topMessageText = UIHelper.CreateText(topMessageRedImage, "TopMessage", 36);
                            topMessageText.text = topMessage;
                            topMessageText.rectTransform.sizeDelta = topMessageRedImage.rectTransform.sizeDelta;
                        }
                    }

                    //
                    // Product Name
                    //
                    float positionY = -65;
                    // positionY walks down from the top edge. With reward texts, the name sits at
                    // -65, the lines at -125, -185 and -245, the strike at -275, the coin at -285,
                    // the value at -315 and the button at -395. A short package puts the coin at
                    // -145, the value at -150 and the button at -255.
                    Color yellow = ColorHelper.CreateColor(255, 255, 0);

                    Text productNameText = UIHelper.CreateText(packageImage, "Name", 36);
                    productNameText.text = name;
                    productNameText.rectTransform.sizeDelta = new Vector2(296, 50);
                    SetAnchorPositionToTopMiddle(productNameText.rectTransform, 0, positionY);
                    positionY -= 60;

                    if (noText)
                    {
                        positionY -= 50;
                    }
                    else
                    {
                        //
                        // Regular Text
                        //
                        Text regularTextText = CreateText(packageImage, "3 Reward Base", positionY, 50);
                        regularTextText.text = regularText;
                        positionY -= 60;

                        //
                        // Bonus Text
                        //
                        Text bonusTextText = CreateText(packageImage, "4a Reward Bonus", positionY, 50);
                        bonusTextText.text = bonusText;
                        bonusTextText.color = yellow;
                        positionY -= 60;
                        //
                        // Bonus Text
                        //
                        Text bonusText2Text = CreateText(packageImage, "4b Reward Bonus Text", positionY, 50);
                        bonusText2Text.text = InternationalizationManager.GetString("iap_bonus");
                        bonusText2Text.color = yellow;
                        positionY -= 30;

                        //
                        // Strike
                        //
                        Image strikeImage = UIHelper.CreateImage(packageImage.transform, "5 Strike");
                        strikeImage.sprite = MainMenu.Instance.SerializedAssets.GetSprite("white");
                        strikeImage.rectTransform.sizeDelta = new Vector2(160, 2);
                        SetAnchorPositionToTopMiddle(strikeImage.rectTransform, 60, positionY);
                        positionY -= 40;
                    }

                    //
                    // Coins
                    //
                    Image coinImage = UIHelper.CreateImage(packageImage.transform, "6a Reward Symbol");
                    coinImage.sprite = MainMenu.Instance.SerializedAssets.GetSprite("coin_glow_156");
                    coinImage.rectTransform.sizeDelta = new Vector2(156, 156);
                    SetAnchorPositionToTopMiddle(coinImage.rectTransform, -90, positionY + 30);

                    float y = positionY;
                    if (noText)
                    {
                        y += 25;
                    }

                    Text bonusCoinText = CreateText(packageImage, "6b Reward Value", y, 60);
                    bonusCoinText.color = yellow;
                    bonusCoinText.text = coins;
                    positionY -= 80;

                    //
                    // Buy button
                    //
                    Image buyButtonImage = UIHelper.CreateImage(packageImage.transform, "7 Buy Button");
                    buyButtonImage.sprite = MainMenu.Instance.SerializedAssets.GetSprite("button_border_green");
                    buyButtonImage.type = Image.Type.Sliced;
                    buyButtonImage.rectTransform.sizeDelta = new Vector2(300, 88);
                    SetAnchorPositionToTopMiddle(buyButtonImage.rectTransform, 0, positionY);

                    Text buyButtonText = UIHelper.CreateText(buyButtonImage, "Price", 60);
                    buyButtonText.rectTransform.sizeDelta = new Vector2(300-8, 88-10);
                    buyButtonText.text = price;

                    // The whole package is the button, not only the green price image.
                    // productIdentifier is declared inside the loop, so each closure buys its own
                    // product.
                    Button buyButton = packageImage.gameObject.AddComponent<Button>();
                    buyButton.transition = Selectable.Transition.Animation;
                    MainMenu.Connect(buyButton, () => { OnTappedBuyProduct(buyButton, productIdentifier); }, true);
                    // The animator with the shared controller plays the Animation transition set
                    // above.
                    Animator animator = packageImage.gameObject.AddComponent<Animator>();
                    animator.runtimeAnimatorController = MainMenu.Instance.SerializedAssets.ButtonRuntimeAnimatorController;
                }
            }
        }

        /// <summary>
        /// Creates right-aligned 260x70 text; y is the offset from the package's top edge.
        /// </summary>
        private Text CreateText(Image background, string name, float y, int fontSize = 60)
        {
            Text text = UIHelper.CreateText(background, name, fontSize);
            text.alignment = TextAnchor.MiddleRight;
            text.rectTransform.sizeDelta = new Vector2(260, 70);
            SetAnchorPositionToTopMiddle(text.rectTransform, 0, y);
            return text;
        }

        /// <summary>
        /// Both anchors sit at the top centre, so anchoredPosition is measured from the parent's
        /// top middle, and a negative y moves the element down.
        /// </summary>
        private void SetAnchorPositionToTopMiddle(RectTransform rectTransform, float x, float y)
        {
            Vector2 anchor = new Vector2(0.5f, 1.0f);
            rectTransform.anchorMin = anchor;
            rectTransform.anchorMax = anchor;
            rectTransform.anchoredPosition = new Vector2(x, y);
        }
    }
}
