/*
 * Builds the title menu and routes each entry to its action: a new game, the extended version,
 * loading a save, options, help, and a quit that first asks for confirmation. Trial mode shapes
 * the menu: the Buy entry exists only in a trial, and the extended and load entries show a
 * purchase notice instead of starting. Once the game is no longer a trial, Update restores those
 * labels and drops the Buy entry. LoadContent starts or resumes the looping menu music, and Update
 * keeps a timer that flips a direction flag every tenth of a second.
 */
using System.Collections.Generic;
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
    /// The main menu screen is the first thing displayed when the game starts.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// Flipped between -1 and 1 by the timer in Update.
        /// </summary>
        int dir = -1;
        private MenuEntry buyGameMenuEntry;
        private MenuEntry loadGameMenuEntry;
        private MenuEntry newGameExtendedMenuEntry;
        private Song theSong;
        private Texture2D ship_body, logo;

        private AnimationPlayer player_ship_beam1;
        private AnimationPlayer player_ship_beam2;
        private AnimationPlayer player_ship_minibeam;
        private AnimationPlayer player_ship_flash;


        private TileTexture ship_beam;
        private TileTexture ship_minibeam;
        private TileTexture ship_flash;

        /// <summary>
        /// Seconds since the direction flag last flipped, reset to zero at each flip.
        /// </summary>
        private float theTime;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen(int xPos, int yPos)
            : base("", xPos, yPos)
        {
            // Create our menu entries.
            buyGameMenuEntry = new MenuEntry("Buy the game!");
            MenuEntry newGameMenuEntry = new MenuEntry("New Game");
            newGameExtendedMenuEntry = new MenuEntry("Extended version");
            loadGameMenuEntry = new MenuEntry("Load Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry helpMenuEntry = new MenuEntry("Help");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");
            // Hook up menu event handlers.
            buyGameMenuEntry.Selected += BuyGameMenuEntrySelected;
            newGameMenuEntry.Selected += NewGameMenuEntrySelected;
            newGameExtendedMenuEntry.Selected += NewGameExtendedMenuEntrySelected;
            loadGameMenuEntry.Selected += LoadGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionGameMenuEntrySelected;
            helpMenuEntry.Selected += HelpGameMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu. 
            if (Guide.IsTrialMode)
                MenuEntries.Add(buyGameMenuEntry);
            // In a trial the Buy entry is added first, so it holds index 0 ahead of these; outside
            // a trial New Game takes that slot.
            MenuEntries.Add(newGameMenuEntry);
            MenuEntries.Add(newGameExtendedMenuEntry);
            MenuEntries.Add(loadGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(helpMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Buy Game menu entry is selected.
        /// </summary>
        void BuyGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                SignedInGamer sig = Gamer.SignedInGamers[e.PlayerIndex];
                // The Marketplace opens only for a gamer signed in to Live whose privileges allow
                // purchases; otherwise the sign-in guide opens with one pane and offline profiles
                // allowed.
                if (sig != null && sig.IsSignedInToLive)
                {
                    if (sig.Privileges.AllowPurchaseContent)
                    {
                        Guide.ShowMarketplace(e.PlayerIndex);
                    }
                    else
                    {
                        // Index 0 is the Buy entry here, since this branch runs only in trial
                        // mode, when that entry is added first.
                        MenuEntries[0].Text = "You do not have the right previleges.";
                        Guide.ShowSignIn(1, false);
                    }
                }
                else
                {
                    Guide.ShowSignIn(1, false);
                }
            }
        }

        void NewGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This pushes the level-info text screen on top of the menu instead of going through
            // LoadingScreen.
            ScreenManager.AddScreen(new TextScreen(true, TextScreenMode.LevelInfo, "0", "The journey begins", 150, 600), e.PlayerIndex);
        }

        void NewGameExtendedMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Outside a trial, a gameplay screen built from the save path is handed to
            // LoadingScreen.Load; in a trial only this entry's label changes, and Update restores
            // it after a purchase.
            if (!Guide.IsTrialMode)
                LoadingScreen.Load(ScreenManager, true, "Loading...", e.PlayerIndex, new GameplayScreen("Save/NewGameExtended"));
            else
                newGameExtendedMenuEntry.Text = "Buy the game to play these levels...";
        }

        void LoadGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Guide.IsTrialMode)
                LoadingScreen.Load(ScreenManager, true, "Loading...", e.PlayerIndex, new GameplayScreen("Save/Save1"));
            else
                loadGameMenuEntry.Text = "Buy the game to load...";
        }

        void OptionGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The options and help screens open at the same 950, 400 position as this menu.
            ScreenManager.AddScreen(new OptionsMenuScreen(950, 400), e.PlayerIndex);
        }

        void HelpGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HelpMenuScreen(950, 400), e.PlayerIndex);
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Because this overrides cancel, both the Exit entry and backing out show this box,
            // and the game exits only when the box is accepted.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("QUIT?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entries for the full version and toggles
        /// the direction flag at a fixed interval.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            theTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // This runs every frame while not in trial, so labels that the trial handlers changed
            // are put back straight after a purchase.
            if (!Guide.IsTrialMode)
            {
                loadGameMenuEntry.Text = "Load Game";
                newGameExtendedMenuEntry.Text = "Extended version";
                MenuEntries.Remove(buyGameMenuEntry);
            }


            // Leftover time is dropped, not carried over: a frame that brings the total to 0.116
            // starts the next interval at 0, not 0.016.
            if (theTime >= 0.1f)
            {
                theTime = 0f;

                if (dir == -1)
                {

                    dir = 1;
                }
                else
                {
                    dir = -1;
                }
            }


            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch theSpriteBatch = ScreenManager.SpriteBatch;
            theSpriteBatch.Begin();
            theSpriteBatch.End();

            //Draw the menu
            base.Draw(gameTime);
        }


        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The song is loaded through this screen's own content manager each time content
            // loads.
            theSong = content.Load<Song>("Sound/Music/gyct_tool");

            // If the player is playing it goes on at the music volume. If it is paused, as
            // PauseMenuScreen leaves it, or stopped, the menu song starts from the beginning and
            // repeats.
            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Volume = Global.volumeMusic;
                MediaPlayer.Resume();
            }
            else
            {
                // Both branches take the volume from Global.volumeMusic, the value the options
                // screen writes.
                MediaPlayer.Volume = Global.volumeMusic;
                MediaPlayer.Play(theSong);
                MediaPlayer.IsRepeating = true;
            }

            base.LoadContent();
        }

        #endregion
    }
}
