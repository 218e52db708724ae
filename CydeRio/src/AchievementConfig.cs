using System.Collections.Generic;
using Prime31;
using SolbeVan.Fenvitia.GameNetwork;
using UnityEngine;

/// <summary>
/// Represents an achievemnt configuration.
/// </summary>
public class AchievementConfig
{
    private string m_achievemtnId;
    private bool m_reportProgress = true;
    private Tracker m_tracker;
    private List<AchievementRule> m_rules = new List<AchievementRule>();
    private bool m_send;

    /// <summary>
    /// When set, this overrides the rule-based progress in Progress and Send.
    /// </summary>
    public float? _progress;

    /// <summary>
    /// Standart constructor
    /// </summary>
    /// <param name="id">The id of the achievement</param>
    /// <param name="reportProgress">Should we report the achievement as played, even if the rules are not met.</param>
    public AchievementConfig(string id, bool reportProgress = true)
    {
        this.m_achievemtnId = id;
        this.m_reportProgress = reportProgress;
    }

    /// <summary>
    /// Returns the achievemnt id
    /// </summary>
    public string AchievementId
    {
        get { return this.m_achievemtnId; }
    }

    /// <summary>
    /// Returns the rules for this achievement
    /// </summary>
    public IEnumerable<AchievementRule> Rules
    {
        get { return this.m_rules; }
    }

    /// <summary>
    /// Returns the current progress of the achievement.
    /// </summary>
    public float Progress
    {
        get
        {
            if (this._progress.HasValue)
            {
                return this._progress.Value;
            }

            // Rule progress is multiplied after clamping, so any rule at 0 keeps the total at 0.
            // With no rules the product stays 1, which counts as complete. Example: rules at 0.5
            // and 0.8 give 0.4.
            float progress = 1;
            foreach (var rule in this.m_rules)
            {
                float ruleProgress = rule.Evaluate();
                progress *= Mathf.Clamp(ruleProgress, 0, 1);
            }

            return Mathf.Clamp(progress, 0, 1);
        }
        set { this._progress = value; }
    }

    /// <summary>
    /// Sets a rule for this achievement
    /// </summary>
    /// <param name="objectId">The object id the track is identified with</param>
    /// <param name="trackId">The track id</param>
    /// <param name="target">The target value the track has to reach</param>
    public void SetRule(string objectId, string trackId, long target)
    {
        // Rules added after Bind are bound at once, so rules are not order-dependent with Bind.
        AchievementRule rule = new AchievementRule(objectId, trackId, target);
        if (this.m_tracker != null)
        {
            rule.Bind(this.m_tracker);
        }
        this.m_rules.Add(rule);
    }

    /// <summary>
    /// Bind tracks against a tracker instance
    /// </summary>
    /// <param name="tracker">The tracker to bind</param>
    public void Bind(Tracker tracker)
    {
        // The tracker is kept so later SetRule calls can bind their rules too.
        this.m_tracker = tracker;
        foreach (var rule in this.m_rules)
        {
            rule.Bind(tracker);
        }
    }

    /// <summary>
    /// Send the current progress of the achievement
    /// </summary>
    public void Send()
    {
        if (this.m_send)
        {
            return;
        }

        float progress = this.Progress;
        if (this._progress.HasValue)
        {
            progress = this._progress.Value;
        }
        
        // Incomplete progress reaches this block only when reportProgress is set, but only an
        // unlock (progress of at least 1) is actually submitted.
        if (progress >= 1 || this.m_reportProgress)
        {
            if (IsGameCenterAvailable)
            {
                if (progress >= 1)
                {
                    PlayGameServices.unlockAchievement(this.m_achievemtnId, true);
                }
                // The sent flag is set only when progress is strictly above 1, so at exactly 1 the
                // unlock is sent again on each call.
                if (progress > 1)
                {
                    this.m_send = true;
                }
            }
        }
    }

    /// <summary>
    /// Gets whether game center is available and connected, or not.
    /// </summary>
    public static bool IsGameCenterAvailable
    {
        get
        {
#pragma warning disable CS0618
            // A non-empty user ID from the game network is treated as being signed in.
            string id = GameNetworkManager.GetUserID();
#pragma warning restore CS0618
            return !string.IsNullOrEmpty(id);
        }
    }
}
