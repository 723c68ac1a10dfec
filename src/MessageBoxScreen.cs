/*
 * A popup that shows a message with the usage hint under it, over the darkened screens below.
 * HandleInput closes the box on select or on cancel, and only select raises Accepted with the
 * player who pressed. Draw dims everything drawn before it, then writes the text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A popup that asks a yes-or-no question over the faded screens beneath. Select accepts and
    /// raises Accepted; cancel only closes it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        const string usageText = "A button, Space, Enter = ok\nB button, Esc = cancel";

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization

        public MessageBoxScreen(string message)
        {
            this.message = message;

            // As a popup it does not set coveredByOtherScreen for the screens beneath, so they are
            // not told they are covered.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // The box closes before Accepted is raised, so a handler may replace every screen.
            if (input.IsMenuSelectStart(ControllingPlayer, out playerIndex))
            {
                ScreenManager.RemoveScreen(this);

                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ScreenManager.RemoveScreen(this);
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontSmall = ScreenManager.FontSmall;

            // Two thirds of the transition alpha, so when fully shown the screens beneath are
            // dimmed rather than hidden.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Only the message is measured and centred; the usage text starts at the same left
            // edge one and a half lines lower.
            Vector2 textPosition = (new Vector2(viewport.Width, viewport.Height) - font.MeasureString(message)) / 2;
            Vector2 usagePosition = new Vector2(textPosition.X, textPosition.Y + font.LineSpacing * 1.5f);
            Color color = Color.White * (TransitionAlpha / 255f);

            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.DrawString(fontSmall, usageText, usagePosition, color);
            spriteBatch.End();
        }

        #endregion
    }
}
