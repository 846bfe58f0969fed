/*
 * Shows a four-page tutorial overlay that pans sideways between annotated gamepad diagrams and an
 * upgrades table, with a sliding strip of page titles along the top. HandleInput changes only the
 * target page (TargetScreen, which wraps over 0..3) and the targets derived from it. Update moves
 * CurrentScreenNum and the title strip a quarter of the remaining distance toward those targets on
 * each call, and snaps them once they are close. Draw turns CurrentScreeNum into a horizontal
 * pixel offset and draws every page relative to it, so pages that are not selected land outside
 * the viewport. Activate must run before Update or Draw, because it loads the atlas rectangles,
 * fonts, screen size and title widths that both read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Main.Managers;

namespace GameStateManagementSample
{
    /// <summary>
    /// Page indices 0..3 match titles1. Page 0 is drawn at next_pos, page 1 at the base corner,
    /// page 2 at prev_pos and page 3 at next_next_pos, because CurrentScreeNum equals page − 1 and
    /// Draw offsets everything by that many screen widths.
    /// </summary>
    class TutorialScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Source rectangles in the OUYAGAMEPADTexure atlas, filled in Activate; pixel is the one
        /// DrawLine stretches into callout lines.
        /// </summary>
        protected Rectangle Gamepad, Gamepad_LT, Gamepad_LS, Gamepad_RB, Gamepad_LB, Gamepad_Y, Gamepad_O, Gamepad_U,Gamepad_A, pixel;
        /// <summary>
        /// GamepadPos is the top-left corner that centres the gamepad image on screen; all callout
        /// coordinates in Draw are offsets from it, in the image's own pixels.
        /// </summary>
        protected Vector2 ScreenSize, GamepadPos;
        /// <summary>
        /// Glyph rectangles in the MenuTexure1 atlas, drawn inline inside callout text and in the
        /// bottom back prompt.
        /// </summary>
        Rectangle button_a, button_b,button_x,button_y;
        float button_scale;

        SpriteFont font, title, text;
        InputAction menu_left, menu_right,continue_action,skip_action;
        /// <summary>
        /// TargetScreen is the page chosen by input (0..3); CurrentScreen takes its value only
        /// after the scroll animation has settled in Update.
        /// </summary>
        int CurrentScreen = 1, TargetScreen = 1;
        
        /// <summary>
        /// Scroll position in page widths, where the value equals page − 1; Update moves
        /// CurrentScreeNum toward TargetScreenNum and Draw multiplies it by the screen width.
        /// </summary>
        float CurrentScreeNum = 0, TargetScreenNum = 0;
        protected float PauseAlpha;


        string[] titles1 = { "Upgrade", "Attack", "Super Attack", "Tower Upgrades" };
        string[] titles2 = { "", "(General)", "", "" };
        /// <summary>
        /// titles1_s and titles2_s hold measured title sizes; titles_pos_t is the resting layout
        /// for the current target and titles_pos_c holds the animated positions that are actually
        /// drawn.
        /// </summary>
        Vector2[] titles1_s;
        Vector2[] titles2_s;
        Vector2[] titles_pos_t;
        Vector2[] titles_pos_c;
        /// <summary>
        /// Animated X position of the first title; every other title is placed relative to it.
        /// </summary>
        Vector2 titles_pos_current;
        List<int> ActionSet = new List<int>();



        /// <summary>
        /// Y stays 0; Draw replaces X with CurrentScreeNum * ScreenSize.X on each frame.
        /// </summary>
        Vector2 CurrentScreenCorner = Vector2.Zero;
        Vector2 TargetScreenCorner = Vector2.Zero;
        protected string select_text = "continue";
        protected string back_text = "back";
        int TotalScreensNum = 4;
        /// <summary>
        /// Fraction of the remaining distance covered on each Update call, used for both page
        /// scroll and title strip.
        /// </summary>
        float moving_step = 0.25f;

        /// <summary>
        /// Length of each horizontal callout line beyond the gamepad edge; Activate recomputes it.
        /// </summary>
        float line_width1 = 430.0f;
        int gp_width;

        /// <summary>
        /// Raised with the player's index just before the screen exits on the skip action.
        /// </summary>
        public event System.EventHandler<PlayerIndexEventArgs> Cancelled;
        #endregion

        #region Initialization


        public TutorialScreen()
        {
            // Short fades both when the screen appears and when it closes.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            continue_action = new InputAction(
                    new Buttons[] {Buttons.A, Buttons.Start},
                    new Keys[]{Keys.Space,Keys.Enter}, true);

            // The left and right page actions each accept the D-pad, the left stick and an arrow
            // key.
            menu_left = new InputAction(
                new Buttons[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft }, new Keys[] { Keys.Left}, true);
            menu_right = new InputAction(
                new Buttons[] { Buttons.DPadRight, Buttons.LeftThumbstickRight }, new Keys[] { Keys.Right}, true);

            // B, Back, Escape and Backspace all close the tutorial.
            skip_action = new InputAction(
            new Buttons[] { Buttons.B,Buttons.Back }, new Keys[] { Keys.Escape ,Keys.Back}, true);

            // Arrays sized to the title count so index i matches titles1[i] and titles2[i]; Update
            // indexes all four with the same i.
            titles1_s = new Vector2[titles1.Length];
            titles2_s = new Vector2[titles2.Length];
            titles_pos_t = new Vector2[titles1.Length];
            titles_pos_c = new Vector2[titles1.Length];

        }
        #endregion

        #region Events

        /// <summary>
        /// Activates the tutorials screen.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            // When the instance is preserved, the fields already hold what this block loads, so
            // loading is skipped.
            if (!instancePreserved)
            {
                Gamepad = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_BIG1");
                Gamepad_LB = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_LB");
                Gamepad_LT = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_LT");
                Gamepad_LS = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_LS");
                Gamepad_RB = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_RB");
                Gamepad_Y = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_Y");
                Gamepad_O = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_O");
                Gamepad_U = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_U");
                Gamepad_A = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("OUYA_GAMEPAD_A");
                pixel = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("pixel");

                button_a = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
                button_b = ScreenManager.MenuTexure1.SourceRectangle("OUYA_A");
                button_x = ScreenManager.MenuTexure1.SourceRectangle("OUYA_U");
                button_y = ScreenManager.MenuTexure1.SourceRectangle("OUYA_Y");
                button_scale = 1.0f;

                font = ScreenManager.TutorialFont;
                title = ScreenManager.TutorialTitle;
                text = ScreenManager.TutorialText;

                // Screen size is read once here; the upgrades table in Draw reads
                // SettingsManager.ScreenSize directly.
                ScreenSize = SettingsManager.ScreenSize;
                gp_width = Gamepad.Width;
                // Centres the image: a 1280x720 screen and a 600x400 image give (340, 160).
                GamepadPos = new Vector2((ScreenSize.X - gp_width) / 2, (ScreenSize.Y - Gamepad.Height) / 2);

                // Integer arithmetic on the constant 1280 rather than ScreenSize. With gp_width
                // 600 this is 680 / 2 − 20 = 320, so each side line ends 20 pixels short of the
                // margin beside the image on a 1280-wide screen.
                line_width1 = (1280 - gp_width) / 2 - 20;




                // Widths measured once here are used by Update to lay out the title strip and by
                // Draw to place each titles2 entry after its titles1 entry.
                for (int i = 0; i < titles1.Length; i++)
                {
                    titles1_s[i] = title.MeasureString(titles1[i]);
                }

                for (int i = 0; i < titles2.Length; i++)
                {
                    titles2_s[i] = title.MeasureString(titles2[i]);
                }


            }
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Handles at most one action per call: a left or right press returns at once, so skip is
        /// checked only when the page did not change.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            if (menu_left.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                MusicManager.PlaySoundEffect("TutorialScroll");
                TargetScreen--;
                // Wraps, so pressing left on page 0 goes to page 3.
                if (TargetScreen < 0) TargetScreen = TotalScreensNum - 1;
                // Page 1 has corner 0, page 0 has −ScreenSize.X and page 3 has 2·ScreenSize.X.
                TargetScreenCorner = new Vector2((TargetScreen - 1) * ScreenSize.X, 0);
                // Same target in page widths. Wrapping from 0 to 3 moves this from −1 to 2, so the
                // scroll passes through pages 1 and 2 rather than jumping.
                TargetScreenNum = TargetScreen - 1;
                return;
            }
            if (menu_right.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                MusicManager.PlaySoundEffect("TutorialScroll");
                TargetScreen++;
                // Wraps, so pressing right on page 3 goes to page 0.
                if (TargetScreen >= TotalScreensNum) TargetScreen = 0;
                TargetScreenCorner = new Vector2((TargetScreen - 1) * ScreenSize.X, 0);
                TargetScreenNum = TargetScreen - 1;
                return;
            }

            if (skip_action.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // Subscribers are notified before ExitScreen starts the transition off.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                MusicManager.PlaySoundEffect("MenuExit");
                ExitScreen();
            }
        }

        /// <summary>
        /// Updates the screen and title movement.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Lets the base class advance the transition state before this screen's own animation
            // runs.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Horizontal gap in pixels between neighbouring titles in the strip.
            float distanceBetweenTitles = 35.0f;


            CurrentScreenCorner = Vector2.Lerp(CurrentScreenCorner, TargetScreenCorner, moving_step);

            // Moves a single float by lerping a Vector2. Going from 0 toward 1 in steps of 0.25
            // gives 0.25, 0.4375, 0.578 and so on; the remaining gap is 0.75^n, which falls below
            // the 0.025 snap threshold after 13 calls.
            CurrentScreeNum = Vector2.Lerp(new Vector2(CurrentScreeNum), new Vector2(TargetScreenNum), moving_step).X;

            // The selected title is centred by its combined titles1+titles2 width, 20 pixels from
            // the top; with a 1280 width and a combined width of 200, x = 540.
            titles_pos_t[TargetScreen] = new Vector2((ScreenSize.X - (titles1_s[TargetScreen].X + titles2_s[TargetScreen].X)) / 2, 20);
            // Titles to the right of the selected one follow it, each offset by the previous
            // title's combined width plus the gap.
            for (int i = TargetScreen + 1; i < titles_pos_t.Length; i++)
            {
                titles_pos_t[i] = titles_pos_t[i - 1] + new Vector2(titles1_s[i - 1].X + titles2_s[i - 1].X + distanceBetweenTitles, 0);
            }

            // Titles to the left are placed backwards from their right neighbour, each by its own
            // combined width plus the gap.
            for (int i = TargetScreen - 1; i >= 0; i--)
            {
                titles_pos_t[i] = titles_pos_t[i + 1] - new Vector2(titles1_s[i].X + titles2_s[i].X + distanceBetweenTitles, 0);
            }

            // Only the first title is animated. The gaps between resting positions do not depend
            // on which title is selected, so the whole strip slides as one rigid unit.
            titles_pos_current = Vector2.Lerp(titles_pos_current, titles_pos_t[0], moving_step);



            // Each position copies Y from the resting layout and builds X from the animated first
            // title plus the resting spacing to the previous title.
            for (int i = 0; i < titles_pos_t.Length; i++)
            {
                titles_pos_c[i] = titles_pos_t[i];

                if (i == 0)
                    titles_pos_c[i].X = titles_pos_current.X;
                else
                    titles_pos_c[i].X = titles_pos_c[i - 1].X + (titles_pos_t[i].X - titles_pos_t[i - 1].X);

            }

            // Snaps the strip once it is within 0.1 pixels, so the lerp does not creep on forever.
            if (Vector2.Distance(titles_pos_current, titles_pos_t[0]) < 0.1)
            {
                titles_pos_current = titles_pos_t[0];
            }

            // Once the page scroll settles, snaps the scroll and the strip together and records
            // the page as current.
            if (Math.Abs(CurrentScreeNum - TargetScreenNum) < 0.025)
            {
                CurrentScreeNum = TargetScreenNum;
                titles_pos_current = titles_pos_t[0];

                CurrentScreen = TargetScreen;
            }

        }


        /// <summary>
        /// Draws the tutorial screens.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Every colour is scaled by TransitionAlpha so the content fades with the screen
            // transition.
            Color color = Color.White * TransitionAlpha;
            Color color2 = Color.White * TransitionAlpha;
            Color color_pause = new Color(255, 255, 68, 255) * TransitionAlpha;
            Color color_control = new Color(255, 68, 68, 255) * TransitionAlpha;
            Color color_line = new Color(226, 68, 255, 255) * TransitionAlpha;
            float linewidth = 1.0f;

            CurrentScreenCorner.X = CurrentScreeNum * ScreenSize.X;

            spriteBatch.Begin();

            // Offsets of the other pages from the base page: prev_pos holds page 2, next_pos holds
            // page 0 and next_next_pos holds page 3, the upgrades table.
            Vector2 prev_pos = new Vector2(-ScreenSize.X, 0);
            Vector2 next_pos = new Vector2(ScreenSize.X, 0);
            Vector2 next_next_pos = new Vector2(-(ScreenSize.X * 2), 0);
            // The gamepad image is drawn on the three diagram pages (base, prev_pos, next_pos);
            // the table page has none.
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, CurrentScreenCorner + GamepadPos, Gamepad, color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, CurrentScreenCorner + GamepadPos + prev_pos, Gamepad, color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, CurrentScreenCorner + GamepadPos + next_pos, Gamepad, color);

            // Pixel gap between a callout line and its label.
            float gap = 3.0f;
            //upgrades
            //back
            #region back

            //R2 hold
            Vector2 line1_p1, line1_p2, line1_p3, text_pos, text_pos_2, button_pos;


            // Each callout draws a horizontal line from p1 to p2 and a leader from p1 to a point
            // p3 on the gamepad image; l_h is the line's Y within the image.
            float l_h = 66;
            // Right-side callouts start at the image's right edge and run line_width1 beyond it.
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width, l_h);
            line1_p2 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + GamepadPos + new Vector2(348 + 54, 120 + 38);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            string text_1 = "hold R2 to enter to ";
            string text_2 = "ATTACK mode";
            // The label's top is the line's Y − gap − text height, so the bottom of the text box
            // ends gap pixels above the line.
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            // The second part continues right after the first and is drawn in a different colour.
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.DrawString(text, text_2, text_pos_2, color_pause);

            //press A attacks all towers
            l_h = 213;
            // Here the elbow p1 lies inside the image at x 456, so the horizontal line crosses the
            // image edge.
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(456, l_h);
            line1_p2 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + GamepadPos + new Vector2(313 + 54, 257 + 38 + 7);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "press ";
            text_2 = " to attack with all the tower energy";
            // Resets p1 to the image's right edge so the label starts there rather than at the
            // elbow.
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width, l_h);
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            // Leaves a slot of button_y.Width between the two text parts; the glyph is drawn into
            // it at text_pos_2 minus that width. Every inline glyph slot uses button_y.Width.
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X + button_y.Width, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, text_pos_2 - new Vector2(button_y.Width, 0), button_y, color);
            spriteBatch.DrawString(text, text_2, text_pos_2, color2);


            //pause screen
            l_h = 253;
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(464, l_h);
            line1_p2 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + GamepadPos + new Vector2(364 + 29, 293 + 31);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "press ";
            text_2 = " to pause";
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width, l_h);
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X + button_y.Width, 0);
            // The pause label uses color_control rather than white.
            spriteBatch.DrawString(text, text_1, text_pos, color_control);
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, text_pos_2 - new Vector2(button_y.Width, 0), button_b, color);
            spriteBatch.DrawString(text, text_2, text_pos_2, color_control);

            //press X almost all towers
            l_h = 293;
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(482, l_h);
            line1_p2 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + GamepadPos + new Vector2(354 + 37, 327 + 57);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);

            // Extra leader segments: from (375, 384) to the previous leader end at (391, 384),
            // then from (375, 384) to (369, 378), giving the pointer a bend.
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(338 + 37, 327 + 57);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);

            line1_p3 = CurrentScreenCorner + GamepadPos + new Vector2(332 + 37, 321 + 57);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);

            text_1 = "press ";
            text_2 = " to attack with half of the tower energy";
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(gp_width, l_h);
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X + button_y.Width, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, text_pos_2 - new Vector2(button_y.Width, 0), button_a, color);
            spriteBatch.DrawString(text, text_2, text_pos_2, color2);
            #endregion

            //towers
            #region towers
            l_h = 66;
            // Left-side callouts start at the image's left edge (x 0) and run line_width1 to the
            // left.
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(0, l_h);
            line1_p2 = CurrentScreenCorner + GamepadPos + new Vector2(-line_width1, l_h);
            line1_p3 = CurrentScreenCorner + GamepadPos + new Vector2(63 + 29, 120 + 38);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "hold L2 (with R2) to use all your towers in attack";
            // Right-aligned label: shifted left by its full width plus gap, so it ends gap pixels
            // before the image edge.
            text_pos = line1_p1 + new Vector2(-gap - text.MeasureString(text_1).X, -gap - text.MeasureString(text_1).Y);
            spriteBatch.DrawString(text, text_1, text_pos, color2);

            l_h = 245;
            line1_p1 = CurrentScreenCorner + GamepadPos + new Vector2(0, l_h);
            line1_p2 = CurrentScreenCorner + GamepadPos + new Vector2(-line_width1, l_h);
            line1_p3 = CurrentScreenCorner + GamepadPos + new Vector2(42 + 54, 303 + 38);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "navigate between your targets";
            text_2 = " (towers)";
            // Two-part right-aligned label, shifted by the sum of both widths so the second part
            // ends at the edge.
            text_pos = line1_p1 + new Vector2(-gap - text.MeasureString(text_1).X - text.MeasureString(text_2).X, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.DrawString(text, text_2, text_pos_2, color_control);

            #endregion

            //specials
            #region specials
            //back
            l_h = 66;
            // Page 2 (Super Attack) uses the same callout pattern, shifted one screen width left
            // by prev_pos.
            line1_p1 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(gp_width, l_h);
            line1_p2 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(348 + 54, 120 + 38);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "hold R2 to enter to ";
            text_2 = "ATTACK mode";
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.DrawString(text, text_2, text_pos_2, color_pause);


            l_h = 159;
            line1_p1 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(450, l_h);
            line1_p2 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(253 + 54, 255 + 47);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);

            // Extra leader segments: from (307, 317) to (307, 302), then from (307, 317) to (318,
            // 328).
            line1_p1 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(253 + 54, 255 + 62);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);

            line1_p3 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(264 + 54, 255 + 73);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);



            text_1 = "press ";
            text_2 = " to use super attack";
            line1_p1 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(gp_width, l_h);
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X + button_y.Width, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, text_pos_2 - new Vector2(button_y.Width, 0), button_x, color);
            spriteBatch.DrawString(text, text_2, text_pos_2, color2);


            l_h = 245;
            line1_p1 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(0, l_h);
            line1_p2 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(-line_width1, l_h);
            line1_p3 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(42 + 54, 303 + 38);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "navigate between your targets";
            text_pos = line1_p1 + new Vector2(-gap - text.MeasureString(text_1).X, -gap - text.MeasureString(text_1).Y);
            spriteBatch.DrawString(text, text_1, text_pos, color2);

            // This line sits at Y 570, lower than the other callouts on this page; its leader runs
            // up and to the right to (150, 420).
            l_h = 327 + 243;
            line1_p1 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(0, l_h);
            line1_p2 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(-line_width1, l_h);
            line1_p3 = CurrentScreenCorner + prev_pos + GamepadPos + new Vector2(147 + 3, 420);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "navigate between super attacks";
            text_pos = line1_p1 + new Vector2(-gap - text.MeasureString(text_1).X, -gap - text.MeasureString(text_1).Y);
            spriteBatch.DrawString(text, text_1, text_pos, color2);

            #endregion
            //upgrade actions
            #region upgrade_actions
            //back
            l_h = 55;
            // Page 0 (Upgrade) is drawn one screen width to the right via next_pos; its elbow is
            // inside the image at x 447.
            line1_p1 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(364 + 83, l_h);
            line1_p2 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(348 + 56, 82 + 16);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "hold R1 (with L1) to to enter to global ";
            text_2 = "UPGRDE mode";
            line1_p1 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(gp_width, l_h);
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.DrawString(text, text_2, text_pos_2, color_pause);


            l_h = 213;
            line1_p1 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(456, l_h);
            line1_p2 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(gp_width + line_width1, l_h);
            line1_p3 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(313 + 54, 257 + 38 + 7);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "press ";
            text_2 = " to upgrade active tower";
            line1_p1 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(gp_width, l_h);
            text_pos = line1_p1 + new Vector2(gap, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X + button_y.Width, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, text_pos_2 - new Vector2(button_y.Width, 0), button_y, color);
            spriteBatch.DrawString(text, text_2, text_pos_2, color2);


            l_h = 55;
            // Left-side callout whose elbow lies inside the image at x 47; p1 is reset to x 0
            // below so the right-aligned label ends at the image edge.
            line1_p1 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(47, l_h);
            line1_p2 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(-line_width1, l_h);
            line1_p3 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(14 + 77, 82 + 17);

            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p2);
            DrawLine(spriteBatch, pixel, ScreenManager.OUYAGAMEPADTexure.Texture, linewidth, color_line, line1_p1, line1_p3);
            text_1 = "hold L1 to to enter to ";
            text_2 = "UPGRDE mode";
            line1_p1 = CurrentScreenCorner + next_pos + GamepadPos + new Vector2(0, l_h);
            text_pos = line1_p1 + new Vector2(-gap - text.MeasureString(text_1).X - text.MeasureString(text_2).X, -gap - text.MeasureString(text_1).Y);
            text_pos_2 = text_pos + new Vector2(text.MeasureString(text_1).X, 0);
            spriteBatch.DrawString(text, text_1, text_pos, color2);
            spriteBatch.DrawString(text, text_2, text_pos_2, color_pause);

            #endregion

            //upgrades table
            #region upgrades_table
            Vector2 pos = CurrentScreenCorner + next_next_pos;

            // Page 3 shows a single atlas image scaled to fit the screen height minus a 100-pixel
            // margin at top and bottom, keeping its aspect ratio.
            Rectangle source = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("UpgradesTable");
            int gap_ = 100;
            float height = SettingsManager.ScreenSize.Y - (gap_ * 2);
            // A 720-high screen gives a height of 520; a 1040-high source then gets scale 0.5 and
            // is drawn at half its width.
            float scale = (height / (float)source.Height);
            float width = source.Width * scale;
            float left_pos = (SettingsManager.ScreenSize.X - (source.Width * scale)) / 2;

            // Destination rectangle: centred horizontally, then shifted by the page offset; Y is
            // the fixed 100-pixel margin, and the float values are truncated to int.
            Rectangle screen = new Rectangle((int)left_pos + (int)pos.X, gap_, (int)width, (int)(source.Height * scale));

            ScreenManager.SpriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, screen, source, color);
            #endregion


            // Titles are drawn after the pages so they overlay the page content.
            for (int i = 0; i < titles_pos_t.Length; i++)
            {
                Color target_color = Color.White;
                Color control_color = Color.White;
                // The highlight follows TargetScreen, so it switches as soon as input arrives,
                // while the strip is still sliding.
                if (i == TargetScreen)
                { 
                    target_color = color_pause;
                    control_color = color_control;
                }
                else
                {
                    // Unselected titles are plain white at 25% opacity and are not scaled by
                    // TransitionAlpha.
                    target_color = Color.White * 0.25f;
                    control_color = Color.White * 0.25f; 
                }
                spriteBatch.DrawString(title, titles1[i], titles_pos_c[i], target_color);
                // titles2 is drawn right after titles1, using the width measured in Activate.
                spriteBatch.DrawString(title, titles2[i], titles_pos_c[i] + new Vector2(titles1_s[i].X, 0), control_color);
            }


            Rectangle viewport = new Rectangle(0, 0, (int)ScreenSize.X, (int)ScreenSize.Y);
            SpriteFont bottom_button_font = ScreenManager.MainMenuBottomButtons;
            Vector2 back_size = bottom_button_font.MeasureString(back_text);
            float vert_offset = 10.0f;
            // Total prompt width: glyph width at button_scale, a 10-pixel spacer and the text
            // width.
            float middle_text_size = button_b.Width * button_scale + vert_offset + back_size.X;
            float name_text_size = back_size.X;
            float whole_text_size = middle_text_size;
            // Centres the prompt and rounds to whole pixels; a 1280 viewport and a 120-pixel
            // prompt start at 580.
            float initial_pos = (float)Math.Round((double)(viewport.Width - whole_text_size) / 2);
            float ver_pos = viewport.Height - 54;

            // initial_pos + middle_text_size − middle_text_size reduces to initial_pos, so the
            // glyph sits at the prompt's left end.
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(initial_pos + middle_text_size - middle_text_size, ver_pos), button_b, Color.White, 0.0f, Vector2.Zero, button_scale, SpriteEffects.None, 0.0f);
            // The text is right-aligned to the prompt's end; since name_text_size equals
            // back_size.X, this puts it the glyph width plus 10 pixels after the glyph.
            spriteBatch.DrawString(bottom_button_font, back_text, new Vector2(initial_pos + middle_text_size - name_text_size, ver_pos), Color.White);

            // One Begin/End pair covers all pages, the titles and the prompt.
            spriteBatch.End();
           



        }



       
        /// <summary>
        /// Draws a line of the given thickness by stretching a source rectangle. Rotation points
        /// from point1 toward point2, and the origin at the middle of the left edge centres the
        /// thickness on the segment. X scale is length / source width and Y scale is thickness /
        /// source height.
        /// </summary>
        private void DrawLine(SpriteBatch batch, Rectangle texture_source, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            // Atan2 gives radians in screen coordinates with Y pointing down; a horizontal line
            // toward the left gives π.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, texture_source, color, angle, new Vector2(0, texture_source.Height / 2f), new Vector2(length / texture_source.Width, width / texture_source.Height), SpriteEffects.None, 0);
        }
        #endregion
    }
}
