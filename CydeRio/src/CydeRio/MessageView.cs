/*
 * Shows one modal message dialog at a time and queues the rest. ShowInfo, AskQuestion and
 * ShowError build a MessageViewData and hand it to QueueMessageViewData. That method either
 * presents the data at once or enqueues it. PresentMessageViewData then lays out the title, text,
 * up to three buttons, their labels, sprites and icons from the MessageStyle, and scales the view
 * in. A button tap or CloseByBackButton runs the matching callback and scales the view out; the
 * hide completion clears _currentMessageViewData and presents the next queued item. ShowError maps
 * exception text to localized error keys through IsCommunicationError.
 */
using SolbeVan.Fenvitia.Helpa;
using SolbeVan.Fenvitia.Helpa.Helpers;
using ProtoDataModel;
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.GameNetwork;
using Prime31;

namespace CydeRio
{
    public class MessageView : ViewBase
    {
        [SerializeField]
        private Text _title;

        [SerializeField]
        private Text _text;

        [SerializeField]
        private Button _buttonYes;

        [SerializeField]
        private Button _buttonNo;

        [SerializeField]
        private Button _buttonOK;

        [SerializeField]
        private Image _yesIcon;

        [SerializeField]
        private Image _noIcon;

        [SerializeField]
        private Image _okIcon;

        /// <summary>
        /// Message currently on screen, or null when none is. It stays set until the hide
        /// animation's completion runs, so QueueMessageViewData queues any message that arrives
        /// during a close.
        /// </summary>
        private MessageViewData _currentMessageViewData;

        /// <summary>
        /// FIFO of messages waiting for the current one to close; SetVisible's hide completion
        /// takes one item from it per close.
        /// </summary>
        private Queue<MessageViewData> _messageViewDataQueue = new Queue<MessageViewData>();

        /// <summary>
        /// Resets the position, starts the view hidden and wires the three buttons. Each call adds
        /// another listener to every button, so this is meant to run once.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _animationDuration = 0.15f;

            transform.localPosition = Vector3.zero;

            gameObject.SetActive(false);

            _buttonYes.onClick.AddListener(OnTappedYes);
            _buttonNo.onClick.AddListener(OnTappedNo);
            _buttonOK.onClick.AddListener(OnTappedOK);
        }

        private void SetVisible(Boolean visible)
        {
            // The completion action only does work when hiding. It drops the closed message's
            // callbacks, clears the current slot and, if anything is queued, presents the next
            // item, so queued messages appear one after another.
            SetVisibleWithScale(visible, Vector2.zero, Vector2.one,
                () =>
                {
                    if (!visible)
                    {
                        _currentMessageViewData.RemoveClickCallbacks();
                        _currentMessageViewData = null;

                        if (_messageViewDataQueue.Count > 0)
                        {
                            PresentMessageViewData(_messageViewDataQueue.Dequeue());
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Back button acts as "OK" for the OK style and as "No" for the other styles that have a No
        /// or dismiss path; UpdateApp and CheckAgain stay open.
        /// </summary>
        public void CloseByBackButton()
        {
            // Nothing to close when no message is shown.
            if (_currentMessageViewData == null)
            {
                return;
            }
            Boolean shouldCloseByBackButton = _currentMessageViewData.MessageStyle.IsEqualToOneOfThose(MessageStyle.AskToOpenInAppPurchaseView, MessageStyle.AskForGameNetworkLogin, MessageStyle.DeleteAbort, MessageStyle.OK, MessageStyle.RateGame, MessageStyle.YesNo);

            if (shouldCloseByBackButton)
            {
                if (_currentMessageViewData.MessageStyle == MessageStyle.OK)
                {
                    OnTappedOK();
                }
                else
                {
                    OnTappedNo();
                }
            }
        }

        /// <summary>
        /// Each tap handler plays its own sound and passes the matching callback field by ref to
        /// CloseWithCallback; a null callback just closes the dialog.
        /// </summary>
        private void OnTappedYes()
        {
            AudioManager.PlayClick();
            CloseWithCallback(ref _currentMessageViewData.CallbackYes);
        }

        private void OnTappedNo()
        {
            AudioPlayer.PlaySound("ClickNo");
            CloseWithCallback(ref _currentMessageViewData.CallbackNo);
        }

        private void OnTappedOK()
        {
            AudioPlayer.PlaySound("ClickYes");
            CloseWithCallback(ref _currentMessageViewData.CallbackOK);
        }

        /// <summary>
        /// Runs the callback first and only then hides. A callback that queues another message
        /// therefore still finds this one current, and the new message is enqueued rather than
        /// drawn over it. For UpdateApp the dialog stays on screen after the tap. When
        /// InteractionSpacer.IsTooNarrow() is true the tap is ignored entirely, callback included.
        /// </summary>
        private void CloseWithCallback(ref Action callback)
        {
            if (InteractionSpacer.IsTooNarrow())
            {
                return;
            }

            if (callback != null)
            {
                callback();
            }

            if (_currentMessageViewData.MessageStyle == MessageStyle.UpdateApp)
            {
                return;
            }

            SetVisible(false);
        }

        /// <summary>
        /// Single-button message: the callback is stored as CallbackOK, and the default OK style
        /// shows only the OK button. Any sound other than Default plays the error popup sound.
        /// </summary>
        public void ShowInfo(String information, Action callback = null, MessageStyle messageStyle = MessageStyle.OK, SoundStyle sound = SoundStyle.Default, String title = null)
        {
            MessageViewData messageViewData = new MessageViewData();
            messageViewData.MessageStyle = messageStyle;
            messageViewData.Text = information;
            messageViewData.Title = title;
            messageViewData.CallbackOK = callback;
            messageViewData.SoundStyle = sound;

            QueueMessageViewData(messageViewData);
        }

        /// <summary>
        /// Which callbacks can ever fire depends on the style. CallbackYes and CallbackNo need a
        /// style from the two-button list in PresentMessageViewData, and CallbackOK needs one from
        /// its OK-button list.
        /// </summary>
        public void AskQuestion(MessageStyle style, String question, Action callbackYes, Action callbackNo = null, Action callbackOK = null, SoundStyle sound = SoundStyle.Default, String title = null)
        {
            MessageViewData messageViewData = new MessageViewData();
            messageViewData.MessageStyle = style;
            messageViewData.Text = question;
            messageViewData.Title = title;
            messageViewData.CallbackYes = callbackYes;
            messageViewData.CallbackNo = callbackNo;
            messageViewData.CallbackOK = callbackOK;
            messageViewData.SoundStyle = sound;

            QueueMessageViewData(messageViewData);
        }

        /// <summary>
        /// Presents immediately only when no message is current; otherwise the data waits in the
        /// queue in call order.
        /// </summary>
        private void QueueMessageViewData(MessageViewData data)
        {
            if (_currentMessageViewData == null)
            {
                PresentMessageViewData(data);
            }
            else
            {
                _messageViewDataQueue.Enqueue(data);
            }
        }

        private void PresentMessageViewData(MessageViewData data)
        {
            // Any SoundStyle other than Default, such as the SoundStyle.Error used by ShowError,
            // gets the error popup sound.
            if (data.SoundStyle == SoundStyle.Default)
            {
                AudioPlayer.PlaySound("PopupShow");
            }
            else
            {
                AudioPlayer.PlaySound("PopupErrorShow");
            }

            _currentMessageViewData = data;

            _text.text = _currentMessageViewData.Text;

            // buttonHeight is the space reserved at the bottom of the dialog for button rows: 40
            // plus 190 for each row.
            float buttonHeight = 40.0f;
            // if one button
            Boolean haveOKButton = _currentMessageViewData.MessageStyle.IsEqualToOneOfThose(MessageStyle.OK, MessageStyle.AskForGameNetworkLogin, MessageStyle.RateGame, MessageStyle.CheckAgain, MessageStyle.UpdateApp);

            // if two buttons
            Boolean haveTwoButtons = _currentMessageViewData.MessageStyle.IsEqualToOneOfThose(MessageStyle.YesNo, MessageStyle.DeleteAbort, MessageStyle.AskForGameNetworkLogin, MessageStyle.AskToOpenInAppPurchaseView, MessageStyle.RateGame,
                                                                                              MessageStyle.PushNotificationMessageLink);

            // This flag means the OK button is shown; AskForGameNetworkLogin and
            // RateGame set both flags and get three buttons in two rows.
            if (haveOKButton)
            {
                buttonHeight += 190.0f;
            }

            if (haveTwoButtons)
            {
                buttonHeight += 190.0f;
            }

            // buttonPositionY puts Yes and No in the top row of the button area. Worked: OK or
            // YesNo give buttonHeight 230 and y = 230-190+80 = 120. AskForGameNetworkLogin and
            // RateGame give 420 and y = 310, so Yes and No sit above the OK button, which this
            // method never moves.
            float buttonPositionY = buttonHeight - 190.0f + 80.0f; // 80 -> gap between button and bottom

            // By default Yes is placed at x=340 and No at x=-340; AskForGameNetworkLogin and
            // DeleteAbort mirror the pair.
            Boolean switchYesAndNoButtonPosition = _currentMessageViewData.MessageStyle.IsEqualToOneOfThose(MessageStyle.AskForGameNetworkLogin, MessageStyle.DeleteAbort);
            float leftButtonPositionX = 340f;
            float rightButtonPositionX = -340f;

            if (switchYesAndNoButtonPosition)
            {
                leftButtonPositionX = -340f;
                rightButtonPositionX = 340f;
            }

            Boolean haveTitle = !String.IsNullOrEmpty(_currentMessageViewData.Title);
            _title.gameObject.SetActive(haveTitle);
            // Top inset for the text: 40 without a title, 160 when a title is set; a null or empty
            // title hides the title object.
            float topSpacerOfText = 40.0f;

            if (haveTitle)
            {
                _title.text = _currentMessageViewData.Title;
                topSpacerOfText = 160.0f;
            }

            // offsetMin raises the text's bottom edge above the reserved button area and offsetMax
            // pulls its top edge down, with 40 units of margin on each side.
            _text.rectTransform.offsetMin = new Vector2(40.0f, buttonHeight);
            _text.rectTransform.offsetMax = new Vector2(-40.0f, -topSpacerOfText);

            // position buttons
            _buttonYes.SetAnchoredPosition(leftButtonPositionX, buttonPositionY);
            _buttonNo.SetAnchoredPosition(rightButtonPositionX, buttonPositionY);

            // hide or show buttons
            _buttonOK.gameObject.SetActive(haveOKButton);
            _buttonYes.gameObject.SetActive(haveTwoButtons);
            _buttonNo.gameObject.SetActive(haveTwoButtons);

            // default texts
            String stringYes = InternationalizationManager.GetString("common_yes");
            String stringNo = InternationalizationManager.GetString("common_no");
            String stringOK = InternationalizationManager.GetString("common_okay");

            // Sprite names that ConfigureButton looks up through SerializedAssets; the style
            // branches below only override what differs from these defaults.
            String buttonBorderYes = "button_border_lightblue";
            String buttonBorderNo = "button_border_deepblue";
            String buttonBorderOK = "button_generic_white";

            Color colorYes = Color.white;
            Color colorNo = Color.white;
            Color colorOK = Color.black;

            // A null icon name hides the icon in ShowSprite; only the Yes and OK icons are
            // configured here.
            String iconNameYes = null;
            String iconNameOK = null;

            if (_currentMessageViewData.MessageStyle == MessageStyle.AskForGameNetworkLogin)
            {
                stringYes = InternationalizationManager.GetString("message_requires_game_center_confirm");
                stringNo = InternationalizationManager.GetString("common_cancel");
                stringOK = ConfigurationManager.GameServiceName;

                // The OK button carries the game service name and an icon name chosen per platform
                // by GetPlatformString; an empty result hides the icon.
                iconNameOK = ConfigurationManager.GetPlatformString("icon_gamecenter", "icon_google_play_games", "icon_amazon_gamecircle", String.Empty);
            }
            else if (_currentMessageViewData.MessageStyle == MessageStyle.AskToOpenInAppPurchaseView)
            {
                stringYes = InternationalizationManager.GetString("common_buy_coins");
                buttonBorderYes = "button_border_yellow";
                iconNameYes = "plus";
            }
            else if (_currentMessageViewData.MessageStyle == MessageStyle.DeleteAbort)
            {
                stringYes = InternationalizationManager.GetString("common_delete");
                buttonBorderYes = "button_border_red";
                stringNo = InternationalizationManager.GetString("common_cancel");
            }
            else if (_currentMessageViewData.MessageStyle == MessageStyle.RateGame)
            {
                // RateGame uses all three buttons: OK gets the positive review label with white
                // text on a light-blue border, Yes gets the later option and No the refusal.
                stringNo = InternationalizationManager.GetString("message_review_no");
                stringYes = InternationalizationManager.GetString("message_review_later");
                buttonBorderYes = "button_border_deepblue";
                stringOK = InternationalizationManager.GetString("message_review_yes");
                colorOK = Color.white;
                buttonBorderOK = "button_border_lightblue";
            }
            else if (_currentMessageViewData.MessageStyle == MessageStyle.UpdateApp)
            {
                stringOK = InternationalizationManager.GetString("common_update_app");
            }
            else if (_currentMessageViewData.MessageStyle == MessageStyle.CheckAgain)
            {
                stringOK = InternationalizationManager.GetString("common_check_again");
            }
            else if (_currentMessageViewData.MessageStyle == MessageStyle.PushNotificationMessageLink)
            {
                stringNo = InternationalizationManager.GetString("common_cancel");
                stringYes = InternationalizationManager.GetString("common_open_link");
            }

            // All three buttons are configured every time, shown or not, so no label or sprite is
            // left over from a previous message.
            ConfigureButton(_buttonYes, stringYes, colorYes, buttonBorderYes);
            ConfigureButton(_buttonNo, stringNo, colorNo, buttonBorderNo);
            ConfigureButton(_buttonOK, stringOK, colorOK, buttonBorderOK);

            ShowSprite(_yesIcon, iconNameYes);
            ShowSprite(_okIcon, iconNameOK);

            SetVisible(true);
        }

        /// <summary>
        /// Sets the first Text found under the button, inactive children included, and swaps the
        /// button's own Image sprite by name.
        /// </summary>
        private void ConfigureButton(Button button, String text, Color color, String backgroundSprite)
        {
            Text textOnButton = button.GetComponentInChildren<Text>(true);
            textOnButton.text = text;
            textOnButton.color = color;

            Image buttonImage = button.GetComponent<Image>();
            buttonImage.sprite = MainMenu.Instance.SerializedAssets.GetSprite(backgroundSprite);
        }

        private void ShowSprite(Image image, String spriteName)
        {
            Boolean show = !String.IsNullOrEmpty(spriteName);
            image.gameObject.SetActive(show);

            if (show)
            {
                image.sprite = MainMenu.Instance.SerializedAssets.GetSprite(spriteName);
            }
        }

        /// <summary>
        /// The order of the early returns matters. Blocked-app exceptions produce no dialog,
        /// purchase exceptions refresh the data and produce no dialog, and only then is a null
        /// exception ignored. Known communication errors show just their localized text. Anything
        /// else shows the unknown-error text followed by the type name and message, and is
        /// reported. The dialog always uses the OK style with the error sound.
        /// </summary>
        public void ShowError<T>(AsyncMessage<T> asyncMessage)
        {
            Exception exception = asyncMessage.Exception;

            if (BlockAppUsage.IsAppBlockedException(exception))
            {
                return;
            }

            if (CommunicationManager.IsPurchaseExceptions(exception))
            {
                // Exceptions of Product Buy. Update coins in case getCoinAmount succeeded.
                MainMenu.Instance.UpdateCombinedData(-1L);

                return;
            }

            if (exception == null)
            {
                return;
            }

            // ToString is matched so the search covers the type name and the full exception text,
            // not only Message.
            String exceptionString = exception.ToString();
            String key;

            String message = InternationalizationManager.GetString("communication_error_unknown_error") + " ";

            if (IsCommunicationError(exceptionString, out key))
            {
                message = InternationalizationManager.GetString(key);
            }
            else
            {
                message = message + exception.GetType().Name + ": " + exception.Message;

                ErrorReportingManager.LogUnexpectedBehaviour("MessageView.ShowError with unknown Exception", exceptionString);
            }

            ShowInfo(message, null, MessageStyle.OK, SoundStyle.Error);
        }

        /// <summary>
        /// Reports the issue and returns true, so a branch in IsCommunicationError can log and
        /// return in one statement.
        /// </summary>
        static private Boolean LogKnownIssue(string type, String message)
        {
            ErrorReportingManager.LogUnexpectedBehaviour("MessageView.ShowError: " + type, message);
            return true;
        }

        /// <summary>
        /// Matches substrings of the exception text in order, so earlier branches win. Returns
        /// false with an empty key unless the text names one of the listed transport-level
        /// exception types; otherwise returns true with the key of the first matching group.
        /// Worked: text with System.Net.WebException and (404) Not Found, and no term from the
        /// earlier groups, yields communication_error_not_found. A WebException matching none of
        /// the phrases yields the unknown-error key plus an extra report.
        /// </summary>
        static public Boolean IsCommunicationError(String message, out string key)
        {
            // These checks run before the transport filter, so any text mentioning
            // NullReferenceException maps to the timeout key.
            if (message.Contains("System.NullReferenceException"))
            {
                key = "communication_error_timeout"; // app goes straight into background
                return LogKnownIssue("NullReferenceException in PeldeRen", message);
            }
            if (message.Contains("NO_USER_CREDENTIALS_COULD_NOT_CREATE_TEMP_ACCOUNT"))
            {
                key = "communication_error_timeout"; // invalid user credentials probably caused by last app start
                return true;
            }
            if (message.Contains("ProtoBuf.ProtoException"))
            {
                key = "communication_error_timeout";
                return LogKnownIssue("ProtoBuf-Exception in PeldeRen", message);
            }
            if (Contains(message, "Thrift.Transport.TTransportException", "TApplicationException", "System.Net.WebException", "System.IO.IOException", "System.IO.EndOfStreamException", "System.Threading.ThreadAbortException"))
            {
                // expected
            }
            else
            {
                key = string.Empty;

                return false;
            }

            // The timeout group is tested first, so text that also contains a connection or server
            // phrase still counts as a timeout.
            if (Contains(message, WebExceptionStatus.Timeout, WebExceptionStatus.SendFailure, WebExceptionStatus.ReceiveFailure, "The request timed out", "The operation has timed out", "(400) Bad Request", "(417) Expectation Failed", "(502)", "(504)", "(ReadDone1)", "(ReadDone2)", "(ReadDone3)", "(ReadDone4)", "(InitRead)", "Write timed out",
                           "Cannot read, Remote side has closed", "Failed to read past end of stream.", "Thread was being aborted"))
            {
                key = "communication_error_timeout";
            }
            else if (Contains(message, WebExceptionStatus.NameResolutionFailure, WebExceptionStatus.ConnectFailure, "Connection refused", "Name or service not known"))
            {
                key = "communication_error_no_internet_connection";
            }
            else if (Contains(message, "(500) Internal Server Error.", "Internal error"))
            {
                key = "communication_error_internal_server_error";
            }
            else if (Contains(message, "(404) Not Found", "(503) Service Unavailable", "(503) Service Temporarily Unavailable"))
            {
                key = "communication_error_not_found";
            }
            else
            {
                ErrorReportingManager.LogUnexpectedBehaviour("MessageView.ShowError with unknown WebException", message);
                key = "communication_error_unknown_error";
            }

            return true;
        }

        /// <summary>
        /// Forwards to StringHelper.Contains; the calls above pass both strings and
        /// WebExceptionStatus values as search terms.
        /// </summary>
        static private Boolean Contains(String message, params object[] searchTerms)
        {
            return StringHelper.Contains(message, searchTerms);
        }
    }
}
