/*
 * Formats puzzle session values and best times as display strings, adding localized labels to the
 * best-time lines.
 */
using System;
using ProtoDataModel;

namespace CydeRio
{
	public static class ScoreManager
	{
		public static string GetPuzzleSessionTime(PuzzleSession session)
		{
			// Fractional seconds are truncated, so 3725.9 gives "01:02:05".
			return new TimeSpan(0, 0, (int)session.time).ToString();
		}

		public static string GetPuzzleSessionProgress(PuzzleSession session)
		{
			// Also truncates: a progress of 0.456 becomes "45%".
			int percent = (int)(session.progress * 100f);
			return string.Empty + percent + "%";
		}

		public static string ConvertPuzzlePunchRatingToString(PuzzlePunchRating rating)
		{
			string text = string.Empty;

			if(rating != null)
			{
				// Each time that is present adds one labelled line, with a newline after the
				// with-tools line. With neither time, the not-solved text is returned.
				if(rating.timeWithPuzzleTools != null)
				{
					text += GetTimeDescriptionFromSeconds(rating.timeWithPuzzleTools.Value, "stars_highscore_type_with_puzzle_tools");
					text += "\n";
				}

				if(rating.timeWithoutPuzzleTools != null)
				{
					text += GetTimeDescriptionFromSeconds(rating.timeWithoutPuzzleTools.Value, "stars_highscore_type_without_puzzle_tools");
				}
			}

			if(string.IsNullOrEmpty(text))
			{
				return InternationalizationManager.GetString("stars_puzzle_not_solved_so_far");
			}

			return text;
		}

		public static string GetTimeDescriptionFromSeconds(double seconds, string suffixKey)
		{
			string suffix = " (" + InternationalizationManager.GetString(suffixKey) + ")";
			var timeSpan = TimeSpan.FromSeconds(seconds);
			return ConvertTimeSpanToStringWithMilliseconds(string.Empty, timeSpan, suffix);
		}

		public static string ConvertTimeSpanToString(string prefix, TimeSpan time, string suffix)
		{
			// Days are not shown, so 90000 seconds prints as "01:00:00".
			return string.Format("{0}{1:D2}:{2:D2}:{3:D2}{4}", new object[]
			{
				prefix,
				time.Hours,
				time.Minutes,
				time.Seconds,
				suffix
			});
		}

		public static string ConvertTimeSpanToStringWithMilliseconds(string prefix, TimeSpan time, string suffix)
		{
			// Example: 62.5 seconds gives "00:01:02,500", with the milliseconds after a comma.
			return string.Format("{0}{1:D2}:{2:D2}:{3:D2},{4:D3}{5}", new object[]
			{
				prefix,
				time.Hours,
				time.Minutes,
				time.Seconds,
				time.Milliseconds,
				suffix
			});
		}
	}
}
