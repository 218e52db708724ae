/*
 * Shows tutorial steps as a panel with text, an optional side sprite, indexed element sprites, and
 * inline icons for the {!} and {>} tokens in step text. Awake registers the component with
 * Services.TutorialManager, which then drives it through members such as Text, Rect, Option and
 * ShowElement. Text takes one of two paths. With button containers, the text is split at each
 * token and spread over the containers. Without them, tokens become icon sprites placed by wrapped
 * line beside one label. Opening and closing scale the whole object between a tiny scale and
 * m_openScale in a coroutine, which deactivates the object once it is fully closed.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class GenericTutorialDisplay : MonoBehaviour, ITutorialDisplay
{
    [SerializeField]
    private UIPanel            m_textPanel;
    [SerializeField]
    private UILabel            m_text;
    
    [SerializeField]
    private UISprite           m_textSprite;
    
    [SerializeField]
    private Vector3            m_symbolOffset;
    [SerializeField]
    private float              m_textHeight                                 = 50;
    [SerializeField]
    private Transform          m_symbolRoot;
    
    [SerializeField]
    private UISprite[]         m_elements;
    
    [SerializeField]
    private Rect               m_baseSize;
    private Rect               m_size;

    [SerializeField]
    private Transform          m_sizeTransform;
    [SerializeField]
    private Vector2            m_textSizeDiff;
                               
    [SerializeField]
    private GameObject         m_tutorialNextObject;
    
    [SerializeField]
    private GameObject         m_tutorialSkipObject;
    
    [SerializeField]
    private bool               m_hideOnAwake;
    [SerializeField]
    private float              m_animTime;

    [SerializeField]
    private Vector2            m_openScale;
    
    private TutorialStepDisplayOption m_options;

    private List<UISprite>     m_symbolSprites;
    /// <summary>
    /// Index 0 holds the {!} token and index 1 the {&gt;} token; SetTextWithContainers reads them
    /// by those positions.
    /// </summary>
    private Symbol[]           m_symbols;

    [SerializeField]
    private ButtonContainer[] _buttonContainers;

    /// <summary>
    /// AnimateTo starts a worker only while this is false, so a later call just retargets the
    /// running one.
    /// </summary>
    private bool m_animRunning = false;
    private float m_animTarget;
    private float m_currentAnim;

    public UISprite TextSprite
    {
        get
        {
            return m_textSprite;
        }
    }



    #region unity events
    void Awake()
    {
        // Registers first, so the tutorial manager can reach this display even when it is hidden
        // just below.
        Services.TutorialManager.SetDisplay(this);

        if (m_symbolRoot == null)
        {
            m_symbolRoot = m_textPanel.transform;
        }
        m_symbols = new Symbol[]
        {
            new Symbol("!", "tutorial_symbols_exclamation", '|'),
            new Symbol(">", "tutorial_symbols_play", '¦'),
        };

        m_symbolSprites = new List<UISprite>();
        if (m_hideOnAwake)
            Hide();

        // On phones with button containers, labels get a language-dependent font size (24 by
        // default, 20 for es, 21 for fr, 22 for pt). Element 0 then pulses between its scale and
        // (120, 63, 1) every 0.3 s, which needs at least one entry in m_elements.
        if (_buttonContainers.Length > 0 && SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsPhone)
        {
            float fontSize = 24f;
            if ("es".Equals(InternationalizationManager.Language))
                fontSize = 20f;
            else if ("fr".Equals(InternationalizationManager.Language))
                fontSize = 21f;
            else if ("pt".Equals(InternationalizationManager.Language))
                fontSize = 22f;
            
            foreach (ButtonContainer bc in _buttonContainers)
            {
                GUIHelper.SetFontSize(bc.Label, fontSize); 
            }
            Vector3 scale = new Vector3(120f, 63f, 1f);
            TweenScale ts = TweenScale.Begin(m_elements[0].gameObject, 0.3f, scale);
            ts.style = UITweener.Style.PingPong;
      }
    }
    #endregion
    
    #region ITutorial step setter
    public string Text
    {
        get
        {
            return m_text.text;
        }
        set
        {
            SetText(value);
        }
    }

    public string Sprite
    {
        get
        {
            return m_textSprite.spriteName;
        }
        set
        {
            // Null or empty hides the sprite, which Resize and SetTextWithContainers then leave
            // out of the line width; a name resizes the sprite to its pixel size.
            if (m_textSprite != null)
            {
                if (string.IsNullOrEmpty(value) == true)
                {
                    m_textSprite.gameObject.SetActive(false);
                }
                else
                {
                    m_textSprite.gameObject.SetActive(true);
                    m_textSprite.spriteName = value;
                    m_textSprite.MakePixelPerfect();
                }
            }
        }
    }

    public Rect Rect
    {
        get
        {
            return m_size;
        }
        set
        {
            // Position, scale and line width follow at once through Resize.
            m_size = value;
            Resize();
        }
    }

    public TutorialStepDisplayOption Option
    {
        get
        {
            return m_options;
        }
        set
        {
            // Each button shows only when its own flag bit is set, independent of the other bits.
            m_options = value;
            if (m_tutorialSkipObject != null)
            {
                m_tutorialSkipObject.SetActive((m_options & TutorialStepDisplayOption.ShowSkipButton)
                                              == TutorialStepDisplayOption.ShowSkipButton);
            }
            if (m_tutorialNextObject != null)
            {
                m_tutorialNextObject.SetActive((m_options & TutorialStepDisplayOption.ShowNextButton)
                                              == TutorialStepDisplayOption.ShowNextButton);
            }
        }
    }
    #endregion

    #region unity event functions
    void Start ()
    {
        // Runs after Awake, before the first frame update; a Rect assigned earlier is replaced
        // here in m_size, though what Resize applied stays.
        m_size = m_baseSize;
    }
    
    #endregion

    #region helper Functions
    void Resize()
    {
        transform.localPosition = new Vector3(m_size.x, m_size.y);
        if (m_sizeTransform != null)
            m_sizeTransform.localScale = new Vector3(m_size.width, m_size.height);

        if (m_text != null)
        {
            float spriteSize = 0;
            if (m_textSprite != null && m_textSprite.gameObject.activeSelf)
            {
                spriteSize = m_textSprite.transform.localScale.x;
            }

            // For width 400, a difference of -40 and an active 64-wide sprite, the line width
            // floors to 296.
            float lineWidth = (m_size.width + m_textSizeDiff.x) - spriteSize;
            m_text.lineWidth = Mathf.FloorToInt(lineWidth);
        }
    }

    #endregion

    #region panel interaction

    public void Show()
    {
        m_textPanel.gameObject.SetActive(true);
        // Snaps to the fully open scale; a running AnimationWorker continues from 1 toward its own
        // target.
        SetAnimValue(1.0f, transform);
    }

    public void Hide()
    {
        // Only the text panel is deactivated; scale and any running animation are left alone.
        m_textPanel.gameObject.SetActive(false);
    }
    #endregion

    #region ITutorialDisplay Implementaiton
    public void ShowMask(Rect rect)
    {
    }
    
    public void HideMask()
    {
    }
    
    public void ShowElement(Vector3 pos, string elementId, int index, float angle)
    {
        // Out-of-range indices are ignored here, in HideElement and in BindElement.
        if (index >= 0 && index < m_elements.Length)
        {
            UISprite sprite = m_elements[index];
            Transform trans = sprite.cachedTransform;
            trans.localPosition = pos;
            trans.localEulerAngles = new Vector3(0, 0, angle);
            sprite.spriteName = elementId;
            sprite.gameObject.SetActive(true);
            sprite.MakePixelPerfect();
        }
    }
    
    public void HideElement(int index)
    {
        if (index >= 0 && index < m_elements.Length)
        {
            m_elements[index].gameObject.SetActive(false);
        }
    }
    
    public UISprite GetElement(int index)
    {
        // Unlike the other element methods, the index is not checked, so an out-of-range index
        // throws IndexOutOfRangeException.
        return m_elements[index];
    }
    #endregion

    #region text handling
    private void SetTextWithContainers(string text)
    {
        // A separator goes before each token so splitting starts every token-led part with its
        // token; text that already contains the separator is split there too.
        string sep = "000000";

        string checkA = "{" + m_symbols[0].TextSymbol + "}";//"{!}";
        string checkB = "{" + m_symbols[1].TextSymbol + "}";//"{>}";
        text = text.Replace(checkA, sep + checkA);
        text = text.Replace(checkB, sep + checkB);
        string[] seperator = new string[] { sep };
        // Dropping empty parts keeps a leading token from using up a container: 'Open the menu {!}
        // Tap play' gives 'Open the menu ' and '{!} Tap play'.
        string[] parts = text.Split(seperator, System.StringSplitOptions.RemoveEmptyEntries);
        int partIndex = 0;
        ButtonContainer[] containers = _buttonContainers;
        int count = containers.Length;
        for (int i = 0; i < count; ++i)
        {
            ButtonContainer container = containers[i];
            // Parts fill containers in order; leftover containers are hidden, and parts beyond the
            // container count are not shown.
            string s = (partIndex < parts.Length) ? parts[partIndex].Trim() : null;
            ++partIndex;
            if (s == null)
            {
                container.gameObject.SetActive(false);
            }
            else
            {
                container.gameObject.SetActive(true);
                string sprite = null;
                Vector3 scale = new Vector3(0f, 0f, 1f);
                // A part led by a token loses every copy of it and gets that symbol's icon at a
                // fixed scale; otherwise the icon gets a null sprite and zero x/y scale.
                if (s.StartsWith(checkA))
                {
                    s = s.Replace(checkA, string.Empty);
                    sprite = m_symbols[0].SpriteName;// "tutorial_symbols_exclamation";
                    scale = new Vector3(7f, 32f, 1f);
                }
                else if (s.StartsWith(checkB))
                {
                    s = s.Replace(checkB, string.Empty);
                    sprite = m_symbols[1].SpriteName;// "tutorial_symbols_play";
                    scale = new Vector3(12f, 22f, 1f);
                }

                s = s.Trim();
                container.Icon.spriteName = sprite;
                container.Icon.transform.localScale = scale;
                // Width minus 40, less the side sprite's width when active: a 300-wide rect with
                // no sprite gives 260.
                float lineWidth = m_size.width - 60f + 20f;
                if (m_textSprite.gameObject.activeSelf)
                    lineWidth -= m_textSprite.transform.localScale.x;
                container.Label.lineWidth = Mathf.RoundToInt(lineWidth);
                container.Label.text = s;
                float labelHeight = GUIHelper.LabelHeight(container.Label);
                // When the measured height is no more than the label's y scale, a newline is
                // appended.
                if (labelHeight <= container.Label.transform.localScale.y)
                    container.Label.text = s + "\n";
            }
        }
    }

    private void SetText(string text)
    {
        if (_buttonContainers != null && _buttonContainers.Length > 0)
        {
            SetTextWithContainers(text);
        }
        else
        {
            ClearSymbols();
            // This marker, followed by a symbol's replacement character, marks an icon position in
            // the label text until it is stripped below.
            char cText = '⎜';
            foreach (Symbol s in m_symbols)
            {
                // The form with a trailing space goes first so that space is consumed with the
                // token.
                text = text.Replace("{" + s.TextSymbol + "} ", cText.ToString() + s.Replacement) // if it was in the text copy exactly!
                           .Replace("{" + s.TextSymbol + "}", cText.ToString() + s.Replacement);
            }

            m_text.text = text;
            // The processed text is read back because its line breaks, counted below, decide each
            // icon's line.
            text = m_text.processedText;
            //Repos the problem spot (either UILabel or UIAnchor)
            UIAnchor3d anchorReposer = m_text.GetComponent<UIAnchor3d>();
            if (anchorReposer != null)
            {
                anchorReposer.Update();
            }

            StringReader reader = new StringReader(text);
            int linePos = 0;
            while (reader.Peek() != -1)
            {
                char c = (char)(reader.Read());
                if (c == cText)
                {
                    // A marker as the last character reads -1 here, which matches no replacement,
                    // so no icon is added.
                    char replacement = (char)(reader.Read());
                    foreach (Symbol s in m_symbols)
                    {
                        if (s.Replacement == replacement)
                        {
                            AddSymbol(s.SpriteName, linePos);
                            break;
                        }
                    }
                }
                else if (c == '\n')
                {
                    linePos++;
                }
            }
            reader.Close();
            foreach (Symbol s in m_symbols)
            {
                text = text.Replace(cText.ToString() + s.Replacement, string.Empty);
            }

            m_text.text = text;
        }
    }

    private void AddSymbol(string sprite, int linePos)
    {
        // Icons persist until ClearSymbols, which SetText calls before adding a fresh set.
        GameObject go = new GameObject();
        go.layer = LayerMask.NameToLayer("GUI");
        Transform t = go.transform;
        UISprite symbolSprite = go.AddComponent<UISprite>();
        go.name = "Symbol:" + sprite;
        symbolSprite.pivot = UIWidget.Pivot.Top;

        t.parent = m_symbolRoot;
        Vector3 pos = Vector3.zero;
        pos += m_symbolOffset + new Vector3(0, -m_textHeight, 0) * linePos;
        t.localPosition = pos;
        t.localEulerAngles = Vector3.zero;
        symbolSprite.atlas = m_elements[0].atlas;
        symbolSprite.spriteName = sprite;
        symbolSprite.MakePixelPerfect();
        symbolSprite.type = UISprite.Type.Sliced;
        m_symbolSprites.Add(symbolSprite);
    }

    private void ClearSymbols()
    {
        foreach (UISprite s in m_symbolSprites)
        {
            GameObject.Destroy(s.gameObject);
        }
        m_symbolSprites.Clear();
    }
    #endregion

    public void BindElement(int index, Transform parent = null)
    {
        if (index >= 0 && index < m_elements.Length)
        {
            UISprite sprite = m_elements[index];
            if (parent == null)
            {
                sprite.cachedTransform.parent = transform;
            }
            else
            {
                sprite.cachedTransform.parent = parent;
            }
        }
    }


    public void AnimateTo(float start, float End)
    {
        // Snapping first makes the animation begin at start even when a worker is already running.
        SetAnimValue(start, transform);
        AnimateTo(End);
    }


    public void AnimateTo(float value)
    {
        m_animTarget = value;
        Debug.Log("AnimateTo:" + value);
        if (m_animRunning == false)
        {
            // StartCoroutine needs an active object, so a closed, deactivated display is
            // re-enabled first.
            gameObject.SetActive(true);
            StartCoroutine(AnimationWorker());
        }
    }

    private IEnumerator AnimationWorker()
    {
        m_animRunning = true;
        Transform trans = transform;
        while (m_animRunning)
        {
            // Frames with zero delta time, as while time is paused, make no progress.
            if (Time.deltaTime != 0)
            {
                float diff = m_animTarget - m_currentAnim;
                float sig = Mathf.Sign(diff);
                // With m_animTime 4 and a 0.02 s frame, the value moves 0.08 toward the target.
                float fillSpeed = sig * Time.deltaTime * m_animTime;
                // Progress is m_animTime per second, capped to [0,1]; a step that would pass the
                // target lands on it and ends the worker, so only a target outside [0,1] never ends.
                float filled = Mathf.Abs(diff) <= Mathf.Abs(fillSpeed) ? m_animTarget : Mathf.Clamp(m_currentAnim + fillSpeed, 0, 1);
                SetAnimValue(filled, trans);
                if (m_animTarget == m_currentAnim)
                {
                    m_animRunning = false;
                    break;
                }
            }
            yield return null;
        }
        // The panel is disabled after closing to 0, where its scale is tiny but not zero.
        if(m_currentAnim <= 0)
        {
            gameObject.SetActive(false);
        }
        m_animRunning = false;
    }

    private void SetAnimValue(float value, Transform trans)
    {
        // Zero maps to a tiny nonzero scale; other values scale m_openScale linearly, so 0.5 gives
        // half its x and y.
        if (value == 0)
        {
            trans.localScale = Vector3.one * 0.00001f;
        }
        else
        {
            Vector3 scale = m_openScale * value;
            scale.z = 1;
            trans.localScale = scale;
        }
        m_currentAnim = value;
    }

    /// <summary>
    /// Links a token written in braces in step text to its icon sprite and to the character that
    /// stands for it inside label text.
    /// </summary>
    private struct Symbol
    {
        public string TextSymbol;
        public string SpriteName;
        public char Replacement;

        public Symbol(string textSymbol, string spriteName, char replacement)
        {
            TextSymbol = textSymbol;
            SpriteName = spriteName;
            Replacement = replacement;
        }
    }
}
