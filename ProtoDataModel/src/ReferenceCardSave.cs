/*
 * Saves the reference card as required protobuf fields 1 to 5: an int state, a table position, a
 * GUI position and rotation, and a GUI zoom. PuzzleSession holds it as field 2.
 */
using ProtoBuf;

namespace ProtoDataModel
{
	[ProtoContract()]
	public class ReferenceCardSave {
		
		private int _state;
		/// <summary>
		/// None of the arrays has a fixed length here; callers decide how many components to store.
		/// </summary>
		private float[] _posTable;
		private float[] _posGui;
		private float[] _rotGui;
		private float _zoomGui;
		
		[ProtoMember(1, IsRequired = true)]
		public int state {
			get { return _state; }
			set { _state = value; }
		}

		[ProtoMember(2, IsRequired = true)]
	    public float[] posTable {
			get { return _posTable; }
			set { _posTable = value; }
		}

		[ProtoMember(3, IsRequired = true)]
	    public float[] posGui {
			get { return _posGui; }
			set { _posGui = value; }
		}

		[ProtoMember(4, IsRequired = true)]
	    public float[] rotGui {
			get { return _rotGui; }
			set { _rotGui = value; }
		}

		[ProtoMember(5, IsRequired = true)]
		public float zoomGui {
			get { return _zoomGui; }
			set { _zoomGui = value; }
		}

	}
}
