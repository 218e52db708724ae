using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

namespace CydeRio
{	
	public class PuzzleRatingManager
	{
		private static PuzzleRatingManager _instance;
		
		// the rating files are saved to PuzzleRatings/ within persistence dir 
		public static string PATH_PUZZLE_RATINGS = "PuzzleRatings";
		
		private PuzzleRatingsContainer DictionaryPuzzleRatings = new PuzzleRatingsContainer();
		
		// this is mapping punch number to the number of seconds required to get 2 or 3 stars with a puzzle of that punch
		private static Dictionary<int,int[]> thresholdListForStarRating =  null;
		
		// singleton
		private PuzzleRatingManager()
		{
		}
		
		public static PuzzleRatingManager Instance
		{
		    get 
			{
		        if (_instance == null)
				{
		            _instance = new PuzzleRatingManager();
				}
				
		       	return _instance;
		    }
		}

		public string GetAccountID()
		{
#if UNITY_EDITOR
			return "Temp";
#endif
			string gameCenterID = PersistenceManager.Instance.GameCenterID;
			if (string.IsNullOrEmpty(gameCenterID))
			{
				return "Temp";
			}
			return gameCenterID;
		}
		
		// gets the pathname of the ratings file based on the account id.
		// any char can be used in the pathname that are valid path name chars on all the platforms
		// for now just use the account id to get the file path
		public string GetPersistencePath()
		{
			string account = GetAccountID();
			return GetPersistencePath(account);
		}
		
		public string GetPersistencePath(string account)
		{
			// full path string concatenated in persistencemanager methods
			return account + ".txt";
		}
		
		public void CopyRatingFileFromTempToGameCenter()
		{
			// full path
			string sourceFile = PersistenceManager.Instance.GetFilePath(PATH_PUZZLE_RATINGS, "Temp.txt");

			if (System.IO.File.Exists(sourceFile))
			{
				string loadedJson = System.IO.File.ReadAllText(sourceFile);
				string key = GetAccountID();
				MergeRatingsToAccount(loadedJson,key);
			}
		}
		
		public void MergeRatingsToAccount(string value,string key)
		{
			ProtoDataModel.PuzzlePunchRatings iCloudRatings = PersistenceManager.Instance.LoadObjectFromText<ProtoDataModel.PuzzlePunchRatings>(value);
			
			string accountPersitencePath = Instance.GetPersistencePath(key);
			PuzzleRatingsContainer gameCenterRatings = Load(accountPersitencePath);

			if(iCloudRatings!=null && iCloudRatings.Ratings != null)
			{
				foreach(ProtoDataModel.PuzzlePunchRating iCloudRating in iCloudRatings.Ratings)
				{
					if(iCloudRating.timeWithPuzzleTools.HasValue)
					{
						ProtoDataModel.PuzzlePunchRating rating = gameCenterRatings.SavePuzzlePunchRating(iCloudRating.puzzleID, iCloudRating.punch, iCloudRating.timeWithPuzzleTools.Value, true) ;
						if(rating.improvedTime){
							Debug.Log("CloudManager SyncFromICloud found improved time "+rating);
						}
					}
					if(iCloudRating.timeWithoutPuzzleTools.HasValue)
					{
						ProtoDataModel.PuzzlePunchRating rating = gameCenterRatings.SavePuzzlePunchRating(iCloudRating.puzzleID, iCloudRating.punch, iCloudRating.timeWithoutPuzzleTools.Value, false);
						if(rating.improvedTime){
							Debug.Log("CloudManager SyncFromICloud found improved time "+rating);
						}
					}
				}								
				gameCenterRatings.Save(PATH_PUZZLE_RATINGS,accountPersitencePath);
			}
			else
			{
				Debug.Log("CloudManager SyncFromICloud NO RATINGS FOR "+key);
			}
		}
		
		public void SyncRatingsToGameCenter()
		{
			if(MetricService.Instance.CheckUser())
			{
				string account = PuzzleRatingManager.Instance.GetAccountID();
				string accountPersitencePath = Instance.GetPersistencePath(account);
				PuzzleRatingsContainer puzzlerating =  Load(accountPersitencePath);
				
				ProtoDataModel.PuzzlePunchRatings allRatings = puzzlerating.GetAllRatings();
				
				foreach (ProtoDataModel.PuzzlePunchRating rating in allRatings.Ratings)
				{
					string lbPrefix = "Punsh"+rating.punch+".";
					ReportTime(lbPrefix,true,rating.timeWithPuzzleTools);
					ReportTime(lbPrefix,false,rating.timeWithoutPuzzleTools);
					if(rating.timeWithoutPuzzleTools.HasValue){
						foreach ( AchievementConfig achievement in MetricService.Instance.Achievements) {
							if ( achievement.AchievementId.Equals( ""+rating.punch + "Puzzle")) {							
								achievement.Progress = 1.0f;
							}
						}					
					}
				}
				
				// Send Total Score
				Track stars = MetricService.Instance.Tracker.GetTrack(MetricService.LEADERBOARD_STARS);
				int totalAmountOfStars  = puzzlerating.GetTotalAmountOfStars();
				stars.TrackValue(totalAmountOfStars);
				
				// send scores
				MetricService.Instance.SendLeaderboard();
				MetricService.Instance.SendAchievements();
			}
			else
			{
				MetricService.Instance.LoadedScores -= SyncRatingsToGameCenter;
				MetricService.Instance.LoadedScores += SyncRatingsToGameCenter;
			}
		}
		
		
		private void ReportTime(string leaderboardPrefix, bool withPuzzleTools, double? timeInSeconds){
			if(timeInSeconds.HasValue){
				Int64 timeInTicksCorrectAchievementsReadableVersion = Convert.ToInt64(timeInSeconds.Value  * 100.0);
				ReportTimeToLeaderboard(leaderboardPrefix+"TimeHelp",timeInTicksCorrectAchievementsReadableVersion);
				if(!withPuzzleTools){
					ReportTimeToLeaderboard(leaderboardPrefix+"TimeNormal",timeInTicksCorrectAchievementsReadableVersion);
				}
			}
		}
		
		private void ReportTimeToLeaderboard(string leaderboardID, long time)
		{					
			// convert time to the right unit (depending on platform)
			time = CydeRioGameNetworkManager.ConvertTimeToPlatformTimeUnit(time);
			
			Track track = MetricService.Instance.Tracker.GetTrack(leaderboardID);
			track.TrackValue(time);
		}
		
		public void Load()
		{
			string path = GetPersistencePath();
			DictionaryPuzzleRatings = Load(path);
		}
		
		public static PuzzleRatingsContainer Load(string path)
		{
			ProtoDataModel.PuzzlePunchRatings puzzlePunchRatings =  PersistenceManager.Instance.LoadObjectFromFile<ProtoDataModel.PuzzlePunchRatings>(PATH_PUZZLE_RATINGS, path);
			
			return Load(puzzlePunchRatings);
		}
		
		public static PuzzleRatingsContainer Load(ProtoDataModel.PuzzlePunchRatings ratings)
		{			
			if(ratings==null){
				ratings = new ProtoDataModel.PuzzlePunchRatings();
			}
			if(ratings.Ratings==null){
				ratings.Ratings = new List<ProtoDataModel.PuzzlePunchRating>();
			}
			
			// convert from a list of puzzle punch ratings to the 
			// PuzzleRatingsContainer - like a dictionary with all PuzzleRating for one puzzleid together
			PuzzleRatingsContainer puzzleRatingsContainer = new PuzzleRatingsContainer();
			foreach(ProtoDataModel.PuzzlePunchRating rating in ratings.Ratings)
			{
				PuzzleRating pr = null;
				if (puzzleRatingsContainer.ContainsKey(rating.puzzleID))
				{
					pr = puzzleRatingsContainer[rating.puzzleID]; 
				}
				else
				{
					pr = new PuzzleRating();
					puzzleRatingsContainer.Add(rating.puzzleID, pr);
				}
				
				pr.Ratings.Add(rating.punch, rating);
			}
			
			// now calculate stars for each puzzle
			foreach (PuzzleRating pr in puzzleRatingsContainer.Values)
			{
				// this is reset in for each save time so ok to reset here too
				pr.stars = 0;
				
				foreach (ProtoDataModel.PuzzlePunchRating ppr in pr.Ratings.Values)
				{
					PuzzleRatingManager.CalculateStars(ppr);
					
					pr.stars = pr.stars + ppr.stars;
				}				
			}
			
			return puzzleRatingsContainer;
		}
		
		public void Save()
		{
			DictionaryPuzzleRatings.Save(PATH_PUZZLE_RATINGS,GetPersistencePath());
		}
		
		public static int[] GetStarRatingThresholdForPunch(int punch)
		{
			if(thresholdListForStarRating==null)
			{
				thresholdListForStarRating = new Dictionary<int, int[]>();
				thresholdListForStarRating.Add(20 ,new int[]{180,90});
				thresholdListForStarRating.Add(40 ,new int[]{480,240});
				thresholdListForStarRating.Add(60 ,new int[]{900,480});
				thresholdListForStarRating.Add(100,new int[]{2100,900});
				thresholdListForStarRating.Add(150,new int[]{5400,1800});
				thresholdListForStarRating.Add(200,new int[]{9000,3600});
				thresholdListForStarRating.Add(300,new int[]{18000,7200});
				thresholdListForStarRating.Add(400,new int[]{28800,9000});
				thresholdListForStarRating.Add(500,new int[]{36000,12600});
			}
	
			if(thresholdListForStarRating.ContainsKey(punch))
			{
				return thresholdListForStarRating[punch];
			}
			else
			{
				Debug.LogError("GetThresholdForPunch for unknown punch ="+punch);
				return new int[] {2,1};			
			}
		}
		
		public int GetTotalAmountOfStars()
		{
			return DictionaryPuzzleRatings.GetTotalAmountOfStars();
		}
		
		// sets the number of stars you have got for this PuzzlePunchRating
		public static void CalculateStars(ProtoDataModel.PuzzlePunchRating rating)
		{
			int[] starThresholds = GetStarRatingThresholdForPunch(rating.punch);
			
			int thresholdGenerally = starThresholds[0];
			int thresholdSpecial = starThresholds[1];
			
			if(rating.time < thresholdSpecial)
			{
				rating.stars = 3;
			}
			else if(rating.time < thresholdGenerally)
			{
				rating.stars = 2;
			}
			else
			{
				// total time more than the threshold points for a 1 star rating, dang
				rating.stars = 1;
			}
		}
		
		public PuzzleRating GetRatingForPuzzle(string puzzleID)
		{
			return DictionaryPuzzleRatings.GetRatingForPuzzle(puzzleID);
		}
		
		public int GetStarsForPuzzle(string puzzleID)
		{
			return DictionaryPuzzleRatings.GetStarsForPuzzle(puzzleID);
		}
		
		public ProtoDataModel.PuzzlePunchRating GetPunchRatingForPuzzleAndPunch(string puzzleID, int punch)
		{
			return DictionaryPuzzleRatings.GetPunchRatingForPuzzleAndPunch(puzzleID,punch);
		}
		
		public ProtoDataModel.PuzzlePunchRating SavePuzzlePunchRating(string puzzleID, int punch, double time, bool usedHelp, bool save = true)
		{
			ProtoDataModel.PuzzlePunchRating rating = DictionaryPuzzleRatings.SavePuzzlePunchRating(puzzleID, punch, time, usedHelp);
			
			if(save)
			{
				Save();
			}
			
			return rating;	
		}
		
		// this is just for timing
		public void BenchmarkLoadingRatings()
		{
			DateTime before = System.DateTime.Now;
			
			Debug.Log("PuzzleRatingManager BenchmarkLoadingRatings - started");
			
			Instance.Load();
			
			Debug.Log("PuzzleRatingManager BenchmarkLoadingRatings - DONE in "+System.DateTime.Now.Subtract(before).TotalSeconds);
			
		}
		
		// this is just for timing
		public void BenchmarkSavingRatings()
		{
			DateTime before = System.DateTime.Now;
			
			Debug.Log("PuzzleRatingManager BenchmarkSavingRatings - start");
			
			for (int i=0; i<300; i++)
			{
				string fakeid = "FakePuzzleID_"+i;
				bool save = false;
				Instance.SavePuzzlePunchRating(fakeid, 20, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 40, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 60, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 100, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 150, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 200, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 300, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 400, 666, true, save);
				Instance.SavePuzzlePunchRating(fakeid, 500, 666, true, save);
			}
			
			Instance.Save();
			
			Debug.Log("PuzzleRatingManager BenchmarkSavingRatings - DONE in "+System.DateTime.Now.Subtract(before).TotalSeconds);
			
		}
		
	}
	
}
