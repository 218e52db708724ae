/*
 * Stores each player's results per puzzle and per punch, and flattens them into a list for saving
 * and syncing. The container maps puzzle IDs to PuzzleRating entries, and each entry maps punch
 * numbers to PuzzlePunchRating records. When a time is saved, the best time with tools and the
 * best time without tools are kept separately, and the stars are recalculated after every change.
 */
using System.Collections.Generic;

using ProtoDataModel;

namespace CydeRio {
	/// <summary>
	/// Data Class for the Ratings of one Puzzle
	/// </summary>
	public class PuzzleRating {

		/// <summary>
		/// Rating with stars
		/// </summary>
		public int stars;

		/// <summary>
		/// Container of Puzzle Punches with Times
		/// </summary>
		public Dictionary<int, PuzzlePunchRating> Ratings = new Dictionary<int, PuzzlePunchRating>();

		public PuzzleRating() {
		}

		public PuzzlePunchRating GetPuzzlePunchRatingForPunch(string punchAsString) {
			// int.Parse throws if the text is not a whole number.
			var punch = int.Parse(punchAsString);

			PuzzlePunchRating rating = null;
			// A missing punch leaves rating null, so callers get null rather than an exception.
			Ratings.TryGetValue(punch, out rating);

			return rating;
		}

	}

	/// <summary>
	/// Container Class for Puzzle Ratings
	/// </summary>
	public class PuzzleRatingsContainer : Dictionary<string, PuzzleRating> {

		public PuzzleRatingsContainer() : base() {
		}

		public PuzzleRating GetRatingForPuzzle(string puzzleID) {
			PuzzleRating puzzleRating = null;
			if (TryGetValue(puzzleID, out puzzleRating))
				return puzzleRating;
			return null;
		}

		public int GetStarsForPuzzle(string puzzleID) {
			PuzzleRating puzzleRating = GetRatingForPuzzle(puzzleID);

			if (puzzleRating != null) {
				return puzzleRating.stars;
			}
			// A puzzle that has never been rated counts as zero stars.
			return 0;
		}

		public PuzzlePunchRating GetPunchRatingForPuzzleAndPunch(string puzzleID, int punch) {

			PuzzleRating puzzleRating = GetRatingForPuzzle(puzzleID);
			if (puzzleRating != null) {
				PuzzlePunchRating puzzlePunchRating = null;
				if (puzzleRating.Ratings.TryGetValue(punch, out puzzlePunchRating)) {
					return puzzlePunchRating;
				}
			}
			return null;
		}

		public PuzzlePunchRatings GetAllRatings() {
			PuzzlePunchRatings result = new PuzzlePunchRatings();

			result.Ratings = new List<PuzzlePunchRating>();

			// The list holds the same record objects as the dictionaries, not copies, in
			// dictionary order.
			foreach (PuzzleRating rating in Values) {
				foreach (PuzzlePunchRating punchRating in rating.Ratings.Values) {
					result.Ratings.Add(punchRating);
				}
			}
			return (result);
		}

		public int GetTotalAmountOfStars() {
			int result = 0;

			foreach (PuzzleRating rating in Values) {
				foreach (PuzzlePunchRating punchRating in rating.Ratings.Values) {
					// The total adds up the stars on each punch record; the puzzle-level stars
					// field is not counted.
					result += punchRating.stars;
				}
			}

			return result;
		}

		public PuzzlePunchRating SavePuzzlePunchRating(string puzzleID, int punch, double time, bool usedHelp) {
			
			PuzzlePunchRating punchRating = GetPunchRatingForPuzzleAndPunch(puzzleID, punch);

			if (punchRating != null) {
				if (usedHelp) {
					// A new time replaces the stored one only if it is lower or nothing is stored
					// yet. For example, with a stored 30.5 a time of 28.0 is kept and a time of
					// 31.0 is ignored.
					if (!punchRating.timeWithPuzzleTools.HasValue || time < punchRating.timeWithPuzzleTools) {
						// improvedTime is only ever set to true in this method; it is never
						// cleared here.
						punchRating.improvedTime = true;
						punchRating.timeWithPuzzleTools = time;
					}
				} else {
					if (!punchRating.timeWithoutPuzzleTools.HasValue || time < punchRating.timeWithoutPuzzleTools) {
						punchRating.improvedTime = true;
						punchRating.timeWithoutPuzzleTools = time;
					}
				}

				// Stars are recalculated even when neither time improved.
				PuzzleRatingManager.CalculateStars(punchRating);
			} else {
				punchRating = new PuzzlePunchRating();
				punchRating.puzzleID = puzzleID;
				punchRating.punch = punch;
				punchRating.improvedTime = true;

				if (usedHelp) {
					punchRating.timeWithPuzzleTools = time;
				} else { 
					punchRating.timeWithoutPuzzleTools = time;
				}
				// The stars are calculated before the record is added to the container.
				PuzzleRatingManager.CalculateStars(punchRating);

				PuzzleRating puzzleRating = GetRatingForPuzzle(puzzleID);
				if (puzzleRating == null) {
					puzzleRating = new PuzzleRating();

					puzzleRating.Ratings.Add(punchRating.punch, punchRating);

					this.Add(puzzleID, puzzleRating);
				} else {
					// The indexer overwrites any existing record for this punch, where Add would
					// throw on a duplicate key.
					puzzleRating.Ratings[punchRating.punch] = punchRating;
				}
			}
			return punchRating;
		}

		public void Save(string folder, string filename) {

			PuzzlePunchRatings result = GetAllRatings();

			// Only the flattened punch list is written, so puzzle-level stars are not part of the
			// saved file.
			PersistenceManager.Instance.SaveObjectToFile (folder, filename, result);
		}


	}

}
