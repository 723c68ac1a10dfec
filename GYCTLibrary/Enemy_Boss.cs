using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace TheDeepCave2
{
    /// <summary>
    /// A boss; its kind is its texture (RunAnimation.TextureString). The spider goes down and up
    /// its thread at spiderPos.X, the cancer jumps between the cancerPos points, and the others
    /// bounce in Direction inside MaxX, MaxY. Each fires its bullets one by one round a circle
    /// that starts at the cell.
    /// </summary>
    public class Enemy_Boss : Enemy
    {
        private const float Speed = 100.0f;
        private const float FireInterval = 1.0f;
        /// <summary>
        /// Seconds between two jumps of the cancer.
        /// </summary>
        private const float CancerJumpTime = 2.0f;
        /// <summary>
        /// Pixels per update.
        /// </summary>
        private const float BulletSpeed = 3.0f;

        public int MaxBullets;
        public string BulletSpriteString;
        public string BulletSoundString;
        [ContentSerializerIgnore]
        public Vector2 spiderPos;
        [ContentSerializerIgnore]
        public List<Tile> animTiles;
        /// <summary>
        /// The spider's way along its thread: 1 down, -1 up, 0 not started.
        /// </summary>
        [ContentSerializerIgnore]
        public int dir;
        [ContentSerializerIgnore]
        public int cancerCount;
        [ContentSerializerIgnore]
        public float cancerTimer;
        [ContentSerializerIgnore]
        public Random cancerRandom;
        [ContentSerializerIgnore]
        public List<Vector2> cancerPos;
        /// <summary>
        /// Which point of the circle the next bullet flies to.
        /// </summary>
        [ContentSerializerIgnore]
        public int BulletCircleCounter;
        [ContentSerializerIgnore]
        public int MaxX;
        [ContentSerializerIgnore]
        public int MaxY;
        [ContentSerializerIgnore]
        public Vector2 Direction;
        [ContentSerializerIgnore]
        public Bullet[] bullets;
        [ContentSerializerIgnore]
        public SoundEffect bulletSound;
        [ContentSerializerIgnore]
        public Vector2 PlayerPosition;

        private float fireTimer;

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (RunAnimation.TextureString == "spider")
            {
                if (dir == 0 || spiderPos.Y <= 0)
                    dir = 1;
                else if (spiderPos.Y >= MaxY)
                    dir = -1;

                spiderPos.Y += dir * Speed * elapsed;
                Position = spiderPos;
            }
            else if (RunAnimation.TextureString == "cancer")
            {
                cancerTimer -= elapsed;

                if (cancerTimer <= 0.0f)
                {
                    cancerTimer = CancerJumpTime;
                    Position = cancerPos[cancerRandom.Next(cancerPos.Count)];
                    cancerCount++;
                }
            }
            else
            {
                Position += Direction * Speed * elapsed;

                Rectangle bounds = BoundingRectangle;
                if ((bounds.X < 0 && Direction.X < 0) || (bounds.X > MaxX && Direction.X > 0))
                    Direction.X = -Direction.X;
                if ((bounds.Y < 0 && Direction.Y < 0) || (bounds.Y > MaxY && Direction.Y > 0))
                    Direction.Y = -Direction.Y;
            }

            fireTimer += elapsed;

            if (fireTimer >= FireInterval)
            {
                fireTimer = 0.0f;

                if (Shoot(bullets, bulletSound, PlayerPosition, BulletCircleCounter * MathHelper.TwoPi / MaxBullets, BulletSpeed))
                    BulletCircleCounter = (BulletCircleCounter + 1) % MaxBullets;
            }
        }
    }
}
