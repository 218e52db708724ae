using Prime31;
using SolbeVan.Fenvitia.GameNetwork;

/// <summary>
/// Represents a leaderboard configuration.
/// </summary>
public class LeaderboardConfig
{
    private long m_lastSend;
    private string m_leaderboardId;
    private string m_objectId;
    private string m_trackId;
    private Track m_track;

    /// <summary>
    /// Standart constructor
    /// </summary>
    /// <param name="leaderboardId">The id of the leaderboard</param>
    /// <param name="objectId">The object id of the track we want to send changes from</param>
    /// <param name="trackId">The track id of the track</param>
    public LeaderboardConfig(string leaderboardId, string objectId, string trackId)
    {
        this.m_leaderboardId = leaderboardId;
        this.m_objectId = objectId;
        this.m_trackId = trackId;
    }

    /// <summary>
    /// REturns the last send track value
    /// </summary>
    public long LastSend
    {
        get { return m_lastSend; }
    }

    /// <summary>
    /// Returns the leaderboard id of this config
    /// </summary>
    public string LeaderboardId
    {
        get { return m_leaderboardId; }
    }

    /// <summary>
    /// Returns the track
    /// </summary>
    public Track Track
    {
        get { return this.m_track; }
    }

    /// <summary>
    /// Sets the current track value as last send, to prevent sending the same value again.
    /// </summary>
    public void SetCurrentAsLastSend()
    {
        // Marks the current value as already sent without submitting it, so Send skips it until
        // the value changes.
        this.m_lastSend = this.m_track.Value;
    }
    
    /// <summary>
    /// Binds the leaderboard configuration against a tracker instance
    /// </summary>
    /// <param name="tracker">The tracker instance to bind</param>
    public void Bind(Tracker tracker)
    {
        this.m_track = tracker.GetTrack(this.m_objectId, this.m_trackId);
    }

    /// <summary>
    /// Sends the current values of the track to the leaderboard server.
    /// </summary>
    public void Send()
    {
        //get current track value
        long progress = this.m_track.Value;

        // Sends only when the value changed; long.MaxValue is excluded as the track's error state,
        // and nothing is sent while signed out. lastSend is kept unchanged on skip, so the value
        // is retried later.
        if (progress != this.m_lastSend && //progress must be different from last send one
            progress != long.MaxValue && //track is not in maximum error state
            AchievementConfig.IsGameCenterAvailable) //game centre is available and connected
        {
            PlayGameServices.submitScore(this.m_leaderboardId, progress, string.Empty);
            this.m_lastSend = progress;
        }
    }
}
