/*
 * Plain data for one message dialog, which defaults to the OK style and empty text, plus an
 * extension that tests a style against a list of styles.
 */
using System;

namespace CydeRio
{
    public class MessageViewData
    {
        public MessageStyle MessageStyle = MessageStyle.OK;
        public SoundStyle SoundStyle;
        public string Title;
        public string Text = string.Empty;
        public Action CallbackYes;
        public Action CallbackNo;
        public Action CallbackOK;

        /// <summary>
        /// Clears all three answer callbacks so that none of them can run again.
        /// </summary>
        public void RemoveClickCallbacks()
        {
            CallbackYes = null;
            CallbackNo = null;
            CallbackOK = null;
        }
    }

    static class MessageStyleExtension
    {
        /// <summary>
        /// With no styles given, the loop does not run and the result is false.
        /// </summary>
        public static bool IsEqualToOneOfThose(this MessageStyle style, params MessageStyle[] compareToStyles)
        {
            foreach (MessageStyle compareToStyle in compareToStyles)
            {
                if (style == compareToStyle)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
