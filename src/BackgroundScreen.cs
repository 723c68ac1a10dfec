using System;
using System.Linq;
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
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;
        string theBackground;

        public BackgroundScreen(string background)
        {
            theBackground = background;
            // Half-second fade in and out; the resulting TransitionAlpha sets the image brightness
            // in Draw.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Loads graphics content for this screen into its own ContentManager,
        /// so it can be unloaded again when the screen goes away.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The constructor argument names a texture under Backgrounds, e.g. "TitleScreen" loads
            // "Backgrounds/TitleScreen".
            backgroundTexture = content.Load<Texture2D>("Backgrounds/" + theBackground);
        }

        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override  void UnloadContent()
        {
               // Only this screen's textures are released because they were loaded into its own
               // manager. This needs LoadContent to have run, since content is created there.
               content.Unload();
        }


        /// <summary>
        /// Updates the state of the background screen. Unlike most screens, 
        /// the background screen should not be marked as "too small" because
        /// it is handled differently from other screens.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Always reports not covered, so screens drawn on top never make the base class treat
            // this one as covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }


        /// <summary>
        /// Draws the background.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // Used as the grey level on all three channels: 0 draws black and 255 the full image;
            // about 128 halfway through a fade gives half brightness.
            byte fade = TransitionAlpha;

            // Point sampling keeps hard pixel edges when the image is stretched to the viewport.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp,null,null);

            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));

            spriteBatch.End();
        }
    }
}
