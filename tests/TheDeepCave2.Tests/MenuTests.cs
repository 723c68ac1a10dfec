/*
 * Drives the title menus of the one shared game. Each test hands its body to Run, which first
 * resets trial mode, deaths, game mode and gravity. The body rebuilds the screen stack with
 * StartWith, presses keys one frame down and one frame up, and reads the menus' private fields by
 * reflection. The trial entry order asserted first is the map the other tests' presses follow:
 * from Buy the game at index 0, one Down reaches New Game, four reach Options, and Up wraps to
 * Exit, then Help.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static TheDeepCave2.Tests.Play;

namespace TheDeepCave2.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Leaves the title background under a fresh main menu and returns that menu; Screen throws
        /// unless exactly one main menu is on the stack.
        /// </summary>
        static MainMenuScreen StartMainMenu()
        {
            StartWith(new BackgroundScreen("TitleScreen"), new MainMenuScreen(950, 400));
            return Screen<MainMenuScreen>();
        }

        static string[] EntryTexts(MenuScreen menu)
        {
            return Field<System.Collections.Generic.List<MenuEntry>>(menu, "menuEntries").Select(entry => entry.Text).ToArray();
        }

        [Fact]
        public void MainMenuListsEveryEntryAndTheSelectionWraps()
        {
            Run(() =>
            {
                // Reached with the music stopped, the menu starts its song.
                MediaPlayer.Stop();
                MainMenuScreen menu = StartMainMenu();
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal(new[] { "Buy the game!", "New Game", "Extended version", "Load Game", "Options", "Help", "Exit" }, EntryTexts(menu));

                // Down from 0 gives 1; two Ups go 1, 0, then wrap to 6, the last entry.
                Press(Keys.Down);
                Assert.Equal(1, Field<int>(menu, "selectedEntry"));
                Press(Keys.Up, Keys.Up);
                Assert.Equal(6, Field<int>(menu, "selectedEntry"));

                // Bought: the buy entry goes.
                Guide.SimulateTrialMode = false;
                Frames(1);
                Assert.Equal("New Game", EntryTexts(menu)[0]);
            });
        }

        [Fact]
        public void OptionsCycleModeAndVolumesIntoGlobalThenBackReturns()
        {
            Run(() =>
            {
                StartMainMenu();
                // The selection starts on Buy the game, so four Downs land on Options.
                Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                OptionsMenuScreen options = Screen<OptionsMenuScreen>();

                // Run set the mode to 20; one Enter gives 5, and two more bring it back to 20,
                // which the label below shows as Easy.
                Press(Keys.Enter);
                Assert.Equal(5, Global.gameMode);
                Press(Keys.Enter, Keys.Enter);
                Assert.Equal(20, Global.gameMode);

                // Each volume entry is one Down further, and one Enter on it sets its volume in
                // Global to 0.1.
                Press(Keys.Down, Keys.Enter);
                Assert.Equal(0.1f, Global.volumeMusic);
                Press(Keys.Down, Keys.Enter);
                Assert.Equal(0.1f, Global.volumeEffects);
                Assert.Equal(new[] { "Mode: Easy", "Music: 10", "Effect: 10", "Back" }, EntryTexts(options));

                // Nine more presses each bring both volumes back to full.
                for (int i = 0; i < 9; i++)
                    Press(Keys.Enter);
                Press(Keys.Up);
                for (int i = 0; i < 9; i++)
                    Press(Keys.Enter);
                Assert.Equal(1.0f, Global.volumeMusic);
                Assert.Equal(1.0f, Global.volumeEffects);

                // Two Downs from Music reach Back, the fourth entry, and its Enter leaves the main
                // menu on top.
                Press(Keys.Down, Keys.Down, Keys.Enter);
                Assert.IsType<MainMenuScreen>(Top);
            });
        }

        [Fact]
        public void HelpShowsOverTheMenuAndBackReturns()
        {
            Run(() =>
            {
                StartMainMenu();
                Press(Keys.Up, Keys.Up, Keys.Enter);
                Assert.IsType<HelpMenuScreen>(Top);
                Frames(30);

                Press(Keys.Enter);
                Assert.IsType<MainMenuScreen>(Top);
            });
        }

        [Fact]
        public void ExitAsksQuitThenCancelReturnsAndAcceptEndsTheGame()
        {
            Run(() =>
            {
                StartMainMenu();
                Press(Keys.Escape);
                Assert.Equal("QUIT?", Field<string>(Top, "message"));
                Press(Keys.Escape);
                Assert.IsType<MainMenuScreen>(Top);

                // Up from index 0 wraps to Exit, whose Enter opens a message box as Escape did.
                Press(Keys.Up, Keys.Enter);
                Assert.IsType<MessageBoxScreen>(Top);

                // Exiting belongs to the shared game, so the handler is removed in finally; left
                // attached, it would run in every later test.
                bool exiting = false;
                EventHandler<EventArgs> onExiting = (sender, e) => exiting = true;
                Game.Exiting += onExiting;
                try
                {
                    // Unlike Press, no frame runs after Enter is released, so the game is not
                    // stepped again once accepting the box has asked it to exit.
                    keysDown.Add(Keys.Enter);
                    Frames(1);
                    keysDown.Remove(Keys.Enter);
                    Assert.True(exiting);
                }
                finally
                {
                    Game.Exiting -= onExiting;
                }
            });
        }

        [Fact]
        public void BuyTheGameAsksForSignInSinceNobodyIsSignedIn()
        {
            Run(() =>
            {
                StartMainMenu();
                // With nobody signed in, buying asks for the sign-in guide, and the assert finds
                // that in what Console.Out received. The writer is swapped in only for the press
                // and restored in finally, so a throwing press leaves no later output redirected.
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                try
                {
                    Press(Keys.Enter);
                }
                finally
                {
                    Console.SetOut(console);
                }

                Assert.Contains("sign-in guide was asked for", output.ToString());
            });
        }

        [Fact]
        public void LoadGameAndExtendedVersionAreRefusedInTrialAndStartTheirSavesWhenBought()
        {
            Run(() =>
            {
                MainMenuScreen menu = StartMainMenu();
                // Two Downs pick Extended version and one more picks Load Game; in trial, each
                // Enter only renames its entry and opens no screen.
                Press(Keys.Down, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter);
                Assert.Equal("Buy the game to play these levels...", EntryTexts(menu)[2]);
                Assert.Equal("Buy the game to load...", EntryTexts(menu)[3]);
                Assert.Same(menu, Top);

                // Bought, the buy entry goes and the selection stays on the fourth entry.
                Guide.SimulateTrialMode = false;
                Frames(1);
                // With the buy entry gone, the list shifts up by one: the selection is still index
                // 3, now Options, so two Ups reach Extended version at index 1.
                Press(Keys.Up, Keys.Up, Keys.Enter);
                Frames(3);
                GameplayScreen extended = Screen<GameplayScreen>();
                Assert.Equal("Save/NewGameExtended", extended.startSave);
                Assert.Equal("Levels/LevelExtended", extended.localLevel);

                // The slot names Level2_1 and three deaths. Out of trial, New Game is at index 0,
                // so two Downs reach Load Game, and loading puts the count into Global.
                WriteSave("Levels/Level2_1", 3);
                StartMainMenu();
                Press(Keys.Down, Keys.Down, Keys.Enter);
                Frames(3);
                GameplayScreen loaded = Screen<GameplayScreen>();
                Assert.Equal("Save/Save1", loaded.startSave);
                Assert.Equal("Levels/Level2_1", loaded.localLevel);
                Assert.Equal(3, Global.DeathCount);
            });
        }
    }
}
