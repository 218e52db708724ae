using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
	public class DetailViewDescriptionView : MonoBehaviour
	{
		[SerializeField]
		private Text _puzzleNameDescription;

		[SerializeField]
		private Text _puzzleNameValue;

		[SerializeField]
		private Text _highscoreDescription;

		[SerializeField]
		private Text _highscoreValue;

		[SerializeField]
		private Text _copyright;

		[SerializeField]
		private Image _filledStarImage1;

		[SerializeField]
		private Image _filledStarImage2;

		[SerializeField]
		private Image _filledStarImage3;

		public void ShowPuzzle(PuzzleContainer puzzleContainer, string punch, bool animated = false)
		{
			_puzzleNameValue.text = puzzleContainer.LocalizedName;
			_copyright.text = puzzleContainer.PuzzleMessage.copyright;
			UpdateHighscoreAndStarsForPunch(puzzleContainer, punch, animated);
		}

		public void UpdateHighscoreAndStarsForPunch(PuzzleContainer puzzleContainer, string punch, bool animated)
		{
			ProtoDataModel.PuzzlePunchRating puzzlePunchRating = null;
			// When the user does not own the puzzle, ShowStars is skipped, so the star images keep
			// whatever alpha an earlier call gave them, while the highscore labels are hidden.
			bool ownsPuzzle = puzzleContainer.DoesUserOwnPuzzle();
			if (ownsPuzzle)
			{
				if (puzzleContainer.Rating != null)
				{
					// puzzlePunchRating stays null when Rating is null, and ShowStar then treats
					// it as zero stars.
					puzzlePunchRating = puzzleContainer.Rating.GetPuzzlePunchRatingForPunch(punch);
				}
				ShowStars(puzzlePunchRating, animated);
			}
			ShowHighscore(puzzlePunchRating, ownsPuzzle, animated);
		}

		private void ShowStars(ProtoDataModel.PuzzlePunchRating rating, bool animated)
		{
			// Star n is filled when rating.stars >= n, so a 2-star rating gives alphas 1, 1 and 0.
			ShowStar(_filledStarImage1, rating, 1, animated);
			ShowStar(_filledStarImage2, rating, 2, animated);
			ShowStar(_filledStarImage3, rating, 3, animated);
		}

		private void ShowStar(Image filledStarImage, ProtoDataModel.PuzzlePunchRating rating, int minimumStars, bool animated)
		{
			float alpha = 0f;
			bool hasStar = rating != null && rating.stars >= minimumStars;
			if (hasStar)
			{
				alpha = 1f;
			}

			// Cancelling first stops a fade still running from an earlier call from overwriting
			// the new alpha, on both the animated and the direct path.
			LeanTween.cancel(filledStarImage.gameObject);
			if (animated)
			{
				LeanTween.alpha(filledStarImage.rectTransform, alpha, 0.3f);
			}
			else
			{
				filledStarImage.color = ColorHelper.CreateWhite(alpha);
			}
		}

		private void ShowHighscore(ProtoDataModel.PuzzlePunchRating rating, bool showHighscore, bool animated)
		{
			// Both highscore labels are toggled together by ownership; rating may be null here,
			// and turning it into text is left to ScoreManager.
			GameObjectHelper.EnableGameObject(_highscoreDescription.gameObject, showHighscore);
			GameObjectHelper.EnableGameObject(_highscoreValue.gameObject, showHighscore);
			if (showHighscore)
			{
				string highscore = ScoreManager.ConvertPuzzlePunchRatingToString(rating);
				UIHelper.CrossFadeText(_highscoreValue, highscore, animated);
			}
		}
	}
}
