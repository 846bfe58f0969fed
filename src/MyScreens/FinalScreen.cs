/*
 * Plays an ending sequence in which a background scaled to cover the screen fades in with the
 * screen transition, then a text overlay fades in over two seconds. Only after that can a tap, a
 * left mouse press or a cancel button leave for the main menu through a loading screen. The
 * constructor may grant a coin and starts the soundtrack, and Activate loads the content and
 * measures the story lines to derive a text scale and centered positions. Update drives the two
 * fades through latched flags that HandleInput and Draw read, and exit guards against being
 * triggered twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using GameStateManagement;
using GameStateManagementSample;
using Microsoft.Xna.Framework.Audio;
using SpriteSheetRuntime;
using System.Xml.Linq;
using System.Windows;

using Main;
using Main.Managers;
using Main.Constants;
using GameStateManagementSample;
namespace MyScreens
{
	class FinalScreen : GameScreen
	{
        /// <summary>
        /// Screen-owned content manager, created on the first activation and reused if already
        /// present.
        /// </summary>
        ContentManager content;
        GraphicsDevice graphic;
        SpriteBatch spriteBatch;

        SpriteFont font;
        SpriteFont font1;

        /// <summary>
        /// Milliseconds since the background reached full opacity; drives Alpha1.
        /// </summary>
        int elapsed_time = 0;
        int current_text_ind=0;
        /// <summary>
        /// story_text and elapsed_time_limit are parallel lists filled by SetStoryText, one entry
        /// per line.
        /// </summary>
        List<string> story_text;
        List<Vector2> story_text_pos;
        List<int> elapsed_time_limit;
        int elapsed_time1 = 0;
        Random generator = new Random();

        string skip_text;
        Vector2 skip_text_pos;

        List<Rectangle> Textures;
        List<Rectangle> TexturesSkip;
        int TexturesSkipActiveIndex;
        
        protected InputAction menuCancel;
        float text_scale;
        SpriteFont textfont;
        int max_text_width;
        int max_text_height;
        /// <summary>
        /// Horizontal margin in pixels used when centering text between border_text_shift and
        /// ScreenSize.X - border_text_shift.
        /// </summary>
        int border_text_shift = 50;

        Vector2 ScreenSize;

        Texture2D bkg;
        Texture2D bkg_text;
        float bkg_scale;
        Vector2 bkg_pos;
        float bkg_text_scale;
        Vector2 bkg_text_pos;
        List<Vector2> text_poses;
        List<Vector2> text_poses1 = new List<Vector2>();
        List<int> text_alphas = new List<int>();
        Vector2 text_size;
        Vector2 text_pos;

        Color text_color;
        Color text_prev_color;
        Vector2 text_prev_pos;

        int alpha=0;

        bool startupdate = false;
        bool exit_called = false;
        bool exit_called1 = false;
        /// <summary>
        /// Alpha is the background's opacity; Alpha1 is the text overlay's, ramped in Update.
        /// </summary>
        float Alpha;
        float Alpha1;

        /// <summary>
        /// Latches: bkg_alpha turns on once the background is fully opaque and bkg_text_alpha once
        /// the overlay is; neither is ever reset.
        /// </summary>
        bool bkg_alpha = false;
        bool bkg_text_alpha = false;
        public FinalScreen(bool new_high_score)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);
            
            // A new high score adds one coin to the settings as soon as the screen is constructed.
            if (new_high_score)
            {
                SettingsManager.Coins++;
            }

            // Cancel fires on B, Back or Escape; the true flag limits it to fresh presses.
            menuCancel = new InputAction(
                new[] { Buttons.B, Buttons.Back },
                new[] { Keys.Escape }, true);


            MusicManager.PlaySoundTrack(true);
            EnabledGestures = GestureType.Tap;


        }

        public override void Activate(bool instancePreserved)
        {
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                bkg = content.Load<Texture2D>("Intro/final");
                bkg_text = content.Load<Texture2D>("Intro/bkg_text");

                textfont = content.Load<SpriteFont>("Fonts/FinalScreenFont");
                // Negative spacing pulls the characters of this font closer together, which also
                // narrows every measurement taken below.
                textfont.Spacing = -12;

                graphic = ScreenManager.GraphicsDevice;
                spriteBatch = ScreenManager.SpriteBatch;
                ScreenSize = SettingsManager.ScreenSize;

                font = content.Load<SpriteFont>("Fonts/MainMenu1Small1");
                font1 = content.Load<SpriteFont>("Fonts/Courier New");


                // Taking the larger ratio makes the background cover the whole screen, cropping
                // the overflow, and the position then centers it. For an 800x480 screen and a
                // 1024x600 image the ratios are 0.78125 and 0.8, so the scale is 0.8, the drawn
                // size is 819.2x480 and the position is (-9.6, 0).
                bkg_scale = Math.Max((Single)ScreenSize.X / bkg.Width, (Single)ScreenSize.Y / bkg.Height);
                bkg_pos = new Vector2((ScreenSize.X - bkg.Width * bkg_scale) / 2, (ScreenSize.Y - bkg.Height * bkg_scale) / 2);
                // The overlay width follows the screen width less 400 px, scaled again by
                // bkg_scale, and its (0, 95) offset is scaled the same way: a 400 px-wide overlay
                // on that 800 px screen gets (800 - 400) / 400 * 0.8 = 0.8 and lands at (0, 76).
                bkg_text_scale = (ScreenSize.X - 400) / bkg_text.Width * bkg_scale;
                Vector2 shift = new Vector2(0, 95);
                bkg_text_pos = shift* bkg_text_scale;

                SetStoryText();

                // Finds the widest and tallest story line in the tightened font; max_text_width
                // then sets text_scale so that the widest line spans the screen width.
                for (int i = 0; i < story_text.Count; i++)
                {
                    if (textfont.MeasureString(story_text[i]).X > max_text_width)
                        max_text_width = (int)textfont.MeasureString(story_text[i]).X;
                    if (textfont.MeasureString(story_text[i]).Y > max_text_height)
                        max_text_height = (int)textfont.MeasureString(story_text[i]).Y;
                }
                TexturesSkip = new List<Rectangle>();

                skip_text = "press " + GamepadButtons.A + " to exit";

                text_scale = ScreenSize.X / max_text_width;

                // The story lists are rebuilt before one centered position is computed per line.
                SetStoryText();
                SetStoryTextPos2();

                // Anchors the skip hint at the bottom-right corner by subtracting its scaled size
                // from the screen size.
                skip_text_pos = ScreenSize - textfont.MeasureString(skip_text) * text_scale;

                // Seeds the per-line lists with the first line's position and a starting alpha of
                // 0.
                text_poses1.Add(text_poses[0]);
                text_alphas.Add(0);
            }

        }

        private void SetStoryText()
        {
            story_text = new List<string>();
            elapsed_time_limit = new List<int>();

            // Seven lines, each allotted 1500 ms; the empty entry is a blank line with the same
            // duration.
            story_text.Add("congratulation");
            elapsed_time_limit.Add(1500);

            story_text.Add("you have beaten everyone");
            elapsed_time_limit.Add(1500);

            story_text.Add("now you can try to explore the universe");
            elapsed_time_limit.Add(1500);

            story_text.Add("to find a planet suitable for life"); 
            elapsed_time_limit.Add(1500);

            story_text.Add("to create a completely new and joyful world");
            elapsed_time_limit.Add(1500);

            story_text.Add("");
            elapsed_time_limit.Add(1500);

            story_text.Add("thanks for playing Tower Invaders");
            elapsed_time_limit.Add(1500);
        }

        private void SetStoryTextPos()
        {

            story_text_pos = new List<Vector2>();
            for (int i = 0; i < story_text.Count; i++)
            {
                Vector2 size = textfont.MeasureString(story_text[i]);
                Vector2 pos = new Vector2((ScreenSize.X-2*border_text_shift - size.X) / 2+border_text_shift, (ScreenSize.Y - size.Y) / 2);
                text_poses.Add(pos);
            }
        }

        /// <summary>
        /// Centers every rectangle in Textures except the last, which is anchored to the
        /// bottom-right corner. Centering inside equal margins gives the same x as plain centering:
        /// with width 800, margin 50 and a 300 px item, (800 - 100 - 300) / 2 + 50 = 250 = (800 -
        /// 300) / 2.
        /// </summary>
        private void SetStoryTextPos1()
        {
            text_poses = new List<Vector2>();
            for (int i = 0; i < Textures.Count - 1; i++)
            {
                text_size = new Vector2(Textures[i].Width, Textures[i].Height) * text_scale;
                text_pos = new Vector2((ScreenSize.X -2* border_text_shift - text_size.X) / 2+border_text_shift, (ScreenSize.Y - text_size.Y) / 2);
                text_poses.Add(text_pos);
            }
            text_size = new Vector2(Textures[Textures.Count - 1].Width, Textures[Textures.Count - 1].Height) * text_scale;
            text_pos = new Vector2(ScreenSize.X - text_size.X, ScreenSize.Y - text_size.Y);
            text_poses.Add(text_pos);
        }

        /// <summary>
        /// Same centering, but for the story strings, measured with textfont and scaled by
        /// text_scale; y centers each line vertically.
        /// </summary>
        private void SetStoryTextPos2()
        {

            text_poses = new List<Vector2>();
            for (int i = 0; i < story_text.Count; i++)
            {
                Vector2 size = textfont.MeasureString(story_text[i]) * text_scale;
                text_pos = new Vector2((ScreenSize.X - 2 * border_text_shift - size.X) / 2 + border_text_shift, (ScreenSize.Y - size.Y) / 2);
                text_poses.Add(text_pos);
            }
        }
        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// exit_called1 makes this run only once, even though HandleInput can call it every frame
        /// while the mouse button stays down; the flag also switches Update's rule for the
        /// background alpha.
        /// </summary>
        void exit()
        {
            if (exit_called1)
                return;
            exit_called1 = true;
            LoadingScreen.Load(ScreenManager, false, PlayerIndex.One, new PhoneMainMenuScreen());
            this.ExitScreen();
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            // Input is ignored until the text overlay has fully faded in.
            if (!bkg_text_alpha)
                return;

                foreach (GestureSample gesture in input.Gestures)
                {
                    switch (gesture.GestureType)
                    {
                        case GestureType.Tap:
                            exit();
                            break;
                    }
                }

            MouseState mouseState = Mouse.GetState();
            int mouseX = mouseState.X;
            int mouseY = mouseState.Y;

            // The mouse Buttons
            if (mouseState.LeftButton == ButtonState.Pressed)
                exit();

            // look up the cancel input
            PlayerIndex playerIndex;
            // Any of the three triggers calls exit; later calls return at once.
            if (menuCancel.Evaluate(input, ControllingPlayer, out playerIndex))
                exit();
        }
		
         /// <summary>
         /// Word-wraps text: splits it on spaces and newlines, skips empty pieces, and starts a new
         /// line when appending the next word would make the length of the measured size vector,
         /// which combines width and height, exceed width. Each word is stored with a trailing
         /// space, and the last buffer is added unless it is exactly one space, so empty text
         /// returns one empty line.
         /// </summary>
         List<string> ParseText(SpriteFont font, string text, int width)
        {
            string lineBuffer = string.Empty;
            string wordBuffer = string.Empty;
            char[] delimiters = { ' ', '\n' };
            string[] words = text.Split(delimiters);
            List<string> textLines = new List<string>();

            foreach (string word in words)
            {
                if (word == "")
                    continue;

                if (lineBuffer.Length > 0)
                    if (font.MeasureString(lineBuffer + word).Length() > width)
                    {
                        textLines.Add(lineBuffer);
                        lineBuffer = string.Empty;
                    }

                lineBuffer += word;
                lineBuffer += " ";

                
            }

            if (lineBuffer != " ")
                textLines.Add(lineBuffer);

            return textLines;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // While exiting, Math.Max holds Alpha at 1 or more, so the background stays at full
            // strength as the screen transitions off.
            if (exit_called1)
            {
                Alpha = Math.Max(this.TransitionAlpha*4,1);
            }
            else
            {
                Alpha = this.TransitionAlpha;
            }

            // A full transition-in latches bkg_alpha, which starts the overlay timer.
            if (Alpha == 1)
            {
                bkg_alpha = true;
            }

            if (bkg_alpha)
            {
                elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Overlay opacity ramps linearly over 2000 ms and stops at 1; after 500 ms it is
                // 0.25.
                Alpha1 = Math.Min(elapsed_time, 2000) / 2000f;
            }
            
            // Alpha1 is exactly 1 once elapsed_time reaches 2000, and the latch set here unlocks
            // HandleInput.
            if (Alpha1 == 1)
            { 
                bkg_text_alpha = true; 
            }
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


        }
        public override void Draw(GameTime gameTime)
		{
            spriteBatch.Begin();
            // Each layer multiplies white by its own opacity: the background is drawn with
            // bkg_scale from bkg_pos, the overlay with bkg_text_scale from bkg_text_pos.
            spriteBatch.Draw(bkg, bkg_pos, null, Color.White * Alpha, 0f, Vector2.Zero, bkg_scale, SpriteEffects.None, 1);
            spriteBatch.Draw(bkg_text, bkg_text_pos, null, Color.White * Alpha1, 0.0f, Vector2.Zero, bkg_text_scale, SpriteEffects.None, 1);

            spriteBatch.End();
		}
    }
}
