/*
 * Plays the levels through the real screens. StartLevel writes the save slot and loads it as Load
 * Game does; each test then steps frames, presses or holds keys, and reads the player, the level
 * and private gameplay fields. Positions are in pixels, and the asserts fit 40-pixel tiles, as the
 * respawn X of 2 * 40 + 18 for the save's start tile 2 shows.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static TheDeepCave2.Tests.Play;

namespace TheDeepCave2.Tests
{
    public class PlayTests
    {
        [Fact]
        public void NewGameShowsTheJourneyBeginsThenLoadsTheFirstLevel()
        {
            Run(() =>
            {
                StartWith(new BackgroundScreen("TitleScreen"), new MainMenuScreen(950, 400));
                // Down from Buy the game picks New Game, which shows its card first; Enter on the
                // card then loads the first level.
                Press(Keys.Down, Keys.Enter);
                Assert.Equal("The journey begins", Field<string>(Screen<TextScreen>(), "name"));

                Press(Keys.Enter);
                Frames(3);
                GameplayScreen gameplay = Screen<GameplayScreen>();
                Assert.Equal("Levels/Level1_1", gameplay.localLevel);
                Assert.Equal("The cave mouth", LevelOf(gameplay).Name);
                // Written as 32 * 18: one ground entry for each cell of the level grid.
                Assert.Equal(32 * 18, gameplay.levelTilesGround.Count);
                Assert.Equal(Global.TileCollision.Impassable, gameplay.levelArray[17, 5].Collision);
                Assert.True(PlayerOf(gameplay).IsAlive);
            });
        }

        [Fact]
        public void TheCellWalksIntoTheDoorJumpsAndLandsOnTheFloor()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                Player player = PlayerOf(gameplay);
                // Thirty frames let the cell settle on the floor, whose top is at 680.
                Frames(30);
                Assert.Equal(680, player.BoundingRectangle.Bottom);

                // Sixty frames of Right leave the cell against the closed door, its right edge at
                // 320.
                Hold(Keys.Right, 60);
                Assert.Equal(320, player.BoundingRectangle.Right);

                // Ten frames of Z lift it above 600; sixty more frames bring it back down to the
                // floor.
                Hold(Keys.Z, 10);
                Assert.True(player.BoundingRectangle.Bottom < 600);
                Frames(60);
                Assert.Equal(680, player.BoundingRectangle.Bottom);
            });
        }

        [Fact]
        public void TenPressesEvolveOnceAndSixEvolvesLoadTheNextLevel()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                Player player = PlayerOf(gameplay);
                // Nine presses leave Life at 180. The tenth completes an evolve and sets Life back
                // to 0, so ten presses make one evolve.
                for (int i = 0; i < 9; i++)
                    Press(Keys.X);
                Assert.Equal(180, player.Life);
                Press(Keys.X);
                Assert.Equal(1, player.Evolve);
                Assert.Equal(0, player.Life);

                // Fifty more presses make five more evolves, six in all, which loads the next
                // level.
                for (int i = 0; i < 50; i++)
                    Press(Keys.X);

                // Level1_1 leads to a boss, so the card warns of it.
                TextScreen card = Screen<TextScreen>();
                Assert.Equal("WARNING!!! Boss alert", Field<string>(card, "heading"));
                Assert.Equal("Mother Cube", LevelOf(gameplay).Name);
                Assert.Equal(0, PlayerOf(gameplay).Evolve);

                Press(Keys.Enter);
                Assert.Same(gameplay, Top);
            });
        }

        [Fact]
        public void DeathShowsLivesThenARespawnsAndTheLastLifeRestartsTheGame()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                Fire fire = LevelOf(gameplay).Fire[0];
                // Putting the cell's feet on the first fire kills it within two frames and counts
                // one death, up from the zero Run set.
                PlayerOf(gameplay).Position = fire.BoundingRectangle.GetBottomCenter();
                Frames(2);
                Assert.False(PlayerOf(gameplay).IsAlive);
                Assert.Equal(1, Global.DeathCount);

                Press(Keys.A);
                Player respawned = PlayerOf(gameplay);
                Assert.True(respawned.IsAlive);
                // Respawn puts the cell back on the save's start tile: 2 * 40 + 18 = 98.
                Assert.Equal(2 * 40 + 18, respawned.Position.X);

                // The trial has four lives; the fourth death ends the game and A starts it again,
                // at the start save's row even after a level that starts on another row.
                float startY = respawned.Position.Y;
                gameplay.localPlayerStartPosY = 12;
                Global.DeathCount = 3;
                respawned.Position = fire.BoundingRectangle.GetBottomCenter();
                Frames(2);
                Assert.Equal(4, Global.DeathCount);
                Press(Keys.A);
                Assert.Equal(0, Global.DeathCount);
                Assert.True(PlayerOf(gameplay).IsAlive);
                Assert.Equal("Levels/Level1_1", gameplay.localLevel);
                Assert.Equal(startY, PlayerOf(gameplay).Position.Y);

                // Out of the trial the mode's count of lives holds: Normal has five.
                Guide.SimulateTrialMode = false;
                Global.gameMode = 5;
                Global.DeathCount = 3;
                // OnKilled kills the cell directly and counts the fourth death. With five lives, A
                // respawns it and the count stays at 4.
                PlayerOf(gameplay).OnKilled(string.Empty);
                Press(Keys.A);
                Assert.True(PlayerOf(gameplay).IsAlive);
                Assert.Equal(4, Global.DeathCount);

                gameplay.localPlayerStartPosY = 12;
                // The fifth death restarts the game: the count goes to 0 and the cell is back on
                // the start save's row, despite the changed field.
                PlayerOf(gameplay).OnKilled(string.Empty);
                Press(Keys.A);
                Assert.Equal(0, Global.DeathCount);
                Assert.Equal(startY, PlayerOf(gameplay).Position.Y);
            });
        }

        [Fact]
        public void TheHiddenMoveShowsItsNameAndOpensTheDoor()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                CodeBreaker door = LevelOf(gameplay).CodeBreaker[0];

                // After Up, Up, Down the door is still shut. The second Down completes the first
                // unlocked move, Door breaker, and starts the door opening.
                Press(Keys.Up, Keys.Up, Keys.Down);
                Assert.False(door.IsOpening);
                Press(Keys.Down);
                Assert.Equal("Door breaker", Field<Move[]>(gameplay, "playerUnlockedMoves")[0].Name);
                Assert.True(door.IsOpening);

                // Seventy frames finish the opening, and then holding Right takes the cell past
                // 320, where the closed door stopped it.
                Frames(70);
                Assert.True(door.IsOpen);
                Hold(Keys.Right, 60);
                Assert.True(PlayerOf(gameplay).BoundingRectangle.Left > 320);
            });
        }

        [Fact]
        public void DebugKeysZoomTheCameraAndShowTheBoxes()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                // Holding G for four frames raises the camera zoom above 1.1; H turns drawing of
                // bounding rectangles on and J turns it off.
                Hold(Keys.G, 4);
                Assert.True(Field<Camera2d>(gameplay, "cam").Zoom > 1.1f);

                Press(Keys.H);
                Assert.True(Field<bool>(gameplay, "DrawBoundingRectangles"));
                Press(Keys.J);
                Assert.False(Field<bool>(gameplay, "DrawBoundingRectangles"));
            });
        }
    }
}
