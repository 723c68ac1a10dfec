using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TheDeepCave2
{
    /// <summary>
    /// Flies in Direction, turning a little toward PlayerPosition, and bounces off walls and the
    /// MaxX, MaxY edges of the screen. It spawns at StartPosX, StartPosY.
    /// </summary>
    public class Enemy_ChaseBounce : Enemy
    {
        private const float Speed = 150.0f;
        /// <summary>
        /// How strongly it turns toward the cell, per second.
        /// </summary>
        private const float Steering = 0.8f;

        public int StartPosX;
        public int StartPosY;
        [ContentSerializerIgnore]
        public List<Tile> animTiles;
        [ContentSerializerIgnore]
        public Vector2 PlayerPosition;
        [ContentSerializerIgnore]
        public int MaxX;
        [ContentSerializerIgnore]
        public int MaxY;
        [ContentSerializerIgnore]
        public Vector2 Direction;

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 toPlayer = PlayerPosition - Position;
            if (toPlayer != Vector2.Zero)
            {
                toPlayer.Normalize();
                Direction += toPlayer * Steering * elapsed;
                Direction.Normalize();
            }

            bool movedX, movedY;
            MoveAgainstTiles(Direction * Speed * elapsed, out movedX, out movedY);

            Rectangle bounds = BoundingRectangle;
            if (!movedX || (bounds.X < 0 && Direction.X < 0) || (bounds.X > MaxX && Direction.X > 0))
                Direction.X = -Direction.X;
            if (!movedY || (bounds.Y < 0 && Direction.Y < 0) || (bounds.Y > MaxY && Direction.Y > 0))
                Direction.Y = -Direction.Y;

            rotation += elapsed * 3.0f;
        }
    }
}
