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

            fireTimer = 0.0f;

            foreach (Bullet bullet in bullets)
            {
                if (!bullet.alive)
                {
                    Vector2 start = BoundingRectangle.Center.ToVector2();
                    Vector2 aim = PlayerPosition - start;
                    if (aim != Vector2.Zero)
                        aim.Normalize();

                    bullet.alive = true;
                    bullet.position = start;
                    bullet.velocity = aim * BulletSpeed;
                    bulletSound.Play(Global.volumeEffects, 0.0f, 0.0f);
                    break;
                }
            }
        }
    }
}
