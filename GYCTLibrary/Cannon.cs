/*
 * Counts elapsed game time in fireTimer and, each time it reaches the interval, fires one shot
 * from the shared Enemy.Shoot pool straight at PlayerPosition with no angle offset; bullets,
 * bulletSound and PlayerPosition must be set before Update runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace TheDeepCave2
{
    /// <summary>
    /// Fires one of its MaxBullets bullets at the cell every two seconds.
    /// </summary>
    public class Cannon : Enemy
    {
        private const float FireInterval = 2.0f;
        /// <summary>
        /// Pixels per update.
        /// </summary>
        private const float BulletSpeed = 5.0f;

        public int MaxBullets;
        public string BulletSpriteString;
        public string BulletSoundString;
        [ContentSerializerIgnore]
        public List<Tile> animTiles;
        [ContentSerializerIgnore]
        public Bullet[] bullets;
        [ContentSerializerIgnore]
        public SoundEffect bulletSound;
        [ContentSerializerIgnore]
        public Vector2 PlayerPosition;

        private float fireTimer;

        public void Update(GameTime gameTime)
        {
            fireTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (fireTimer < FireInterval)
                return;

            // The timer resets to zero instead of dropping by the interval, so leftover time is
            // lost; it resets even when Shoot finds every bullet flying, and that shot is skipped
            // until the next interval.
            fireTimer = 0.0f;
            Shoot(bullets, bulletSound, PlayerPosition, 0.0f, BulletSpeed);
        }
    }
}
