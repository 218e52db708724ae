/*
 * Fills the punch and motif popup lists, and the optional table list, from DataComponent on Start,
 * preselecting the first entry of each. GeneratePuzzle clears the shared PuzzleController and
 * copies the random-rotation checkbox into the PuzzleGenerator. It then builds a puzzle from the
 * selected motif and punch and switches to the game menu. Exceptions during generation are logged,
 * and the menu switch still happens.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ProtoDataModel;

public class MenuGeneratePuzzle : MonoBehaviour
{
    [SerializeField]
    private UIPopupList m_punchPopupList;

    [SerializeField]
    private UIPopupList m_motifPopupList;

    [SerializeField]
    private UIPopupList m_tablePopupList;

    [SerializeField]
    private DataComponent m_data;

    [SerializeField]
    private PuzzleGenerator m_generator;

    [SerializeField]
    private UICheckbox m_checkRandom;

    [SerializeField]
    private MeshRenderer m_table;

    [SerializeField]
    private UIColorPicker m_colorPick;
    Material m_tableMaterial;

    // Use this for initialization
    void Start()
    {
        // AddRange appends to whatever items the lists already hold from the scene.
        m_punchPopupList.items.AddRange(m_data.ListPunchIdents());
        m_motifPopupList.items.AddRange(m_data.ListMotifIdents());

        if (m_punchPopupList.items.Count > 0)
        {
            m_punchPopupList.selection = m_punchPopupList.items[0];
        }

        if (m_motifPopupList.items.Count > 0)
        {
            m_motifPopupList.selection = m_motifPopupList.items[0];
        }

        // Only the table list is optional; the punch and motif lists are used without a null
        // check.
        if (m_tablePopupList != null)
        {
            m_tablePopupList.items.AddRange(m_data.ListTableIdents());

            if (m_tablePopupList.items.Count > 0)
            {
                m_tablePopupList.selection = m_tablePopupList.items[0];
            }
        }
    }

    private void GeneratePuzzle()
    {
        try
        {
            PuzzleController control = Services.PuzzleController;
            control.Clear();


            // Without a checkbox the generator keeps its current RandomRotation value.
            if (m_checkRandom != null)
            {
                m_generator.RandomRotation = m_checkRandom.isChecked;
            }

            // Motif and punch are looked up by the identifier strings currently selected in the
            // popups.
            control.GeneratePuzzle(m_data.GetMotif(m_motifPopupList.selection), m_data.GetPunch(m_punchPopupList.selection));
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        // Outside the try block, so the game menu opens even when generation threw and was only
        // logged.
        MenuManager.Instance.ActiveMenu = "MenuGame";
    }

    private void SetOptions()
    {
        if(m_tablePopupList != null)
        { }
    }
}
