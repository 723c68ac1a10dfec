using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace TheDeepCave2
{
    /// <summary>
    /// The pause menu comes up over the top of the game, 
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields
        private ForceFeedbackManager forceFeedback;
        /// <summary>
        /// sX, sY and lev keep the values passed to DoSaveGame so SerializeSave, which only
        /// receives a stream, can read them.
        /// </summary>
        private int sY;//save parameters
        private int sX;//save parameters
        private string lev;//save parameters

        #endregion

        #region Initialization


        public PauseMenuScreen(int xPos, int yPos, PlayerIndex pi)
            : base("Paused", xPos, yPos)
        {
            // Built once per pause screen and reused by every SerializeSave call.
            serializer = new XmlSerializer(typeof(GameSaveSimple));
            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;

            // Stop music when paused
            MediaPlayer.Pause();

            forceFeedback = new ForceFeedbackManager(pi);
            forceFeedback.AddVibration(0f, 0f, 0f);

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry saveGameMenuEntry = new MenuEntry("Save Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit To Menu");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnCancel);
            saveGameMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(SaveGameMenuEntrySelected);
            quitGameMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(QuitGameMenuEntrySelected);
            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(saveGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

        }

        #endregion
        private XmlSerializer serializer;

        #region Handle Input

        /// <summary>
        /// Event handler for when the Resume Game menu entry is selected.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Music was paused in the constructor, so resume it before the popup closes.
            MediaPlayer.Resume();
            base.OnCancel(playerIndex);
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("QUIT?");

            confirmExitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// In trial mode the selection does nothing and no save prompt appears.
        /// </summary>
        void SaveGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Check if the game is a trial.
            if (!Guide.IsTrialMode)
            {
                MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Do you want to SAVE your game?");

                confirmExitMessageBox.Accepted += ConfirmSaveMessageBoxAccepted;

                ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Goes back to the title background and the main menu through LoadingScreen.
            LoadingScreen.Load(ScreenManager, false, "", null, new BackgroundScreen("TitleScreen"), new MainMenuScreen(950, 400));
        }

        void ConfirmSaveMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {

            GameScreen[] gameScreens = ScreenManager.GetScreens();
            GameplayScreen gs;
            // Matches on the type name, so every screen named GameplayScreen writes a save to the
            // same file name. With none, nothing is saved but the reload below still runs.
            foreach (GameScreen gScreen in gameScreens)
            {
                if (gScreen.GetType().Name == "GameplayScreen")
                {
                    gs = gScreen as GameplayScreen;
                    DoSaveGame(gs.localPlayerStartPosX, gs.localPlayerStartPosY, gs.localLevel);
                }
            }


            // After saving, the game reloads from "Save/Save1" instead of carrying on in the
            // current screen.
            LoadingScreen.Load(ScreenManager, true, "Saving...", e.PlayerIndex, new GameplayScreen("Save/Save1"));
        }

        private void DoSaveGame(int startX, int startY, string level)
        {
            sY = startY;
            sX = startX;
            lev = level;
            SaveIT();
        }

        private void SaveIT()
        {
            // The container and file names are fixed, so there is one save slot; SerializeSave
            // writes into the stream it is handed.
            Global.sharedSaveDevice.Save("TheDeepCaveSave", "CaveBottomSave1.sav", SerializeSave);
        }

        private void SerializeSave(Stream stream)
        {
            // Name and Id are constant; only position, level and death count change between saves.
            GameSaveSimple save1 = new GameSaveSimple();
            save1.Name = "Save State 1";
            save1.Id = 1;
            save1.StartPosX = sX;
            save1.StartPosY = sY;
            save1.Level = lev;
            save1.DeathCount = Global.DeathCount;
            serializer.Serialize(stream, save1);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }


        #endregion
    }
}
