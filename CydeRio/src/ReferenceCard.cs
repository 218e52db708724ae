/*
 * The card exists as two objects: the GUI card renderer and the table card, which is the snapping
 * object's own renderer. OnTable shows one of them and hides the other. OnTable and
 * SnapModeEnabled together keep the rule that snapping is on only while the card is on the table.
 * Awake records the start transforms that Reset restores, and Save and Load carry the same
 * transforms plus the state code.
 */
using UnityEngine;
using ProtoDataModel;
using CydeRio;

/// <summary>
/// The motif preview: a card in the GUI that can be laid on the table instead, where it is the
/// board pieces snap onto (its PuzzleSnapToPunch) and shows with the table colour.
/// Saved state: 0 in the GUI, 1 on the table, 2 on the table with snapping.
/// </summary>
public class ReferenceCard : MonoBehaviour
{
    [SerializeField]
    private Renderer m_guiCard;

    [SerializeField]
    private PuzzleSnapToPunch m_snapToPunch;

    private Renderer m_tableCard;
    private Vector3 m_startPosTable;
    private Vector3 m_startPosGui;
    private Quaternion m_startRotGui;
    private float m_startZoomGui;
    private Color m_defaultColor = Color.white;

    public PuzzleSnapToPunch SnapToPunch
    {
        get { return m_snapToPunch; }
    }

    public Texture2D MainTexture
    {
        set
        {
            // Both cards show the same image; this needs Awake to have run, since m_tableCard is
            // set there.
            m_guiCard.material.mainTexture = value;
            m_tableCard.material.mainTexture = value;
        }
    }

    public Color TableColor
    {
        get { return m_tableCard.material.color; }
        set { m_tableCard.material.color = value; }
    }

    public bool OnTable
    {
        get { return m_snapToPunch.gameObject.activeSelf; }
        set
        {
            // Leaving the table always turns snapping off, so snapping can't stay on while the
            // card is in the GUI.
            if (!value)
            {
                SnapModeEnabled = false;
            }
            m_snapToPunch.gameObject.SetActive(value);
            m_guiCard.gameObject.SetActive(!value);
        }
    }

    public bool SnapModeEnabled
    {
        get { return m_snapToPunch.SnapModeEnabled; }
        // Enabling is ignored while the card is in the GUI: true && false stores false.
        set { m_snapToPunch.SnapModeEnabled = value && OnTable; }
    }

    private void Awake()
    {
        Services.ReferenceCard = this;
        m_tableCard = m_snapToPunch.GetComponent<Renderer>();

        m_startPosTable = m_snapToPunch.transform.position;
        Transform gui = m_guiCard.transform;
        m_startPosGui = gui.localPosition;
        m_startRotGui = gui.localRotation;
        m_startZoomGui = gui.localScale.x;

        m_snapToPunch.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Alpha comes from the balancing config while RGB stays white.
        m_defaultColor = new Color(1f, 1f, 1f, Balancing.currentConfig.ReferenceCardAlphaOnTable);
        TableColor = m_defaultColor;
    }

    public ReferenceCardSave Save()
    {
        var save = new ReferenceCardSave();
        save.state = !OnTable ? 0 : (SnapModeEnabled ? 2 : 1);
        Transform gui = m_guiCard.transform;
        // The table position is saved in world space and the GUI card's in local space; zoom is
        // the x scale only.
        save.posTable = m_snapToPunch.transform.position.ToArray();
        save.posGui = gui.localPosition.ToArray();
        save.rotGui = gui.localRotation.ToArray();
        save.zoomGui = gui.localScale.x;
        return save;
    }

    public void Load(ReferenceCardSave save)
    {
        Transform gui = m_guiCard.transform;
        m_snapToPunch.transform.position = save.posTable.ToVector3();
        gui.localPosition = save.posGui.ToVector3();
        gui.localRotation = save.rotGui.ToQuaternion();
        // The one zoom value goes to x and y, and z keeps its current value.
        gui.localScale = new Vector3(save.zoomGui, save.zoomGui, gui.localScale.z);
        // OnTable is set before snapping because SnapModeEnabled only sticks while the card is on
        // the table. State 2 puts the card on the table and then turns snap on, state 1 leaves
        // snap off, and state 0 returns the card to the GUI.
        OnTable = save.state > 0;
        SnapModeEnabled = save.state == 2;
    }

    public void Reset()
    {
        // Returns the card to the GUI, which also switches snapping off.
        OnTable = false;
        Transform gui = m_guiCard.transform;
        m_snapToPunch.transform.position = m_startPosTable;
        gui.localPosition = m_startPosGui;
        gui.localRotation = m_startRotGui;
        gui.localScale = new Vector3(m_startZoomGui, m_startZoomGui, gui.localScale.z);
        TableColor = m_defaultColor;
    }
}
