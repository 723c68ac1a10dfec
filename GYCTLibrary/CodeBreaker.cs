using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TheDeepCave2
{
    /// <summary>
    /// A door of Width x Height tiles at tile PosX, PosY. It blocks the cell until the level's
    /// hidden moves are all found; then it slides up out of the way.
    /// </summary>
    public class CodeBreaker
    {
        public int PosX;
        public int PosY;
        public int Width;
        public int Height;
        [ContentSerializerIgnore]
        public bool IsOpening;

        /// <summary>
        /// How far the door has slid up, in pixels.
        /// </summary>
        private float openedBy;

        public bool IsOpen
        {
            get { return openedBy >= Height * 40 * Global.Scale; }
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                int tileSize = 40 * Global.Scale;
                return new Rectangle(PosX * tileSize, PosY * tileSize - (int)openedBy, Width * tileSize, Height * tileSize);
            }
        }

        /// <summary>
        /// Once opening, the door takes one second to slide up by its height.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (IsOpening && !IsOpen)
            {
                openedBy += Height * 40 * Global.Scale * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }
    }
}
