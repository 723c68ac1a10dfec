using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    public enum TextScreenMode
    {
        LevelInfo,
        BossFight
    }

    /// <summary>
    /// A card between levels: the level's id and name, or a boss warning. Started from the main
    /// menu it begins a new game when confirmed; shown from play it goes back to the game.
    /// </summary>
    class TextScreen : MenuScreen
    {
        bool startsNewGame;
        string heading;
        string name;

        public TextScreen(bool startsNewGame, TextScreenMode mode, string id, string name, int xPos, int yPos)
            : base("", xPos, yPos)
        {
            this.startsNewGame = startsNewGame;
            this.name = name;
            heading = mode == TextScreenMode.BossFight ? "WARNING!!! Boss alert" : "Level " + id;

            MenuEntry continueMenuEntry = new MenuEntry("Continue");
            continueMenuEntry.Selected += ContinueMenuEntrySelected;
            MenuEntries.Add(continueMenuEntry);
        }

        void ContinueMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (startsNewGame)
                LoadingScreen.Load(ScreenManager, true, "Loading...", e.PlayerIndex, new GameplayScreen("Save/NewGame"));
            else
                ScreenManager.RemoveScreen(this);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Color color = Color.White * (TransitionAlpha / 255f);

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            spriteBatch.Begin();
            spriteBatch.DrawString(ScreenManager.FontEnd, heading, new Vector2(150, 200), color);
            spriteBatch.DrawString(ScreenManager.Font, name, new Vector2(150, 300), color);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
