/*
 * Sets up the 1280x720 back buffer, the shared save device and the screen manager, and queues the
 * first screen before the graphics device is ready.
 */
using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// The game: a 1280x720 window whose screens the ScreenManager runs, starting with the
    /// splash screen.
    /// </summary>
    public class TheDeepCave2 : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public TheDeepCave2()
        {
            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Global.sharedSaveDevice = new SharedSaveDevice();

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            // No controlling player, so any player's input drives it; the manager loads its
            // content later, once initialized.
            screenManager.AddScreen(new ValtavoScreen(0, 0), null);
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
