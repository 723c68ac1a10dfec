using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// What the level's enemies share. PosX, PosY is the spawn tile and RunAnimation the sprite;
    /// the rest is set by the gameplay screen when the level loads.
    /// </summary>
    public abstract class Enemy
    {
        public int PosX;
        public int PosY;
        public TileTexture RunAnimation;

        [ContentSerializerIgnore]
        public List<Tile> levelTiles;
        [ContentSerializerIgnore]
        public int levelWidth;
        [ContentSerializerIgnore]
        public int levelHeight;
        [ContentSerializerIgnore]
        public int tileWidth = 40 * Global.Scale;
        [ContentSerializerIgnore]
        public int tileHeight = 40 * Global.Scale;
        [ContentSerializerIgnore]
        public Vector2 Position;
        [ContentSerializerIgnore]
        public Rectangle localBounds;
        [ContentSerializerIgnore]
        public AnimationPlayer sprite = new AnimationPlayer();
        [ContentSerializerIgnore]
        public bool IsAlive = true;
        [ContentSerializerIgnore]
        public int Life;
        [ContentSerializerIgnore]
        public float rotation;
        [ContentSerializerIgnore]
        public float scale = 1.0f;

        /// <summary>
        /// The sprite's frame where it is drawn: from the top-left for a tile sprite, around the
        /// middle for a centred one, else around the bottom centre.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int width = (int)(localBounds.Width * scale * Global.Scale);
                int height = (int)(localBounds.Height * scale * Global.Scale);
                int left = (int)Position.X - width / 2;
                int top = (int)Position.Y - height;

                if (sprite.tile)
                {
                    left = (int)Position.X;
                    top = (int)Position.Y;
                }
                else if (sprite.center)
                {
                    top = (int)Position.Y - height / 2;
                }

                return new Rectangle(left, top, width, height);
            }
        }

        /// <summary>
        /// True when the rectangle overlaps an impassable ground tile.
        /// </summary>
        protected bool HitsTile(Rectangle bounds)
        {
            foreach (Tile tile in levelTiles)
            {
                if (tile.Collision == Global.TileCollision.Impassable
                    && bounds.Intersects(new Rectangle((int)tile.Position.X * tileWidth, (int)tile.Position.Y * tileHeight, tileWidth, tileHeight)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves by step, one axis at a time; an axis whose move would enter a wall is undone and
        /// false is returned for it.
        /// </summary>
        protected void MoveAgainstTiles(Vector2 step, out bool movedX, out bool movedY)
        {
            Position.X += step.X;
            movedX = !HitsTile(BoundingRectangle);
            if (!movedX)
                Position.X -= step.X;

            Position.Y += step.Y;
            movedY = !HitsTile(BoundingRectangle);
            if (!movedY)
                Position.Y -= step.Y;
        }

        /// <summary>
        /// Fires the first dead bullet of the pool from the middle of the sprite, toward target
        /// turned by angleOffset radians, at speed pixels per update. False when all are flying.
        /// </summary>
        protected bool Shoot(Bullet[] bullets, SoundEffect sound, Vector2 target, float angleOffset, float speed)
        {
            foreach (Bullet bullet in bullets)
            {
                if (!bullet.alive)
                {
                    Vector2 start = BoundingRectangle.Center.ToVector2();
                    Vector2 aim = target - start;
                    float angle = (float)Math.Atan2(aim.Y, aim.X) + angleOffset;

                    bullet.alive = true;
                    bullet.position = start;
                    bullet.rotation = angle;
                    bullet.velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                    sound.Play(Global.volumeEffects, 0.0f, 0.0f);
                    return true;
                }
            }

            return false;
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!IsAlive)
                return;

            sprite.PlayAnimation(RunAnimation);
            sprite.Draw(gameTime, spriteBatch, Position, SpriteEffects.None, rotation, Color.White, scale * Global.Scale);
        }
    }
}
