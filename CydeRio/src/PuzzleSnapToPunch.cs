/*
 * Snaps puzzle pieces onto a reference layout when they touch this object at the right pose, and
 * keeps them pinned there while snap mode is on. Trigger and collision events all go to
 * HandleCollision. It compares the piece's position in m_checkPos space with its node's PunchPos,
 * and its rotation with m_checkRot. On a match it places the piece, or its whole junk, exactly,
 * marks it PosLocked and records it in m_locked and m_pieces. While the mode is on, Worker joins
 * the recorded pieces every five seconds if their count changed. Switching the mode unlocks, joins
 * and clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CydeRio;

// Helper class that handles neareast snap feature
// also locks pieces on pos witch are already on the right position
public class PuzzleSnapToPunch : MonoBehaviour
{
    /// <summary>
    /// Local space in which PunchPos targets are expressed; piece positions are converted into it
    /// before the distance test.
    /// </summary>
    [SerializeField]
    private Transform m_checkPos;
    /// <summary>
    /// Target rotation given to every snapped piece and compared against by CheckAngles.
    /// </summary>
    [SerializeField]
    private Transform m_checkRot;

    private bool m_snapSound = false;

    // Are we allowed to manipulate?
    private bool m_snapModeEnabled = false;
    /// <summary>
    /// Gates OnTriggerStay handling. Turning the mode on sets it, and it is cleared one frame after
    /// the first stay event, so stay checks catch pieces already resting inside only briefly.
    /// </summary>
    private bool m_checkStay = false;
    private float initialFrameCount;
    private Coroutine m_worker;

    /// <summary>
    /// Ids to skip in HandleCollision, so each piece snaps once; m_pieces holds the same pieces for
    /// joining and unlocking, and both lists are filled together.
    /// </summary>
    private List<int> m_locked = new List<int>();
    private List<PuzzlePiece> m_pieces = new List<PuzzlePiece>();

    public bool SnapModeEnabled
    {
        get { return m_snapModeEnabled; }

        // Activates/Deactivates the nearest snap feauture (SnapModeEnabled)
        // and all locked pieces (m_locked)
        set
        {
            // Setting the current value again does nothing; any real change unlocks, joins and
            // forgets all tracked pieces in either direction.
            if(m_snapModeEnabled != value)
            {
                m_snapModeEnabled = value;

                foreach(PuzzlePiece piece in m_pieces)
                    piece.PosLocked = false;

                Services.PuzzleController.JoinBulk(m_pieces);

                foreach(PuzzlePiece piece in m_pieces)
                    piece.RootRigidbody.position = piece.RootRigidbody.position;

                m_locked.Clear();
                m_pieces.Clear();

                // Enabling re-arms stay checks so pieces already lying in the trigger are tested
                // too.
                m_checkStay = value;

                if(value)
                    m_worker = StartCoroutine(Worker());
                else
                {
                    StopCoroutine("ToggleLockSolve");
                    StopCoroutine(m_worker);
                }
            }
        }
    }

	private void Awake()
    {
        Services.SnapToPunch = this;
    }

    public void OnTriggerEnter(Collider col)
    {
        HandleCollision(col);
    }

    public void OnTriggerStay(Collider col)
    {
        // seems to be all in all a bit rare on ios so we help it by
        // letting it happen all the timw
        if(m_checkStay && !Services.PuzzleController.IgnoreCollision)
        {
            // Only the first stay event schedules the clear; further stay events in the same frame
            // are still handled.
            if(!_isCheckingCollision)
            {
                _isCheckingCollision = true;
                StartCoroutine(DeactivateCheckStayAfterNextFrame());
            }

            HandleCollision(col);
        }
    }

    bool _isCheckingCollision;
    IEnumerator DeactivateCheckStayAfterNextFrame()
    {
        yield return null;
        m_checkStay = false;
        _isCheckingCollision = false;
    }

    public void OnCollisionEnter(Collision col)
	{
        HandleCollision(col.collider);
    }

    private void HandleCollision(Collider col)
    {
        // Are we allowed to manipulate?
        if(!m_snapModeEnabled || Services.PuzzleController.IgnoreCollision)
            return;

        // skip if tutorial is not done yet
        if(!Services.TutorialManager.CheckCommandState(TutorialCommand.RefCardFuse))
            return;

        // Non-piece colliders and already locked pieces fall through untouched.
        PuzzlePiece piece = col.GetComponent<PuzzlePiece>();

        if(piece != null && !m_locked.Contains(piece.Id))
        {
            Vector3 pPos      = piece.Node.PunchPos;
            Vector3 checkPos  = m_checkPos.InverseTransformPoint(piece.Trans.position);

            bool checkRot     = PuzzlePiece.CheckAngles(m_checkRot, piece.Trans);
            float dist        = Vector3.Distance(pPos, checkPos);
            // The threshold scales with balancing, e.g. a precision of 2 allows 0.2 units in
            // m_checkPos local space.
            bool checkDist    = dist <= 0.1f *
                                Balancing.currentConfig.ReferenceCardSnapPrecision;

            if(checkRot && checkDist) // position and rotation ok
            {
                if(piece.HasJunk)
                {
                    // For a junk the drag transform is moved so the touched piece lands on its
                    // target, and the offset keeps the rest of the junk in shape before every
                    // member is locked.
                    Transform trans = piece.DragTransfrom;
                    trans.rotation = m_checkRot.rotation;
                    Vector3 off    = piece.Trans.position - trans.position;
                    trans.position = m_checkPos.TransformPoint(pPos) - off;
                    piece.Junk.RepositionPieces();

                    foreach(PuzzlePiece p in piece.Junk.Pieces)
                    {
                        m_locked.Add(p.Id);
                        m_pieces.Add(p);
                        p.PosLocked = true;
                    }
                }
                else
                {
                    Transform trans = piece.Trans;
                    trans.rotation = m_checkRot.rotation;
                    trans.position = m_checkPos.TransformPoint(pPos);
                    m_locked.Add(piece.Id);
                    m_pieces.Add(piece);
                    piece.PosLocked = true;
                }

                // Sound, progress update, tutorial signal and analytics fire once per snap, not
                // once per junk member.
                PuzzleController.PlayJoinSound();
                Services.PuzzleController.UpdateProgress();
                Services.TutorialManager.SignalCommand(TutorialCommand.RefCardFuse, piece.Ident);
                AnalyticsManager.LogGameEventPuzzleTool(PuzzleTool.used_snap_to_preview);
            }
        }
    }

    /// <summary>
    /// Places and locks a piece like a successful snap but skips the mode, tutorial, pose and
    /// m_locked checks and gives no feedback.
    /// </summary>
    public void ForceLockPiece(PuzzlePiece piece)
    {
        Vector3 pPos = piece.Node.PunchPos;

        if(piece.HasJunk)
        {
            Transform trans = piece.DragTransfrom;
            trans.rotation = m_checkRot.rotation;

            Vector3 off    = piece.Trans.position - trans.position;
            trans.position = m_checkPos.TransformPoint(pPos) - off;

            foreach(PuzzlePiece p in piece.Junk.Pieces)
            {
                m_locked.Add(p.Id);
                m_pieces.Add(p);
                p.PosLocked = true;
            }
        }
        else
        {
            Transform trans = piece.Trans;
            trans.rotation = m_checkRot.rotation;
            trans.position = m_checkPos.TransformPoint(pPos);
            m_locked.Add(piece.Id);
            m_pieces.Add(piece);
            piece.PosLocked = true;
        }
    }

    /// <summary>
    /// Polls every five seconds while the mode is on. It joins only if the count differs from the
    /// last join and progress is not 1. Example: three pieces locked since the last check gives
    /// 0→3, one join; no new locks means no further joins.
    /// </summary>
    private IEnumerator Worker()
    {
        int lastPiecesCount = m_pieces.Count;

        // do this stuff only while current mode is active
        while(m_snapModeEnabled)
        {
            // wait seconds
            yield return new WaitForSeconds(5f);

            // if pieceCount changed and we are not solved yet, try to join the current pieces
            if(lastPiecesCount != m_pieces.Count && Services.PuzzleController.Progress != 1)
            {
                Services.PuzzleController.JoinBulk(m_pieces);
                lastPiecesCount = m_pieces.Count;
            }
        }
    }
}
