/*
 * Splash screen that counts elapsed seconds and, after four, adds the title background and the
 * start screen, then removes itself. HandleInput is empty, so no button can skip it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TheDeepCave2
{
    /// <summary>
    /// Splash screen shown at start-up. After a few seconds it
    /// brings up the title background and the start screen.
    /// </summary>
    class ValtavoScreen : MenuScreen
    {
        float theTime;

        public ValtavoScreen(int xPos, int yPos)
            : base("", xPos, yPos)
        {
            theTime = 0f;
        }

        public override void HandleInput(InputState input)
        {

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                               bool coveredByOtherScreen)
        {
            // The value -1 marks the splash as done, which stops the count and keeps the screens
            // from being added twice if Update runs again before removal.
            if (theTime != -1)
                theTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (theTime >= 4f)
            {
                theTime = -1;
                startStartScreen();
                this.ScreenManager.RemoveScreen(this);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private void startStartScreen()
        {
            // The background is added before the start screen so that it lies beneath it.
            ScreenManager.AddScreen(new BackgroundScreen("TitleScreen"), null);
            ScreenManager.AddScreen(new StartScreen(950, 400), null);
        }

    }
}
