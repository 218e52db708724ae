/// <summary>
/// Represents an achievement rule
/// </summary>
public class AchievementRule
{
    private string m_objectId;
    private string m_trackId;
    private long m_target;

    private Track m_track;

    /// <summary>
    /// Standart constructor
    /// </summary>
    /// <param name="objectId">The object if of the track the rule is identified with</param>
    /// <param name="trackId">The track id</param>
    /// <param name="target">The target value</param>
    public AchievementRule(string objectId, string trackId, long target)
    {
        this.m_objectId = objectId;
        this.m_trackId = trackId;
        this.m_target = target;
    }

    /// <summary>
    /// REturns the bound track, or null if not set.
    /// </summary>
    public Track Track
    {
        get { return this.m_track; }
    }

    /// <summary>
    /// Binds the rule against a tracker instance
    /// </summary>
    /// <param name="tracker">The tracker to bind the rule</param>
    public void Bind(Tracker tracker)
    {
        // Evaluate relies on this having been called; the track stays null until then.
        this.m_track = tracker.GetTrack(this.m_objectId, this.m_trackId);
    }

    /// <summary>
    /// Evaluates the rule and returns the normalized progress in range [0. 1]
    /// </summary>
    /// <returns>The normalized progress in range [0, 1]</returns>
    public float Evaluate()
    {
        // Compare is expected to map the track value against the target into [0, 1];
        // AchievementConfig clamps it anyway.
        return this.m_track.Compare(this.m_target);
    }
}
