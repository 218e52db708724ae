/*
 * Shows a delayed popup about the player's remaining coins, with a text chosen from the stored
 * puzzle count and coin balance, and pulses the main menu coin counter while the popup is open.
 * ShowIfEnoughAppStarts decides whether to show it and which text, and stamps the action date.
 * DisplayText stores the format string and starts the coroutine that scales the view and its close
 * button in. Closing stops the pulse tween and resets the counter's scale.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class RemainingCoinsInfoView : ViewBase
    {
        [SerializeField]
        private Text _text;

        [SerializeField]
        private Button _closeButton;

        private string _message;

        public override void Initialize()
        {
            base.Initialize();

            // Cancelling the tween alone would leave the counter at whatever scale the ping-pong
            // had reached, hence the reset to one.
            MainMenu.Connect(_closeButton, delegate
            {
                Text coins = MainMenu.Instance.CoinsView.CoinsText;

                LeanTween.cancel(coins.gameObject);
                coins.transform.localScale = Vector3.one;
                SetVisible(false);
            }, true);
        }

        private void SetVisible(bool visible)
        {
            SetVisibleWithScale(visible, Vector2.zero, Vector2.one);
        }

        /// <summary>
        /// Needs at least two app starts. Up to 6 puzzles with at least 100 coins always picks the
        /// start-coins text. 7 or more puzzles with at least 300 coins also need ShouldDoAction to
        /// allow the key stamped below. Worked: 10 puzzles and 250 coins show nothing.
        /// </summary>
        public void ShowIfEnoughAppStarts(int appStarts)
        {
            if (appStarts < 2)
            {
                return;
            }

            string text = null;
            var messages = PersistenceManager.Instance.LastUserMessage.puzzles;
            int puzzleCount = 0;

            if (messages != null)
            {
                puzzleCount = messages.Count;
            }

            int coins = PersistenceManager.Instance.Coins;

            //puzzle count between 0 and 6 and user has at least 100 coins
            if (puzzleCount <= 6 && coins >= 100)
            {
                text = InternationalizationManager.GetString("message_remaining_start_coins");
            }
            else if (puzzleCount >= 7 && coins >= 300 && PersistenceManager.Instance.ShouldDoAction("MainMenu_ShowRemainingCoins", 604800d))
            {
                text = InternationalizationManager.GetString("message_remaining_coins");
            }

            if (!string.IsNullOrEmpty(text))
            {
                PersistenceManager.Instance.UpdateLastDateOfAction("MainMenu_ShowRemainingCoins");

                gameObject.SetActive(true);
                DisplayText(text);
            }
        }

        /// <summary>
        /// _message is a format string: {0} gets the opening colour tag plus the current coin count
        /// and {1} the closing tag, so 250 coins become &lt;color=#FFBE42&gt;250 … &lt;/color&gt;.
        /// Does nothing until a message is set, so it can be called on every coin change.
        /// </summary>
        public void UpdateTextWithCoins()
        {
            if (!string.IsNullOrEmpty(_message))
            {
                string coins = PersistenceManager.Instance.Coins.ToString();
                _text.text = string.Format(_message, "<color=#FFBE42>" + coins, "</color>");
            }
        }

        private void DisplayText(string text)
        {
            _message = text;
            UpdateTextWithCoins();

            // Scale zero keeps the view invisible during the 3 second wait, although the object is
            // already active.
            transform.localScale = Vector2.zero;
            StartCoroutine(DisplayTextCoroutine());
        }

        private IEnumerator DisplayTextCoroutine()
        {
            yield return new WaitForSeconds(3);

            SetVisible(true);
            LeanTween.scale(MainMenu.Instance.CoinsView.CoinsText.rectTransform, new Vector2(1.1f, 1.1f), 1).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();

            _closeButton.transform.localScale = Vector3.zero;

            //delay to fix a bug with the font
            yield return new WaitForSeconds(1.5f);
            LeanTween.scale(_closeButton.gameObject, Vector3.one, 0.3f);
        }
    }
}
