/*
 * Slides a top bar between the open position captured in Start and m_hiddenPos. When the tutorial
 * allows ToggleTopBar, setting Open picks a target and makes sure one coroutine is running. Each
 * frame that coroutine moves the anchor's relativeOffset, or the transform's position if there is
 * no anchor, toward the target. Speed comes from a curve evaluated at the remaining distance.
 * Changing Open mid-move only retargets the running worker.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TopBarAnimation : MonoBehaviour
{
    [SerializeField]
    private Transform m_trans;

    [SerializeField]
    private UIAnchor m_ancor;

    /// <summary>
    /// Read in the same space as the value being moved: the anchor's relative offset if an anchor
    /// is set, otherwise the world position.
    /// </summary>
    [SerializeField]
    private Vector3 m_hiddenPos;
    Vector3 m_openPos;

    /// <summary>
    /// True while AnimationWorker runs; Animate checks it so only one worker exists.
    /// </summary>
    bool m_workerActive;
    Vector3 m_targetPos;
    [SerializeField]
    private AnimationCurve m_speedCurve;

    [SerializeField]
    private float m_speedMulti = 1f;


    private bool m_open = true;
    public bool Open
    {
        get { return m_open; }
        set
        {
            // Unchanged values and changes the tutorial blocks are ignored; only an accepted
            // change is signalled.
            if (m_open == value || !Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.ToggleTopBar))
            {
                return;
            }

            m_open = value;

            if (m_open == true)
            {
                m_targetPos = m_openPos;
                Animate();
            }
            else
            {
                m_targetPos = m_hiddenPos;
                Animate();
            }

            Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ToggleTopBar);
        }
    }

    void Awake()
    {
        Services.TopBar = this;
    }

    // Use this for initialization
    void Start()
    {
        Vector3 pos = Vector3.zero;

        if (m_ancor != null)
        {
            pos = m_ancor.relativeOffset;
        }

        // When both anchor and transform are set, the anchor moves the bar, so its offset is the
        // open position.
        if (m_trans != null && m_ancor == null)
        {
            pos = m_trans.position;
        }

        m_openPos = pos;

        m_open = true;
    }

    private void Animate()
    {
        if (!m_workerActive)
        {
            StartCoroutine(AnimationWorker());
        }
    }

    private bool ApplyPosition()
    {
        if (m_ancor != null)
        {
            bool done = false;
            m_ancor.relativeOffset = CalcMove(m_ancor.relativeOffset, out done);

            return !done;
        }
        else if (m_trans != null)
        {
            bool done = false;
            m_trans.position = CalcMove(m_trans.position, out done);

            return !done;
        }

        // With neither anchor nor transform set, returns false and the worker stops at once.
        return false;
    }

    private Vector3 CalcMove(Vector3 pos, out bool done)
    {
        // Vector3 == compares approximately, so a position within about 1e-5 counts as arrived.
        if (pos == m_targetPos)
        {
            done = true;
            return m_targetPos;
        }

        Vector3 dist = m_targetPos - pos;
        float distMag = dist.magnitude;

        // A curve value of 4 with a multiplier of 1.5 at 0.02 s per frame gives a step of 0.12
        // units.
        float move = m_speedCurve.Evaluate(distMag) * m_speedMulti;

        pos += dist.normalized * move * Time.deltaTime;

        float newDistMag = (m_targetPos - pos).magnitude;

        // Snaps to the target only when the step overshoots so far that the bar ends up farther
        // away. A distance of 1 with a step of 2.5 leaves 1.5, which snaps; a step of 1.5 leaves
        // 0.5, which is kept and corrected next frame.
        if (distMag < newDistMag)
        {
            done = true;
            return m_targetPos;
        }

        done = false;
        return pos;
    }

    private IEnumerator AnimationWorker()
    {
        m_workerActive = true;

        // CalcMove reads m_targetPos each frame, so a new target set by Open takes effect without
        // restarting the worker.
        while (m_workerActive)
        {
            if (!ApplyPosition())
            {
                break;
            }

            yield return null;
        }

        m_workerActive = false;
    }
}
