/*
 * Base for menu screens: subclasses fill MenuEntries, and this class moves the selection, plays
 * the sounds, raises the chosen entry's event and draws the list. LoadContent creates a content
 * manager only when none is set, then loads the two sound effects HandleInput plays, so it has to
 * run before input is handled. Draw slides the whole list sideways during transitions and makes
 * the selected entry pulse in yellow.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A list of entries drawn from xPos, yPos down, under an optional title. Up and down move
    /// the selection with the menu sound, select raises the entry's event, cancel calls
    /// OnCancel.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        protected ContentManager content;
        protected List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into menuEntries; HandleInput wraps it, and with no entries the wrap leaves it at
        /// -1 or 0, so a menu needs at least one entry before input arrives.
        /// </summary>
        protected int selectedEntry = 0;
        protected SoundEffect menuSound;
        protected SoundEffect selectSound;
        string menuTitle;
        Vector2 menuPosition;

        #endregion

        #region Properties

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        public MenuScreen(string menuTitle, int xPos, int yPos)
        {
            this.menuTitle = menuTitle;
            this.menuPosition = new Vector2(xPos, yPos);

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // A content manager that is already set is reused rather than replaced.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            menuSound = content.Load<SoundEffect>("Sound/Effects/menu");
            selectSound = content.Load<SoundEffect>("Sound/Effects/select");
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                menuSound.Play(Global.volumeEffects, 0, 0);
                selectedEntry--;

                // Wraps from the first entry to the last: with three entries, 0 becomes -1 and
                // then 2.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                menuSound.Play(Global.volumeEffects, 0, 0);
                selectedEntry++;

                // Wraps from the last entry back to the first.
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            // Select is checked first, so a frame with both select and cancel only selects; the
            // player who pressed is passed on to the entry's handler.
            if (input.IsMenuSelectStart(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
                selectSound.Play(Global.volumeEffects, 0, 0);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Closes the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Lets an entry's Selected event close the menu.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            float alpha = TransitionAlpha / 255f;

            // The entries slide in from the left and out to the right.
            Vector2 position = menuPosition;
            // Squaring eases the slide: at a position of 0.5 the offset is 0.25, which is 64
            // pixels while arriving or 128 while leaving.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            spriteBatch.Begin();

            // The title sits one and a half lines above the first entry.
            spriteBatch.DrawString(font, menuTitle, position - new Vector2(0, font.LineSpacing * 1.5f), Color.White * alpha);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only while IsActive is true is an entry highlighted, so an inactive menu draws
                // every entry in white.
                bool isSelected = IsActive && i == selectedEntry;
                // Sine plus one runs from 0 to 2, so the selected entry scales between 1.0 and
                // 1.1, roughly once a second.
                float pulsate = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1;
                float scale = isSelected ? 1 + pulsate * 0.05f : 1;
                Color color = isSelected ? Color.Yellow : Color.White;

                // An origin of half a line height centres each entry vertically on position.Y.
                spriteBatch.DrawString(font, menuEntries[i].Text, position, color * alpha, 0,
                                       new Vector2(0, font.LineSpacing / 2), scale, SpriteEffects.None, 0);

                position.Y += font.LineSpacing;
            }

            spriteBatch.End();
        }

        #endregion
    }
}
