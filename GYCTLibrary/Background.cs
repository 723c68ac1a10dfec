using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A level background: its textures laid side by side (or stacked when not drawn
    /// horizontally), drawn in level space and moving at half the camera's speed.
    /// </summary>
    public class Background
    {
        public string TextureString;
        public bool DrawHorizontal;
        [ContentSerializerIgnore]
        public Texture2D[] Textures;

        public void Draw(SpriteBatch spriteBatch, float cameraX, float cameraY, bool drawHorizontal)
        {
            Vector2 position = new Vector2(cameraX, cameraY) * 0.5f;

            foreach (Texture2D texture in Textures)
            {
                spriteBatch.Draw(texture, position, Color.White);

                if (drawHorizontal)
                    position.X += texture.Width;
                else
                    position.Y += texture.Height;
            }
        }
    }
}
