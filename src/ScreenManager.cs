/*
 * Runs a stack of game screens as one drawable game component, the last added on top. Update
 * refreshes the shared input, then walks a copy of the stack from top to bottom, telling each
 * screen whether a screen above has taken input or covers it; only the first screen found
 * transitioning on or active gets HandleInput. Draw goes bottom to top and skips hidden screens.
 * Screens added before Initialize load their content in LoadContent; later ones load at once in
 * AddScreen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// Keeps the stack of screens: updates them top down, gives the input to the top screen that
    /// is on, and draws them bottom up. It also holds what the screens share: the sprite batch
    /// and the fonts.
    /// </summary>
    class ScreenManager : DrawableGameComponent
    {
        #region Fields

        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Scratch list refilled on every Update.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        SpriteBatch spriteBatch;
        SpriteFont font;
        SpriteFont fontSmall;
        SpriteFont fontEnd;
        SpriteFont fontPicture;
        Texture2D blankTexture;

        /// <summary>
        /// Tells AddScreen and RemoveScreen whether a screen's content is loaded and unloaded at
        /// once or left to LoadContent.
        /// </summary>
        bool isInitialized;

        #endregion

        #region Properties

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// The menu font.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        public SpriteFont FontSmall
        {
            get { return fontSmall; }
        }

        public SpriteFont FontEnd
        {
            get { return fontEnd; }
        }

        /// <summary>
        /// Button pictures, one character each.
        /// </summary>
        public SpriteFont FontPicture
        {
            get { return fontPicture; }
        }

        #endregion

        #region Initialization

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts/MenuFont");
            fontSmall = Game.Content.Load<SpriteFont>("Fonts/FontSmall");
            fontEnd = Game.Content.Load<SpriteFont>("Fonts/FontEnd");
            fontPicture = Game.Content.Load<SpriteFont>("Fonts/FontPicture");

            // A one-pixel white texture that FadeBackBufferToBlack stretches over the viewport and
            // tints.
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData<Color>(new Color[] { Color.White });

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            input.Update();

            // A copy, so that screens may add or remove screens while they update.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                // Taking from the end visits the top screen first.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only screens transitioning on or active count; a screen transitioning off
                // neither takes input nor covers those below.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        // Set after the first such screen, so every screen lower in the stack gets
                        // no input this frame.
                        otherScreenHasFocus = true;
                    }

                    // Popups leave the flag as it was, so the screens beneath are not told they
                    // are covered.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Iterates a copy, so a Draw that changes the stack does not break the loop.
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;

            // Screens added before the graphics exist load in LoadContent above.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            // Content is unloaded only for a screen still in the list, so removing the same screen
            // twice unloads it once.
            if (isInitialized && screens.Contains(screen))
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Dropping it from the update copy keeps a running Update loop from updating a screen
            // already closed.
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens what has been drawn so far by alpha (0 to 255).
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(0, 0, 0, alpha));
            spriteBatch.End();
        }

        #endregion
    }
}
