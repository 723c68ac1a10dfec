using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TheDeepCave2
{
    /// <summary>
    /// A spike hidden behind the ground. Once triggered it goes up to maxPosY and back down to
    /// minPosY, over and over, until the cell dies.
    /// </summary>
    public class Enemy_Spike : Enemy
    {
        private const float Speed = 120.0f;

        [ContentSerializerIgnore]
        public int maxPosY;
        [ContentSerializerIgnore]
        public int minPosY;
        [ContentSerializerIgnore]
        public bool move;
        /// <summary>
        /// -1 while going up, 1 while going down.
        /// </summary>
        [ContentSerializerIgnore]
        public int direction = -1;

        public void Update(GameTime gameTime)
        {
            if (!move)
                return;

            Position.Y += direction * Speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Position.Y <= maxPosY)
            {
                Position.Y = maxPosY;
                direction = 1;
            }
            else if (Position.Y >= minPosY)
            {
                Position.Y = minPosY;
                direction = -1;
            }
        }
    }
}
