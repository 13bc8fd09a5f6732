/*
 * Plain record for one leaderboard row, with two orderings for sorting lists of rows.
 */
using System;

namespace Sniper.Misc
{
    public class TableUnit : IComparable<TableUnit>
    {
        public string Name;
        public string FacebookID;
        public int UserID;
        public int Country;
        public int Position;
        public int Value;
        public TableUnit()
        {
            UserID = Position = Value = -1;
            Name = FacebookID = string.Empty;
            Country=23;
        }

        /// <summary>
        /// Default ordering: ascending by Position.
        /// </summary>
        public int CompareTo(TableUnit other)
        {
            return Position.CompareTo(other.Position);
        }

        /// <summary>
        /// Comparison delegate that orders rows by Value, highest first: a row with 50 sorts before
        /// one with 20.
        /// </summary>
        public static int CompareByExp(TableUnit left, TableUnit right)
        {
            return right.Value.CompareTo(left.Value);
        }
    }
}
