using UnityEngine;

/// <summary>
/// One entry of the options' background list; a tap lays its table background on the table.
/// </summary>
public class DisplayTableData : MonoBehaviour
{
    [SerializeField]
    private UISprite m_preview;

    private TableData m_data;

    public void SetData(TableData data)
    {
        m_data = data;
        m_preview.spriteName = data.Ident;
    }

    private void OnClick()
    {
        if (Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.OptionsBackgroundChange))
        {
            Services.Table.GetComponent<Renderer>().material.mainTexture = m_data.GetTexture();

            Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.OptionsBackgroundChange, m_data.Ident);
        }
    }
}
