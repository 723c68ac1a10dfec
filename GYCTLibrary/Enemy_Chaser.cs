using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// Creeps toward the cell; walls stop it. Two player bullets kill it.
    /// </summary>
    public class Enemy_Chaser : Enemy
    {
        /// <summary>
        /// Pixels per update.
        /// </summary>
        private const float Speed = 1.5f;

        public void Update(Vector2 playerPosition)
        {
            Vector2 step = playerPosition - Position;

            if (step.Length() > Speed)
            {
                step.Normalize();
                step *= Speed;
            }

            bool movedX, movedY;
            MoveAgainstTiles(step, out movedX, out movedY);
        }
    }
}
