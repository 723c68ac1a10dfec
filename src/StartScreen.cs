using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace TheDeepCave2
{
    /// <summary>
    /// "Press start" over the title background, with the title song; confirming opens the main
    /// menu.
    /// </summary>
    class StartScreen : MenuScreen
    {
        public StartScreen(int xPos, int yPos)
            : base("", xPos, yPos)
        {
            MenuEntry startMenuEntry = new MenuEntry("Press start");
            startMenuEntry.Selected += StartMenuEntrySelected;
            MenuEntries.Add(startMenuEntry);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            MediaPlayer.Volume = Global.volumeMusic;
            MediaPlayer.Play(content.Load<Song>("Sound/Music/gyct_tool"));
            MediaPlayer.IsRepeating = true;
        }

        void StartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new MainMenuScreen(950, 400), e.PlayerIndex);
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Nothing to go back to.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }
    }
}
