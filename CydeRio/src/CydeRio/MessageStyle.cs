/*
 * Nine dialog styles; YesNo is 0 and therefore the default value of an unset field.
 */
namespace CydeRio
{
    public enum MessageStyle
    {
        YesNo,
        DeleteAbort,
        AskForGameNetworkLogin,
        AskToOpenInAppPurchaseView,
        OK,
        CheckAgain,
        UpdateApp,
        RateGame,
        PushNotificationMessageLink
    }
}
