/*
 * Holds a menu button's references and fills its label from a localization key and its icon from
 * the main menu's serialized sprites; both methods need the references assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    /// <summary>
    /// A menu button with its label and icon.
    /// </summary>
    public class ButtonContainer : MonoBehaviour
    {
        [SerializeField]
        public Button Button;

        [SerializeField]
        public Text Text;

        [SerializeField]
        public Image Icon;

        public void ShowText(string locaKey)
        {
            Text.text = InternationalizationManager.GetString(locaKey);
        }

        public void ShowIcon(string spriteKey)
        {
            Icon.sprite = MainMenu.Instance.SerializedAssets.GetSprite(spriteKey);
        }
    }
}
