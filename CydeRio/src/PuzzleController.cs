/*
 * Runs one jigsaw puzzle session as a Unity component: it builds the puzzle through
 * PuzzleGenerator, keeps tables of the loaded pieces and of the joined clusters ("junks"), and
 * recomputes progress from them after each change. Startup either begins a fresh game or restores
 * a stored PuzzleSession, and SavePuzzle/LoadPuzzle turn piece layout into save records and back.
 * Once the count of loose units falls to two, a glow follows the picked-up piece; at one, the
 * score is submitted and a closing camera animation plays. Help actions (edge filtering, edge
 * joining, aligning, random joins) raise a help counter that decides which score values are
 * tracked. Leaving for the main menu stores the session first, then loads the menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ProtoDataModel;
using SolbeVan.Fenvitia.Helpa.Helpers;
using CydeRio;

public class PuzzleController : MonoBehaviour {
    // table of piece ids --> piece objects currently loaded into the puzzle (initialized on start)
    private Dictionary<int, PuzzlePiece> m_pieces = new Dictionary<int, PuzzlePiece>();
    /// <summary>
    /// Keyed by the Id of each junk's FirstPiece, which is also the junkId written into save
    /// records, so LoadPuzzle can find a junk from a member's save.
    /// </summary>
    private Dictionary<int, PuzzleJunk> m_junks = new Dictionary<int, PuzzleJunk>();

	private const string LEADERBOARD_SPEED_CLEAN_PREFIX = "Clean";
	private const string LEADERBOARD_SPEED_HELP_PREFIX  = "Speed";
	private const string LEADERBOARD_PUZZLES_COMPLITE_PREFIX  = "Puzzles";

    private const bool BORDER_TO_DROP_BAR = false;
    /// <summary>
    /// Number of load steps LoadPuzzle performs before yielding a frame; at 30, 95 piece records
    /// take four frames in the first pass.
    /// </summary>
    public const int ASYN_FRAM_OPS = 30;

    /// <summary>
    /// True while Startup or Restart is building pieces, so collision reactions elsewhere can be
    /// held off during placement.
    /// </summary>
    private bool m_ignoreCollision;
    public bool IgnoreCollision {
        get { return m_ignoreCollision; }
    }
    private PuzzleGenerator m_generator;

    public static Track FuseTrack { get; private set; } 
    
    /// <summary>
    /// Update copies the running count into s_visbilePiecesLast and zeroes s_visbilePieces each
    /// frame, so the "Last" value is the total counted during the previous frame.
    /// </summary>
    public static int s_visbilePiecesLast = 0;
    public static int s_visbilePieces = 0;

    [SerializeField] 
    private DataComponent m_data;

    private Material m_defaultMaterial;
    [SerializeField] private string m_defaultMaterialPath;

    /// <summary>
    /// Ranges 0 to 1 as 1 - free/total, with free and total taken from the last UpdateProgress.
    /// Example: 40 units total and 10 still free gives 0.75. One free unit means the puzzle is one
    /// piece and reports exactly 1.
    /// </summary>
    public float Progress {
        get {
            if(m_totalPieces == 0) {
                return 0f;
            }
            if(m_freePieces == 1) {
                return 1f;
            }
            return Mathf.Clamp(1 - m_freePieces / Convert.ToSingle(m_totalPieces), 0, 1);
        }
    }

    /// <summary>
    /// Counts only registered single pieces, not junks, unlike m_totalPieces, which adds the junk
    /// count.
    /// </summary>
    public int TotalPieceCount {
        get { return m_pieces.Count; }
    }

    public bool SessionDirty {
        get { return m_sessionDirty; }
        set { m_sessionDirty = value; }
    }

    [SerializeField]
    private TimerByUpdate m_time;
    [SerializeField]
    private GameObject[] m_lastPieceEffects;
    [SerializeField]
    private GameObject[] m_solvedEffect;
    [SerializeField]
    private float m_endAnimationLenght;
    [SerializeField]
    private AnimationCurve m_endRotation;
    [SerializeField]
    private AnimationCurve m_endZoom;
    [SerializeField]
    private AnimationCurve m_endPan;
    private GameObject m_box;
    private Material m_boxMat;

    private PuzzlePiece m_lastPieceTarget;
    private GameObject m_lastPieceEffect;
    private Transform m_lastPieceEffectTrans;

    private SoundEvent m_lastPieceSoundEffect;

    private int m_helpsUsed;
    private int m_helpJoinEdgeUsed;
    public int HelpJoinEdgeUsed {
        get { return m_helpJoinEdgeUsed; }
    }

    public TimerByUpdate Timer {
        get { return m_time; }
    }

    public string SessionId {
        get { return GameConfig.TargetMotiveId; }
    }

    /// <summary>
    /// Each of these two flags lets its handler start only once per puzzle; Restart clears both.
    /// </summary>
    private bool m_lastPieceHandled;
    private bool m_solvedHandled;

    private bool m_sessionDirty = false;

    private int m_freePieces;
    private int m_totalPieces;

    public bool SkipScoreScreen {
        get { return m_skipScoreScreen; }
        set { m_skipScoreScreen = value; }
    }
    private bool m_skipScoreScreen = false;

	#region MonoBehaviour
    /// <summary>
    /// Runs before Start, so Services.PuzzleController and the fresh interaction record exist
    /// before any coroutine uses them.
    /// </summary>
    void Awake() {
		Services.PuzzleController = this;
        GameConfig.Interactions = new PuzzleSessionInteractions();
        m_generator = GetComponent<PuzzleGenerator>();

        FuseTrack = MetricService.Instance.Tracker.GetTrack("PieceFused");
        MetricService.Instance.CheckUser();

        // With no motive chosen (for example when the scene is opened directly), a fixed debug
        // puzzle is set up: 20-piece punch, id "debug", and a texture from Resources.
        if(GameConfig.TargetMotive == null) {
            CydeRio.AudioManager.Initialize();
            GameConfig.TargetPunch = "20";
            GameConfig.TargetMotiveId = "debug";
            GameConfig.TargetMotive = Resources.Load("Motif/wool") as Texture2D;
        }
        AudioManager.PlayRandomlyMusicClips("GameMusic");
    }

    /// <summary>
    /// Startup needs a motive; Awake sets one if none was given, so this check only fails if that
    /// Resources load returned null.
    /// </summary>
    void Start() {
        if(GameConfig.TargetMotive != null) {
            StartCoroutine(Startup());
        }
    }

    void Update() {
        s_visbilePiecesLast = s_visbilePieces;
        s_visbilePieces = 0;

        // reset achievement check cool down
        if (Time.time - m_lastRevardPlayTime >4.0f  )
            m_lastRevardPlayPos = 0;

        // The back button closes only the topmost thing: the message box first; then, outside a
        // tutorial, the tools view, the options, or the help view; the home prompt comes only when
        // none of these is open.
        if(HardwareHelper.IsBackButtonPressed()) {
            bool isTutRunning = Services.TutorialManager.IsTutorialRunning;
            if(Services.MessageBox.Open) {
                Services.MessageBox.Hide();
            } else {
                if(isTutRunning == false && Services.MenuGame.PuzzleToolsView.IsVisible()) {
                    Services.MenuGame.PuzzleToolsView.OnClose();
                } else if(isTutRunning == false && Services.MenuGame.Options.IsVisible()) {
                    Services.MenuGame.Options.Close();
                } else if (isTutRunning == false && Services.MenuGame.HelpView.Visible) {
                    Services.MenuGame.HelpView.Hide();
                } else {
                    TryGoHome();
                }
            }
        }
    }
	#endregion

    #region Startup
    /// <summary>
    /// Cameras are turned off and collisions ignored while the puzzle builds, so no half-built
    /// table is drawn or reacts. Tutorial modes and fresh games show the scene here; a restored
    /// session shows it inside LateLoadSession, so showScene stays false on that path.
    /// </summary>
    private IEnumerator Startup() {
	    var tableCameraComponent = Services.TableCamera.GetComponent<Camera>();
	    var uiCameraComponent = Services.UICamera.GetComponent<Camera>();
        tableCameraComponent.enabled = false;
        uiCameraComponent.enabled = false;
        m_ignoreCollision = true;

        // The punch and motif must be loaded before CreatePuzzleAsync builds pieces from them.
        LoadPunsh();
        var showScene = false;
        yield return StartCoroutine(m_generator.CreatePuzzleAsync());

        MenuManager.Instance.ActiveMenu = "MenuGame";
        var menuGame = MenuManager.Instance.GetMenu("MenuGame").GetComponent<MenuGame>();
        menuGame.gameObject.SetActive(true);
        if(GameConfig.TargetGameMode == PuzzleMode.CoreTutorial) {
            menuGame.StartCoreGameplayTutorial(false);
            showScene = true;
        } else if(GameConfig.TargetGameMode == PuzzleMode.AdvancedCoreTutorial) {
            menuGame.StartAdvancedCoreGameplayTutorial();
            showScene = true;
        } else {
            // paranoid flag reset !
            Services.TutorialManager.IsTutorialRunning = false;

            // setup based on free mode demands
            //IGAMES-164 - since demo content has ids, and the race condition render mutliple sessions possible -> load should not be delayed
            if (string.IsNullOrEmpty(GameConfig.TargetMotiveId) == false && PuzzleSessionService.HasSession(GameConfig.TargetMotiveId) ) {
                yield return StartCoroutine(LateLoadSession());
            } else {
                AudioManager.PlaySoundEvent("PuzzleStart");
                showScene = true;
                m_time.Time = 0;
            }
        }

        // Collisions come back on only after every branch, including the session load, has run.
        m_ignoreCollision = false;
        if(showScene) {
            ShowScene();
        }
    }

    /// <summary>
    /// Final reveal: time runs again, the just-shown state counts as unsaved-clean, join sounds
    /// turn back on, and progress is computed before the menus and cameras come up.
    /// </summary>
    private void ShowScene() {
        Time.timeScale = 1;
        m_sessionDirty = false;
        m_joinSoundActive = true;
        UpdateProgress();
        MenuManager.Instance.GetMenu("MenuGame").BroadcastMessage("MenuShow");
        if(HardwareHelper.IsPhone) {
            Services.MenuGame.PuzzleToolsView.Init();
        }

        SceneLoader.FinishLoading();

        var tableCamera = Services.TableCamera.GetComponent<Camera>();
        tableCamera.enabled = true;
        var uiCamera = Services.UICamera.GetComponent<Camera>();
        uiCamera.enabled = true;
    }

    /// <summary>
    /// Time stays frozen while saved pieces are placed. A save is used only when its punch id
    /// matches the current punch, so a save made for another piece count is ignored here. Time then
    /// runs for 0.3 s, because WaitForSeconds uses scaled time and would never end at timeScale 0,
    /// and is frozen again until ShowScene sets it to 1.
    /// </summary>
    private IEnumerator LateLoadSession() {
        Time.timeScale = 0;
        PuzzleSession session = PuzzleSessionService.GetSession(GameConfig.TargetMotiveId);
        if(session != null && session.puzzle.punchId == GameConfig.TargetPunch) {
            yield return StartCoroutine(LoadSession(session));
        }
        Time.timeScale = 1;
        // Join sounds stay off through the short settle wait, so joins that fire while loaded
        // pieces settle make no reward sound; ShowScene turns them back on.
        m_joinSoundActive = false;
        yield return new WaitForSeconds(0.3f);
        Time.timeScale = 0;

        ShowScene();
    }
	#endregion

	#region Callbacks
	public void RegisterPiece(PuzzlePiece piece) {
        m_pieces.Add(piece.Id, piece);
    }

    /// <summary>
    /// Junks are found by their FirstPiece Id, so UnRegisterJunk must be given a junk whose
    /// FirstPiece is still the one used here.
    /// </summary>
    public void RegisterJunk(PuzzleJunk junk) {
        m_junks.Add(junk.FirstPiece.Id, junk);
    }

    public void UnRegisterJunk(PuzzleJunk junk) {
        m_junks.Remove(junk.FirstPiece.Id);
    }

    /// <summary>
    /// Counts "free units": each loose piece and each junk counts once, and pieces locked in place
    /// together count as one unit. Total is pieces plus junks; every piece in a junk or locked is
    /// subtracted, one is added back if any piece is locked, and each junk whose first piece is
    /// locked is subtracted. Example: 4 loose pieces, no junks, gives 4. Join two and the total
    /// becomes 5 (4 pieces + 1 junk) with 2 subtracted, so 3. All four in one junk gives 5 - 4 = 1,
    /// which counts as solved.
    /// </summary>
    public void UpdateProgress() {
        m_totalPieces = m_pieces.Count + m_junks.Count;
        m_freePieces = m_totalPieces;

        int posLocked = 0;
        foreach(var piece in m_pieces.Values) {
            //already free slot.. nothin to do
            if(piece.HasJunk || piece.PosLocked) {
                m_freePieces--;
            }
            if(piece.PosLocked) {
                posLocked++;
            }
        }
        //dead slot handling .. one modlock is satisified again
        if(posLocked > 0) {
            m_freePieces++;
        }
        foreach(var junk in m_junks.Values) {
            if(junk.FirstPiece.PosLocked) {
                m_freePieces--;
            }
        }
        // Checked before the last-piece test so that a jump straight to one unit runs only the
        // solved handler; the last-piece handler is then skipped because its value of two was
        // never seen.
        if(m_solvedHandled == false && m_freePieces == 1) {
            m_solvedHandled = true;
            StartCoroutine(HandleSolved());
        }
        if(m_lastPieceHandled == false && m_freePieces == 2) {
            m_lastPieceHandled = true;
            StartCoroutine(HandleLastPiece());
        }
        // The timer stops at one unit and starts again if the count rises, for example after
        // Restart.
        m_time.Running = m_freePieces > 1;
        MetricService.Instance.SendAchievements();
    }

    /// <summary>
    /// Maps the punch size string to an effect slot for m_lastPieceEffects and m_solvedEffect: "20"
    /// gives 0, "100" gives 3, "500" gives 8, and any other value gives -1.
    /// </summary>
    public int GetEffectIndex() {
        switch(GameConfig.TargetPunch) {

            case "20": {
                return 0;
            }
            case "40": {
                return 1;
            }
            case "60": {
                return 2;
            }
            case "100": {
                return 3;
            }
            case "150": {
                return 4;
            }
            case "200": {
                return 5;
            }
            case "300": {
                return 6;
            }
            case "400": {
                return 7;
            }
            case "500": {
                return 8;
            }
        }
        return -1;
    }

    /// <summary>
    /// Only subscribes to pick-up and drop from this point; HandleSolved and Restart remove both
    /// handlers.
    /// </summary>
    private IEnumerator HandleLastPiece() {
        Services.PuzzleTouchControler.Drop += this.LastPieceDrop;
        Services.PuzzleTouchControler.PickUp += this.LastPiecePickUp;

        yield return null;
    }

    /// <summary>
    /// Group drags get no effect; a single piece gets a glow instance parented to it at its local
    /// origin, on the piece's layer so the same camera draws both.
    /// </summary>
    private void LastPiecePickUp(IPuzzleDraggable piece, PickUpSource source) {
        if(piece == null) {
            return;
        }
        if(piece.Type == DraggableType.PieceGroup) {
            return;
        }
        m_lastPieceTarget = (PuzzlePiece)piece;

        var pieceTrans = m_lastPieceTarget.Trans;
        m_lastPieceEffect = UnityEngine.Object.Instantiate(m_lastPieceEffects[GetEffectIndex()], pieceTrans.position, pieceTrans.rotation);
        m_lastPieceEffectTrans = m_lastPieceEffect.transform;
        m_lastPieceEffectTrans.parent = pieceTrans;
        m_lastPieceEffectTrans.localPosition = Vector3.zero;
        GameObjectUtil.SetLayerRecursively(m_lastPieceEffect, m_lastPieceTarget.gameObject.layer);

        // Taking the piece from the drop bar is what unlocks the "MissingPiece" achievement.
        if(source == PickUpSource.DropBar) {
            // send achievement
            Debug.Log("ACHIEVEMENT MissingPiece") ;
            if( AchievementConfig.IsGameCenterAvailable )
            {
                Prime31.PlayGameServices.unlockAchievement(MetricService.GetAchievementID("MissingPiece", string.Empty), true);
            }
        }
        m_lastPieceSoundEffect = new SoundEvent("LastPieceEffect");
        m_lastPieceSoundEffect.Play();
    }

    /// <summary>
    /// Only dropping the same piece that received the effect removes it; other drops leave the glow
    /// in place.
    /// </summary>
    private void LastPieceDrop(IPuzzleDraggable piece) {
        if(piece == m_lastPieceTarget) {
            DestroyLastPieceEffect();
        }
    }

    /// <summary>
    /// The effect is detached from the piece first, so it survives when the piece moves or is
    /// destroyed, and is destroyed three seconds later, after its particles have faded. Fields are
    /// nulled so a second call does nothing.
    /// </summary>
    private void DestroyLastPieceEffect() {
        if (m_lastPieceEffectTrans != null)
        {
            m_lastPieceEffectTrans.parent = null;
            m_lastPieceEffectTrans = null;
        }
        
        // stop emitting and let the effect fade out before it is destroyed
        if (m_lastPieceEffect != null)
        {
            ParticleSystem[] particles = m_lastPieceEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                ParticleSystem.EmissionModule emission = particle.emission;
                emission.enabled = false;
            }
            StartCoroutine(DelayDestroyEffect(m_lastPieceEffect, 3f));
            m_lastPieceEffect = null;
        }

        if(m_lastPieceSoundEffect != null) {
            m_lastPieceSoundEffect.Stop(true);
            m_lastPieceSoundEffect = null;
        }
    }

    private IEnumerator DelayDestroyEffect(GameObject effect, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(effect);
    }

    /// <summary>
    /// Runs once when one unit remains. It saves the result, then replaces the pieces with a single
    /// textured punch box and turns the camera toward it. The yield lets the score menu switch
    /// happen a frame after scoring.
    /// </summary>
    private IEnumerator HandleSolved() {
        // clean up things for first
        Services.PuzzleTouchControler.Drop -= this.LastPieceDrop;
        Services.PuzzleTouchControler.PickUp -= this.LastPiecePickUp;
        DestroyLastPieceEffect();

        // wipe the savegame if it exist, since the player finished this game
        if( PuzzleSessionService.HasSession(SessionId) && ! Services.TutorialManager.IsTutorialRunning ) {
            PuzzleSessionService.Delete(SessionId);
        }
        
		SubmitScore();

        // signal to tutorials
        Services.TutorialManager.SignalCommand(global::CydeRio.TutorialCommand.PuzzleSolved);

        yield return null;

        if(m_skipScoreScreen == false) {
            // go to score menu
            MenuManager.Instance.ActiveMenu = "MenuScore";
            // NOTE: junk is NO longer added ot the game, we jsut show it till the puzze is over
        }

        // aninamtion stuff
        var junkEnum = m_junks.Values.GetEnumerator(); junkEnum.MoveNext();
        PuzzleJunk junk = junkEnum.Current;
        var junkTrans = junk != null ? junk.transform : m_pieces.Values.First().transform;
        Vector3 euler = junkTrans.localEulerAngles;
        // Tilts the reference to an x angle of 270 so the box created from its rotation lies flat
        // like the pieces; AlignPieces uses the same 270.
        euler.x = 270;
        junkTrans.localEulerAngles = euler;
        
        // Prefers the piece that was last picked up; otherwise the junk's first piece or any piece
        // gives the material and the punch root position.
        var lastPiece = m_lastPieceTarget;
        if(lastPiece == null) {
            lastPiece = junk != null ? junk.FirstPiece : m_pieces.Values.First();
        }

        var puzzleMat = lastPiece.GetComponent<Renderer>().sharedMaterial;

        var boxSpawnPos = lastPiece.ReconstrucPunshRootPos();
        m_box = m_generator.Punch.CreateBox(boxSpawnPos, junkTrans.rotation);

        // The box gets its own material copy, so fading its alpha and setting the motif texture do
        // not change the shared asset.
        m_boxMat = new Material(m_box.GetComponent<Renderer>().sharedMaterial);

        junkTrans = m_box.transform;
        var boxBody = m_box.AddComponent<Rigidbody>();
        boxBody.isKinematic = false;
        boxBody.useGravity = false;
        // Clamps the box close to the table height when it spawns above 0.01.
        if(m_box.transform.localPosition.y > 0.01f) {
            GUIHelper.SetLocalPositionY(m_box, 0.005f);
        }
        m_box.layer = PhysicsUtil.LayerPieceDrag;

        m_boxMat.mainTexture = puzzleMat.mainTexture;
        m_box.GetComponent<Renderer>().sharedMaterial = m_boxMat;

        var matColor = m_boxMat.color;
        var t = 0.0f;
        while(t < 1) {
            t += Time.deltaTime;

            // t rises from 0 to 1 over about one second, and alpha with it.
            matColor.a = t;
            m_boxMat.color = matColor;
            yield return null;
        }

        // Pieces and the junk are destroyed only after the box is fully visible, so the picture
        // never vanishes from the screen.
        if(junk != null) {
            Destroy(junk.gameObject);
        }
        foreach( var piece in m_pieces.Values )
            if( piece != null)
                Destroy(piece.gameObject);
        m_pieces.Clear();
        junk = null;

        // The box is driven through a kinematic body held by a FixedJoint, so rotating that body
        // turns the box with physics instead of setting its transform directly.
        var goJoint = new GameObject("Animate Complite Puzzle Joint");
        Rigidbody jointBody = goJoint.AddComponent<Rigidbody>();
        jointBody.isKinematic = true;
        jointBody.useGravity = false;

        FixedJoint joint = goJoint.AddComponent<FixedJoint>();
        jointBody.position = junkTrans.position;
        jointBody.rotation = junkTrans.rotation;
        joint.connectedBody = boxBody;

        var cam = Services.TableCamera;
        var startZoom = cam.CurrentZoom;
        var startPos = cam.TargetPos;
        var targetPos = junkTrans.position;
        var startAngle = junkTrans.rotation.eulerAngles.y;
        // awsome eagle viev animation
        
        t = 0.0f;
        // Each step turns the joint body by the gap between the box's current yaw and the curve's
        // target yaw, so the box follows m_endRotation from its start angle to 180 degrees. t
        // grows by deltaTime / m_endAnimationLenght, so a length of 2 gives about two seconds; the
        // camera pans to the box and zooms toward 1.42 on their own curves.
        while(t < 1) {
            var currentAngle = junkTrans.rotation.eulerAngles.y;
            var targetAngle = Mathf.Lerp(startAngle, 360 / 2, m_endRotation.Evaluate(t));

            jointBody.RotateAround(targetPos, Vector3.up, (targetAngle-currentAngle));

            cam.TargetPos = Vector3.Lerp(startPos, targetPos, m_endPan.Evaluate(t));
            
            var zoomIn = 1.42f;
            cam.ZoomMin = zoomIn;
            cam.CurrentZoom = Mathf.Lerp(startZoom, zoomIn, m_endZoom.Evaluate(t));

            t += Time.deltaTime * (1.0f / m_endAnimationLenght);
            yield return new WaitForFixedUpdate();
        }

        // The joint is released once the animation is over, so the box stays where the animation
        // left it.
        joint.connectedBody = null;
        Destroy(goJoint);

        var effect = UnityEngine.Object.Instantiate(m_solvedEffect[GetEffectIndex()], junkTrans.position, Quaternion.identity);
        var effectTrans = effect.transform;
        effectTrans.position = junkTrans.position;
        effectTrans.localRotation = Quaternion.Euler(270, 0, 0);
        GameObjectUtil.SetLayerRecursively(effect, m_box.layer);

        AudioManager.PlaySoundEvent("LastPieceSolved");
    }

    #endregion

    #region Actions
    /// <summary>
    /// Synchronous build path from explicit motif and punch data, without the Startup camera and
    /// menu handling; a saved session for the current motive id is applied afterwards.
    /// </summary>
    public void GeneratePuzzle(MotifData motif, PunchData punch) {
        m_time.Time = 0;

        m_generator.LoadPunch(punch.Ident, punch);
        m_generator.SetMotif(motif);

        m_generator.CreatePuzzle();

        UpdateProgress();
        m_sessionDirty = false;

        if(PuzzleSessionService.HasSession(GameConfig.TargetMotiveId)) {
            StartCoroutine(LateLoadSession());
        }
    }

    /// <summary>
    /// Destroys each piece through its root transform, then the punch and the solved box, and
    /// resets the help counters. The drop bar and table are reset first.
    /// </summary>
    public void Clear() {
        Services.DropBar.Reset();
        Services.Table.Reset();
        
        foreach(var piece in m_pieces.Values) {
            UnityEngine.Object.Destroy(piece.RootTransfrom.gameObject);
        }
        
        UnityEngine.Object.Destroy(m_generator.Punch.gameObject);
        if(m_box != null) {
            UnityEngine.Object.Destroy(m_box);
            m_box = null;
        }
        m_pieces.Clear();
        m_junks.Clear();

        m_helpsUsed = 0;
        m_helpJoinEdgeUsed = 0;
    }

    /// <summary>
    /// Bounds over positions of pieces on the table layer only. The center starts at the first such
    /// piece, so the box does not stretch back to the world origin. With no such piece, the result
    /// is a zero-size box at the origin.
    /// </summary>
    public Bounds GetPieceTableBounds() {
        var ret = new Bounds();
        bool found = false;
        foreach(var piece in m_pieces.Values) {
            if(piece.Layer == PhysicsUtil.LayerPiece) {
                if(!found) {
                    ret.center = piece.transform.position;
                    found = true;
                }
                ret.Encapsulate(piece.transform.position);
            }
        }
        return ret;
    }


    /// <summary>
    /// With exactly one piece, that piece is returned whatever its layer; otherwise only
    /// table-layer pieces are compared by squared distance, and null comes back if none is on that
    /// layer.
    /// </summary>
    public PuzzlePiece GetClosestPiece(Vector3 pos) {
        if(m_pieces.Count <= 0) {
            return null;
        }
        if(m_pieces.Count == 1) {
            return m_pieces.Values.First();
        }
        PuzzlePiece closes = null;
        float closesDistance = Single.MaxValue;
        foreach(var piece in m_pieces.Values) {
            if(piece.Layer != PhysicsUtil.LayerPiece) {
                continue;
            }
            float distance = (pos - piece.Trans.position).sqrMagnitude;
            if(distance < closesDistance) {
                closes = piece;
                closesDistance = distance;
            }
        }
        return closes;
    }

    /// <summary>
    /// Pieces on the table or being dragged are left alone; a piece on any other layer is taken out
    /// of the drop bar and put back on the table layer at unit scale. If the drop bar refuses, only
    /// a warning is logged and the layer stays as it was.
    /// </summary>
    public void UnlockPiece(PuzzlePiece piece) {
        if(piece.Layer == PhysicsUtil.LayerPiece || piece.Layer == PhysicsUtil.LayerPieceDrag) {
            return;
        }
        if(Services.DropBar.TryRemovePiece(piece)) {
            piece.Layer = PhysicsUtil.LayerPiece;
            piece.DragTransfrom.localScale = Vector3.one;
        } else {
            Debug.LogWarning("Failed to remove " + piece.Ident);
        }
    }

    /// <summary>
    /// Loose, unlocked interior pieces lying on the table are gathered into one group and sent to
    /// the drop bar, leaving border pieces and junks on the table. The session is marked dirty even
    /// when nothing moved.
    /// </summary>
    public void FilterEdge() {
        m_helpsUsed++;

        PuzzlePieceGroup group = PuzzlePieceGroup.CreateGroup();
        foreach(var piece in m_pieces.Values) {
            if(!piece.HasJunk && !piece.IsBorder && piece.Layer == PhysicsUtil.LayerPiece && !piece.PosLocked) {
                UnlockPiece(piece);
                group.AddPiece(piece);
            }
        }
        
        if(group.PieceCount > 0) {
            Services.DropBar.DropPiece(group, null, BORDER_TO_DROP_BAR);
        }
        m_sessionDirty = true;
    }

    /// <summary>
    /// Every unlocked border piece, including ones in the drop bar, is joined as far as the pieces
    /// allow. Each resulting junk is then either locked onto the punch, when snap mode is on, or
    /// put into the drop bar.
    /// </summary>
    public void JoinEdge() {
        m_helpsUsed++;
        m_helpJoinEdgeUsed++;

        List<PuzzlePiece> edge = new List<PuzzlePiece>();
        foreach(var piece in m_pieces.Values) {
            if(piece.IsBorder && !piece.PosLocked) {    
                UnlockPiece(piece);
                edge.Add(piece);
            }
        }
        if(edge.Count > 0) {
            List<PuzzleJunk> res = JoinBulk(edge);
            foreach( var junk in res ) {
                if(Services.ReferenceCard.SnapModeEnabled) {
                    Services.ReferenceCard.SnapToPunch.ForceLockPiece(junk.FirstPiece);
                } else {
                    Services.DropBar.DropPiece(junk.FirstPiece, null, BORDER_TO_DROP_BAR);
                }
            }
            Services.DropBar.FitContainers();
        }
        UpdateProgress();
        m_sessionDirty = true;
    }

    /// <summary>
    /// Join sounds are off during the whole bulk join so that many joins do not play many reward
    /// sounds. Input splits into the distinct junks already present and the loose pieces, which are
    /// taken out of the drop bar.
    /// </summary>
    public List<PuzzleJunk> JoinBulk(List<PuzzlePiece> pieces) {
        m_joinSoundActive = false;
        var lose = new List<PuzzlePiece>();
        var junks = new List<PuzzleJunk>();
        foreach(var piece in pieces) {  
            if(piece.HasJunk) {
                var junk = piece.Junk;
                if(!junks.Contains(junk)) {
                    junks.Add(junk);
                }
            } else {
                UnlockPiece(piece);
                lose.Add(piece);
            }
        }
        
        int count = -1;
        int loops = 0;
        // Each pass takes the last loose piece and tries to add it to any junk; failing that, it
        // tries to pair it with another loose piece, which creates a junk that is added to the
        // list. The loop ends when a pass joins nothing (the last loose piece fits nowhere), no
        // loose pieces are left, or after 1000 passes.
        while(count != 0 && lose.Count > 0 && loops < 1000) {
            count = 0;
            loops++;
            
            var piece = lose[lose.Count - 1];
            foreach(var junk in junks) {
                if(junk.TryJoin(piece, false) != JoinResult.NotJoined) {
                    lose.Remove(piece);
                    count++;
                    break;
                }
            }
            if(count <= 0) {
                for(int j=0; j < lose.Count; j++) {
                    var piece2 = lose[j];
                    if(piece == piece2) {
                        continue;
                    }
                    if(piece.TryJoin(piece2, true, false) == JoinResult.Joined) {
                        count++;
                        lose.Remove(piece2);
                        lose.Remove(piece);
                        junks.Add(piece.Junk);
                        break;
                    }
                }
            }
        }

        count = -1;
        loops = 0;
        // Merges junks pairwise. After a merge both entries are removed and the surviving junk,
        // found again through junk1's first piece, is added once. Passes repeat until one joins
        // nothing or 1000 have run.
        while(count != 0 && junks.Count > 0 && loops < 1000) {
            loops++;
            count = 0;
            for(int i=0; i < junks.Count; i++) {
                var junk1 = junks[i];
                for(int j=0; j < junks.Count; j++) {
                    if(i != j) {
                        var junk2 = junks[j];
                        if(junk1.TryJoin(junk2, false) == JoinResult.Joined) {
                            count++;
                            junks.Remove(junk2);
                            junks.Remove(junk1);
                            var junk = junk1.FirstPiece.Junk;
                            if(!junks.Contains(junk)) {
                                junks.Add(junk1.FirstPiece.Junk);
                            }
                        }
                    }
                }
            }
        }

        m_joinSoundActive = true;
        // With several junks left, the list is rebuilt from each FirstPiece's current Junk, so
        // each junk is returned once even if merges left several entries for it.
        if(junks.Count > 1) {
            var firstPieces = new List<PuzzlePiece>(junks.Count);
            foreach(var junk in junks) {
                if(!firstPieces.Contains(junk.FirstPiece)) {
                    firstPieces.Add(junk.FirstPiece);
                }
            }
            
            var distinctJunks = new List<PuzzleJunk>(firstPieces.Count);
            foreach(var piece in firstPieces) {
                if(!distinctJunks.Contains(piece.Junk)) {
                    distinctJunks.Add(piece.Junk);
                }
            }
            return distinctJunks;
        }
        return junks;
    }

    private bool _alreadyAlignedPieces = false;
    public bool AlreadyAlignedPieces { get { return _alreadyAlignedPieces; } }

    /// <summary>
    /// Counts as a help. Loose pieces and junks not parented elsewhere that are more than 7 degrees
    /// off the face-up reference are turned back to it; single pieces keep a random yaw of up to 7
    /// degrees so the table does not look gridded, while junks are set exactly.
    /// </summary>
    public void AlignPieces() {
        m_helpsUsed++;
        var qRef = Quaternion.Euler(270, 180, 0);
        foreach(var piece in m_pieces.Values) {
            var t = piece.DragTransfrom;
            if(!piece.HasJunk && t.parent == null && Quaternion.Angle(qRef, t.rotation) > 7.0f ) {
                t.localRotation = Quaternion.Euler(270, 180 + UnityEngine.Random.Range(-7f, 7f), 0);
            }
        }
        foreach(var junk in m_junks.Values) {
            var t = junk.transform;
            if(t.parent == null && Quaternion.Angle(qRef, t.rotation) > 7.0f ) {
                t.localRotation = Quaternion.Euler(270, 180, 0);
            }
        }

        Services.Table.AlignPieces();
        Services.DropBar.AlignPieces();

        _alreadyAlignedPieces = true;
        

        m_sessionDirty = true;
    }

    /// <summary>
    /// Refused at two free units or fewer, so this help never makes the final join. It tries a
    /// random loose piece first and falls back to merging two junks.
    /// </summary>
    public void JoinRandom() {
        if(m_freePieces <= 2) {
            return;
        }
        m_helpsUsed++;
        
        if (JoinRandomPice() == false) {
            JoinRandomJunk();
        }
        
        UpdateProgress();
    }

    /// <summary>
    /// Picks a random loose piece that is not parented elsewhere and a random link of its node; a
    /// link Id of -1 means no neighbour to join. Returns true only if the join happened.
    /// </summary>
    public bool JoinRandomPice() {
        List<PuzzlePiece> lose = new List<PuzzlePiece>();
        bool ok = false;

        foreach(var piece in m_pieces.Values) {
            if(!piece.HasJunk && piece.DragTransfrom.parent == null) {
                lose.Add(piece);
            }
        }

        if(lose.Count > 0) {
            int id = UnityEngine.Random.Range(0, lose.Count);
            PuzzlePiece from = lose[id];
            int toId = 0;
            PuzzleNode node = from.Node;
            PuzzleLink link = node.GetRandomLink();
            toId = link.Id;
            if(toId != -1) {
                PuzzlePiece target = m_pieces[toId];
                ok = JoinPair(from, target) != JoinResult.NotJoined;
            }
        }
        return ok;
    }

    /// <summary>
    /// Candidates are junks not parented elsewhere. A random one is taken out and tried against the
    /// rest; if none accepts, another is drawn, until fewer than two remain.
    /// </summary>
    public bool JoinRandomJunk() {
        List<PuzzleJunk> junks = new List<PuzzleJunk>();
        foreach(var junk in m_junks.Values) {
            if(junk.transform.parent == null) {
                junks.Add(junk);
            }
        }
        while(junks.Count > 1) {
            var from = junks[UnityEngine.Random.Range(0, junks.Count)];
            junks.Remove(from);
            foreach(var junk in junks) {
                if(from != junk && from.TryJoin(junk, false) == JoinResult.Joined) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A junk on either side receives the other piece; two loose pieces are tried in both
    /// directions, since one direction can fail where the other succeeds.
    /// </summary>
    public JoinResult JoinPair(PuzzlePiece first, PuzzlePiece second) {
        if(first.HasJunk) {
            return first.Junk.TryJoin(second, false);
        } else if(second.HasJunk) {
            return second.Junk.TryJoin(first, false);
        } else if(first.TryJoin(second, false, false) == JoinResult.NotJoined) {
            return second.TryJoin(first, false, false);
        }
        return JoinResult.Joined;
    }

    /// <summary>
    /// Scale that fits the bounds' largest extent into the given space at 45 percent, with a small
    /// size-based reduction. Example: space 10, extents (2, 1, 0.5) give (10/2 - 0.002) * 0.45 =
    /// 2.2491.
    /// </summary>
    public static float CalculateBoundsScale(float space, Bounds bounds) {
        var vext = bounds.extents;
        var biggest = Mathf.Max(vext.x, vext.y, vext.z);
        var scale = ((space / biggest) - (biggest * 0.001f)) * 0.45f;
        return scale;
    }

    /// <summary>
    /// Rebuilds piece layout from a save in three passes, yielding every ASYN_FRAM_OPS steps: place
    /// loose pieces and junk roots, attach junk members, then move whole junks into the drop bar.
    /// Members wait for the second pass because their junk exists only once its root record has
    /// been read.
    /// </summary>
    private IEnumerator LoadPuzzle(PuzzleSave save) {
        var junkDropBarIndex = new Stack<int>();
        var junkDropBarRoot = new Stack<PuzzleJunk>();
        var junkParts = new Stack<PuzzlePieceSave>();

        int i = 0;
        foreach(var pieceSave in save.pieces) {
            if(i % ASYN_FRAM_OPS == 0) {
                yield return null;
            }
            i++;

            PuzzlePiece piece = null;
            
            // Records for pieces that this punch did not create are skipped.
            if (m_pieces.TryGetValue(pieceSave.id, out piece) == false) 
                continue;
            
            Transform trans = piece.Trans;
            piece.PosLocked = pieceSave.state == 1;
            if(pieceSave.junkId == -1) {
                if(pieceSave.dropBarIndex == -1) {
                    LoadPosGlobal(pieceSave, trans);
                } else {
                    Services.DropBar.AddPiece(piece, pieceSave.dropBarIndex, false);
                    trans.localRotation = pieceSave.rot.ToQuaternion();
                }
            } else if(pieceSave.id == pieceSave.junkId) {
                Vector3 pos = pieceSave.pos.ToVector3();
                Quaternion rot = pieceSave.rot.ToQuaternion();
                LoadPosGlobal(pieceSave, trans);
                PuzzleJunk junk = PuzzleJunk.CreateJunk(pos, rot);
                junk.AddPiece(piece);
                if(pieceSave.dropBarIndex >= 0) {
                    junkDropBarIndex.Push(pieceSave.dropBarIndex);
                    junkDropBarRoot.Push(junk);
                }
            } else {
                junkParts.Push(pieceSave);
            }
        }

        i = 0;
        while(junkParts.Count > 0) {
            if(i % ASYN_FRAM_OPS == 0) {
                yield return null;
            }
            i++;

            var pieceSave = junkParts.Pop();
            PuzzleJunk junk = null;
            PuzzlePiece piece = null;
            // A member is attached at its saved local position; if no junk is registered under its
            // junkId or the piece is unknown, the member is skipped.
            if(m_junks.TryGetValue(pieceSave.junkId, out junk) && m_pieces.TryGetValue(pieceSave.id, out piece)) {
                junk.ForceAddPiece(piece, pieceSave.pos.ToVector3());
            }
        }

        i = 0;
        while(junkDropBarRoot.Count > 0) {
            if(i % ASYN_FRAM_OPS == 0) {
                yield return null;
            }
            i++;

            int index = junkDropBarIndex.Pop();
            PuzzleJunk junk = junkDropBarRoot.Pop();
            Transform trans = junk.transform;
            // The junk's world rotation is read before AddPiece and written back as its local
            // rotation, so it keeps its look inside the drop bar.
            Quaternion rot = trans.rotation;
            Services.DropBar.AddPiece(junk.FirstPiece, index, false);
            trans.localRotation = rot;
        }

        Services.DropBar.FitContainers();
        Services.DropBar.Reposition();
        UpdateProgress();
    }

    /// <summary>
    /// Positions are stored so LoadPuzzle can replay them. On the table, loose pieces and junk
    /// roots are global, while junk members are local to their junk. In the drop bar, every piece
    /// is local and gets its bar index; table pieces store -1. junkId is the id of the junk's first
    /// piece, or -1 when the piece is loose.
    /// </summary>
    public PuzzleSave SavePuzzle() {
        var save = new PuzzleSave();
        save.puzzleId = GameConfig.TargetMotiveId;
        save.punchId = GameConfig.TargetPunch;

        var pieceSaves = new List<PuzzlePieceSave>();
        foreach(var piece in m_pieces.Values) {
            var pieceSave = new PuzzlePieceSave();
            pieceSave.id = piece.Id;
            var trans = piece.Trans;
            if(piece.Layer == PhysicsUtil.LayerPiece) {
                if( ! piece.HasJunk ) {
                    SavePosGlobal(pieceSave, trans);
                    pieceSave.junkId = -1;
                } else {
                    var junk = piece.Junk;
                    bool isFirst = junk.FirstPiece == piece;
                    if(isFirst) {
                        SavePosGlobal(pieceSave, trans);
                    } else {
                        SavePosLocal(pieceSave, trans);
                    }
                    pieceSave.junkId = junk.FirstPiece.Id;
                }
                pieceSave.dropBarIndex = -1;
            } else {
                SavePosLocal(pieceSave, trans);
                if(piece.HasJunk == false) {
                    pieceSave.junkId = -1;
                } else {
                    pieceSave.junkId = piece.Junk.FirstPiece.Id;
                }
                pieceSave.dropBarIndex = Services.DropBar.GetDropBarIndex(piece);
            }
            pieceSaves.Add(pieceSave);
        }
        save.pieces = pieceSaves;
        return save;
    }

    /// <summary>
    /// Join sounds are silenced while pieces reattach; after loading, camera position, reference
    /// card, time, help counters and interactions are restored, with a fresh interaction record
    /// when the save had none.
    /// </summary>
    private IEnumerator LoadSession(PuzzleSession session) {
        m_joinSoundActive = false;
        yield return StartCoroutine(LoadPuzzle(session.puzzle));
        var transCam = Services.TableCamera.transform;
        transCam.position = session.camPos.ToVector3();
        Services.ReferenceCard.Load(session.refCard);
        m_time.Time = session.time;
        m_helpsUsed = session.HelpsUsed;
        m_helpJoinEdgeUsed = session.HelpJoinEdgeUsed;
        GameConfig.Interactions = session.Interactions;
        if( GameConfig.Interactions == null ) {
            GameConfig.Interactions = new PuzzleSessionInteractions();
        }
        m_sessionDirty = false;
        m_joinSoundActive = true;
    }

    /// <summary>
    /// Never saves during a tutorial. A solved puzzle has its save deleted instead of stored;
    /// otherwise a save is written only when something changed since the last store or load.
    /// </summary>
    public void StoreSession() {
        if(Services.TutorialManager.IsTutorialRunning) {
            return;
        }

        UpdateProgress();
        var progress = Progress;
        if(progress >= 1) {
            if(PuzzleSessionService.HasSession(SessionId)) {
                PuzzleSessionService.Delete(SessionId);    
            }
        } else if(m_sessionDirty) {
            PuzzleSessionService.Store(SaveSession());
            m_sessionDirty = false;
        }
    }

    /// <summary>
    /// Captures camera pose, reference card, piece layout, progress, elapsed time, a local
    /// timestamp in ticks, the help counters and the interactions; dropBarPos is always written as
    /// 0.
    /// </summary>
    public PuzzleSession SaveSession() {
        var session = new PuzzleSession();
        var transCam = Services.TableCamera.transform;
        session.camPos = transCam.position.ToArray();
        session.camRot = transCam.rotation.ToArray();
        session.dropBarPos = 0;
        session.refCard = Services.ReferenceCard.Save();
        session.puzzle = SavePuzzle();
        session.progress = Progress;
        session.time = m_time.Time;
        session.timeStamp = DateTime.Now.Ticks;
        session.HelpsUsed = m_helpsUsed;
        session.HelpJoinEdgeUsed = m_helpJoinEdgeUsed;
        session.Interactions = GameConfig.Interactions;
        return session;
    }

    private void LoadPosGlobal(PuzzlePieceSave piecesSave, Transform trans) {
        trans.position = piecesSave.pos.ToVector3();
        trans.rotation = piecesSave.rot.ToQuaternion();
    }
    private void LoadPosLocal(PuzzlePieceSave piecesSave, Transform trans) {
        trans.localPosition = piecesSave.pos.ToVector3();
        trans.localRotation = piecesSave.rot.ToQuaternion();
    }

    private void SavePosGlobal(PuzzlePieceSave piecesSave, Transform trans) {
        piecesSave.pos = trans.position.ToArray();
        piecesSave.rot = trans.rotation.ToArray();
    }

    private void SavePosLocal(PuzzlePieceSave piecesSave, Transform trans) {
        piecesSave.pos = trans.localPosition.ToArray();
        piecesSave.rot = trans.localRotation.ToArray();
    }

    
    /// <summary>
    /// Results are tracked under a key built from the punch, for example "Punsh100". Values that
    /// include help are always sent; the "normal" completion and time only when no help was used.
    /// </summary>
    private void SubmitScore()
    {
        var metricService = MetricService.Instance;
        var tracker = metricService.Tracker;

        string plattformKeyForMeasurement = string.Format("Punsh{0}", GameConfig.TargetPunch);
        bool usedIndication = (m_helpsUsed > 0);
        
        float timeInSeconds = m_time.Time;
        // Seconds become hundredths before the platform conversion: 83.456 s gives 8345.6, which
        // Convert.ToInt64 rounds to 8346.
        Int64 timeInCentiSeconds = Convert.ToInt64(timeInSeconds * 100.0f);
        timeInCentiSeconds = CydeRioGameNetworkManager.ConvertTimeToPlatformTimeUnit(timeInCentiSeconds);

        tracker.TrackValue(plattformKeyForMeasurement, "CompletedHelp", 1);
        tracker.TrackValue(plattformKeyForMeasurement, "TimeHelp", timeInCentiSeconds);
        
        if( usedIndication == false )
        {
            tracker.TrackValue(plattformKeyForMeasurement, "Completed", 1);
            tracker.TrackValue(plattformKeyForMeasurement, "TimeNormal", timeInCentiSeconds);
        }

        // Show LeaderBoard and ScoreBoard only when In Not in Core Tutorial
        if(GameConfig.TargetGameMode != PuzzleMode.CoreTutorial) {
            Services.MenuScore.SetData(timeInSeconds, GameConfig.TargetPunch, usedIndication);
        }

        metricService.SendAchievements();
        metricService.SendLeaderboard();

        AnalyticsManager.LogGameEvent("Game completed", true);
    }
    
    /// <summary>
    /// Leaves at once from the score screen or when MenuGame.TutorialDone is set. Otherwise, unless
    /// a message box is already open, it closes the open panels and asks for confirmation, with the
    /// timer paused while the question is shown.
    /// </summary>
    public void TryGoHome() {
        // just exit without confirm if in score screen or the player skipped the tutorial
        if( MenuManager.Instance.ActiveMenu == "MenuScore" || MenuGame.TutorialDone ) {
            GoHome();
        } else if(Services.MessageBox.Open == false) {
            if(Services.MenuGame.Options.IsVisible()) {
                Services.MenuGame.Options.Close();
            }
            if(Services.MenuGame.PuzzleToolsView.IsVisible()) {
                Services.MenuGame.PuzzleToolsView.Close();
            }
            if (Services.MenuGame.HelpView.Visible) {
                Services.MenuGame.HelpView.Hide();
            }
            Services.MessageBox.ShowMessage(InternationalizationManager.GetString("core_popup_gohome"), UIMessageBox.DisplayOption.ColorizeYes, GoHomeResult);
            Timer.Running = false;
        }

    }

    /// <summary>
    /// The timer runs again whatever the answer; on Yes, GoHome starts the scene change.
    /// </summary>
    private void GoHomeResult(UIMessageBox.Result res) {
        if(res == UIMessageBox.Result.Yes) {
            GoHome();
        }
        Timer.Running = true;
    }

    public void GoHome() {
        if(Services.TutorialManager.IsTutorialRunning) {
            AnalyticsManager.LogTutorialCanceled();
        }
        StartCoroutine(GoHomeWorker());
    }
    
    private void DeactivateGameObject(string name) {
        GameObject objGame = GameObject.Find(name);
        if(objGame != null) {
            objGame.SetActive(false);
        }
    }
    
    /// <summary>
    /// Time runs again so the scene change and its waits can proceed. The loading view is shown
    /// before anything else, and the session is stored one frame later.
    /// </summary>
    private IEnumerator GoHomeWorker() {        
        Time.timeScale = 1;
        
        // Signal to the mertic tarcker api that the puzzle has ended
        if( Progress < 1.0f )
        {
            AnalyticsManager.LogGameEvent("Game aborted", true);
        }
        
        // Hide the message box as the player has obviously requested to leave to the menu
        Services.MessageBox.Hide();
        
        //enable loading progress view and disable the buttons so they can't spam it in particular the game menu
        GameObject.Find("LoadingView").transform.GetChild(0).gameObject.SetActive(true);
        
        // On an iPad 2 or any Android device, menus are deactivated, and the pieces, punch and box
        // are destroyed before the scene change to free memory. Android also drops the motif
        // texture and skips the screen capture, while other devices capture the screen first.
        bool isLowEndDevice = (ConfigurationManager.IsiPad2 || HardwareHelper.IsAndroid );
        
        if( isLowEndDevice == true ) {
            DeactivateGameObject("MenuGame");
            DeactivateGameObject("MenuGameHomeButton");
        }

        yield return null;
        StoreSession();
        
        if( isLowEndDevice == true ) {
            //NOTE HARD CLEAN. This is standard killing, no rest for the wicked ...
            //Clear immdialty ...

            foreach(var piece in m_pieces.Values) {
                Destroy(piece.gameObject);
            }

            Services.ReferenceCard.SnapToPunch.gameObject.SetActive(false);//hide the reference card so it's not visible in the screenshot
            
            if(m_box != null) {
                Destroy(m_box);
                m_box = null;
            }
            
            m_generator.Unload();

            Resources.UnloadUnusedAssets();
            
            if( HardwareHelper.IsAndroid ) {
                ImageCache.DestroyTexture( GameConfig.TargetMotive, true );
                GameConfig.TargetMotive = null;
            } else {
                yield return StartCoroutine(SceneLoader.CaptureScreen());
            }
        } else {
            yield return StartCoroutine(SceneLoader.CaptureScreen());
        }
        // The motif texture is destroyed only after the main menu scene has loaded, through the
        // completion callback.
        SceneLoader.LoadScene(NextScene.MainMenu, () => {
            Destroy(GameConfig.TargetMotive);
        });
    }

    
    /// <summary>
    /// Rebuilds the same puzzle from scratch: optionally deletes the save, clears pieces,
    /// regenerates, and resets interactions, timer and the one-shot last-piece/solved flags.
    /// </summary>
    public void Restart(bool clearSave) {
        if(clearSave) {
            PuzzleSessionService.Delete(SessionId);
        }
        
        Services.ReferenceCard.Reset();
        
        m_time.Time = 0;

        m_ignoreCollision = true;
        Clear();
        m_generator.CreatePuzzle();
        GameConfig.Interactions = new PuzzleSessionInteractions();
        UpdateProgress();
        m_ignoreCollision = false;

        m_lastPieceHandled = false;
        m_solvedHandled = false;

        m_sessionDirty = false;

        
        
        Services.TableCamera.ClearDrag();

        // Removes the last-piece handlers in case HandleLastPiece subscribed them before the
        // restart, so a new run does not receive old effects.
        Services.PuzzleTouchControler.Drop -= this.LastPieceDrop;
        Services.PuzzleTouchControler.PickUp -= this.LastPiecePickUp;
        
        MenuGame menuGame = MenuManager.Instance.GetMenu("MenuGame").GetComponent<MenuGame>();
        menuGame.BroadcastMessage("MenuShow");
        Services.MenuGame.PuzzleToolsView.Init();

        AudioManager.PlaySoundEvent("PuzzleStart");
    }

    /// <summary>
    /// The punch data id is built from the punch size, such as "punch_40" for a 40-piece punch; the
    /// default material is reloaded first because SetMotif uses it.
    /// </summary>
    public void LoadPunsh() {
        LoadMaterial();
        string dataId = "punch_" + GameConfig.TargetPunch;
        m_generator.LoadPunch(dataId, m_data.GetPunch(dataId));
        m_generator.SetMotif(GameConfig.TargetMotive, m_defaultMaterial);
    }

    /// <summary>
    /// Any earlier copy is destroyed so repeated loads do not pile up materials; the puzzle works
    /// on a copy and the source asset is unloaded.
    /// </summary>
    private void LoadMaterial() {
        if(m_defaultMaterial != null) {
            Destroy(m_defaultMaterial);
        }
        var asset = Resources.Load(m_defaultMaterialPath, typeof(Material)) as Material;
        m_defaultMaterial = new Material(asset);
        Resources.UnloadAsset(asset);
    }

    #endregion

    #region Sounds

    /// <summary>
    /// Static so that PlayJoinSound, which is static too, can read it. Bulk joins, session loading
    /// and the settle wait set it to false.
    /// </summary>
    private static bool m_joinSoundActive = true;
    public static bool JoinSoundActive { get { return m_joinSoundActive; } }

    static float m_lastRevardPlayTime = 0.0f;
    static int   m_lastRevardPlayPos = 0;
    
    static Dictionary<string, int> ou;

    /// <summary>
    /// The base join sound plays each time, plus a reward sound that climbs with quick joins: joins
    /// at 0, 1, 2 and 3 seconds play JoinReward, Chain1, Chain2 and Chain3, and later ones stay on
    /// Chain3 until Update resets the chain after four quiet seconds.
    /// </summary>
    public static void PlayJoinSound() {
        if(!m_joinSoundActive) {
            return;
        }
        AudioManager.PlaySoundEvent("PieceJoin");
        switch ( m_lastRevardPlayPos ) {
            case 0:
                AudioManager.PlaySoundEvent("JoinReward");
                break;
            case 1:
                AudioManager.PlaySoundEvent("JoinRewardChain1");
                break;
            case 2:
                AudioManager.PlaySoundEvent("JoinRewardChain2");
                break;
            default:
                AudioManager.PlaySoundEvent("JoinRewardChain3");
                break;
        }
        m_lastRevardPlayPos++;
        m_lastRevardPlayTime = Time.time;
    }

    #endregion

}
