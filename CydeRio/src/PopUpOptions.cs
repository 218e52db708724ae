/*
 * Runs the options popup shown over the game. The player can pick a table background from a grid
 * filled from DataComponent, change the reference card's alpha with a slider, and restart the
 * puzzle. Awake rearranges the layout for phones and hides the music and sound buttons on other
 * hardware. Open pauses the puzzle timer, syncs the slider and broadcasts MenuShow. Close resumes
 * the timer, hides the popup and background panel, and asks MenuGame to clean up table layouts.
 * Toggling, alpha changes and restart first check with TutorialManager whether the command is
 * allowed at this moment.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PopUpOptions : MonoBehaviour
{
    [SerializeField]
    private UIPanel m_panBackgroundSelect;

    [SerializeField]
    private UISlider m_slideAlpha;

    [SerializeField]
    private UIGrid m_backgroundGrid;

    [SerializeField]
    private GameObject m_backgroundItem;

    [SerializeField]
    private DataComponent m_data;

    [SerializeField]
    private UIDraggablePanel m_backgroundPanel;

    [SerializeField]
    private UISprite _backgroundSprite;

    [SerializeField]
    private UISprite arrowSprite;

    [SerializeField]
    private UIGrid _grid;

    [SerializeField]
    private UIPanel _gridPanel;

    [SerializeField]
    private GameObject _containerSlider;

    [SerializeField]
    private UISprite _sliderForeground;

    [SerializeField]
    private UISprite _sliderBackground;

    [SerializeField]
    private ButtonContainer _buttonRotationSteps;

    [SerializeField]
    private ButtonContainer _buttonRotationDirection;

    [SerializeField]
    private ButtonContainer _buttonMusic;

    [SerializeField]
    private ButtonContainer _buttonSound;

    [SerializeField]
    private ButtonContainer _buttonRestart; 

    private bool m_open;
    /// <summary>
    /// Keeps FillBackground from running twice, which would add a second set of background tiles.
    /// </summary>
    private bool m_filled;

    void Awake()
    {
        if(SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsPhone)
        {                
            GUIHelper.SetLocalPositionX(this, 80f);
            GUIHelper.SetLocalPositionY(this, -162f);
            GUIHelper.SetLocalPositionX(arrowSprite, 51f);
            _backgroundSprite.transform.localScale = new Vector3(850, 430, 1);
            GUIHelper.SetLocalPositionX(_gridPanel, 138f);
            _grid.maxPerLine = 1; // force only row

            int width = 756;
            // clipRange is centre then size, so centring at half of 756 makes the clip area start
            // at the panel origin and run 756 units right, 108 high.
            _gridPanel.clipRange = new Vector4(width / 2f, 0, width, 108);

            GUIHelper.SetLocalPositionY(_containerSlider, -150f);

            BoxCollider collider = m_slideAlpha.GetComponent<Collider>() as BoxCollider;
            // A centre of half the 650 width makes the touch area start at the slider origin and
            // cover the widened track.
            collider.center = new Vector3(325, 0, 0);
            collider.size = new Vector3(650, 50, 0);

            _sliderForeground.transform.localScale = new Vector3(650, 4, 0);
            _sliderBackground.transform.localScale = new Vector3(650, 4, 0);

            // On phones column 0 holds rotation steps and direction in rows 1 and 2; column 1
            // holds music, sound and restart in rows 0 to 2.
            InitButton(_buttonRotationSteps, 0, 1);
            InitButton(_buttonRotationDirection, 0, 2);
            InitButton(_buttonMusic, 1, 0);
            InitButton(_buttonSound, 1, 1);
            InitButton(_buttonRestart, 1, 2);
        }            
        else
        {
            _buttonMusic.gameObject.SetActive(false);
            _buttonSound.gameObject.SetActive(false);
        }

    }

    private void InitButton(ButtonContainer button, int column, int row)
    {
        int x = 260;
        int y = -1 * 180;

        // Column 1, row 2 lands at x = 260 + 420 = 680 and y = -180 - 130 = -310.
        button.SetPosition(x + column * 420, y - row * 65);

        float bgWidth = 501;
        float bgHeight = 57;

        // The right column uses narrower backgrounds and moves the icon's collider.
        if (column > 0)
        {            
            bgWidth = 321;

            BoxCollider collider = button.Icon.GetComponent<BoxCollider>();
            collider.center = new Vector3(3.5f, 0, 0);
            collider.size = new Vector3(10, 1.5f, 1);
        }

        button.SetBackgroundSize(bgWidth, bgHeight);
        button.SetFontSize(22);

        // Places the icon 30 units inside the left edge: -220.5 for width 501 and -130.5 for 321;
        // the label sits 30 units right of the icon.
        float iconPos = -1 * ((bgWidth / 2) - 30);
        
        button.Icon.transform.localPosition = new Vector3(iconPos, 0, 0);
        button.Label.transform.localPosition = new Vector3(iconPos + 30, 0, 0);
    }

    private void Start()
    {
        Bind();
    }

    private void Bind()
    {
        // Takes the open state from whether the object starts active in the scene.
        m_open = gameObject.activeSelf;

        if (!m_filled)
        {
            FillBackground();
            m_filled = true;
        }
    }

    public bool IsVisible()
    {
        return m_open;
    }

    public void Open()
    {
        Services.MenuGame.PuzzleToolsView.OnClose();

        // 1st: rebind since it has been destroyed meanwhile
        Bind();

        m_panBackgroundSelect.gameObject.SetActive(true);

        gameObject.SetActive(true);
        m_open = true;

        m_panBackgroundSelect.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);

        m_slideAlpha.sliderValue = Services.ReferenceCard.TableColor.a;

        // either show or start animation
        BroadcastMessage("MenuShow", SendMessageOptions.DontRequireReceiver);

        // The timer stays paused while the popup is open; Close sets it running again.
        Services.PuzzleController.Timer.Running = false;
    }

    private IEnumerator AnimateBackgroundShow()
    {
        m_backgroundPanel.ResetPosition();

        Transform checkTrans = m_backgroundPanel.transform;

        // Scrolling stops once the panel's world x drops below this value.
        float target = -6f;

        while (true)
        {
            float dist = target - checkTrans.position.x;
            // Scrolls in proportion to the remaining distance: -2 units left with a fixed step of
            // 0.02 s scrolls by -0.3. Scroll is applied before the check, so it always runs at
            // least once.
            float scrollAmount = dist / Time.fixedDeltaTime * 0.003f;

            m_backgroundPanel.Scroll(scrollAmount);

            if(dist > 0f)
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    public void Close()
    {
        Services.PuzzleController.Timer.Running = true;

        m_panBackgroundSelect.gameObject.SetActive(false);

        gameObject.SetActive(false);
        m_open = false;
        
        // Runs on every close, whether it was triggered by the toggle, restart or another caller.
        MenuManager.Instance.GetMenu("MenuGame").GetComponent<MenuGame>().CleanUpUnsudeTableLayouts();
    }

    public void ToggleOpen()
    {
        // When the tutorial does not allow this command, the toggle does nothing and nothing is
        // signalled.
        if (Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.ToggleOptions))
        {
            if (m_open == true)
            {
                Close();

                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ToggleOptions);
            }
            else
            {
                Open();

                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ToggleOptions);
            }
        }
    }

    private void OnReferenceCardAlphaChange(float alpha)
    {
        if (Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.OptionsRefCardAplhaChange))
        {
            // RGB is always set to white; only alpha follows the slider.
            Services.ReferenceCard.TableColor = new Color(1.0f, 1.0f, 1.0f, alpha);

            Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.OptionsRefCardAplhaChange);
        }
        else
        {
            // When the tutorial blocks the change, the slider snaps back, so it never shows an
            // alpha that was not applied.
            m_slideAlpha.sliderValue = Services.ReferenceCard.TableColor.a;
        }
    }

    private void Restart()
    {
        if (Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PuzzleCommand))
        {
            Services.MessageBox.ShowMessage(
            InternationalizationManager.GetString("core_popup_restart"),
            InternationalizationManager.GetString("common_cancel"),
            InternationalizationManager.GetString("common_restart"),
            UIMessageBox.DisplayOption.ColorizeNo | UIMessageBox.DisplayOption.InvertResult,
            OnRestartResult);

            // The confirmation box is shown either way; the popup closes only when the tutorial
            // allows ToggleOptions, and this close signals no tutorial command.
            if (Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.ToggleOptions))
            {
                // close this popup
                Close();
            }
        }
    }

    private void OnRestartResult(UIMessageBox.Result res)
    {
        // The restart and the analytics log happen only on a Yes result; any other result leaves
        // the puzzle as it is.
        if (res == UIMessageBox.Result.Yes)
        {
            Services.PuzzleController.Restart(true);
            CydeRio.AnalyticsManager.LogGameStarted("Restarted");
        }
    }

    private void FillBackground()
    {
        Transform root = m_backgroundGrid.transform;

        foreach (TableData table in m_data.ListTables())
        {
            GameObject go = GameObject.Instantiate(m_backgroundItem);
            Transform trans = go.transform;

            trans.parent = root;
            trans.localRotation = Quaternion.identity;
            // Each tile starts at the grid origin with scale 100 until the grid lays the tiles
            // out.
            trans.localScale = Vector3.one * 100f;
            trans.localPosition = Vector3.zero;

            DisplayTableData display = go.GetComponent<DisplayTableData>();

            if (display != null)
            {
                display.SetData(table);
            }
        }

        // Has the UIGrid arrange the new children on its next update.
        m_backgroundGrid.repositionNow = true;
    }
}
