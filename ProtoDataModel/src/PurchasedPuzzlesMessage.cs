/*
 * Returns the puzzles bought together with the coin balance that results, as required protobuf
 * fields 1 and 2.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace ProtoDataModel
{
	[ProtoContract()]
	public class PurchasedPuzzlesMessage
	{

		private List<PuzzleMessage> _puzzles;
		private int _newCoinsBalance;

		[ProtoMember(1, IsRequired = true)]
		public List<PuzzleMessage> puzzles
		{
			get { return _puzzles; }
			set { _puzzles = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public int newCoinsBalance
		{
			get { return _newCoinsBalance; }
			set { _newCoinsBalance = value; }
		}

        /// <summary>
        /// A null puzzles list appends nothing here; otherwise the puzzles' ids, as "id1, id2".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // ConvertAll reads p.id from each entry, so a null entry throws. For ids a and b and a
            // balance of 40, the result is purchased puzzle: 'a, b', newCoinsBalance: '40'.
            sb.Append("purchased puzzle: '").Append(puzzles != null ? string.Join(", ", puzzles.ConvertAll(p => p.id)) : null).
                    Append("', newCoinsBalance: '").Append(newCoinsBalance).
                    Append("'");
            return sb.ToString();
        }

    }
}
