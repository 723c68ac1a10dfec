using System;
using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// Goes round in a circle about its start tile, StartPosX, StartPosY.
    /// </summary>
    public class Enemy_Circle : Enemy
    {
        private const float Radius = 80.0f;
        /// <summary>
        /// Radians per second.
        /// </summary>
        private const float TurnSpeed = 2.0f;

        public int StartPosX;
        public int StartPosY;

        public void Update(GameTime gameTime)
        {
            rotation += TurnSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 center = new Rectangle(StartPosX * tileWidth, StartPosY * tileHeight, tileWidth, tileHeight).GetBottomCenter();
            Position = center + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * Radius * Global.Scale;
        }
    }
}
