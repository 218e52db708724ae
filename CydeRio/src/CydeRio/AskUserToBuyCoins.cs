/*
 * Compares the stored coin balance with a price and, when it falls short, asks the user whether to
 * open the in-app purchase view. Returns true only when it asked.
 */
namespace CydeRio
{
    public static class AskUserToBuyCoins
    {
        public static bool IfHeHasNotEnoughCoins(int price)
        {
            if (PersistenceManager.Instance.Coins < price)
            {
                string message = InternationalizationManager.GetString("detail_message_buy_coins");
                MainMenu.Instance.MessageView.AskQuestion(MessageStyle.AskToOpenInAppPurchaseView, message, () => { MainMenu.Instance.InAppPurchaseView.SetVisible(true); });
                return true;
            }
            return false;
        }
    }
}
