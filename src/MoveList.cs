using System.Linq;

namespace TheDeepCave2
{
    /// <summary>
    /// The hidden moves of a level, longest first so that a long move wins over a short one
    /// that ends it.
    /// </summary>
    class MoveList
    {
        private Move[] moves;

        public MoveList(Move[] moves)
        {
            this.moves = moves.OrderByDescending(move => move.Sequence.Count).ToArray();
        }

        public int LongestMoveLength
        {
            get { return moves[0].Sequence.Count; }
        }

        /// <summary>
        /// The move whose sequence the latest presses end with, or null. A found move empties the
        /// buffer, so that it is found once.
        /// </summary>
        public Move DetectMove(InputManager input)
        {
            foreach (Move move in moves)
            {
                int start = input.Buffer.Count - move.Sequence.Count;

                if (start >= 0 && input.Buffer.Skip(start).SequenceEqual(move.Sequence))
                {
                    input.Buffer.Clear();
                    return move;
                }
            }

            return null;
        }
    }
}
