/*
 * Covers the pause menu, saving and loading, and the two endings. SavePath is the file the save
 * device writes for the slot that WriteSave and Save Game fill. On Unix, .NET places
 * LocalApplicationData under XDG_DATA_HOME, which Play points at a temporary folder for the run.
 * Tests can therefore delete the file or read it back as GameSaveSimple XML without touching a
 * real save.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static TheDeepCave2.Tests.Play;

namespace TheDeepCave2.Tests
{
    public class SaveAndEndTests
    {
        static string SavePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TheDeepCaveSave", "CaveBottomSave1.sav"); }
        }

        static void DeleteSave()
        {
            if (File.Exists(SavePath))
                File.Delete(SavePath);
        }

        [Fact]
        public void PausePausesTheMusicAndResumeGoesOn()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                // Five frames of play come before Escape. The pause menu pauses the song, and
                // Resume, its first entry, plays it on.
                Frames(5);
                Press(Keys.Escape);
                Assert.IsType<PauseMenuScreen>(Top);
                Assert.Equal(MediaState.Paused, MediaPlayer.State);

                Press(Keys.Enter);
                Assert.Same(gameplay, Top);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            });
        }

        [Fact]
        public void QuitToMenuAsksThenGoesToTheTitleAndMainMenu()
        {
            Run(() =>
            {
                StartLevel("Levels/Level1_1");
                // Quit is the third pause entry; accepting its box and running two frames leaves
                // exactly the title background and the main menu.
                Press(Keys.Escape, Keys.Down, Keys.Down, Keys.Enter);
                Assert.Equal("QUIT?", Field<string>(Top, "message"));

                Press(Keys.Enter);
                Frames(2);
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, Manager.GetScreens().Select(screen => screen.GetType()));
            });
        }

        [Fact]
        public void SaveGameIsRefusedInTrialAndOtherwiseWritesTheSaveAndPlaysOnFromIt()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level2_1");
                // StartLevel itself wrote the slot, so it is deleted to show that the refused save
                // writes nothing.
                DeleteSave();
                Global.DeathCount = 2;
                // Save is the second pause entry; in trial, Enter leaves the pause menu on top.
                Press(Keys.Escape, Keys.Down, Keys.Enter);
                Assert.IsType<PauseMenuScreen>(Top);
                Assert.False(File.Exists(SavePath));

                Guide.SimulateTrialMode = false;
                // The selection is still on Save, so Enter now asks for confirmation.
                Press(Keys.Enter);
                Assert.Equal("Do you want to SAVE your game?", Field<string>(Top, "message"));
                Press(Keys.Enter);
                // Accepting writes the level and death count to the slot, then reloads from it
                // into a new gameplay screen that keeps the count.
                Frames(2);

                GameSaveSimple save;
                using (FileStream stream = File.OpenRead(SavePath))
                    save = (GameSaveSimple)new XmlSerializer(typeof(GameSaveSimple)).Deserialize(stream);
                Assert.Equal("Levels/Level2_1", save.Level);
                Assert.Equal(2, save.DeathCount);

                GameplayScreen reloaded = Screen<GameplayScreen>();
                Assert.NotSame(gameplay, reloaded);
                Assert.Equal("The dark tunnels", LevelOf(reloaded).Name);
                Assert.Equal(2, Global.DeathCount);
            });
        }

        [Fact]
        public void WithNoSaveYetLoadGameStartsAtTheFirstLevel()
        {
            Run(() =>
            {
                DeleteSave();
                // A nonzero count shows that loading with no slot resets it to 0 as well as
                // starting at Level1_1.
                Global.DeathCount = 7;
                GameplayScreen gameplay = new GameplayScreen("Save/Save1");
                StartWith(gameplay);
                Assert.Equal("Levels/Level1_1", gameplay.localLevel);
                Assert.Equal(0, Global.DeathCount);
            });
        }

        [Fact]
        public void TheTrialEndsAtTheThirdLevelAndGoesBackToTheMenu()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/BossStage2");
                EnemyTests.ShootBoss(gameplay, 5);

                Assert.IsType<EndTrialScreen>(Top);
                Assert.Contains(Manager.GetScreens(), screen => screen is BackgroundScreen);
                Assert.Equal("gyct_ludum", LevelOf(gameplay).MusicString);

                Press(Keys.Enter);
                Assert.IsType<MainMenuScreen>(Top);
            });
        }

        [Fact]
        public void TheLastBossLeadsToYouMadeItThenTheCreditsThenTheMenu()
        {
            Run(() =>
            {
                Guide.SimulateTrialMode = false;
                GameplayScreen gameplay = StartLevel("Levels/BossStage5");
                EnemyTests.ShootBoss(gameplay, 1);

                EndScreen end = Screen<EndScreen>();
                Assert.Same(end, Top);
                // A showCredits of 0 is the You made it page. Enter starts the credits, whose
                // position falls as they scroll, and a second Enter leaves for the main menu.
                Assert.Equal(0, Field<int>(end, "showCredits"));

                Press(Keys.Enter);
                float start = Field<float>(end, "currentCreditsPosition");
                Frames(30);
                Assert.True(Field<float>(end, "currentCreditsPosition") < start);

                Press(Keys.Enter);
                Assert.IsType<MainMenuScreen>(Top);
            });
        }
    }
}
