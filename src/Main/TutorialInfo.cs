/*
 * Draws a tutorial panel for levels 1 to 3: a bordered box with a gamepad picture on the left and
 * instruction lines on the right, where the control for the current step pulses and the current
 * line is tinted. LoadContent must run before any instance is built, because the constructor reads
 * the static sprite sheet, fonts and screen size that it sets. The constructor picks the overlay
 * sprites, text column width and pointer sprite for its Level, then lays out the nine border
 * pieces. Each frame the caller sets CurrentAction, calls Update to advance the fade-in and the
 * pointer or glow animation, then calls Draw or one of the Touch and TouchTop methods. The
 * TouchTop methods and parts of Update read glow_pos, which the caller fills with screen points.
 * Draw also advances the shared pulse value update_val, so the pulse speed follows the draw rate.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Main.Managers;
using SpriteSheetRuntime;

namespace Main
{
	/// <summary>
	/// Holds the layout, colour and animation state of one tutorial panel; the level is fixed at
	/// construction and the step is driven from outside through CurrentAction.
	/// </summary>
	class TutorialInfo
	{
        /// <summary>
        /// Source rectangles of the nine border pieces (four corners, four edges, centre) and the
        /// destination rectangles that SetBorderGraphicPos computes for them.
        /// </summary>
        private Rectangle Graphic, GraphicDest, but_rt, but_rb, but_lt, but_lb, but_m, but_mt, but_mb, but_ml, but_mr,
        but_dest_rt, but_dest_rb, but_dest_lt, but_dest_lb, but_dest_m, but_dest_mt, but_dest_mb, but_dest_ml, but_dest_mr;

        /// <summary>
        /// Source rectangles for the gamepad picture and for overlay sprites that light up single
        /// controls; every overlay is drawn at GamepadPos, the same corner as the base picture, so
        /// each must line up with it at that offset.
        /// </summary>
        protected Rectangle Pixel, Gamepad, Gamepad_LT,Gamepad_LS,Gamepad_RT,Gamepad_LB,Gamepad_RB, Gamepad_Y, Gamepad_O,Gamepad_U, 
            Gamepad_DL,Gamepad_DR,pixel;

        /// <summary>
        /// Static, so it is shared by every instance and set only through LoadContent; it is used
        /// to centre the panel and the screen-centred text.
        /// </summary>
        protected static Vector2 ScreenSize;
        /// <summary>
        /// Top-left corner of the gamepad picture; the text column starts 20 px to the right of the
        /// picture.
        /// </summary>
        protected Vector2 GamepadPos;

        static SpriteFont font;
        /// <summary>
        /// title is the font used to measure and draw every instruction line.
        /// </summary>
        static SpriteFont title, text;

        /// <summary>
        /// Shared by all instances; besides named lookups, it is indexed by number, and the
        /// animation frames are read as consecutive indices after a named first frame.
        /// </summary>
        static SpriteSheet SpriteSheet;

        /// <summary>
        /// Taken off the width of the top, centre and bottom border strips, which moves the
        /// right-hand column 5 px to the left.
        /// </summary>
        int right_offset = 5;
        /// <summary>
        /// Current tutorial step, set by the caller; values below 0 make Draw render nothing, and
        /// each DrawLevel method maps the values it knows to the lit controls and the active line.
        /// </summary>
        public int CurrentAction;
        /// <summary>
        /// Values other than 1, 2 or 3 load no gamepad sprites and make Draw render nothing.
        /// </summary>
        public int Level;
        /// <summary>
        /// Sheet name of the first pointer or glow frame; the following frames are the next sheet
        /// indices.
        /// </summary>
        string pointer_name = "Cursor11";

        /// <summary>
        /// Sets static state, so it must be called before the first constructor; calling it again
        /// changes fonts and screen size for later layouts, but existing instances keep the
        /// positions they computed.
        /// </summary>
        static public void LoadContent(ContentManager content, SpriteSheet sprite_sheet_tutorial, Vector2 screen_size)
        {
            font = content.Load<SpriteFont>("Fonts/Tutorial");
            title = content.Load<SpriteFont>("Fonts/tutorial_title");
            text = content.Load<SpriteFont>("Fonts/tutorial_text");
            SpriteSheet = sprite_sheet_tutorial;
            ScreenSize = screen_size;
        }

        Rectangle button_a, button_b, button_x, button_y;
        float button_width;
        /// <summary>
        /// Width of the widest instruction line of the level plus 10 px padding; sizes the text
        /// column.
        /// </summary>
        int max_width;
        /// <summary>
        /// Height returned for the level's lines; InfoPos uses it as the row spacing.
        /// </summary>
        int max_height;
        /// <summary>
        /// Top-left corner of the border box; width and height are its inner size.
        /// </summary>
        Vector2 position;
        int width, height;

        /// <summary>
        /// Animation speed and frame count of the pointer or glow; frames run from glow_index_init
        /// to glow_index_init + animationFrameCount - 1.
        /// </summary>
        int animationFramesPerSecond = 5, animationFrameCount = 2;
        Rectangle pointer;
        /// <summary>
        /// Screen points supplied by the caller: the level 1 steps read entries 0 and 1, the level
        /// 2 steps read 0 to 3 and level 3 reads 0; a missing entry makes the list indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<Vector2> glow_pos = new List<Vector2>();
        /// <summary>
        /// glowIndex is the sheet index of the frame shown now; glow_index_init is the first frame
        /// of the animation.
        /// </summary>
        int glowIndex, glow_index_init;

        /// <summary>
        /// Side of the square the glow frame is stretched into; the constructor replaces the 100
        /// with the pointer sprite's width.
        /// </summary>
        int glow_size = 100;
        /// <summary>
        /// Where the moving pointer is drawn; it stays at zero until Update computes it, and the
        /// TouchTop methods skip drawing while it is zero.
        /// </summary>
        Vector2 pointer_pos = new Vector2();
        /// <summary>
        /// Milliseconds counted toward delay before an animation run starts.
        /// </summary>
        int elapsed_delay;
        /// <summary>
        /// elapsed_time is seconds into the current run, elapsed_transition_time is milliseconds
        /// since construction, and transition_alpha is the fade-in factor from 0 to 1.
        /// </summary>
        float elapsed_time, elapsed_transition_time, transition_alpha;
        /// <summary>
        /// delay is the pause in milliseconds between animation runs, with 0 meaning a continuous
        /// loop; kk counts frame changes within one run.
        /// </summary>
        int delay, kk;

        /// <summary>
        /// Last frame index seen, so that Update can count frame changes.
        /// </summary>
        int glowIndexOld;
        /// <summary>
        /// Makes the animation reset for level 2 step 3 on gamepad run only on the first frame of
        /// that step.
        /// </summary>
        bool was_in =false;
        /// <summary>
        /// -1 means the start of the level 2 step 2 sweep has not been captured yet; after that it
        /// holds the start time in seconds.
        /// </summary>
        float init_time = -1;
        /// <summary>
        /// Pulse brightness, bounced between 0.5 and 1 by Draw in steps of update_step.
        /// </summary>
        float update_val = 1;
        float update_step = 0.04f;

        /// <summary>
        /// Offsets of the black and white copies drawn behind the text by the shadowed
        /// DrawInstruction overloads.
        /// </summary>
        Vector2 title_shift2 = new Vector2(1, 1);
        Vector2 title_shift3 = new Vector2(-1, 0);

        /// <summary>
        /// Needs LoadContent to have run first; with the static SpriteSheet still null, the first
        /// SourceRectangle call throws NullReferenceException.
        /// </summary>
        public TutorialInfo (int level)
		{
            Level = level;
            pixel = SpriteSheet.SourceRectangle("pixel");

            if (Level == 1)
            {
                Gamepad = SpriteSheet.SourceRectangle("OUYA_GAMEPAD");
                Gamepad_LB = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LB");
                Gamepad_LT = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LT");
                Gamepad_LS = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LS");
                Gamepad_RT = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_RT");
                Gamepad_Y = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_Y");
                Gamepad_O = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_O");

                pixel = SpriteSheet.SourceRectangle("pixel");
                button_a = SpriteSheet.SourceRectangle("OUYA_O");
                button_b = SpriteSheet.SourceRectangle("OUYA_A");
                button_x = SpriteSheet.SourceRectangle("OUYA_U");
                button_y = SpriteSheet.SourceRectangle("OUYA_Y");
                button_width = button_a.Width;

                // Text column width is the widest line plus 10 px.
                max_width = (int)StaticText.MaxLineSize(title, StaticText.Level1()).X + 10;
                max_height = (int)StaticText.MaxLineSize(title, StaticText.Level1()).Y; ;
                // Centres gamepad, 20 px gap and text column across the screen, then shifts up and
                // left by 50; with a 1280x720 screen, a 400x300 picture and max_width 500, X is
                // (1280-400-500-20)/2-50 = 130 and Y is (720-300)/2-50 = 160.
                GamepadPos = new Vector2((ScreenSize.X - Gamepad.Width - max_width - 20.0f) / 2.0f, (ScreenSize.Y - Gamepad.Height) / 2.0f) - new Vector2(50, 50);
                // The pointer sprite depends on the input method chosen in settings.
                if (SettingsManager.GameInput == InputMethod.GamePad)
                {
                    pointer_name = "Cursor11";
                }
                else
                {
                    pointer_name = "Mouse11";
                }
            }
            else if (Level == 2)
            {
                Gamepad = SpriteSheet.SourceRectangle("OUYA_GAMEPAD");
                Gamepad_RT = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_RT");
                Gamepad_LT = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LT");
                Gamepad_LS = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LS");
                Gamepad_DL = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_DL");
                Gamepad_DR = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_DR");
                Gamepad_U = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_U");
                Gamepad_Y = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_Y");
                Gamepad_O = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_O");
                Gamepad_RB = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_RB");
                Gamepad_LB = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LB");

                max_width = (int)StaticText.MaxLineSize(title, StaticText.Level2()).X + 10;
                max_height = (int)StaticText.MaxLineSize(title, StaticText.Level2()).Y; ;
                GamepadPos = new Vector2((ScreenSize.X - Gamepad.Width - max_width - 20.0f) / 2.0f, (ScreenSize.Y - Gamepad.Height) / 2.0f) - new Vector2(50, 50);
                if (SettingsManager.GameInput == InputMethod.GamePad)
                {
                    pointer_name = "Cursor11";
                }
                else
                {
                    pointer_name = "Mouse11";
                }
            }
            else if (Level == 3)
            {
                Gamepad = SpriteSheet.SourceRectangle("OUYA_GAMEPAD");
                Gamepad_RT = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_RT");
                Gamepad_LT = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LT");
                Gamepad_LS = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LS");
                Gamepad_DL = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_DL");
                Gamepad_DR = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_DR");
                Gamepad_U = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_U");
                Gamepad_Y = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_Y");
                Gamepad_O = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_O");
                Gamepad_RB = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_RB");
                Gamepad_LB = SpriteSheet.SourceRectangle("OUYA_GAMEPAD_LB");

                max_width = (int)StaticText.MaxLineSize(title, StaticText.Level3()).X + 10;
                max_height = (int)StaticText.MaxLineSize(title, StaticText.Level3()).Y; ;
                GamepadPos = new Vector2((ScreenSize.X - Gamepad.Width - max_width - 20.0f) / 2.0f, (ScreenSize.Y - Gamepad.Height) / 2.0f) - new Vector2(50, 50);
                // Level 3 animates more slowly; on the mouse path it plays 5 frames at 8 fps with
                // a 1000 ms pause between runs.
                animationFramesPerSecond = 2;
                if (SettingsManager.GameInput == InputMethod.GamePad)
                {
                    pointer_name = "Cursor21";
                }
                else
                {
                    pointer_name = "Mouse11";
                    animationFramesPerSecond = 8;
                    animationFrameCount = 5;
                    // A nonzero delay switches Update into run-then-pause mode.
                    delay = 1000;
                }

            }

            // The border box starts 26 px above and to the left of the picture.
            position = GamepadPos - new Vector2(26, 26);
            // Inner width covers text column, 20 px gap and picture; with the example numbers it
            // is 500+20+400 = 920.
            width = max_width + 20 + Gamepad.Width;
            height = Gamepad.Height;
            pointer = SpriteSheet.SourceRectangle(pointer_name);
            // The animation frames are the sheet indices that follow this one.
            glow_index_init = SpriteSheet.GetIndex(pointer_name);
            glowIndex = glow_index_init;
            glow_size = pointer.Width;
            // Order matters: SetBorderGraphicPos sizes the destination rectangles from the piece
            // rectangles loaded by SetBorderGraphic.
            SetBorderGraphic();
            SetBorderGraphicPos();
        }

        /// <summary>
        /// Loads the nine border pieces by name; the rectangles stay empty until this runs.
        /// </summary>
        private void SetBorderGraphic()
        {
            but_lt = SpriteSheet.SourceRectangle("lt");
            but_lb = SpriteSheet.SourceRectangle("lb");
            but_rt = SpriteSheet.SourceRectangle("rt");
            but_rb = SpriteSheet.SourceRectangle("rb");
            but_mt = SpriteSheet.SourceRectangle("mt");
            but_mb = SpriteSheet.SourceRectangle("mb");
            but_m = SpriteSheet.SourceRectangle("m");
            but_ml = SpriteSheet.SourceRectangle("ml");
            but_mr = SpriteSheet.SourceRectangle("mr");
        }
        /// <summary>
        /// Nine-slice layout: corners keep their size, top and bottom strips stretch to width -
        /// right_offset, side strips and centre stretch to height; with position (104,134), 20x20
        /// corners and width 920, the top strip is at x 124 with width 915, the top-right corner at
        /// x 1039 and the bottom row at y 454 when height is 300.
        /// </summary>
        private void SetBorderGraphicPos()
        {
            // The corner-shifted point only feeds GraphicDest; every border piece is laid out from
            // position.
            Vector2 pos = position - new Vector2(but_lt.Width, but_lt.Height);
            int center_height = height;
            GraphicDest = new Rectangle((int)pos.X, (int)pos.Y, Graphic.Width, Graphic.Height + 50);
            pos = position;
            but_dest_lt = new Rectangle((int)pos.X, (int)pos.Y, but_lt.Width, but_lt.Height);
            but_dest_mt = new Rectangle((int)pos.X + but_lt.Width, (int)pos.Y, width - right_offset, but_mt.Height);
            but_dest_rt = new Rectangle((int)pos.X + but_lt.Width + width - right_offset, (int)pos.Y, but_rt.Width, but_rt.Height);
            but_dest_ml = new Rectangle((int)pos.X, (int)pos.Y + but_lt.Height, but_ml.Width, center_height);
            but_dest_m = new Rectangle((int)pos.X + but_lt.Width, (int)pos.Y + but_lt.Height, width - right_offset, center_height);
            but_dest_mr = new Rectangle((int)pos.X + but_lt.Width + width - right_offset, (int)pos.Y + but_rt.Height, but_ml.Width, center_height);
            but_dest_lb = new Rectangle((int)pos.X, (int)pos.Y + but_lt.Height + center_height, but_lb.Width, but_lb.Height);
            but_dest_mb = new Rectangle((int)pos.X + but_lb.Width, (int)pos.Y + but_lt.Height + center_height, width - right_offset, but_mb.Height);
            but_dest_rb = new Rectangle((int)pos.X + but_lb.Width + width - right_offset, (int)pos.Y + but_lt.Height + center_height, but_rb.Width, but_rb.Height); 
        }
        /// <summary>
        /// Space kept free at the bottom of the screen by the screen-centred InfoPos overload and
        /// the two-line DrawInstruction.
        /// </summary>
        float button_panel_height = 60.0f;
        /// <summary>
        /// The *1 colours are Update's fade-in bases and the *Base colours are the DrawLevel bases;
        /// ActiveColor and NonActiveColor are working copies that both overwrite, so the Touch
        /// methods draw with whichever value was written last.
        /// </summary>
        Color NonActiveColor1 = Color.Gray * 0.5f;
        Color ActiveColor1 = Color.FromNonPremultiplied(117, 0, 250, 255);

        Color NonActiveColorBase = Color.Gray * 0.5f;
        Color ActiveColorBase = Color.FromNonPremultiplied(117, 0, 250, 255);

        Color NonActiveColor = Color.Gray * 0.5f;
        Color ActiveColor = Color.FromNonPremultiplied(117, 0, 250, 255);

        /// <summary>
        /// Draws the nine pieces in the currently open batch; in Immediate mode they go out in call
        /// order, so the border lies below anything drawn after it.
        /// </summary>
        private void DrawBorder(SpriteBatch spriteBatch, Color border_color)
        {
            spriteBatch.Draw(SpriteSheet.Texture, but_dest_lt, but_lt, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);
            spriteBatch.Draw(SpriteSheet.Texture, but_dest_mt, but_mt, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);
            spriteBatch.Draw(SpriteSheet.Texture, but_dest_rt, but_rt, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);

            spriteBatch.Draw(SpriteSheet.Texture, but_dest_ml, but_ml, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);
            spriteBatch.Draw(SpriteSheet.Texture, but_dest_m, but_m, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);
            spriteBatch.Draw(SpriteSheet.Texture, but_dest_mr, but_mr, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);

            spriteBatch.Draw(SpriteSheet.Texture, but_dest_lb, but_lb, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);
            spriteBatch.Draw(SpriteSheet.Texture, but_dest_mb, but_mb, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);

            spriteBatch.Draw(SpriteSheet.Texture, but_dest_rb, but_rb, border_color, 0, Vector2.Zero, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Fades the panel in over the first 1000 ms (after 250 ms transition_alpha is 0.25), then
        /// advances the frame animation and, for two steps, the pointer position.
        /// </summary>
        public void Update(GameTime game_time)
        {
            elapsed_transition_time += (float)game_time.ElapsedGameTime.TotalMilliseconds;
            transition_alpha = Math.Min(elapsed_transition_time / 1000.0f, 1.0f);

            ActiveColor =ActiveColor1*transition_alpha;
           NonActiveColor = NonActiveColor1*transition_alpha;
            // Level 2 step 3 switches to its own glow animation.
            if (Level == 2 && CurrentAction==3)
            {
                if (SettingsManager.GameInput == InputMethod.GamePad)
                {
                    // Resets the frame counters and sets a 1000 ms pause with 4 frames at 8 fps
                    // once, on the first frame of this step.
                    if (!was_in)
                    {
                        glowIndex = glow_index_init;
                        glowIndexOld = glow_index_init;
                        delay = 1000;
                        animationFramesPerSecond = 8;
                        animationFrameCount = 4;
                        was_in = true;
                    }
                    
                }
                else
                {
                    // On the mouse path the pointer sprite becomes Mouse21 with a 2-frame loop.
                    animationFrameCount = 2;
                    pointer_name = "Mouse21";
                }
                // Runs every frame of this step, so glowIndex restarts at the first frame here; in
                // run-then-pause mode it stays there during the pause, because the code below only
                // changes it once the pause is over.
                glowIndex = SpriteSheet.GetIndex(pointer_name);
                glow_index_init = SpriteSheet.GetIndex(pointer_name);
                // The constructor sets pointer and glow_size from the initial pointer name; this
                // assignment keeps pointer in step with the current pointer name.
                pointer = SpriteSheet.SourceRectangle(pointer_name);
              

            }
            {
                // Total game time in seconds.
                float total_milisec = (float)game_time.TotalGameTime.TotalSeconds;
                // Run-then-pause mode: elapsed_delay keeps growing during the run and is only
                // cleared when the run ends.
                if (delay > 0)
                {
                    elapsed_delay += (int)game_time.ElapsedGameTime.TotalMilliseconds;

                    if (elapsed_delay > delay)
                    {
                        elapsed_time += (float)game_time.ElapsedGameTime.TotalSeconds;
                        float tt = (float)elapsed_time;
                        // Frame from time into the run; at 8 fps with 4 frames the index steps
                        // every 0.125 s and wraps after the fourth frame.
                        glowIndex = glow_index_init + (int)(tt * animationFramesPerSecond) % animationFrameCount;

                        if (glowIndex != glowIndexOld)
                        {
                            glowIndexOld = glowIndex;
                            kk += 1;
                        }
                        // Once kk reaches the frame count, all counters reset and another full
                        // pause begins.
                        if (kk == animationFrameCount)
                        {
                            elapsed_delay = 0;
                            elapsed_time = 0;
                            kk = 0;
                        }
                    }
                }
                else
                {
                    // Continuous loop from total game time; at 5 fps with 2 frames, t = 3.3 s
                    // gives (int)16.5 % 2 = 0, the first frame, and t = 3.45 s gives 17 % 2 = 1,
                    // the second.
                    glowIndex = glow_index_init + (int)(total_milisec * animationFramesPerSecond) % animationFrameCount;
                    glowIndexOld = glowIndex;
                }
                // Level 1 step 2 moves the pointer upward from glow_pos[0]: the offset
                // (t*30)%65+25 climbs from 25 to 90 px and snaps back about every 2.17 s; at t = 1
                // s it is 55 px.
                if (Level == 1 && CurrentAction == 2)
                {
                    pointer_pos.X = glow_pos[0].X - pointer.Width / 2 + 5;
                    pointer_pos.Y = glow_pos[0].Y - (((total_milisec * 30) % 65) + 25);
                }
                else if (Level == 2 && CurrentAction == 2)
                {
                    // Captures the start time on the first update of this step, so the sweep
                    // starts at its beginning.
                    if (init_time == -1)
                    {
                        init_time = total_milisec;
                    }
                    total_milisec = total_milisec - init_time;
                    // The amount runs from -0.3 to 1.1 each second and Vector2.Lerp does not clamp
                    // it, so the pointer starts 30% before glow_pos[1] and overshoots glow_pos[2]
                    // by 10%; at 0.5 s the amount is 0.4.
                    pointer_pos = Vector2.Lerp(glow_pos[1], glow_pos[2], ((total_milisec % 1) * 1.4f - 0.3f));
                    pointer_pos.X = pointer_pos.X - 10;
                }
            }
        }

        /// <summary>
        /// Colours of the shadowed text overloads, rebuilt by Draw every call.
        /// </summary>
        Color title_color1,title_color2,title_color3 ;


        /// <summary>
        /// Combines the caller's fade with the panel's own fade-in, then bounces update_val by 0.04
        /// per call between 0.5 and 1, about 13 calls each way; only the non-touch level drawers
        /// are dispatched from here.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            TransitionAlpha *= transition_alpha;
            title_color1 = new Color(68, 255, 68, 255) * TransitionAlpha;
            title_color2 = Color.Black * TransitionAlpha;
            title_color3 = Color.White * TransitionAlpha;
            update_val += update_step;
            if (update_val > 1)
            {
                update_val = 1;
                update_step *= -1;
            }else if (update_val < 0.5f)
            {
                update_val = 0.5f;
                update_step *= -1;
            }

            // A CurrentAction of -1 or below draws nothing.
            if (Level == 1 && CurrentAction > -1)
            {
                DrawLevel1(spriteBatch,TransitionAlpha);
            }else if (Level == 2 && CurrentAction > -1)
            {
                DrawLevel2(spriteBatch, TransitionAlpha);
            }
            else if (Level == 3 && CurrentAction > -1)
            {
                DrawLevel3(spriteBatch, TransitionAlpha);
            }
        }

        public void DrawTop(SpriteBatch spriteBatch,float TransitionAlpha)
        {
        }
        /// <summary>
        /// Three batches in order: border and picture with alpha blending, control overlays with
        /// additive blending so they brighten the picture, then the text with alpha blending on
        /// top.
        /// </summary>
        public void DrawLevel1(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            Color CurrentColor = Color.White* TransitionAlpha;
            Color ColorA = Color.White * TransitionAlpha;
            Color ColorO = new Color(255, 255, 68, 255) * TransitionAlpha;
            Color ColorU = new Color(255, 68, 68, 255) * TransitionAlpha;
            Color ColorY = new Color(226, 68, 255, 255) * TransitionAlpha;

            // Overwrites the colours set by Update with the combined fade.
            ActiveColor = ActiveColorBase * TransitionAlpha;
            NonActiveColor = NonActiveColorBase * TransitionAlpha;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawBorder(spriteBatch, CurrentColor);
            // The base picture is drawn at 80% of the tint so the lit overlays stand out.
            spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad, CurrentColor * 0.8f);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
            Color CurrentColor2 = CurrentColor;
            Color CurrentColor3 = CurrentColor;
            // Steps 0 to 2 keep the RT overlay lit, pulsing only at step 0; later blocks pulse LS
            // at step 1, O at step 2, LB from step 3 (pulsing at 3) and Y at step 4.
            if (CurrentAction >= 0 && CurrentAction < 3)
            {
                if (CurrentAction == 0)
                {
                    CurrentColor2 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_RT, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            if (CurrentAction == 1)
            {
                CurrentColor2 *= update_val;
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_LS, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            if (CurrentAction == 2)
            {
                if (CurrentAction == 2)
                {
                    CurrentColor3 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_O, CurrentColor3);
            }
            CurrentColor2 = CurrentColor;
            if (CurrentAction >= 3)
            {
                if (CurrentAction == 3)
                {
                    CurrentColor2 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_LB, CurrentColor2);
            }  
            CurrentColor2 = CurrentColor;
            if (CurrentAction ==4)
            {
                if (CurrentAction == 4)
                {
                    CurrentColor2 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_Y, CurrentColor2);
            }
            spriteBatch.End();

            
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
           if (CurrentAction == 0)
            {
                // A row count of 3 centres a three-row block beside the picture; the active step's
                // line gets ActiveColor.
                DrawInstruction(spriteBatch, StaticText.Level1()[0],0,3,ActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[1],1,3, NonActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[2], 2,3, NonActiveColor);
             
            }
            if (CurrentAction == 1)
            {
                DrawInstruction(spriteBatch, StaticText.Level1()[0],0,3, NonActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[1], 1,3, ActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[2], 2,3, NonActiveColor);
            }
            if (CurrentAction == 2)
            {
                DrawInstruction(spriteBatch, StaticText.Level1()[0],0,3, NonActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[1], 1,3, NonActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[2], 2,3, ActiveColor);
            }
            // Steps 3 and 4 show two lines in rows 1 and 2 of the three-row layout, leaving row 0
            // blank.
            if (CurrentAction == 3)
            {
                DrawInstruction(spriteBatch, StaticText.Level1()[3], 1,3, ActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[4], 2,3, NonActiveColor);
            }
            if (CurrentAction == 4)
            {
                DrawInstruction(spriteBatch, StaticText.Level1()[3],1,3, NonActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level1()[4],2,3, ActiveColor);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Text-only variant without the gamepad picture; its colours come from the ActiveColor and
        /// NonActiveColor values left by Update or an earlier DrawLevel call, multiplied again by
        /// TransitionAlpha.
        /// </summary>
        public void DrawLevel1Touch(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            Color CurrentColor = Color.White* TransitionAlpha;
            Color ColorA = Color.White * TransitionAlpha;
            Color ColorO = new Color(255, 255, 68, 255) * TransitionAlpha;
            Color ColorU = new Color(255, 68, 68, 255) * TransitionAlpha;
            Color ColorY = new Color(226, 68, 255, 255) * TransitionAlpha;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawBorder(spriteBatch, CurrentColor*TransitionAlpha);
            spriteBatch.End();
            
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 0)
            {
                string line = StaticText.Level1()[0];
                    DrawInstruction(spriteBatch, line,0,2,ActiveColor*TransitionAlpha);
                line = StaticText.Level1()[1];
                DrawInstruction(spriteBatch, line, 1, 2, NonActiveColor * TransitionAlpha);
            }
            if (CurrentAction == 1)
            {
                string line = StaticText.Level1()[0];
                DrawInstruction(spriteBatch, line, 0, 2, NonActiveColor * TransitionAlpha);
                line = StaticText.Level1()[1];
                DrawInstruction(spriteBatch, line, 1, 2, ActiveColor * TransitionAlpha);
            }
            if (CurrentAction == 2)
            {
                // Step 2 shows a single line centred as a one-row block.
                string line = StaticText.Level1()[2];
                DrawInstruction(spriteBatch, line, 0, 1, ActiveColor * TransitionAlpha);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Draws over the scene: steps 0 and 1 place the animated glow frame in a glow_size square
        /// centred on glow_pos[0] or glow_pos[1], and step 2 draws the second pointer frame at
        /// pointer_pos.
        /// </summary>
        public void DrawLevel1TouchTop(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 0)
            {
                spriteBatch.Draw(SpriteSheet.Texture, new Rectangle((int)glow_pos[0].X - glow_size / 2, (int)glow_pos[0].Y - glow_size / 2, glow_size, glow_size), SpriteSheet.SourceRectangle(glowIndex), Color.White * TransitionAlpha);
            }
            else if (CurrentAction == 1)
            {
                spriteBatch.Draw(SpriteSheet.Texture, new Rectangle((int)glow_pos[1].X - glow_size / 2, (int)glow_pos[1].Y - glow_size / 2, glow_size, glow_size), SpriteSheet.SourceRectangle(glowIndex), Color.White * TransitionAlpha);
            }
            else if (CurrentAction == 2)
            {
                // pointer_pos stays zero until Update's level 1 step 2 branch has run, so nothing
                // is drawn before then.
                if (pointer_pos != Vector2.Zero)
                {
                    spriteBatch.Draw(SpriteSheet.Texture, pointer_pos, SpriteSheet.SourceRectangle(glow_index_init + 1), Color.White * TransitionAlpha);
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Step 1 glows at glow_pos[0], step 2 draws the sweeping pointer computed by Update and
        /// step 3 glows at glow_pos[3] with the frames that Update switches to for that step.
        /// </summary>
        public void DrawLevel2TouchTop(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 1)
            {
                spriteBatch.Draw(SpriteSheet.Texture, new Rectangle((int)glow_pos[0].X - glow_size / 2, (int)glow_pos[0].Y - glow_size / 2, glow_size, glow_size), SpriteSheet.SourceRectangle(glowIndex), Color.White * TransitionAlpha);
            }
            else if (CurrentAction == 2)
            {
                if (pointer_pos != Vector2.Zero)
                {
                    spriteBatch.Draw(SpriteSheet.Texture, pointer_pos, SpriteSheet.SourceRectangle(glow_index_init + 1), Color.White * TransitionAlpha);
                }
            }else if (CurrentAction == 3)
            {
                spriteBatch.Draw(SpriteSheet.Texture, new Rectangle((int)glow_pos[3].X - glow_size / 2, (int)glow_pos[3].Y - glow_size / 2, glow_size, glow_size), SpriteSheet.SourceRectangle(glowIndex), Color.White * TransitionAlpha);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Only step 0 has a glow, centred on glow_pos[0].
        /// </summary>
        public void DrawLevel3TouchTop(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 0)
            {
                spriteBatch.Draw(SpriteSheet.Texture, new Rectangle((int)glow_pos[0].X - glow_size / 2, (int)glow_pos[0].Y - glow_size / 2, glow_size, glow_size), SpriteSheet.SourceRectangle(glowIndex), Color.White * TransitionAlpha);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Draws the line three times, a white copy 1 px left, a black copy 1 px down-right and the
        /// green line on top, giving an outline; the position is row 0 of the screen-centred
        /// layout.
        /// </summary>
        private void DrawInstruction(SpriteBatch spriteBatch, string goal)
        {
            Vector2 pos = InfoPos(goal, 0);
            spriteBatch.DrawString(title, goal, pos + title_shift3, title_color3);
            spriteBatch.DrawString(title, goal, pos + title_shift2, title_color2);
            spriteBatch.DrawString(title, goal, pos, title_color1);
        }
        /// <summary>
        /// Single draw with no shadow, placed by the row layout beside the gamepad picture.
        /// </summary>
        private void DrawInstruction(SpriteBatch spriteBatch, string goal,int row,int max_row_num, Color cl)
        {
            Vector2 pos = InfoPos(goal, row,max_row_num);
            spriteBatch.DrawString(title, goal, pos, cl);
        }
        /// <summary>
        /// Shadowed like the one-line overload, but with a caller-chosen colour for the top copy
        /// and a row offset.
        /// </summary>
        private void DrawInstruction(SpriteBatch spriteBatch, string goal,int row, Color cl)
        {
            Vector2 pos = InfoPos(goal, row);
            spriteBatch.DrawString(title, goal, pos + title_shift3, title_color3);
            spriteBatch.DrawString(title, goal, pos + title_shift2, title_color2);
            spriteBatch.DrawString(title, goal, pos, cl);
        }
        /// <summary>
        /// X centres the line in the text column; with GamepadPos.X 130, picture width 400,
        /// max_width 500 and a 300 px line it is 130+400+20+100 = 650. Y centres one line on the
        /// screen above the button panel and moves down by whole line heights per row.
        /// </summary>
        private Vector2 InfoPos(string goal,int row)
        {
           return new Vector2(GamepadPos.X + Gamepad.Width + 20.0f + (max_width - title.MeasureString(goal).X) / 2.0f, (ScreenSize.Y - title.MeasureString(goal).Y - button_panel_height) / 2.0f + title.MeasureString(goal).Y * row);
        }
        private Vector2 InfoPos(string goal, int row,int max_row_num)
        {
            // Y centres a block of max_row_num lines, measured with this line's height, on the
            // picture and spaces rows by max_height; with GamepadPos.Y 160, height 300 and 30 px
            // lines in 3 rows, row 0 is at 160 + (300-90)/2 = 265.
            return new Vector2(GamepadPos.X + Gamepad.Width + 20.0f + (max_width - title.MeasureString(goal).X) / 2.0f, GamepadPos.Y+(Gamepad.Height-title.MeasureString(goal).Y*max_row_num)/2+max_height*row);
        }

        /// <summary>
        /// Centres two lines horizontally on the screen; the second sits one goal1 line height
        /// below the first, both shadowed in the title colours.
        /// </summary>
        private void DrawInstruction(SpriteBatch spriteBatch, string goal, string goal1)
        {
            Vector2 pos = new Vector2((ScreenSize.X - title.MeasureString(goal).X) / 2.0f, (ScreenSize.Y - title.MeasureString(goal).Y - button_panel_height) / 2.0f);
            spriteBatch.DrawString(title, goal, pos + title_shift3, title_color3);
            spriteBatch.DrawString(title, goal, pos + title_shift2, title_color2);
            spriteBatch.DrawString(title, goal, pos, title_color1);

            Vector2 pos1 = new Vector2((ScreenSize.X - title.MeasureString(goal1).X) / 2.0f, pos.Y+title.MeasureString(goal1).Y);
            spriteBatch.DrawString(title, goal1, pos1 + title_shift3, title_color3);
            spriteBatch.DrawString(title, goal1, pos1 + title_shift2, title_color2);
            spriteBatch.DrawString(title, goal1, pos1, title_color1);
        }

        /// <summary>
        /// Same three-batch order as DrawLevel1, with level 2's control overlays and lines.
        /// </summary>
        public void DrawLevel2(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            Color CurrentColor = Color.White * TransitionAlpha;
            Color ColorA = Color.White * TransitionAlpha;
            Color ColorO = new Color(255, 255, 68, 255) * TransitionAlpha;
            Color ColorU = new Color(255, 68, 68, 255) * TransitionAlpha;
            Color ColorY = new Color(226, 68, 255, 255) * TransitionAlpha;

            ActiveColor = ActiveColorBase * TransitionAlpha;
            NonActiveColor = NonActiveColorBase * TransitionAlpha;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawBorder(spriteBatch, CurrentColor);

            spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad, CurrentColor);
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
            Color CurrentColor2 = CurrentColor;
            Color CurrentColor3 = CurrentColor;
            // Steps 0 and 1 light RT, DL and DR; at step 0 DR pulses against DL, because 1.5 -
            // update_val is 0.5 when update_val is 1 and 1 when it is 0.5.
            if (CurrentAction >= 0 && CurrentAction < 2)
            {
                if (CurrentAction == 0)
                {
                    CurrentColor2 *= update_val;
                    CurrentColor3 *= (1.0f - update_val + 0.5f);
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_RT, CurrentColor2);
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_DL, CurrentColor2);
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_DR, CurrentColor3);
            }
            CurrentColor2 = CurrentColor;
            if (CurrentAction == 1)
            {
                CurrentColor2 *= update_val;
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_U, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            // Steps 2 to 4 keep RT and LT lit, pulsing at step 2; LS pulses at step 3 and Y at
            // step 4.
            if (CurrentAction >= 2 && CurrentAction < 5)
            {
                if (CurrentAction == 2)
                {
                    CurrentColor2 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_RT, CurrentColor2);
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_LT, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            if (CurrentAction == 3)
            {
                CurrentColor2 *= update_val;
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_LS, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            CurrentColor3 = CurrentColor;
            if (CurrentAction ==4)
            {
                if (CurrentAction == 4)
                {
                    CurrentColor2 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_Y, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            // From step 5 on RB and LB stay lit, pulsing at step 5; Y pulses at step 6.
            if (CurrentAction >= 5)
            {
                if (CurrentAction == 5)
                {
                    CurrentColor2 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_RB, CurrentColor2);
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_LB, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            if (CurrentAction == 6)
            {
                CurrentColor2 *= update_val;
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_Y, CurrentColor2);
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 0)
            {
                DrawInstruction(spriteBatch, StaticText.Level2()[0],0,3,ActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[1],1,3, ActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[2],2,3, NonActiveColor);

            }
            if (CurrentAction == 1)
            {
                DrawInstruction(spriteBatch,StaticText.Level2()[0],0,3, NonActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[1],1,3, NonActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[2],2,3, ActiveColor);
            }
            if (CurrentAction == 2)
            {
                DrawInstruction(spriteBatch,StaticText.Level2()[3],0,3, ActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[4],1,3, NonActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[5],2,3, NonActiveColor);
            }
            if (CurrentAction == 3)
            {
                DrawInstruction(spriteBatch,StaticText.Level2()[3],0,3, NonActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[4],1,3, ActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[5],2,3, NonActiveColor);
            }
            if (CurrentAction == 4)
            {
                DrawInstruction(spriteBatch,StaticText.Level2()[3],0,3, NonActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[4],1,3, NonActiveColor);
                DrawInstruction(spriteBatch,StaticText.Level2()[5],2,3, ActiveColor);
            }
            // Steps 5 and 6 use inline text rather than StaticText lines, in a two-row layout.
            if (CurrentAction == 5)
            {
                string line = "hold R1 and L1 to switch to global upgade mode";
                DrawInstruction(spriteBatch, line,0,2, ActiveColor);
                line = "press Y to upgrade all your tower";
                DrawInstruction(spriteBatch, line,1,2, NonActiveColor);
            }
            if (CurrentAction == 6)
            {
                string line = "hold R1 and L1 to switch to global upgade mode";
                DrawInstruction(spriteBatch, line,0,2, NonActiveColor);
                line = "press Y to upgrade all your tower";
                DrawInstruction(spriteBatch, line,1,2, ActiveColor);
            }
            spriteBatch.End();
        }
        public void DrawLevel2Touch(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            Color CurrentColor = Color.White * TransitionAlpha;
            Color ColorA = Color.White * TransitionAlpha;
            Color ColorO = new Color(255, 255, 68, 255) * TransitionAlpha;
            Color ColorU = new Color(255, 68, 68, 255) * TransitionAlpha;
            Color ColorY = new Color(226, 68, 255, 255) * TransitionAlpha;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawBorder(spriteBatch, CurrentColor);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 0)
            {
                string line = StaticText.Level2()[0];
                DrawInstruction(spriteBatch, line, 0, 2, ActiveColor * TransitionAlpha);
                line = StaticText.Level2()[1];
                DrawInstruction(spriteBatch, line, 1, 2, NonActiveColor * TransitionAlpha);
            }
            if (CurrentAction == 1)
            {
                string line = StaticText.Level2()[0];
                DrawInstruction(spriteBatch, line, 0, 2, NonActiveColor * TransitionAlpha);
                line = StaticText.Level2()[1];
                DrawInstruction(spriteBatch, line, 1, 2, ActiveColor * TransitionAlpha);
            }
            if (CurrentAction == 2)
            {
                string line = StaticText.Level2()[2];
                DrawInstruction(spriteBatch, line, 0, 2, ActiveColor * TransitionAlpha);
                line = StaticText.Level2()[3];
                DrawInstruction(spriteBatch, line, 1, 2, NonActiveColor * TransitionAlpha);
            }
            if (CurrentAction == 3)
            {
                string line = StaticText.Level2()[2];
                DrawInstruction(spriteBatch, line, 0, 2, NonActiveColor * TransitionAlpha);
                line = StaticText.Level2()[3];
                DrawInstruction(spriteBatch, line, 1, 2, ActiveColor * TransitionAlpha);
            }
            spriteBatch.End(); 
        }
        /// <summary>
        /// RB and LB stay lit for every step from 0, pulsing at step 0; Y pulses at step 1.
        /// </summary>
        public void DrawLevel3(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            Color CurrentColor = Color.White * TransitionAlpha;
            Color ColorA = Color.White * TransitionAlpha;
            Color ColorO = new Color(255, 255, 68, 255) * TransitionAlpha;
            Color ColorU = new Color(255, 68, 68, 255) * TransitionAlpha;
            Color ColorY = new Color(226, 68, 255, 255) * TransitionAlpha;

            ActiveColor = ActiveColorBase * TransitionAlpha;
            NonActiveColor = NonActiveColorBase * TransitionAlpha;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawBorder(spriteBatch, CurrentColor);
            spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad, CurrentColor);
            spriteBatch.End();

            Color CurrentColor2 = CurrentColor;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
            CurrentColor2 = CurrentColor;
      
            if(CurrentAction >=0)
            {
                if(CurrentAction == 0)
                {
                    CurrentColor2 *= update_val;
                }
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_RB, CurrentColor2);
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_LB, CurrentColor2);
            }
            CurrentColor2 = CurrentColor;
            if (CurrentAction == 1)
            {
                CurrentColor2 *= update_val;
                spriteBatch.Draw(SpriteSheet.Texture, GamepadPos, Gamepad_Y, CurrentColor2);
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 0)
            {
                DrawInstruction(spriteBatch, StaticText.Level3()[0],0,2, ActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level3()[1],1,2, NonActiveColor);

            }
            if (CurrentAction == 1)
            {
                DrawInstruction(spriteBatch, StaticText.Level3()[0],0,2, NonActiveColor);
                DrawInstruction(spriteBatch, StaticText.Level3()[1],1,2, ActiveColor);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Text-only level 3 variant showing one line at step 0.
        /// </summary>
        public void DrawLevel3Touch(SpriteBatch spriteBatch, float TransitionAlpha)
        {
            Color CurrentColor = Color.White * TransitionAlpha;
            Color ColorA = Color.White * TransitionAlpha;
            Color ColorO = new Color(255, 255, 68, 255) * TransitionAlpha;
            Color ColorU = new Color(255, 68, 68, 255) * TransitionAlpha;
            Color ColorY = new Color(226, 68, 255, 255) * TransitionAlpha;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawBorder(spriteBatch, CurrentColor);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (CurrentAction == 0)
            {
                string line = StaticText.Level3()[0];
                DrawInstruction(spriteBatch, line,0,1, ActiveColor * TransitionAlpha);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Stretches a source rectangle between two points: it rotates by the atan2 angle around
        /// the middle of the left edge and scales X to length / source width and Y to width /
        /// source height; for (0,0) to (30,40) with a 1x1 source the angle is about 0.93 rad and
        /// the X scale 50.
        /// </summary>
        private void DrawLine(SpriteBatch batch, Rectangle texture_source, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);
            batch.Draw(texture, point1, texture_source, color, angle, new Vector2(0, texture_source.Height / 2f), new Vector2(length / texture_source.Width, width / texture_source.Height), SpriteEffects.None, 0);
        }
    }
}
