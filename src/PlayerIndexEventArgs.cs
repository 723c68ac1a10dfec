using System;
using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// Says which player raised an event, such as selecting a menu entry.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }
}
