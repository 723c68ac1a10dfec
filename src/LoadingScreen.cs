using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// Goes between two sets of screens: Load removes every screen, then this screen adds the
    /// new ones. When the loading is slow its message is drawn once first, so that it stays on
    /// screen while the new screens load their content.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow;
        bool messageDrawn;
        string message;
        GameScreen[] screensToLoad;

        #endregion

        #region Initialization

        private LoadingScreen(bool loadingIsSlow, string message, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.message = message;
            this.screensToLoad = screensToLoad;
        }

        public static void Load(ScreenManager screenManager, bool loadingIsSlow, string message,
                                PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screenManager.RemoveScreen(screen);

            screenManager.AddScreen(new LoadingScreen(loadingIsSlow, message, screensToLoad), controllingPlayer);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (loadingIsSlow && !messageDrawn)
                return;

            ScreenManager.RemoveScreen(this);

            foreach (GameScreen screen in screensToLoad)
            {
                ScreenManager.AddScreen(screen, ControllingPlayer);
            }

            // The loads took a while; the next frame should not try to catch up on it.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void Draw(GameTime gameTime)
        {
            if (!loadingIsSlow)
                return;

            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 textPosition = (new Vector2(viewport.Width, viewport.Height) - font.MeasureString(message)) / 2;

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.DrawString(font, message, textPosition, Color.White);
            ScreenManager.SpriteBatch.End();

            messageDrawn = true;
        }

        #endregion
    }
}
