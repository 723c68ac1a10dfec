/*
 * Plays real levels frame by frame through the Play helpers and checks enemy behaviour: contact
 * deaths, the rising spike, chasers held by walls, bouncer and circle paths, the black hole, the
 * cannon, shot damage and the boss kinds. Each test runs its steps inside Run, starts a level,
 * moves the cell directly or presses keys, and steps frames before asserting on the cell's and
 * enemies' fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static TheDeepCave2.Tests.Play;

namespace TheDeepCave2.Tests
{
    public class EnemyTests
    {
        /// <summary>
        /// Stands the cell on the floor at x and steps one frame.
        /// </summary>
        static void PutCellAt(GameplayScreen gameplay, Vector2 position)
        {
            PlayerOf(gameplay).Position = position;
            Frames(2);
        }

        /// <summary>
        /// Stops the boss in the cell's line of fire, sets its life and shoots once.
        /// </summary>
        internal static void ShootBoss(GameplayScreen gameplay, int life)
        {
            Enemy_Boss boss = LevelOf(gameplay).Enemy_Boss[0];
            boss.Direction = Vector2.Zero;
            boss.cancerTimer = 100.0f;
            // The spot is chosen by sprite.tile, so each kind of boss sprite gets its own place in
            // the line of fire.
            boss.Position = boss.sprite.tile ? new Vector2(400, 480) : new Vector2(500, 700);
            boss.Life = life;

            Press(Keys.X);
            // 25 frames let the shot reach the boss before the caller checks its life.
            Frames(25);
        }

        [Fact]
        public void EachEnemyKillsTheCellItTouches()
        {
            Run(() =>
            {
                foreach (string level in new[] { "Levels/Level1_1", "Levels/Level2_1" })
                {
                    GameplayScreen gameplay = StartLevel(level);
                    Level data = LevelOf(gameplay);
                    // Level1_1 supplies the bouncer and circle and Level2_1 the chaser and
                    // chase-bouncer, so each of the four contact enemies is checked once.
                    Enemy[] enemies = level == "Levels/Level1_1"
                        ? new Enemy[] { data.Enemy_Bouncer[0], data.Enemy_Circle[0] }
                        : new Enemy[] { data.Enemy_Chaser[0], data.Enemy_ChaseBounce[0] };

                    foreach (Enemy enemy in enemies)
                    {
                        // Moving the cell to the enemy's bottom centre puts the two in contact on
                        // the next frame.
                        PlayerOf(gameplay).Position = enemy.BoundingRectangle.GetBottomCenter();
                        Frames(1);
                        Assert.False(PlayerOf(gameplay).IsAlive, enemy.GetType().Name);
                        // A press of A respawns the cell before the next enemy is tried.
                        Press(Keys.A);
                    }
                }
            });
        }

        [Fact]
        public void ASpikeRisesWhenTheCellPassesOverItAndKillsIt()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                Enemy_Spike spike = LevelOf(gameplay).Enemy_Spike[0];
                float restY = spike.Position.Y;

                PutCellAt(gameplay, new Vector2(spike.Position.X, 680));
                // The spike must already be moving once the cell is over it, before any contact.
                Assert.True(spike.move);
                Frames(20);
                Assert.False(PlayerOf(gameplay).IsAlive);
                // A smaller Y is higher on screen, so this shows the spike rose.
                Assert.True(spike.Position.Y < restY);

                // A respawn finds the spike back at rest.
                Press(Keys.A);
                Assert.False(spike.move);
                Assert.Equal(restY, spike.Position.Y);
            });
        }

        [Fact]
        public void ChaserAndChaseBouncerHuntTheCellButWallsHoldThem()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level2_1");
                Enemy_Chaser chaser = LevelOf(gameplay).Enemy_Chaser[0];
                Enemy_ChaseBounce chaseBouncer = LevelOf(gameplay).Enemy_ChaseBounce[0];
                // Tile coordinates times 40 pixels: the chaser must stay in columns 22 to 30 and
                // rows 2 to 7, the chase-bouncer in columns 11 to 19 of the same rows.
                Rectangle chaserPocket = new Rectangle(22 * 40, 2 * 40, 9 * 40, 6 * 40);
                Rectangle bouncerPocket = new Rectangle(11 * 40, 2 * 40, 9 * 40, 6 * 40);
                float chaserDistance = Vector2.Distance(chaser.Position, PlayerOf(gameplay).Position);

                Frames(120);
                // After 120 frames the chaser must be closer than it began yet still inside its
                // pocket, and the cell still alive.
                Assert.True(Vector2.Distance(chaser.Position, PlayerOf(gameplay).Position) < chaserDistance);
                Assert.True(chaserPocket.Contains(chaser.BoundingRectangle));
                Assert.True(bouncerPocket.Contains(chaseBouncer.BoundingRectangle));
                Assert.True(PlayerOf(gameplay).IsAlive);
            });
        }

        [Fact]
        public void BouncerBouncesAndCircleGoesRoundItsStart()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                Enemy_Bouncer bouncer = LevelOf(gameplay).Enemy_Bouncer[0];
                Enemy_Circle circle = LevelOf(gameplay).Enemy_Circle[0];
                // The centre of the circle's start tile at 40 pixels a tile: x is the middle of
                // the tile and y its bottom edge.
                Vector2 center = new Vector2(circle.StartPosX * 40 + 20, circle.StartPosY * 40 + 40);
                float lowest = 0, highestAfterLanding = float.MaxValue;

                for (int i = 0; i < 120; i++)
                {
                    Frames(1);
                    lowest = Math.Max(lowest, bouncer.Position.Y);
                    // Only once the bouncer has dropped below 670 is its highest point tracked, so
                    // the later check under 600 shows it rose again after landing.
                    if (lowest > 670)
                        highestAfterLanding = Math.Min(highestAfterLanding, bouncer.Position.Y);
                    // The circle must stay 80 pixels from that centre, to two decimal places, on
                    // every frame.
                    Assert.Equal(80, Vector2.Distance(circle.Position, center), 2);
                }

                Assert.True(lowest > 670);
                Assert.True(highestAfterLanding < 600);
            });
        }

        [Fact]
        public void ABlackHoleHoldsThePullsAndKillsTheCell()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level2_1");
                Enemy_BlackHole hole = LevelOf(gameplay).Enemy_BlackHole[0];

                PutCellAt(gameplay, hole.Position - new Vector2(30, 0));
                Assert.True(hole.isInBlackHole);
                // Still right of where it was put, which shows it was pulled toward the hole.
                Assert.True(PlayerOf(gameplay).Position.X > hole.Position.X - 30);

                Frames(40);
                Assert.False(PlayerOf(gameplay).IsAlive);
            });
        }

        [Fact]
        public void TheCannonShootsTheCellAndEachHitTakesEnergy()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/Level1_1");
                Player player = PlayerOf(gameplay);
                player.Position = new Vector2(1220, 680);
                player.Life = 40;

                // The first shot comes after two seconds and flies for about two more.
                for (int i = 0; i < 600 && player.Life == 40; i++)
                    Frames(1);
                Assert.Equal(30, player.Life);
                Frames(1);
                // The hurt timer is checked one frame after the hit.
                Assert.True(player.hurtTime > 0);
            });
        }

        [Fact]
        public void TwoShotsKillAChaser()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/BossStage2");
                Enemy_Chaser chaser = LevelOf(gameplay).Enemy_Chaser[0];
                Frames(30);

                Press(Keys.X);
                Frames(40);
                // The first shot leaves the chaser on 10 life; the second kills it.
                Assert.Equal(10, chaser.Life);
                Press(Keys.X);
                Frames(40);
                Assert.False(chaser.IsAlive);
            });
        }

        [Fact]
        public void ABossFightIsWonByShootingAndTheNextLevelLoads()
        {
            Run(() =>
            {
                GameplayScreen gameplay = StartLevel("Levels/BossStage1");
                Enemy_Boss boss = LevelOf(gameplay).Enemy_Boss[0];

                ShootBoss(gameplay, 4);
                // From 4 life the first shot leaves 2, so each shot takes 2 and the next one kills
                // the boss.
                Assert.Equal(2, boss.Life);
                Press(Keys.X);
                Frames(25);

                Assert.False(boss.IsAlive);
                // Winning loads the next level into the same gameplay screen and puts a text
                // screen on top.
                Assert.Equal("The dark tunnels", LevelOf(gameplay).Name);
                Assert.IsType<TextScreen>(Top);
            });
        }

        [Fact]
        public void EachBossKindMovesItsOwnWayAndShoots()
        {
            Run(() =>
            {
                // Each stage's boss kind is told apart by how it moves: the spider settles at x
                // 1080, the cancer boss stands on one of its listed spots, and the potato moves
                // while its position stays the centre of its box.
                Enemy_Boss spider = LevelOf(StartLevel("Levels/BossStage4")).Enemy_Boss[0];
                Frames(60);
                Assert.Equal(1080, spider.Position.X);
                Assert.True(spider.Position.Y > 0);
                Assert.Contains(spider.bullets, bullet => bullet.alive);

                Enemy_Boss cancer = LevelOf(StartLevel("Levels/BossStage5")).Enemy_Boss[0];
                Frames(2);
                Assert.Contains(cancer.Position, cancer.cancerPos);

                Enemy_Boss potato = LevelOf(StartLevel("Levels/BossStage3")).Enemy_Boss[0];
                Vector2 start = potato.Position;
                Frames(30);
                Assert.NotEqual(start, potato.Position);
                Assert.Equal(potato.Position, potato.BoundingRectangle.Center.ToVector2(), new Vector2Tolerance());
            });
        }

        /// <summary>
        /// Treats vectors within 1.5 pixels as equal, so a float position can match an integer
        /// rectangle centre.
        /// </summary>
        class Vector2Tolerance : System.Collections.Generic.IEqualityComparer<Vector2>
        {
            public bool Equals(Vector2 a, Vector2 b)
            {
                return Vector2.Distance(a, b) <= 1.5f;
            }

            public int GetHashCode(Vector2 v)
            {
                // Every hash is 0, so any two vectors are candidates and Equals alone decides.
                return 0;
            }
        }
    }
}
