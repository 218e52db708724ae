/*
 * A yes/no dialog that registers itself as the shared message box if none is set yet, and starts
 * hidden. ShowMessage fills the labels, picks button sprites from the option flags, moves the
 * buttons by text height and shows the box. A button press goes through OnResult, which may swap
 * the answer, hides the box, then runs the stored callback.
 */
using System;
using UnityEngine;
using SolbeVan.Fenvitia.Helpa.Helpers;

public class UIMessageBox : MonoBehaviour
{
	[SerializeField]
	UILabel m_text;
	[SerializeField]
	UILabel m_yesLable;
	[SerializeField]
	GameObject m_yesButton;
	[SerializeField]
	UISprite m_yesBackground;
	[SerializeField]
	UILabel m_noLabel;
	[SerializeField]
	GameObject m_noButton;
	[SerializeField]
	UISprite m_noBackground;

    [SerializeField]
    UIFont _fontPhone;

	Action<Result> m_callback;
	DisplayOption m_options;

	string SPRITE_YES = "button_border_lightblue";
	string SPRITE_NO = "button_border_red";
	string SPRITE_NEUTRAL = "button_border_deepblue";

	private const float BUTTON_POSITION_OFFSET_DEFAULT = 80f;
	private const float BUTTON_POSITION_OFFSET_BIG = 50f;
	private const float BUTTON_POSITION_OFFSET_PHONE = 30f;

	public enum Result
	{
		No,
		Yes
	}

	/// <summary>
	/// Flags combine; for example ColorizeYes | InvertResult (value 5) colors the yes button and
	/// reports a yes press as No.
	/// </summary>
	[FlagsAttribute]
	public enum DisplayOption
	{
		None = 0,
		ColorizeYes = 1 << 0,
		ColorizeNo = 1 << 1,
		InvertResult = 1<<2
	}

	public bool Open
	{
		get { return gameObject.activeSelf; }
	}

	private void Awake()
	{
		// Only the first box to wake becomes the shared one; any later box is not registered.
		if (Services.MessageBox == null)
		{
			Services.MessageBox = this;
		}

		transform.localPosition = new Vector3(0, 0, -450);

        if (HardwareHelper.IsPhone)
        {
            m_text.font = _fontPhone;
            GUIHelper.SetFontSize(m_text, 24);
            GUIHelper.SetLocalPositionY(m_text, 25);
        }
		
	}

	void Start()
	{
		Hide();
	}

	public void ShowMessage(string text, DisplayOption option, Action<Result> callback)
	{
		ShowMessage(text, InternationalizationManager.GetString("common_yes"), InternationalizationManager.GetString("common_no"), option, callback);
	}

	public void ShowMessage(string text, string yesLable, string noLable, DisplayOption option, Action<Result> callback)
	{
		// The text must not be null, since Trim is called on it.
		text = text.Trim();

		m_text.text = text;
		m_callback = callback;

		m_yesLable.text = yesLable;
		m_noLabel.text = noLable;

		m_yesBackground.spriteName = (option & DisplayOption.ColorizeYes) == DisplayOption.ColorizeYes ? SPRITE_YES : SPRITE_NEUTRAL;
		m_noBackground.spriteName = (option & DisplayOption.ColorizeNo) == DisplayOption.ColorizeNo ? SPRITE_NO : SPRITE_NEUTRAL;

		m_options = option;


		// Buttons sit 80 below the center by default. If the label's relative height is above 3,
		// they sit 50 below, or 30 below on a phone; a height of 4 on a non-phone gives -50.
		float y_offset = BUTTON_POSITION_OFFSET_DEFAULT;
        if (m_text.relativeSize.y > 3f)
        {
			if (HardwareHelper.IsPhone)
			{
				y_offset = BUTTON_POSITION_OFFSET_PHONE;
			}
			else
			{
				y_offset = BUTTON_POSITION_OFFSET_BIG;
			}	
			
        }

		GUIHelper.SetLocalPositionY(m_yesButton, -y_offset);
		GUIHelper.SetLocalPositionY(m_noButton, -y_offset);

		Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void OnYes()
	{
		OnResult(Result.Yes);
	}

	void OnNo()
	{
		OnResult(Result.No);
	}
	void OnResult(Result res)
	{
		if ((m_options & DisplayOption.InvertResult) == DisplayOption.InvertResult)
		{
			if (res == Result.Yes)
				res = Result.No;
			else if (res == Result.No)
				res = Result.Yes;
		}

		// Hiding comes before the callback, so a callback that calls ShowMessage opens the box
		// again and it stays open.
		Hide();

		if (m_callback != null)
		{
			// The callback is cleared before it runs, so each ShowMessage call reports at most one
			// answer, and a message the callback shows keeps its own callback.
			Action<Result> callback = m_callback;
			m_callback = null;
			callback(res);
		}
	}
}
