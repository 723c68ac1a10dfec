/*
 * Shows the trial-over message and the death count over a background image stretched to the
 * viewport, with one entry that returns to the main menu. The constructor wires that entry's
 * Selected event, LoadContent must run before Draw because it loads the background named by the
 * background string, and Draw paints the background and text before the base menu draws the entry
 * on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// Shown when a trial game reaches the levels that only the full game has: it says so over
    /// the background and goes back to the main menu when confirmed.
    /// </summary>
    class EndTrialScreen : MenuScreen
    {
        /// <summary>
        /// The death count as a ready-made string; it is shown as given and never parsed.
        /// </summary>
        string deaths;
        string background;
        Texture2D backgroundTexture;

        public EndTrialScreen(string deaths, string background, int xPos, int yPos)
            : base("", xPos, yPos)
        {
            this.deaths = deaths;
            this.background = background;

            MenuEntry menuMenuEntry = new MenuEntry("Back to the menu");
            menuMenuEntry.Selected += MenuMenuEntrySelected;
            MenuEntries.Add(menuMenuEntry);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The name is a path under the Backgrounds content folder; the base call has to come
            // first because it is what creates the content manager used here.
            backgroundTexture = content.Load<Texture2D>("Backgrounds/" + background);
        }

        void MenuMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The main menu is added before this screen is removed, so the stack is never empty in
            // between.
            ScreenManager.AddScreen(new MainMenuScreen(950, 400), e.PlayerIndex);
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Only confirm leaves this screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Color color = Color.White * (TransitionAlpha / 255f);

            spriteBatch.Begin();
            // The background is tinted grey by the transition value rather than made see-through,
            // so it darkens toward black as the screen fades.
            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            spriteBatch.DrawString(ScreenManager.FontEnd, "The trial is over!", new Vector2(150, 200), color);
            spriteBatch.DrawString(ScreenManager.Font, "Deaths: " + deaths + "\nBuy the game to go deeper.", new Vector2(150, 300), color);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
