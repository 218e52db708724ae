/*
 * Wires three buttons to the starters on the main menu's tutorial view, and adapts the title and
 * thumbnail area to phone or other layouts. Initialize connects the buttons once, and UpdateLayout
 * can run on each layout change.
 */
using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class SpecialFeaturesView : MonoBehaviour
    {
        [SerializeField] private Button _tutorialButton1;
        [SerializeField] private Button _tutorialButton2;
        [SerializeField] private Button _tutorialButton3;
        [SerializeField] private Text _title;
        [SerializeField] private RectTransform _thumbnails;

        public void Initialize()
        {
            MainMenu.Connect(_tutorialButton1, MainMenu.Instance.TutorialView.StartIntro1Tutorial, true);
            MainMenu.Connect(_tutorialButton2, MainMenu.Instance.TutorialView.StartIntro2Tutorial, true);
            MainMenu.Connect(_tutorialButton3, MainMenu.Instance.TutorialView.StartShopTutorial, true);
        }

        public void UpdateLayout(bool isPhoneLayout, int numberOfButtons)
        {
            int fontSize = 60;
            float titleHeight = 104f;
            // The phone layout uses 90-point text in a 128-high title. Other layouts use 60 and
            // 104.
            if (isPhoneLayout)
            {
                fontSize = 90;
                titleHeight = 128f;
            }
            _title.fontSize = fontSize;
            _title.rectTransform.sizeDelta = new Vector2(_title.rectTransform.sizeDelta.x, titleHeight);
            // Moving the top edge down by the title height keeps the thumbnails below the title.
            _thumbnails.offsetMax = new Vector2(_thumbnails.offsetMax.x, -titleHeight);

            for (int i = 0; i < _thumbnails.transform.childCount; i++)
            {
                GameObject child = _thumbnails.GetChild(i).gameObject;
                // Only the first numberOfButtons children stay active. For example, 2 with five
                // children hides the last three.
                child.SetActive(i < numberOfButtons);
            }
        }
    }
}
