/*
 * Places and fills the two flags that mark a saved session's progress along the detail view's
 * motif image. Initialize must run before ShowSaveGame because it caches the RectTransform used
 * for positioning. ShowSaveGame clamps the progress and passes it to the DetailView. It then sets
 * the flag at that fraction of the motif width and switches the text anchors to x = 1 past the
 * halfway point. HideSaveGame deactivates and clears the flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
	public class DetailViewSaveGameFlags : MonoBehaviour
	{
		[SerializeField]
		private Text _saveGameProgressText;

		[SerializeField]
		private Text _saveGameTimeText;

		[SerializeField]
		private RectTransform _motif;

		private RectTransform _rectTransform;

		public void Initialize()
		{
			_rectTransform = (transform as RectTransform);
		}

		public void ShowSaveGame(PuzzleContainer puzzleContainer)
		{
			// Gameobject to visible
			gameObject.SetActive(true);

			// Position the Flags at the edge of the motif
			float progress = puzzleContainer.Session.progress;
			// Clamping keeps the flag off the very edges: progress 0 becomes 0.05 and 1 becomes
			// 0.95.
			progress = Mathf.Clamp(progress, 0.05f, 0.95f);

			MainMenu.Instance.DetailView.SetProgress(progress);

			// The nudge comes after SetProgress, so only the flag position shifts: 0.95 becomes
			// 0.946 and 0.3 becomes 0.304.
			if (progress > 0.5f)
			{
				progress -= 0.004f;
			}
			else
			{
				progress += 0.004f;
			}

			RectTransform rectTransform = MainMenu.Instance.DetailView.MotifImage.rectTransform;
			// With a 500-wide motif and progress 0.304, the flag sits at x = 152.
			_rectTransform.anchoredPosition = new Vector2(progress * rectTransform.rect.width, 0f);

			float anchorX = 0f;
			bool isPastHalf = progress > 0.5f;
			if (isPastHalf)
			{
				anchorX = 1f;
			}

			// The progress text anchors at the top (y 1) and the time text at the bottom (y 0).
			// Both anchor left (x 0) up to the halfway point and right (x 1) beyond it.
			SetAnchor(_saveGameProgressText, anchorX, 1f);
			SetAnchor(_saveGameTimeText, anchorX, 0f);

			// Set texts into flags
			_saveGameProgressText.text = ScoreManager.GetPuzzleSessionProgress(puzzleContainer.Session);
			_saveGameTimeText.text = ScoreManager.GetPuzzleSessionTime(puzzleContainer.Session);
		}

		private void SetAnchor(Text text, float anchorX, float anchorY)
		{
			// The anchor is set on the text's parent, and zeroing anchoredPosition then puts that
			// parent exactly on the new anchor point.
			RectTransform rectTransform = text.rectTransform.parent as RectTransform;
			UIHelper.SetPivotAndAnchor(rectTransform, new Vector2(anchorX, anchorY));
			rectTransform.anchoredPosition = Vector2.zero;
		}

		public void HideSaveGame()
		{
			// Gameobject to invisible
			gameObject.SetActive(false);

			// Clear flag texts
			_saveGameProgressText.text = string.Empty;
			_saveGameTimeText.text = string.Empty;
			// 2 lies outside the 0.05–0.95 range that ShowSaveGame ever passes to SetProgress.
			MainMenu.Instance.DetailView.SetProgress(2f);
		}
	}
}
