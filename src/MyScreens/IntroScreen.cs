/*
 * Plays an intro in which three regions of one shared sprite sheet slide into place one after
 * another, then waits and switches to the gameplay screen. Activate looks up the source rectangles
 * and calls SetTextPos to compute one scale plus the off-screen start and final on-screen
 * positions. Update moves only the image selected by active_image toward its final spot and
 * advances the stage when it arrives. Draw renders all three at their current positions.
 * HandleInput lets the player skip only after the last image has landed, and Update skips on its
 * own after 8000 ms at that stage.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using GameStateManagementSample;
using Ouya.Console.Api;
using Main.Managers;

namespace MyScreens
{
    class IntroScreen : GameScreen
    {
        #region Fields

        ContentManager content;

        GraphicsDevice graphic;
        SpriteBatch spriteBatch;

        SpriteFont font;
        SpriteFont font1;

        /// <summary>
        /// Milliseconds spent at stage 3 (all images placed), compared against 8000 in Update.
        /// </summary>
        int elapsed_time = 0;
        int current_text_ind = 0;

        List<List<string>> story_text; // story texts slides
        List<List<Vector2>> story_text_pos; // positions of story texts
        /// <summary>
        /// Source rectangles inside ScreenManager.IntroTexure, in the order their indices are used
        /// for layout and drawing.
        /// </summary>
        List<Rectangle> Textures; // intro textures
        List<Rectangle> TexturesSkip; //skip texture
        int TexturesSkipActiveIndex = 0;
        /// <summary>
        /// Current drawing positions, eased toward texture_pos_final each frame.
        /// </summary>
        List<Vector2> texture_pos; // positions of intro textures 
        List<Vector2> texture_pos_final; // final positions of intro textures 
        List<int> elapsed_time_limit; // elapsed time for each text
        int border_text_shift = 50; // shifting borders of texts

        int elapsed_time1 = 0;

        Random generator = new Random();

        string skip_text;
        Vector2 skip_text_pos;

        protected InputAction menuCancel;

        float text_scale;
        Vector2 ScreenSize;
        /// <summary>
        /// Uniform scale applied to every image, so the composite fits the screen.
        /// </summary>
        float scale;

        List<Vector2> text_poses;
        Vector2 text_size;
        Vector2 text_pos;
        Color text_color;
        Color text_prev_color;
        Vector2 text_prev_pos;
        int alpha;
        /// <summary>
        /// Animation stage: 0, 1 and 2 mean that image index is sliding in, and 3 means all are in
        /// place and input is accepted.
        /// </summary>
        int active_image;
        #endregion

        #region Initialization
        public IntroScreen()
        {
            // Enabling Tap makes the screen manager deliver tap gestures in input.Gestures.
            EnabledGestures = GestureType.Tap;
            // Cancel fires on B, Back or Escape; the final true limits it to new presses, so a
            // held key does not retrigger.
            menuCancel = new InputAction(
                new Buttons[] { Buttons.B, Buttons.Back },
                new Keys[] { Keys.Escape },
                true);

            // Zero transition-on time shows the screen at once, while the one-second
            // transition-off drives the fade through TransitionAlpha in Draw.
            this.TransitionOnTime = TimeSpan.FromSeconds(0);
            this.TransitionOffTime = TimeSpan.FromSeconds(1.0);
            MusicManager.PlaySoundTrack(SettingsManager.IsCurrentLevelTutorial);
        }

        public override void Activate(bool instancePreserved)
        {
            if (!instancePreserved)
            {                
                // Content is created only once and kept if the screen is reactivated.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
                graphic = ScreenManager.GraphicsDevice;
                spriteBatch = ScreenManager.SpriteBatch;
                ScreenSize = SettingsManager.ScreenSize;
                font = ScreenManager.MainMenuSmall1Font;
                font1 = ScreenManager.CourierFont;
                Textures = new List<Rectangle>();                
                // Fetches "intro1" to "intro3" into indices 0 to 2, which SetTextPos and Update
                // treat as the top, right and lower images.
                for (int i = 1; i < 4; i++)
                {
                    Textures.Add(ScreenManager.IntroTexure.SourceRectangle("intro" + i));                    
                }
                // Must run after Textures and ScreenSize are set, since the layout is computed
                // from both.
                SetTextPos();
            }
        }
        private void SetTextPos() 
        {
            float h = (float)40.0;
            float w = (float)20.0;            
            texture_pos = new List<Vector2>();
            // Picks the largest scale at which image 0's height fits the screen height minus 40
            // and the side-by-side width of images 0 and 1 (overlapping by 34 source pixels) fits
            // the width minus 20. For example, with a 1280x720 screen, image 0 at 600x500 and
            // image 1 at 400 wide: min(680/500, 1260/966) = min(1.36, 1.304) = 1.304.
            scale = (float)Math.Min((ScreenSize.Y - h) / Textures[0].Height, (ScreenSize.X - w) / (Textures[0].Width - 34 + Textures[1].Width));
            texture_pos.Add(new Vector2(0, 0));
            // Offsets are in source pixels and multiplied by scale, so the arrangement keeps its
            // proportions at any screen size.
            texture_pos.Add(new Vector2(texture_pos[0].X + Textures[0].Width * scale - 34 * scale, 0));
            texture_pos.Add(new Vector2(texture_pos[0].X + Textures[0].Width * scale - 106 * scale, texture_pos[1].Y + Textures[1].Height * scale + 26 * scale));
            // Splits the space left right of image 1 evenly to centre the group horizontally, and
            // centres it vertically against image 0's scaled height.
            w = ((ScreenSize.X - texture_pos[1].X - Textures[1].Width * scale) / 2);
            h = ((ScreenSize.Y - Textures[0].Height * scale) / 2);
            for (int i = 0; i < texture_pos.Count; i++)
            {
                texture_pos[i] = texture_pos[i] + new Vector2(w, h);
            }
            // Assignment shares the list reference, so a new list is created next, leaving the
            // final positions untouched while the start positions are built.
            texture_pos_final = texture_pos;
            texture_pos = new List<Vector2>();
            // Start positions push image 0 above the top, image 1 past the right edge and image 2
            // below the bottom, so each slides in from its own side.
            texture_pos.Add(texture_pos_final[0] - new Vector2(0, Textures[0].Height + 10));
            texture_pos.Add(texture_pos_final[1] + new Vector2(ScreenSize.X + 10, 0));
            texture_pos.Add(texture_pos_final[2] + new Vector2(0, ScreenSize.Y + 10));
        }
        private void SetStoryText() 
        {
            story_text = new List<List<string>>();
            elapsed_time_limit = new List<int>();
            story_text.Add(ParseText(font, "near fututure", (int)ScreenSize.X - 2 * border_text_shift));
            elapsed_time_limit.Add(2000);
            
            story_text.Add(ParseText(font, "2014", (int)ScreenSize.X - 2 * border_text_shift));
            elapsed_time_limit.Add(1700);
            story_text.Add(ParseText(font, "the earth became unsuitable for life", (int)ScreenSize.X - 2 * border_text_shift));
            elapsed_time_limit.Add(3000);
            story_text.Add(ParseText(font, "earthlings had to moved to space", (int)ScreenSize.X - 2 * border_text_shift));
            elapsed_time_limit.Add(3000);
            story_text.Add(ParseText(font, "you headed the Redskins clan", (int)ScreenSize.X - 2 * border_text_shift));
            elapsed_time_limit.Add(3000);
            story_text.Add(ParseText(font, "and have to protect your people and conquer other clans", (int)ScreenSize.X - 2 * border_text_shift));
            elapsed_time_limit.Add(3000);
            story_text.Add(ParseText(font, "good luck", (int)ScreenSize.X - 2 * border_text_shift));
            elapsed_time_limit.Add(2000);
        }
        private void SetStoryTextPos() 
        {
            story_text_pos = new List<List<Vector2>>();
            for (int k = 0; k < story_text.Count; k++)
            {
                List<Vector2> pos = new List<Vector2>();
                for (int i = 0; i < story_text[k].Count; i++)
                {
                    Vector2 size = font.MeasureString(story_text[k][i]);
                    Vector2 s_pos = new Vector2((ScreenSize.X - 2 * border_text_shift - size.X) / (float)2.0 + border_text_shift,
                        (ScreenSize.Y - size.Y) / (float)2.0 + i * size.Y + 2);
                    pos.Add(s_pos);
                }
                story_text_pos.Add(pos);
            }
        }
        private void SetStoryTextPos1() 
        {
            text_poses = new List<Vector2>();
            for (int i = 0; i < Textures.Count - 1 ; i++)
            {
                text_size = new Vector2((float)Textures[i].Width, (float)Textures[i].Height) * text_scale;
                text_pos = new Vector2((ScreenSize.X - 2 * border_text_shift - text_size.X) / 2f + border_text_shift, (ScreenSize.Y - text_size.Y) / 2f);
                text_poses.Add(text_pos);
            }
            text_size = new Vector2((float)TexturesSkip[TexturesSkipActiveIndex].Width, (float)TexturesSkip[TexturesSkipActiveIndex].Height) * text_scale;
            text_pos = new Vector2((ScreenSize.X  - text_size.X), (ScreenSize.X - text_size.Y));
            text_poses.Add(text_pos);
        }
        public override void Deactivate()
        {
            base.Deactivate();
        }
        #endregion
        #region Handle Input
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // All skip inputs are ignored until the third image has landed.
            if (active_image != 3)
                return;
            foreach (GestureSample gesture in input.Gestures)
            {
                switch (gesture.GestureType)
                {
                    case GestureType.Tap:
                        // A tap loads gameplay level screen 1 through the loading screen and
                        // closes this one.
                        LoadingScreen.Load(ScreenManager, true, PlayerIndex.One,
                                        new GameplayScreen(1));                        
                        ExitScreen();
                        break;
                }
            }

            MouseState mouseState = Mouse.GetState();
                int mouseX = mouseState.X;
                int mouseY = mouseState.Y;

                // Raw mouse state is read every frame, so a button that is held down also triggers
                // the skip, not only a fresh click.
                if (mouseState.LeftButton == ButtonState.Pressed)                
                {
                    LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, new GameplayScreen(1));                        
                    ExitScreen();
                }

            // if the menuCancel key is pressed
            PlayerIndex playerIndex;
            // The cancel buttons skip to gameplay too, rather than backing out to a menu.
            if (menuCancel.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                 
                LoadingScreen.Load(ScreenManager, true, PlayerIndex.One,
                                       new GameplayScreen(1));                
                
                ExitScreen();
            }

            
        }
        #endregion
        List<string> ParseText(SpriteFont font, string text, int width)
        {
            string line = string.Empty;
            string returnString = string.Empty;
            char[] splitChars = {' ', '\n' };
            string[] wordArray = text.Split(splitChars);
            List<string> listOfLines = new List<string>();
            foreach (string word in wordArray)
            {
                if (word != "")
                {
                    if (line.Length > 0)
                    {
                        if (font.MeasureString(line + word).Length() > width)
                        {
                            listOfLines.Add(line);                            
                            line = string.Empty;                            
                        }
                    }
                    line = line + word;
                    line = line + " ";
                }                
            }
            if (line != " ")
            {
                listOfLines.Add(line);
            }
            return listOfLines;
        }
        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Each stage moves one image a fixed fraction of its remaining distance per frame, so
            // it slows as it nears the target: with factor 0.1, a 100 px gap becomes 90, then 81,
            // and so on. Without the snap it would never reach the target exactly.
            if (active_image == 0)
            {
                Vector2 pos = texture_pos[0];
                pos.Y = pos.Y + (texture_pos_final[0].Y - pos.Y) * (float)0.1;
                // Snapping once within 1 px ends the slide and starts the next image.
                if (Math.Abs(pos.Y - texture_pos_final[0].Y) <= 1)
                {
                    pos.Y = texture_pos_final[0].Y;
                    active_image = 1;
                }
                texture_pos[0] = pos;
            }
            else if (active_image == 1)
            {
                Vector2 pos = texture_pos[1];
                // Image 1 moves only on X with a faster factor of 0.15.
                pos.X = pos.X + (texture_pos_final[1].X - pos.X) * (float)0.15;
                if (Math.Abs(pos.X - texture_pos_final[1].X) <= 1)
                {
                    pos.X = texture_pos_final[1].X;
                    active_image = 2;
                }
                texture_pos[1] = pos;

            }
            else if (active_image == 2)
            {
                Vector2 pos = texture_pos[2];
                // Image 2 uses 0.2, the fastest of the three slides.
                pos.Y = pos.Y + (texture_pos_final[2].Y - pos.Y) * (float)0.2;
                if (Math.Abs(pos.Y - texture_pos_final[2].Y) <= 1)
                {
                    pos.Y = texture_pos_final[2].Y;
                    active_image = 3;
                }
                texture_pos[2] = pos;

            }
            if (active_image == 3)
            {
                // The timer runs only after all images are placed, so the 8000 ms wait starts
                // after the animation.
                elapsed_time = elapsed_time + (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            // Automatic hand-off to gameplay, the same action the skip inputs take.
            if (elapsed_time > 8000)
            {                
                LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, new GameplayScreen(1));                
                ExitScreen();
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);    
        }
        public override void Draw(GameTime gameTime)
        {
            // Clear the back buffer.
            graphic.Clear(ClearOptions.Target, new Color(64, 64, 64), 0, 0);
            spriteBatch.Begin();
            for (int i = 0; i < Textures.Count; i++)
            {
                // All three regions come from one texture; multiplying by TransitionAlpha fades
                // them out during the one-second transition-off.
                spriteBatch.Draw(ScreenManager.IntroTexure.Texture, texture_pos[i], Textures[i], Color.White * TransitionAlpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 1f);

            }            
            spriteBatch.End();
        }
        #endregion
    }
}
