/*
 * Defines the game's leaderboards and achievements and connects them to a single shared Tracker,
 * and on a change of signed-in user it reloads that user's saved progress from Google Play Games.
 * A lazily created singleton builds the whole configuration in its constructor: tracks,
 * leaderboard configs and achievement configs, with each config bound to the same tracker.
 * SendLeaderboard and SendAchievements check the user through CheckUser before pushing anything.
 * When the user has changed, the tracker is reset and a chain of ProgressLoader jobs fetches
 * scores one leaderboard at a time. The last job calls EndLoadScores, which marks every
 * leaderboard as sent and fires LoadedScores once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using SolbeVan.Fenvitia.GameNetwork;
using Prime31;
using SolbeVan.Fenvitia.Helpa.Helpers;
using CydeRio;

// P31 Implementation

public class MetricService
{
    /// <summary>
    /// Fetches one leaderboard's scores from Google Play Games and writes the local player's value
    /// into one tracker track. Loaders run one after another: each job starts the next one when its
    /// own load finishes.
    /// </summary>
    public class ProgressLoader
    {
        private ILeaderboard m_leaderboard;
        private string m_objectId;
        private string m_trackerId;
        private TrackType m_type;
        private Tracker m_tracker;
        private string leaderboardID;

        /// <summary>
        /// Stack shared by every loader of one reload. The constructor pushes onto it and
        /// StartNextJob pops from it.
        /// </summary>
        Stack<ProgressLoader> m_jobs;
        public ProgressLoader(string leaderboardId, string objectId, string trackerId, TrackType type, Tracker tracker, Stack<ProgressLoader> jobs)
        {
            m_tracker = tracker;
            m_objectId = objectId;
            m_trackerId = trackerId;
            m_type = type;
            leaderboardID = leaderboardId;

            m_jobs = jobs;
            // Pushing in the constructor means that creating a loader queues it. The caller only
            // has to pop and start the first one.
            m_jobs.Push(this);
        }

        public void Start()
        {
            // The GPG events are static and shared by all loaders. Only one loader is subscribed
            // at a time, because each unsubscribes before it starts the next.
            GPGManager.loadScoresSucceededEvent += OnLoadedScoreFromGoogle;
            GPGManager.loadScoresFailedEvent += OnLoadScoreFailedFromGoogle;
            PlayGameServices.loadScoresForLeaderboard(leaderboardID, GPGLeaderboardTimeScope.AllTime, true, true);
        }

        void OnLoadedScoreFromGoogle(List<GPGScore> scores)
        {
            // Every entry whose playerId matches the current user updates the track, so if there
            // are several matches the last one wins. If nothing matches, the track keeps the value
            // it had after the tracker was reset.
            foreach (var score in scores)
            {
                if (!string.IsNullOrEmpty(score.playerId) && score.playerId.Equals(GameNetworkManager.GetUserID()))
                {
                    UpdateTracker(score.value);
                }
            }

            // Unsubscribing must happen before StartNextJob. Otherwise the next loader's result
            // would also reach this loader and overwrite this track with another leaderboard's
            // score.
            RemoveEvents();

            StartNextJob();
        }

        void OnLoadScoreFailedFromGoogle(string leaderboardId, string error)
        {
            Debug.Log("GPGManager.loadScoresFailedEvent " + leaderboardId + " " + error);
            // A failed load still moves the chain on, so one failing leaderboard does not stall
            // the remaining jobs or the final EndLoadScores.
            RemoveEvents();
            StartNextJob();
        }

        void RemoveEvents()
        {
            GPGManager.loadScoresSucceededEvent -= OnLoadedScoreFromGoogle;
            GPGManager.loadScoresFailedEvent -= OnLoadScoreFailedFromGoogle;
        }

        private void OnResult(bool result)
        {
            if (result)
            {
                long? scoreValue=null;
                IScore lastScore = m_leaderboard.localUserScore;
                IScore[] scores = m_leaderboard.scores;
                if (lastScore == null && scores != null && scores.Length > 0)
                {
                    foreach (var score in scores)
                    {
                        if (score.userID == Social.localUser.id && (lastScore == null || lastScore.rank > score.rank))
                            lastScore = score;
                    }
                }
                if(lastScore!=null)
                    scoreValue = lastScore.value;
                UpdateTracker(scoreValue);
            }

            StartNextJob();
        }
        /// <summary>
        /// A value sets the track through SetupTrack, using this loader's prefix, tracker id and
        /// type. Null resets the whole shared tracker, not just this track.
        /// </summary>
        private void UpdateTracker(long? scoreValue)
        {
            if (scoreValue.HasValue)
            {
                m_tracker.SetupTrack(m_objectId, m_trackerId, m_type, scoreValue.Value);
            }
            else
            { 
                m_tracker.Reset();
            }
        }

        /// <summary>
        /// Once the stack is empty, the reload is finished and the singleton's EndLoadScores runs.
        /// </summary>
        private void StartNextJob()
        {
            if (m_jobs.Count > 0)
                m_jobs.Pop().Start();
            else
                Instance.EndLoadScores();
        }
    }

    /// <summary>
    /// One-shot listeners for the end of a progress reload. EndLoadScores clears them after
    /// invoking them, so callers must subscribe again before each reload.
    /// </summary>
    public event Action LoadedScores;

    public void EndLoadScores()
    {
        foreach (LeaderboardConfig leaderboardconfig in m_leaderboards)
        {
            // Records the freshly loaded values as already sent, so that loaded scores are not
            // treated as new.
            leaderboardconfig.SetCurrentAsLastSend();
        }

        if (LoadedScores != null)
        {
            LoadedScores();
            LoadedScores = null;
        }
    }
    #region Constructors
    static MetricService _instance = null;
    private Tracker m_tracker;

    /// <summary>
    /// Puzzle sizes. Each entry becomes the prefix "Punsh" + entry and also serves as the punch
    /// suffix of the IDs.
    /// </summary>
    static readonly string[] PUNSH_LIST = { "20", "40", "60", "100", "150", "200", "300", "400", "500" };

    /// <summary>
    /// Speed achievement targets, matched to PUNSH_LIST by index. For example, "20" gets 9000 and
    /// "500" gets 720000. Both arrays must keep the same length (nine), or the constructor's
    /// indexing will go out of range.
    /// </summary>
    static readonly long[] TARGET_TIME = { 9000, 12000, 18000, 36000, 96000, 180000, 300000, 540000, 720000 };

    private const string LEADERBOARD_EXPERIENCE = "Experience";

    private const string TRACKER_COMPLETED = "Completed";
    private const string TRACKER_COMPLETED_HELP = "CompletedHelp";
    private const string TRACKER_TIME_NORMAL = "TimeNormal";
    private const string TRACKER_TIME_HELP = "TimeHelp";

    /// <summary>
    /// Created on first access. The loaders end their chain through this instance, so the singleton
    /// should be the object that starts reloads.
    /// </summary>
    public static MetricService Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MetricService();
            }

            return _instance;
        }
    }

    private List<LeaderboardConfig> m_leaderboards = new List<LeaderboardConfig>();
    private List<AchievementConfig> m_achievements = new List<AchievementConfig>();

    public MetricService()
    {
        m_tracker = new Tracker();
        
        m_tracker.SetupTrack(string.Empty, "PieceFused", TrackType.Incriment, 0);
        // The Experience leaderboard reports the PieceFused count, which has an empty prefix.
        LeaderboardConfig leaderboard = new LeaderboardConfig(GetLeaderboardID(LEADERBOARD_EXPERIENCE), string.Empty, "PieceFused");
        leaderboard.Bind(m_tracker);
        m_leaderboards.Add(leaderboard);

        // The Stars track uses Biggest, and both the Stars leaderboard and the two star
        // achievements read from it.
        m_tracker.SetupTrack(string.Empty, LEADERBOARD_STARS, TrackType.Biggest, 0);
        leaderboard = new LeaderboardConfig(GetLeaderboardID(LEADERBOARD_STARS), string.Empty, LEADERBOARD_STARS);
        leaderboard.Bind(m_tracker);
        m_leaderboards.Add(leaderboard);

        // Each achievement is bound to the shared tracker, and its rule names a prefix, a track
        // and a threshold. Here the rule is the Stars track with a threshold of 50.
        var achievement = new AchievementConfig(MetricService.GetAchievementID("50Stars"));
        achievement.Bind(m_tracker);
        achievement.SetRule(string.Empty, LEADERBOARD_STARS, 50);
        m_achievements.Add(achievement);

        achievement = new AchievementConfig(MetricService.GetAchievementID("250Stars"));
        achievement.Bind(m_tracker);
        achievement.SetRule(string.Empty, LEADERBOARD_STARS, 250);
        m_achievements.Add(achievement);

        // Start, plus the per-puzzle Puzzle and Speed achievements, are built with a second
        // argument of false, while the star and piece achievements use the one-argument form.
        achievement = new AchievementConfig(MetricService.GetAchievementID("Start"), false);
        achievement.Bind(m_tracker);
        achievement.SetRule(string.Empty, "PieceFused", 1);
        m_achievements.Add(achievement);

        achievement = new AchievementConfig(MetricService.GetAchievementID("11111Pieces"));
        achievement.Bind(m_tracker);
        achievement.SetRule(string.Empty, "PieceFused", 11111);
        m_achievements.Add(achievement);

        achievement = new AchievementConfig(MetricService.GetAchievementID("111111Pieces"));
        achievement.Bind(m_tracker);
        achievement.SetRule(string.Empty, "PieceFused", 111111);
        m_achievements.Add(achievement);
        
        int idx = 0;
        foreach(var punsh in PUNSH_LIST)
        {
            // Each size adds four tracks, three leaderboards and two achievements. With nine sizes
            // that comes to 29 leaderboards and 23 achievements overall.
            var prefix = "Punsh" + punsh;
            m_tracker.SetupTrack(prefix, TRACKER_COMPLETED, TrackType.Incriment, 0);
            m_tracker.SetupTrack(prefix, TRACKER_COMPLETED_HELP, TrackType.Incriment, 0);
            // The time tracks use Smallest and start at Int64.MaxValue, the largest long, so any
            // real recorded time is lower than the starting value.
            m_tracker.SetupTrack(prefix, TRACKER_TIME_NORMAL, TrackType.Smallest, Int64.MaxValue);
            m_tracker.SetupTrack(prefix, TRACKER_TIME_HELP, TrackType.Smallest, Int64.MaxValue);

            // Punsh leaderboards

            leaderboard = new LeaderboardConfig(GetLeaderboardID("Puzzles", punsh), prefix, TRACKER_COMPLETED_HELP);
            leaderboard.Bind(m_tracker);
            m_leaderboards.Add(leaderboard);

            leaderboard = new LeaderboardConfig(GetLeaderboardID("Clean", punsh), prefix, TRACKER_TIME_NORMAL);
            leaderboard.Bind(m_tracker);
            m_leaderboards.Add(leaderboard);

            // Leaderboard bindings per size: Puzzles reads CompletedHelp, Clean reads TimeNormal,
            // and Speed reads TimeHelp.
            leaderboard = new LeaderboardConfig(GetLeaderboardID("Speed", punsh), prefix, TRACKER_TIME_HELP);
            leaderboard.Bind(m_tracker);
            m_leaderboards.Add(leaderboard);

            // Punsh Achievements

            achievement = new AchievementConfig(MetricService.GetAchievementID("Puzzle", punsh), false);
            achievement.Bind(m_tracker);
            achievement.SetRule(prefix, TRACKER_COMPLETED, 1);
            m_achievements.Add(achievement);

            // The Speed achievement compares the TimeHelp track with that size's TARGET_TIME
            // entry, after it is converted by ConvertTimeToPlatformTimeUnit.
            achievement = new AchievementConfig(MetricService.GetAchievementID("Speed", punsh), false);
            achievement.Bind(m_tracker);
            achievement.SetRule(prefix, TRACKER_TIME_HELP, CydeRioGameNetworkManager.ConvertTimeToPlatformTimeUnit(TARGET_TIME[idx]));
            m_achievements.Add(achievement);

            ++idx;
            
        }
    }
    #endregion

    public Tracker Tracker { get { return m_tracker; } }

    public IEnumerable<LeaderboardConfig> Leaderboards { get { return m_leaderboards; } }

    public IEnumerable<AchievementConfig> Achievements { get { return m_achievements; } }

    /// <summary>
    /// On Google Play, five fixed names map directly and every other name goes to
    /// GetGooglePlayAchievementID. Elsewhere the ID is punch followed by id, so ("Speed", "20")
    /// gives "20Speed" and "Start" gives "Start".
    /// </summary>
    public static string GetAchievementID(string id, string punch = "")
    {
        if (HardwareHelper.IsGooglePlay)
        {
            switch (id)
            {
                case "50Stars":
                    return "YOUR_ACHIEVEMENT_ID_50_STARS";
                case "250Stars":
                    return "YOUR_ACHIEVEMENT_ID_250_STARS";
                case "Start":
                    return "YOUR_ACHIEVEMENT_ID_START";
                case "11111Pieces":
                    return "YOUR_ACHIEVEMENT_ID_11111_PIECES";
                case "111111Pieces":
                    return "YOUR_ACHIEVEMENT_ID_111111_PIECES";
                case "MissingPiece":
                    return "YOUR_ACHIEVEMENT_ID_MISSING_PIECE";
            }
            return GetGooglePlayAchievementID(id, punch);
        }
        else
        {
            return punch + id;
        }

    }


    public static string LEADERBOARD_STARS = "Stars";

    /// <summary>
    /// Off Google Play, the type comes before the punch, so ("Clean", "60") gives "Clean60". Note
    /// that the order is reversed compared with achievement IDs.
    /// </summary>
    public static string GetLeaderboardID(string type, string punch ="")
    {
        if (HardwareHelper.IsGooglePlay)
        {
            return GetGooglePlayLeaderboardID(type, punch);
        }
        return type + punch;
    }

    private static string GetGooglePlayLeaderboardID(string type, string punch)
    {
        if (LEADERBOARD_EXPERIENCE.Equals(type))
        {
            return "YOUR_LEADERBOARD_ID_EXPERIENCE";
        }
        else if (LEADERBOARD_STARS.Equals(type))
        {
            return "YOUR_LEADERBOARD_ID_STARS";
        }
        else if ("Speed".Equals(type))
        {
            switch (punch)
            {
                case "20":
                    return "YOUR_LEADERBOARD_ID_SPEED_20";
                case "40":
                    return "YOUR_LEADERBOARD_ID_SPEED_40";
                case "60":
                    return "YOUR_LEADERBOARD_ID_SPEED_60";
                case "100":
                    return "YOUR_LEADERBOARD_ID_SPEED_100";
                case "150":
                    return "YOUR_LEADERBOARD_ID_SPEED_150";
                case "200":
                    return "YOUR_LEADERBOARD_ID_SPEED_200";
                case "300":
                    return "YOUR_LEADERBOARD_ID_SPEED_300";
                case "400":
                    return "YOUR_LEADERBOARD_ID_SPEED_400";
                case "500":
                    return "YOUR_LEADERBOARD_ID_SPEED_500"; 
            }
        }
        else if ("Clean".Equals(type))
        {            
            switch (punch)
            {
                case "20":
                    return "YOUR_LEADERBOARD_ID_CLEAN_20";
                case "40":
                    return "YOUR_LEADERBOARD_ID_CLEAN_40";
                case "60":
                    return "YOUR_LEADERBOARD_ID_CLEAN_60";
                case "100":
                    return "YOUR_LEADERBOARD_ID_CLEAN_100";
                case "150":
                    return "YOUR_LEADERBOARD_ID_CLEAN_150";
                case "200":
                    return "YOUR_LEADERBOARD_ID_CLEAN_200";
                case "300":
                    return "YOUR_LEADERBOARD_ID_CLEAN_300";
                case "400":
                    return "YOUR_LEADERBOARD_ID_CLEAN_400";
                case "500":
                    return "YOUR_LEADERBOARD_ID_CLEAN_500"; 
            }
        }
        else if ("Puzzles".Equals(type))
        {
            switch (punch)
            {
                case "20":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_20";
                case "40":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_40";
                case "60":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_60";
                case "100":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_100";
                case "150":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_150";
                case "200":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_200";
                case "300":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_300";
                case "400":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_400";
                case "500":
                    return "YOUR_LEADERBOARD_ID_PUZZLES_500"; 
            }            
        }

        // Any type or punch without a match falls through to this, for example ("Speed", "30")
        // gives "UnknownLeaderboardID_Speed30".
        return "UnknownLeaderboardID_"+ type + punch;
    }

    public static string GetGooglePlayAchievementID(string type, string punch)
    {
        if("Puzzle".Equals(type))
        {
            switch (punch)
            {
                case "20":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_20";
                case "40":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_40";
                case "60":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_60";
                case "100":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_100";
                case "150":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_150";
                case "200":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_200";
                case "300":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_300";
                case "400":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_400";
                case "500":
                    return "YOUR_ACHIEVEMENT_ID_PUZZLE_500";
            }
        }
        else if("Speed".Equals(type))
        {
            switch (punch)
            {
                case "20":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_20";
                case "40":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_40";
                case "60":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_60";
                case "100":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_100";
                case "150":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_150";
                case "200":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_200";
                case "300":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_300";
                case "400":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_400";
                case "500":
                    return "YOUR_ACHIEVEMENT_ID_SPEED_500"; 
            }
        }        

        // Unmatched pairs all share this one string, which carries neither the type nor the punch.
        return "UnknownAchievementID";
    }
    
    /// <summary>
    /// Returns true only when the user is the same as at the previous call. When Game Center
    /// availability is false, the user ID stays empty, and since m_lastUser starts empty, the first
    /// call then returns true without a reload.
    /// </summary>
    public bool CheckUser()
    {
        string userId = string.Empty;

        if (AchievementConfig.IsGameCenterAvailable)
            userId = GameNetworkManager.GetUserID();
        
        // A new user, for example the first signed-in ID after startup, resets the tracker, starts
        // the asynchronous reload, stores the ID and returns false.
        if (userId != m_lastUser)
        {
            m_tracker.Reset();

            LoadTrackerProgressFromSocial();

            m_lastUser = userId;
            // Returning false makes the callers skip the current send, because the tracker is
            // still empty while the reload runs.
            return false;
        }

        return true;
    }

    public void SendLeaderboard()
    {
        // Sending happens only when CheckUser confirms the same user. On a user switch, the first
        // call only triggers the reload.
        if (CheckUser())
        {
            foreach (var leaderboard in m_leaderboards)
            {
                leaderboard.Send();
            }
        }
    }

    public void SendAchievements()
    {
        if (CheckUser())
        {
            foreach (var achievement in m_achievements)
            {
                achievement.Send();
            }
        }
    }

    private string m_lastUser = string.Empty;

    /// <summary>
    /// Ten loaders are queued: Experience first, then Puzzles for each size. The stack is
    /// last-in-first-out, so Punsh500 runs first and Experience runs last.
    /// </summary>
    private void LoadTrackerProgressFromSocial()
    {
        Stack<ProgressLoader> jobs = new Stack<ProgressLoader>();

        new ProgressLoader(MetricService.GetLeaderboardID(MetricService.LEADERBOARD_EXPERIENCE), string.Empty, "PieceFused", TrackType.Incriment, m_tracker, jobs);

        foreach (var punch in PUNSH_LIST)
        {
            // Only the Puzzles (CompletedHelp) progress and the Experience count are reloaded. The
            // Stars and time tracks stay at their reset values.
            new ProgressLoader(MetricService.GetLeaderboardID("Puzzles", punch), "Punsh" + punch, TRACKER_COMPLETED_HELP, TrackType.Incriment, m_tracker, jobs);
        }

        // Starts the chain. Each finished loader pops the next one until the stack is empty and
        // EndLoadScores runs.
        jobs.Pop().Start();
    }

}
