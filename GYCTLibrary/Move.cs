using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace TheDeepCave2
{
    /// <summary>
    /// A hidden move: a button sequence, and the name shown at PosX, PosY on the HUD once found.
    /// ID is its index among the level's hidden moves.
    /// </summary>
    public class Move
    {
        public int ID;
        public string Name;
        public int PosX;
        public int PosY;
        public List<Buttons> Sequence;
    }
}
