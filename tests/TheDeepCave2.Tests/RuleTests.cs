/*
 * Checks single rules away from the screen stack: a Player built by hand against an empty level
 * and stepped with Update, the move matcher fed hand-made times, the Konami code, and the player's
 * gun in a real level. The tests still go through Run, so Global is reset and the code runs on the
 * game thread. There the input code reads the keyboard list keysDown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static TheDeepCave2.Tests.Play;

namespace TheDeepCave2.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Each Update advances one frame of 1/60 s; total time stays at zero.
        /// </summary>
        static readonly GameTime Step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        /// <summary>
        /// A cell in an empty level four tiles wide and a hundred high: nothing but its edges.
        /// </summary>
        static Player CellInEmptyLevel(Vector2 position)
        {
            // With no tiles and the sizes 100 and 4, the asserts below find the level 160 pixels
            // wide, four tiles of 40.
            Player player = new Player(Play.Game.Content, new List<Tile>(), new List<Tile>(), 100, 4, null, new List<CodeBreaker>(), 0, new List<Enemy_ChaseBounce>(), PlayerIndex.One);
            player.Position = position;
            return player;
        }

        [Fact]
        public void TheLevelsSidesAreWallsButItsTopAndBottomAreOpen()
        {
            Run(() =>
            {
                // Walking left, the wall at x 0 stops the cell; walking right, the wall at 160
                // does.
                Player player = CellInEmptyLevel(new Vector2(40, 60));
                player.movementX = -1;
                for (int i = 0; i < 20; i++)
                    player.Update(Step);
                Assert.Equal(0, player.BoundingRectangle.Left);

                player.movementX = 1;
                for (int i = 0; i < 40; i++)
                    player.Update(Step);
                Assert.Equal(160, player.BoundingRectangle.Right);
                Assert.True(player.IsAlive);

                // It falls out of the bottom, and that kills it once.
                player.Position.Y = 3990;
                // From y 3990 the cell drops past the bottom, 100 tiles of 40 = 4000, within 40
                // updates. Run reset the count, so one death reads 1.
                for (int i = 0; i < 40; i++)
                    player.Update(Step);
                Assert.False(player.IsAlive);
                Assert.Equal(1, Global.DeathCount);

                // Reversed gravity carries a cell out through the top.
                Global.reverse = Global.Reverse.Reversed;
                Player rising = CellInEmptyLevel(new Vector2(80, 100));
                for (int i = 0; i < 40; i++)
                    rising.Update(Step);
                Assert.True(rising.BoundingRectangle.Bottom < 0);
                Assert.True(rising.IsAlive);
            });
        }

        [Fact]
        public void HiddenMovesMatchTheLongestSequenceAndAPauseStartsOver()
        {
            Run(() =>
            {
                Move shortMove = new Move { ID = 0, Name = "Short", Sequence = new List<Buttons> { Buttons.DPadUp, Buttons.DPadDown } };
                Move longMove = new Move { ID = 1, Name = "Long", Sequence = new List<Buttons> { Buttons.DPadLeft, Buttons.DPadUp, Buttons.DPadDown } };
                MoveList moves = new MoveList(new[] { shortMove, longMove });
                InputManager input = new InputManager(PlayerIndex.One, moves.LongestMoveLength);
                TimeSpan now = TimeSpan.FromSeconds(10);

                // Presses one key at the current time, with a key-down update and then a key-up
                // update, and asks the list for a match. The gaps between keys are carried by
                // total game time alone.
                Move Enter(Keys key, double secondsLater)
                {
                    now += TimeSpan.FromSeconds(secondsLater);
                    keysDown.Add(key);
                    input.Update(new GameTime(now, TimeSpan.Zero));
                    keysDown.Remove(key);
                    input.Update(new GameTime(now, TimeSpan.Zero));
                    return moves.DetectMove(input);
                }

                Assert.Null(Enter(Keys.Left, 0.1));
                Assert.Null(Enter(Keys.Up, 0.1));
                // Left, Up, Down fits both moves, since the short one is the long one's last two
                // buttons; the longer is returned.
                Assert.Same(longMove, Enter(Keys.Down, 0.1));

                Assert.Null(Enter(Keys.Up, 0.1));
                // The 0.8 s gap before Down starts the sequence over, so only the next Up and
                // Down, 0.1 s apart, match the short move.
                Assert.Null(Enter(Keys.Down, 0.8));
                Assert.Null(Enter(Keys.Up, 0.1));
                Assert.Same(shortMove, Enter(Keys.Down, 0.1));
            });
        }

        [Fact]
        public void TheKonamiCodeCompletesItsAwardment()
        {
            Run(() =>
            {
                Awardments awardments = new Awardments();
                foreach (Keys key in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Left, Keys.Right, Keys.Left, Keys.Right, Keys.X })
                {
                    keysDown.Add(key);
                    awardments.Update();
                    keysDown.Remove(key);
                    awardments.Update();
                }
                // Nine keys, each down for one Update and up for another, leave the code
                // unfinished; Z down then completes it.
                Assert.False(awardments.CompleteKonamiCode);

                keysDown.Add(Keys.Z);
                awardments.Update();
                Assert.True(awardments.CompleteKonamiCode);
            });
        }

        [Fact]
        public void ThePlayersGunHoldsFiveBullets()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/BossStage1");
                // Of seven shots fired one after another, only five bullets are alive at once.
                Press(Keys.X, Keys.X, Keys.X, Keys.X, Keys.X, Keys.X, Keys.X);
                Assert.Equal(5, Field<Bullet[]>(gameplay, "bulletsGun").Count(bullet => bullet.alive));
            });
        }
    }
}
