/*
 * Shows the result screen after a puzzle is solved. SetData has to run before the menu is shown.
 * It saves the rating through PuzzleRatingManager and stores the previous and newly achieved star
 * counts. It also reports the total star count to the stars leaderboard track and fills the labels
 * for time, pieces, record and the next-star hint. MenuShow plays the solved sound and starts the
 * star animation: stars earned before appear at once, and new ones scale in one after another with
 * staggered delays. HideScore plays the hide animation at most once per showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class MenuScore : MonoBehaviour
{
    [SerializeField]
    private UILabel m_labTime;

    [SerializeField]
    private UILabel m_labTimeMsec;

    [SerializeField]
    private UILabel m_labPieces;

    [SerializeField]
    private UILabel m_labIsRecord;

    [SerializeField]
    private UILabel m_labUsedHelp;

    [SerializeField]
    private GameObject m_hideButton;

    [SerializeField]
    private Animation m_goHomeAnim;

    /// <summary>
    /// Prevents HideScore from replaying the hide animation; MenuShow resets it for the next
    /// showing.
    /// </summary>
    bool m_hiddenDone;

    [SerializeField]
    private UILabel starsResult;

    [SerializeField]
    private UISprite[] starSpriteBackground;

    /// <summary>
    /// One sprite per star, in order; each sprite's parent holds the scale and the Animation used
    /// when the star appears.
    /// </summary>
    [SerializeField]
    private UISprite[] starSpriteFilled;

    /// <summary>
    /// Written by SetData and read by PlayStarAnimation, so SetData must come first for the stars
    /// to match the current result.
    /// </summary>
    private int animationConfigPreviousStars = 0;
    private int animationConfigAchievedStars = 0;

    void Awake()
    {
        Services.MenuScore = this;
        transform.localPosition = Vector3.zero;

        if(SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsPhone)
        {
            GUIHelper.SetFontSize(starsResult, 26);
        }
    }

    private void MenuShow()
    {
        CydeRio.AudioManager.PlaySoundEvent("PuzzleSolved");

        m_hiddenDone = false;
        m_hideButton.SetActive(true);

        Services.MenuGame.TopBarView.AnimateHomeButton();

        // The first new star waits 2.5 s here; OnPlayStarAnimation replays the same sequence with
        // no initial delay.
        PlayStarAnimation(2.5f);
    }

    private void OnPlayStarAnimation()
    {
        PlayStarAnimation(0f);
    }

    private void PlayStarAnimation(float initialDelay)
    {
        for (int index = 0; index < starSpriteFilled.Length; ++index)
        {
            UISprite starSprite = starSpriteFilled[index];

            // Every star is hidden first, so stars at or beyond the achieved count stay hidden.
            starSprite.enabled = false;

            if (index < animationConfigPreviousStars)
            {
                // this star was already earned before, just show it immediately without animation
                starSprite.enabled = true;
                starSprite.transform.parent.localScale = new Vector3(1, 1, 1);
            }
            else if (index < animationConfigAchievedStars)
            {
                // this is a newly acquired star, show it with an animation
                float starDelay = initialDelay + index * 0.5f;

                StartCoroutine(ShowStar(starSprite, starDelay, index + 1));
            }
        }
    }

    IEnumerator ShowStar(UISprite star, float delay, int starSoundIndex)
    {
        star.enabled = true;
        // Enabled at once but shrunk to near zero, so it is not visible at full size before its
        // Animation plays.
        star.transform.parent.localScale = new Vector3(0.01f, 0.01f, 1);

        yield return new WaitForSeconds(delay);

        star.transform.parent.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(0.4f);

        // Sound name is "Star" plus the 1-based position, e.g. "Star2" for the second star, played
        // 0.4 s after its animation starts.
        CydeRio.AudioManager.PlaySoundEvent("Star" + starSoundIndex);
    }

    private void MenuHide()
    { }

    private void HideScore()
    {
        // Ignored while any animation on this object is playing, including the hide animation
        // itself.
        if (GetComponent<Animation>().isPlaying)
        {
            return;
        }

        if (!m_hiddenDone)
        {
            GetComponent<Animation>().Play("MenuScoreHide");
            m_hiddenDone = true;
            m_hideButton.SetActive(false);
        }
    }

    public void SetData(float timeSec, string pieces, bool usedHelp)
    {
        // TargetPunch is held as a string; int.Parse throws if it is not a plain integer.
        int selectedPunch = int.Parse(CydeRio.GameConfig.TargetPunch);
        int previousStars = 0;

        // Read before the save so the stars from earlier plays are known; with no earlier rating,
        // previousStars stays 0.
        ProtoDataModel.PuzzlePunchRating previousRating = CydeRio.PuzzleRatingManager.Instance.GetPunchRatingForPuzzleAndPunch(CydeRio.GameConfig.TargetMotiveId, selectedPunch);

        if (previousRating != null)
        {
            previousStars = previousRating.stars;
        }

        ProtoDataModel.PuzzlePunchRating result = CydeRio.PuzzleRatingManager.Instance.SavePuzzlePunchRating(CydeRio.GameConfig.TargetMotiveId, selectedPunch, timeSec, usedHelp, true);

        Debug.Log("saved rating " + result + " previous stars =" + previousStars);

        animationConfigAchievedStars = result.stars;
        animationConfigPreviousStars = previousStars;

        Track track = MetricService.Instance.Tracker.GetTrack(MetricService.LEADERBOARD_STARS);
        int totalStarsAmount = CydeRio.PuzzleRatingManager.Instance.GetTotalAmountOfStars();
        track.TrackValue(totalStarsAmount);

        // Only the first two entries are used: index 0 is formatted as star2 and index 1 as star3,
        // both taken as seconds.
        int[] thresholds = CydeRio.PuzzleRatingManager.GetStarRatingThresholdForPunch(selectedPunch);

        string star2 = CydeRio.ScoreManager.ConvertTimeSpanToString(string.Empty, TimeSpan.FromSeconds(thresholds[0]), string.Empty);
        string star3 = CydeRio.ScoreManager.ConvertTimeSpanToString(string.Empty, TimeSpan.FromSeconds(thresholds[1]), string.Empty);

        string localizedKey = string.Empty;
        string timeParameter = string.Empty;

        // The hint shows the time for a better rating: 0 or 1 star shows threshold 0, and 2 stars
        // shows threshold 1; 3 stars also reuses threshold 1 in its text.
        if(result.stars <= 1)
        {
            localizedKey = "stars_rating_1_star";
            timeParameter = star2;
        }
        else if(result.stars == 2)
        {
            localizedKey = "stars_rating_2_stars";
            timeParameter = star3;
        }
        else
        {
            localizedKey = "stars_rating_3_stars";
            timeParameter = star3;
        }

        starsResult.text = string.Format(InternationalizationManager.GetString(localizedKey), timeParameter);

        // The hint is hidden only when three stars were already held before this play.
        if (previousStars == 3)
        {
            starsResult.enabled = false;
        }
        else
        {
            starsResult.enabled = true;
        }

        TimeSpan absTime = TimeSpan.FromSeconds(timeSec);

        string timeString = CydeRio.ScoreManager.ConvertTimeSpanToString(string.Empty, absTime, ",");
        // D3 pads milliseconds to three digits, e.g. 7 ms becomes "007".
        string timeMsecString = string.Format("{0:D3}", absTime.Milliseconds);

        m_labTime.text = timeString;
        m_labTimeMsec.text = timeMsecString;
        m_labPieces.text = pieces;

        bool isNewBestTime = result.improvedTime;
        m_labIsRecord.enabled = isNewBestTime;
        // The help label appears only with a new best time; its text then says whether help was
        // used.
        m_labUsedHelp.enabled = isNewBestTime;

        if (usedHelp == true)
        {
            m_labUsedHelp.text = InternationalizationManager.GetString("core_score_new_best_help");
        }
        else
        {
            m_labUsedHelp.text = InternationalizationManager.GetString("core_score_new_best_without_help");
        }
    }
}
