using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A hole at tile PosX, PosY that holds a cell inside its frame; the gameplay screen pulls
    /// the cell to its bottom centre and kills it there.
    /// </summary>
    public class Enemy_BlackHole
    {
        public int PosX;
        public int PosY;
        public TileTexture AnimationIdle;
        [ContentSerializerIgnore]
        public Vector2 Position;
        [ContentSerializerIgnore]
        public Rectangle localBounds;
        [ContentSerializerIgnore]
        public AnimationPlayer animationPlayer = new AnimationPlayer();
        [ContentSerializerIgnore]
        public bool isInBlackHole;

        public Rectangle BoundingRectangle
        {
            get
            {
                int width = localBounds.Width * Global.Scale;
                int height = localBounds.Height * Global.Scale;
                return new Rectangle((int)Position.X - width / 2, (int)Position.Y - height, width, height);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            animationPlayer.PlayAnimation(AnimationIdle);
            animationPlayer.Draw(gameTime, spriteBatch, Position, SpriteEffects.None, 0.0f, Color.White, Global.Scale);
        }
    }
}
