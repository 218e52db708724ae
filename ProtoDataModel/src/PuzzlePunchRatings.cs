/*
 * Protobuf messages for puzzle ratings, where PuzzlePunchRatings wraps a required list of
 * PuzzlePunchRating entries. Each entry carries punch and puzzleID plus two optional nullable
 * times, and its time property picks the smaller time that is present. stars and improvedTime are
 * plain fields without ProtoMember, so protobuf-net does not serialize them.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;


namespace ProtoDataModel
{
    [ProtoContract]
    public class PuzzlePunchRatings
    {
        [ProtoMember(1, IsRequired = true)]
        public List<PuzzlePunchRating> Ratings { get; set; }
    }

    [ProtoContract]
    public class PuzzlePunchRating
    {
        [ProtoMember(1, IsRequired = true)]
        public int punch { get; set; }

        [ProtoMember(2, IsRequired = true)]
        public string puzzleID { get; set; }

        public double time
        {
            get { return GetSmallestValue(timeWithPuzzleTools, timeWithoutPuzzleTools); }
        }

        /// <summary>
        /// If both values are present, 42.5 and 38 give 38. If only one is present, that value is
        /// returned. If neither is present, the result is double.MaxValue, which is larger than any
        /// finite time.
        /// </summary>
        private double GetSmallestValue(double? a, double? b)
        {
            if(a.HasValue && b.HasValue)
            {
                return Math.Min(a.Value, b.Value);
            }
            else if(a.HasValue)
            {
                return a.Value;
            }
            else if(b.HasValue)
            {
                return b.Value;
            }
            else
            {
                return double.MaxValue;
            }
        }

        [ProtoMember(3, IsRequired = false)]
        public double? timeWithPuzzleTools { get; set; }

        [ProtoMember(4, IsRequired = false)]
        public double? timeWithoutPuzzleTools { get; set; }

        public int stars;

        public bool improvedTime;

        /// <summary>
        /// A null time prints as empty text, and stars appears only when greater than zero;
        /// improvedTime is not printed.
        /// </summary>
        public override String ToString()
        {
            String s = "[punch=";
            s += punch;
            s += " puzzleID=";
            s += puzzleID;

            s += " time=";
            s += time;
            s += " timeWithPuzzleTools=";
            s += timeWithPuzzleTools;
            s += " timeWithoutPuzzleTools=";
            s += timeWithoutPuzzleTools;

            if (stars > 0)
            {
                s += " stars=";
                s += stars;
            }
            s += "]";
            return s;
        }
    }
}
