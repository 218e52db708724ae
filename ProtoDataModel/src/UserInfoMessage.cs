/*
 * Holds a user's coin count and a list of puzzles as required protobuf fields 1 and 2.
 * CombinedInfoMessage embeds it.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace ProtoDataModel
{
	[ProtoContract()]
	public class UserInfoMessage {

		private int _coins;
		private List<PuzzleMessage> _puzzles;

		[ProtoMember(1, IsRequired = true)]
		public int coins {
			get { return _coins; }
			set { _coins = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public List<PuzzleMessage> puzzles {
			get { return _puzzles; }
			set { _puzzles = value; }
		}

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("coins: '").Append(coins).
                    Append("', puzzles: '");
            // A null or empty puzzles list prints as empty quotes; otherwise the ids are joined by
            // ", ". For example, 120 coins with puzzles p1 and p2 gives coins: '120', puzzles:
            // 'p1, p2'.
            if (puzzles != null)
            {
                if (puzzles.Count >= 1)
                {
                    sb.Append(puzzles[0].id);
                    for (int i = 1; i < puzzles.Count; i++)
                    {
                        sb.Append(", ").Append(puzzles[i].id);
                    }
                }
            }
            sb.Append("'");
            return sb.ToString();
        }

    }
}
