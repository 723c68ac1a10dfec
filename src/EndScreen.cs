/*
 * Shows the end-of-game screen in two stages driven by the shared counter showCredits: first a
 * "You made it!" title over a background, then a scrolling credits roll followed by five animated
 * boss portraits. HandleInput advances the counter on each select press. Update scrolls the roll
 * only while it is 1, and Draw picks the view from it. A second select hands the single menu entry
 * to OnSelectEntry; that entry's handler opens a new main menu and removes this screen.
 * LoadContent must run before Draw because it builds the textures, fonts, animation players and
 * the measured credits height.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TheDeepCave2
{
    class EndScreen : MenuScreen
    {
        Song theSong;
        SpriteFont font;
        SpriteFont fontEnd;
        SpriteFont fontHUD;

        TileTexture boss1;
        TileTexture boss2;
        TileTexture boss3;
        TileTexture boss4;
        TileTexture boss5;

        AnimationPlayer ap1;
        AnimationPlayer ap2;
        AnimationPlayer ap3;
        AnimationPlayer ap4;
        AnimationPlayer ap5;

        Texture2D BlackTexture;

        Vector2 creditsSize;
        StringBuilder credits;
        /// <summary>
        /// Stage counter: 0 shows the title, 1 shows the scrolling credits, and reaching 2 on a
        /// select press leaves the screen; only HandleInput changes it.
        /// </summary>
        int showCredits;
        /// <summary>
        /// Vertical pixel position of the top of the credits text; every later element in the roll
        /// is placed relative to it.
        /// </summary>
        float currentCreditsPosition;
        float maxCreditsPosition = -750;
        string background;
        Texture2D backgroundTexture;

        /// <summary>
        /// The title is empty and one blank entry is added so that a select press has an entry to
        /// act on; its Selected event is wired to the handler that returns to the main menu.
        /// </summary>
        public EndScreen(string deaths, string background, int xPos, int yPos): base("", xPos, yPos)
        {
            this.background = background;
            MenuEntry startGameMenuEntry = new MenuEntry("");
            startGameMenuEntry.Selected += StartGameMenuEntrySelected;
            MenuEntries.Add(startGameMenuEntry);
        }

        public override void LoadContent()
        {
            // A new manager is created only when none exists yet, so an existing one is reused.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            theSong = content.Load<Song>("Sound/Music/gyct_tool");

            // Volume is applied before playback starts, and the track repeats for as long as the
            // screen stays up.
            MediaPlayer.Volume = Global.volumeMusic;
            MediaPlayer.Play(theSong);
            MediaPlayer.IsRepeating = true;

            // A 1x1 white texture that Draw stretches and tints, here to black for the credits
            // panel; it is created on the device rather than loaded, so UnloadContent must dispose
            // it.
            BlackTexture = new Texture2D(ScreenManager.GraphicsDevice, 1, 1);
            BlackTexture.SetData<Color>(new Color[] { Color.White });

            font = ScreenManager.FontSmall;
            fontEnd = ScreenManager.FontEnd;
            fontHUD = ScreenManager.Font;

            // The background name passed to the constructor becomes the asset path under
            // Backgrounds/.
            backgroundTexture = content.Load<Texture2D>("Backgrounds/" + background);
           
            ap1 = new AnimationPlayer();
            ap2 = new AnimationPlayer();
            ap3 = new AnimationPlayer();
            ap4 = new AnimationPlayer();
            ap5 = new AnimationPlayer();
            // In each boss sheet IsLooping is set to false and then to true; the later assignment
            // is the one that holds, so every boss animation loops. Width is twice FrameWidth in
            // all five sheets.
            boss1 = new TileTexture();
            boss1.Texture = content.Load<Texture2D>("Sprites/Bosses/Block_Blue");
            boss1.FrameTime = 0.2f;
            boss1.IsLooping = false;
            boss1.FrameWidth = 200;
            boss1.Height = 204;
            boss1.Width = 400;
            boss1.IsLooping = true;
            boss2 = new TileTexture();
            boss2.Texture = content.Load<Texture2D>("Sprites/Bosses/snacka");
            boss2.FrameTime = 0.2f;
            boss2.IsLooping = false;
            boss2.FrameWidth = 150;
            boss2.Height = 213;
            boss2.Width = 300;
            boss2.IsLooping = true;
            boss3 = new TileTexture();
            boss3.Texture = content.Load<Texture2D>("Sprites/Bosses/potato");
            boss3.FrameTime = 0.2f;
            boss3.IsLooping = false;
            boss3.FrameWidth = 200;
            boss3.Height = 222;
            boss3.Width = 400;
            boss3.IsLooping = true;
            boss4 = new TileTexture();
            boss4.Texture = content.Load<Texture2D>("Sprites/Bosses/spider");
            boss4.FrameTime = 0.2f;
            boss4.IsLooping = false;
            boss4.FrameWidth = 200;
            boss4.Height = 245;
            boss4.Width = 400;
            boss4.IsLooping = true;
            boss5 = new TileTexture();
            boss5.Texture = content.Load<Texture2D>("Sprites/Bosses/cancer");
            boss5.FrameTime = 0.2f;
            boss5.IsLooping = false;
            boss5.FrameWidth = 200;
            boss5.Height = 205;
            boss5.Width = 400;
            boss5.IsLooping = true;
            credits = new StringBuilder();
            // Starting at 730 puts the text just below the 720-pixel-tall panel, so the roll
            // enters from the bottom edge.
            currentCreditsPosition = 730;
            credits.Append("I hope you have enjoyed the \n");
            credits.Append("game and will play it \n");
            credits.Append("again. You got your cell \n");
            credits.Append("together!!! \n");
            credits.Append("\n");
            credits.Append("PROGRAMMER \n");
            credits.Append("Sam Placeholder (samdev) \n");
            credits.Append("\n");
            credits.Append("DESIGN AND GRAPHICS\n");
            credits.Append("Sam Placeholder (samdev) & Robin Sample \n");
            credits.Append("\n");
            credits.Append("MUSIC AND EFFECTS\n");
            credits.Append("Sam Placeholder (samdev) \n");
            credits.Append("\n");
            credits.Append("BOX ART\n");
            credits.Append("Robin Sample \n");
            credits.Append("\n");
            credits.Append("SPECIAL THANKS\n");
            credits.Append("Maria\n");
            credits.Append("NightLoop\n");
            credits.Append("KRT\n");
            credits.Append("Ludum Dare\n");
            credits.Append("Greta\n");
            credits.Append("Hugo\n");
            credits.Append("Lisa\n");
            credits.Append("All you XNA developers\n");
            credits.Append("\n\n");
            // Measured once, with the same font Draw uses for the text, so creditsSize.Y is the
            // height that the boss section below the text is offset by.
            creditsSize = font.MeasureString(credits.ToString());

            base.LoadContent();
        }

        /// <summary>
        /// The texture made in LoadContent is not the content manager's, so it is released here.
        /// </summary>
        public override void UnloadContent()
        {
            BlackTexture.Dispose();
            base.UnloadContent();
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void StartGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The main menu is added before this screen is removed, so the screen manager always
            // has a screen to show.
            ScreenManager.AddScreen(new MainMenuScreen(950, 400), e.PlayerIndex);
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Left empty so that a cancel press on this screen does nothing.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }

        public override void HandleInput(InputState input)
        {
            // Up and down wrap around the entry list; with the single entry, 0 - 1 = -1 wraps to
            // Count - 1 = 0, so the selection stays at 0.
            if (input.IsMenuUp(ControllingPlayer))
            {
                menuSound.Play(Global.volumeEffects, 0, 0);
                selectedEntry--;

                if (selectedEntry < 0)
                {
                    selectedEntry = menuEntries.Count - 1;
                }
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                menuSound.Play(Global.volumeEffects, 0, 0);
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                {
                    selectedEntry = 0;
                }
            }

            PlayerIndex playerIndex;

            // The first select press moves showCredits from 0 to 1 and starts the roll. The second
            // press makes it 2, selects the entry, plays the sound, removes the screen and returns
            // early so no further input is processed.
            if (input.IsMenuSelectStart(ControllingPlayer, out playerIndex))
            {
                showCredits++;
                if (showCredits >= 2)
                {
                    OnSelectEntry(selectedEntry, playerIndex);
                    selectSound.Play(Global.volumeEffects, 0, 0);
                    ScreenManager.RemoveScreen(this);
                    return;
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Resolves to the empty override, so a cancel press has no effect.
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            double time = gameTime.ElapsedGameTime.TotalSeconds;
            if (showCredits == 1)
            {
                // The roll moves one pixel per Update call rather than by elapsed time, so its
                // speed follows the update rate.
                currentCreditsPosition -=1;
                // The last line, "PRESS A BUTTON", is drawn at position + creditsSize.Y + 1550.
                // For example, with creditsSize.Y = 600 the threshold is -2150, reached just as
                // that line hits y = 0. The roll then restarts from 730.
                if (currentCreditsPosition <= (creditsSize.Y + 1550) * -1)
                {
                    currentCreditsPosition = 730;
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                                          SamplerState.PointClamp, null, null);
            // All three colour channels use TransitionAlpha, so the background darkens toward
            // black while the screen transitions.
            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            if (showCredits == 1)
            {
                // The black panel covers x 340 to 940 at full 720 height behind the text, which is
                // drawn 30 pixels inside it at x 370.
                spriteBatch.Draw(BlackTexture, new Rectangle(340, 0, 600, 720), Color.Black);
                spriteBatch.DrawString(font, credits.ToString(), new Vector2(370, currentCreditsPosition), Color.White);
                // Each name label and animation is offset from the bottom of the credits text
                // (position + creditsSize.Y) by 50 to 1550 pixels. That keeps the boss section
                // directly below the text whatever height the text measures.
                spriteBatch.DrawString(font, "Mother Cube", new Vector2(370, currentCreditsPosition + creditsSize.Y + 50), Color.White);
                ap1.PlayAnimation(boss1);
                ap1.Draw(gameTime, spriteBatch, new Vector2(470, currentCreditsPosition + creditsSize.Y + 300), SpriteEffects.None, 0f, Color.White, 1);
                spriteBatch.DrawString(font, "The rotten seashell", new Vector2(370, currentCreditsPosition + creditsSize.Y + 350), Color.White);
                ap2.PlayAnimation(boss2);
                ap2.Draw(gameTime, spriteBatch, new Vector2(470, currentCreditsPosition + creditsSize.Y + 600), SpriteEffects.None, 0f, Color.White, 1);
                spriteBatch.DrawString(font, "The mutated potato", new Vector2(370, currentCreditsPosition + creditsSize.Y + 650), Color.White);
                ap3.PlayAnimation(boss3);
                ap3.Draw(gameTime, spriteBatch, new Vector2(470, currentCreditsPosition + creditsSize.Y + 910), SpriteEffects.None, 0f, Color.White, 1);
                spriteBatch.DrawString(font, "Spide the spider", new Vector2(370, currentCreditsPosition + creditsSize.Y + 950), Color.White);
                ap4.PlayAnimation(boss4);
                ap4.Draw(gameTime, spriteBatch, new Vector2(470, currentCreditsPosition + creditsSize.Y + 1230), SpriteEffects.None, 0f, Color.White, 1);
                spriteBatch.DrawString(font, "Geo the neoplasma", new Vector2(370, currentCreditsPosition + creditsSize.Y + 1250), Color.White);
                ap5.PlayAnimation(boss5);
                ap5.Draw(gameTime, spriteBatch, new Vector2(470, currentCreditsPosition + creditsSize.Y + 1500), SpriteEffects.None, 0f, Color.White, 1);
                spriteBatch.DrawString(font, "PRESS A BUTTON", new Vector2(370, currentCreditsPosition + creditsSize.Y + 1550), Color.White);
            }
            else{
                // Before the first select press, only this title is drawn over the background.
                spriteBatch.DrawString(fontEnd, "You made it!", new Vector2(450, 300), Color.White);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
