/*
 * Holds purchased puzzles with coin balances before and after, both -1 until assigned.
 */
using System.Collections.Generic;
using ProtoDataModel;

namespace CydeRio
{
	public class PurchasedPuzzlesResult
	{
		public List<PuzzleMessage> Puzzles;

		public int OldCoinBalance = -1;

		public int NewCoinBalance = -1;
	}
}
