/*
 * Pairs an Image and a Text as one overlay, both public fields set by the constructor.
 */
using UnityEngine.UI;

namespace CydeRio {
    public class ThumbnailItemOverlay {
        public Image Image;
        public Text Text;


        public ThumbnailItemOverlay(Image image, Text text) {
            Image = image;
            Text = text;
        }
    }
}
