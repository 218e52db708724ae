/*
 * Saves a puzzle in progress as a puzzle id, a punchId and the list of saved pieces, required
 * protobuf fields 1 to 3. PuzzleSession embeds it.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace ProtoDataModel {
	[ProtoContract()]
	public class PuzzleSave {

		private string _puzzleId;
		private string _punchId;
		private List<PuzzlePieceSave> _pieces;

		[ProtoMember(1, IsRequired = true)]
		public string puzzleId {
			get { return _puzzleId; }
			set { _puzzleId = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public string punchId {
			get { return _punchId; }
			set { _punchId = value; }
		}

		[ProtoMember(3, IsRequired = true)]
        public List<PuzzlePieceSave> pieces {
			get { return _pieces; }
			set { _pieces = value; }
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			// Uses \n\r pairs as line breaks and puts each piece on its own tab-indented line. The
			// foreach below throws if pieces is null.
			sb.Append(string.Format("puzzleId: '{0}'\n\rpunchId: '{1}'\n\r", _puzzleId, _punchId));

			sb.Append("\n\rpieces: \n\r'");
			foreach (PuzzlePieceSave p in _pieces) {
				sb.Append("\n\r\t");
				sb.Append(p.ToString());
			}
			sb.Append("\n\r'");
			return sb.ToString();
		}
	}
}
