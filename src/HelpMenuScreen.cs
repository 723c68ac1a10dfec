/*
 * Draws the help popup: the screen behind is dimmed, a bordered panel is laid out at fixed
 * coordinates, and four rows each pair a glyph from the picture font with a text label, then the
 * inherited menu draws its single Back entry on top. LoadContent must fill the two panel textures
 * before Draw can use them, and every element shares one colour whose alpha follows the screen
 * transition, so the panel fades in and out with the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TheDeepCave2
{
    /// <summary>
    /// The help screen shows the controller buttons and what they do.
    /// </summary>
    class HelpMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// The single-character strings are drawn with ScreenManager.FontPicture at half scale, and
        /// the "= ..." strings are their labels in FontSmall at full scale.
        /// </summary>
        private string strLeftStick = " ";
        private string strBack = "#";
        private string strDirPad = "!";
        private string strX = "&";
        private string strA = "'";
        private string strB = ")";
        private string strMovement = "= Movement";
        private string strXStr = "= Evolve & Shoot";
        private string strAStr = "= Start";
        private string strBStr = "= Back/Menu";
        private string strBackStr = "= Back and Quit";
        private Texture2D gradientTexture;
        private Texture2D frameTexture;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public HelpMenuScreen(int xPos, int yPos)
            : base("", xPos, yPos)
        {
            // Back is the only entry, and it uses the inherited cancel handler, so choosing it
            // closes the help the same way as backing out.
            MenuEntry backMenuEntry = new MenuEntry("Back");
            backMenuEntry.Selected += OnCancel;

            MenuEntries.Add(backMenuEntry);
        }
        #endregion

        #region Handle Input
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gradientTexture = content.Load<Texture2D>("Sprites/black");
            frameTexture = content.Load<Texture2D>("Sprites/white");

            base.LoadContent();
        }
        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // TransitionAlpha is a byte, so integer math caps the dimming at 255 * 2 / 3 = 170
            // when the screen is fully on.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 areaSize = new Vector2(1700f, 420f);
            Vector2 buttonDimOuter = new Vector2(500f, 270f);
            // This centres the 500 by 270 block in a 1700 by 420 area: (1700 - 500) / 2 = 600 and
            // (420 - 270) / 2 = 75, so the A glyph sits at (600, 75) and every other row is an
            // offset from there.
            Vector2 buttonOrigin = (areaSize - buttonDimOuter) / 2;
            Vector2 buttonPositionAStr = buttonOrigin + new Vector2(100f, 40f);
            // Glyph rows step 60 pixels down (75, 135, 195, 255), and each label sits 100 to the
            // right of and 40 below its glyph, for example the A label at (700, 115).
            Vector2 buttonPositionB = buttonOrigin + new Vector2(0f, 60f);
            Vector2 buttonPositionBStr = buttonOrigin + new Vector2(100f, 100f);
            Vector2 buttonPositionX = buttonOrigin + new Vector2(0f, 120f);
            Vector2 buttonPositionXStr = buttonOrigin + new Vector2(100f, 160f);
            Vector2 buttonPositionBack = buttonOrigin + new Vector2(0f, 180f);
            Vector2 buttonPositionBackStr = buttonOrigin + new Vector2(100f, 220f);

            // This pads the block by 32 sideways and 16 vertically, giving (568, 59, 564, 302),
            // and the frame is 2 pixels larger on every side, giving (566, 57, 568, 306).
            Rectangle buttonOuterRect = new Rectangle((int)buttonOrigin.X - 32, (int)buttonOrigin.Y - 16, (int)buttonDimOuter.X + 64, (int)buttonDimOuter.Y + 32);
            Rectangle buttonFrameRect = new Rectangle((int)buttonOrigin.X - 32 - 2, (int)buttonOrigin.Y - 16 - 2, (int)buttonDimOuter.X + 64 + 4, (int)buttonDimOuter.Y + 32 + 4);

            // Colour that fades with the screen transition
            Color bgCol = new Color(255, 255, 255, (int)TransitionAlpha);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // The frame goes first and the gradient over it, so only a 2-pixel rim of the frame
            // stays visible.
            spriteBatch.Draw(frameTexture, buttonFrameRect, bgCol);
            spriteBatch.Draw(gradientTexture, buttonOuterRect, bgCol);

            spriteBatch.DrawString(ScreenManager.FontPicture, strX, buttonPositionX, bgCol, 0, new Vector2(0f, 0f), 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(ScreenManager.FontSmall, strXStr, buttonPositionXStr, bgCol, 0, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(ScreenManager.FontPicture, strA, buttonOrigin, bgCol, 0, new Vector2(0f, 0f), 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(ScreenManager.FontSmall, strAStr, buttonPositionAStr, bgCol, 0, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(ScreenManager.FontPicture, strB, buttonPositionB, bgCol, 0, new Vector2(0f, 0f), 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(ScreenManager.FontSmall, strBStr, buttonPositionBStr, bgCol, 0, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(ScreenManager.FontPicture, strBack, buttonPositionBack, bgCol, 0, new Vector2(0f, 0f), 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(ScreenManager.FontSmall, strBackStr, buttonPositionBackStr, bgCol, 0, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);

            spriteBatch.End();

            // This is called last so the Back entry lands on top of the panel.
            base.Draw(gameTime);
        }

        #endregion
    }
}
