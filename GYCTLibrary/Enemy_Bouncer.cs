/*
 * Each update adds gravity to a vertical speed and moves by it through MoveAgainstTiles; a blocked
 * fall becomes a fixed upward launch and a blocked rise stops.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TheDeepCave2
{
    /// <summary>
    /// Falls and bounces back up from the ground to the same height, for ever.
    /// </summary>
    public class Enemy_Bouncer : Enemy
    {
        private const float Gravity = 900.0f;
        private const float BounceSpeed = 600.0f;

        [ContentSerializerIgnore]
        public List<Tile> animTiles;

        private float velocityY;

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            velocityY += Gravity * elapsed;

            bool movedX, movedY;
            MoveAgainstTiles(new Vector2(0.0f, velocityY * elapsed), out movedX, out movedY);

            if (!movedY)
            {
                // Example: landing sets velocityY to -600, so it climbs about 600² / (2 · 900) =
                // 200 px before falling again; hitting a ceiling zeroes it.
                velocityY = velocityY > 0 ? -BounceSpeed : 0.0f;
            }
        }
    }
}
