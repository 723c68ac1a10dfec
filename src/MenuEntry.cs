using System;
using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// One line of a MenuScreen; Selected is raised when the player picks it.
    /// </summary>
    class MenuEntry
    {
        public string Text { get; set; }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public MenuEntry(string text)
        {
            Text = text;
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
    }
}
