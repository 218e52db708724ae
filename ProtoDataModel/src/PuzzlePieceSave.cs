/*
 * Stores the saved state of one puzzle piece as required protobuf fields 1 to 6: an int id, float
 * arrays for position and rotation, and three int values named junkId, dropBarIndex and state.
 * PuzzleSave keeps a list of these pieces, and ToString prints the arrays through VectorToString.
 */
using ProtoBuf;

namespace ProtoDataModel
{
	[ProtoContract()]
	public class PuzzlePieceSave {

		private int _id;
		/// <summary>
		/// No length is fixed here; VectorToString prints however many components the array holds.
		/// </summary>
		private float[] _pos;
		private float[] _rot;
		private int _junkId;
		private int _dropBarIndex;
		private int _state;

		[ProtoMember(1, IsRequired = true)]
		public int id {
			get { return _id; }
			set { _id = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public float[] pos {
			get { return _pos; }
			set { _pos = value; }
		}
		
		[ProtoMember(3, IsRequired = true)]
		public float[] rot {
			get { return _rot; }
			set { _rot = value; }
		}

		[ProtoMember(4, IsRequired = true)]
		public int junkId {
			get { return _junkId; }
			set { _junkId = value; }
		}

		[ProtoMember(5, IsRequired = true)]
		public int dropBarIndex {
			get { return _dropBarIndex; }
			set { _dropBarIndex = value; }
		}

		[ProtoMember(6, IsRequired = true)]
		public int state {
			get { return _state; }
			set { _state = value; }
		}

		public override string ToString() {
			return string.Format("id: '{0}', pos: '{1}', rot: '{2}', junkId: '{3}', dropBarIndex: '{4}', state: '{5}'", _id, VectorToString(_pos), VectorToString(_rot), _junkId, _dropBarIndex, _state);
		}

		/// <summary>
		/// Joins the components with a bare comma, using the first flag to skip the separator
		/// before the first item; for example, {1.5, 0, -2} gives 1.5,0,-2. An empty array gives an
		/// empty string, and a null array throws in the foreach.
		/// </summary>
		private string VectorToString(float[] vec) {
			string str = string.Empty;
			bool first = true;
			foreach (var item in vec)
			{
				if (!first) {
					str += ",";
				}
				str += item.ToString();
				first = false;	
			}
			return str;
		}

	}
}
