/*
 * Captures a whole play session for saving. It holds the PuzzleSave with its pieces and the
 * ReferenceCardSave, along with camera position and rotation arrays, the drop bar position,
 * progress, elapsed time, a timestamp, two help counters and a block of interaction counters.
 * Every member of PuzzleSession and of PuzzleSessionInteractions is a required protobuf field.
 * Because these are two separate contracts, each numbers its fields from 1 on its own, and the
 * interactions block nests inside the session as field 11.
 */
using ProtoBuf;
using ProtoDataModel;

namespace ProtoDataModel {
    [ProtoContract()]
    public class PuzzleSession {

        private PuzzleSave _puzzle;
        private ReferenceCardSave _refCard;
        private float[] _camPos;
        private float[] _camRot;
        private float _dropBarPos;
        private float _progress;
        private float _time;
        private long _timeStamp;
        /// <summary>
        /// Both help counters start at 0. As required fields they are written even while still 0.
        /// </summary>
        private int _helpsUsed=0;
        private int _helpJoinEdgeUsed = 0;

        [ProtoMember(1, IsRequired = true)]
        public PuzzleSave puzzle {
            get { return _puzzle; }
            set { _puzzle = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public ReferenceCardSave refCard {
            get { return _refCard; }
            set { _refCard = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public float[] camPos {
            get { return _camPos; }
            set { _camPos = value; }
        }

        [ProtoMember(4, IsRequired = true)]
        public float[] camRot {
            get { return _camRot; }
            set { _camRot = value; }
        }

        [ProtoMember(5, IsRequired = true)]
        public float dropBarPos {
            get { return _dropBarPos; }
            set { _dropBarPos = value; }
        }

        [ProtoMember(6, IsRequired = true)]
        public float progress {
            get { return _progress; }
            set { _progress = value; }
        }

        [ProtoMember(7, IsRequired = true)]
        public float time {
            get { return _time; }
            set { _time = value; }
        }

        [ProtoMember(8, IsRequired = true)]
        public long timeStamp {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        /// <summary>
        /// Unlike the fields, these property names are PascalCase, but only the number 9 identifies
        /// the member on the wire.
        /// </summary>
        [ProtoMember(9, IsRequired = true)]
        public int HelpsUsed {
            get { return _helpsUsed; }
            set { _helpsUsed = value; }
        }

        [ProtoMember(10, IsRequired = true)]
        public int HelpJoinEdgeUsed
        {
            get { return _helpJoinEdgeUsed; }
            set { _helpJoinEdgeUsed = value; }
        }

        /// <summary>
        /// This auto-property has no initializer, so a new PuzzleSession has a null Interactions
        /// until one is assigned.
        /// </summary>
        [ProtoMember(11, IsRequired = true)]
        public PuzzleSessionInteractions Interactions { get; set; }

    }
    
    /// <summary>
    /// Counts how often drop bar actions and tools were used during a session, kept as its own
    /// contract so that it can nest as field 11.
    /// </summary>
    [ProtoContract()]
    public class PuzzleSessionInteractions
    {
        /// <summary>
        /// Starts every counter at 0, so a fresh block reports that nothing has been used.
        /// </summary>
        public PuzzleSessionInteractions()
        {
            DropBarPiece = 0;
            DropBarChunk = 0;
            DropBarPieceGroup = 0;
            DropBarMaxWidth = 0;
            ToolSolvePiecesRotation = 0;
            ToolSolveBorderPieces = 0;
            ToolMoveInnerPiecesToDropBar = 0;
            ToolPlacePreviewOnTable = 0;
            ToolSnapToPreview = 0;
            ToolSnapToPreviewUsed = 0;
        }
        
        [ProtoMember(1, IsRequired = true)]
        public long DropBarPiece { get; set; }

        [ProtoMember(2, IsRequired = true)]
        public long DropBarChunk { get; set; }

        [ProtoMember(3, IsRequired = true)]
        public long DropBarPieceGroup { get; set; }

        /// <summary>
        /// The only int among these counters; all the others are long.
        /// </summary>
        [ProtoMember(4, IsRequired = true)]
        public int DropBarMaxWidth { get; set; }

        [ProtoMember(5, IsRequired = true)]
        public long ToolSolvePiecesRotation { get; set; }

        [ProtoMember(6, IsRequired = true)]
        public long ToolSolveBorderPieces { get; set; }

        [ProtoMember(7, IsRequired = true)]
        public long ToolMoveInnerPiecesToDropBar { get; set; }

        [ProtoMember(8, IsRequired = true)]
        public long ToolPlacePreviewOnTable { get; set; }

        [ProtoMember(9, IsRequired = true)]
        public long ToolSnapToPreview { get; set; }

        [ProtoMember(10, IsRequired = true)]
        public long ToolSnapToPreviewUsed { get; set; }


        /// <summary>
        /// Prints all ten counters on one line in field-number order, for example DropBarPiece=3
        /// DropBarChunk=0 and so on.
        /// </summary>
        public override string ToString()
        {
            return $"PuzzleSessionInteractions [ DropBarPiece={DropBarPiece} DropBarChunk={DropBarChunk} DropBarPieceGroup={DropBarPieceGroup} DropBarMaxWidth={DropBarMaxWidth} ToolSolvePiecesRotation={ToolSolvePiecesRotation} ToolSolveBorderPieces={ToolSolveBorderPieces} ToolMoveInnerPiecesToDropBar={ToolMoveInnerPiecesToDropBar} ToolPlacePreviewOnTable={ToolPlacePreviewOnTable} ToolSnapToPreview={ToolSnapToPreview} ToolSnapToPreviewUsed={ToolSnapToPreviewUsed}]";
        }
    }
}
