/*
 * Shows a scrollable high-score table, framed by sprites cut from the menu texture atlas. Activate
 * computes every on-screen rectangle once. Update waits a little over a second, asks ScoreManager
 * for the best scores a single time, animates the "loading" label and resizes the scroll canvas to
 * the number of rows. FillData, StopWaitingAnim and ErrorMsg are public entry points that clear
 * the loading label. Draw paints the rows first and the frame pieces over them, so the frame hides
 * rows scrolled outside the list window. It then draws the scroll bar, the column headers, the
 * base menu and finally the player's rank and total score.
 */
#region Using Statements
using System;
using Main.Managers;

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.ObjectModel;
using GameStateManagementSample;
using Microsoft.Xna.Framework.Content;
using UserInterfaceSample.Controls;
#endregion

namespace MyScreens
{
    internal class HiScoreScreen : PhoneMenuScreen
    {


        #region Fields
        /// <summary>
        /// Guards Update so that GetBestScores is requested only once per screen instance.
        /// </summary>
        private bool GotBestScores = false;
        private const float Friction = 0.9f;
        /// <summary>
        /// "loading" is 7 characters; Update appends dots up to 10 characters. Setting it to ""
        /// hides it and stops the dot animation.
        /// </summary>
        string LoadingText = "loading";
        Vector2 bkg_pos = Vector2.Zero;

        Rectangle background_m;
        Rectangle background_t;
        Rectangle background_b;

        Rectangle background1;
        Rectangle background_m1;
        Rectangle background_t1;
        Rectangle background_b1;
        Rectangle background_left1;
        Rectangle background_left_top1;
        Rectangle background_left_bottom1;
        Rectangle background_right1;
        Rectangle background_right_top1;
        Rectangle background_right_bottom1;
        Rectangle background_top1;
        Rectangle background_bottom1;
        Rectangle bkg_middle_t;
        Rectangle bkg_middle_b;
        Rectangle bkg_left1;
        Rectangle bkg_left_top1;
        Rectangle bkg_left_bottom1;
        Rectangle bkg_right1;
        Rectangle bkg_right_top1;
        Rectangle bkg_right_bottom1;
        Rectangle bkg_top1;
        Rectangle bkg_bottom1;
        Rectangle bkg_middle1;
        Rectangle bkg_middle_t1;
        Rectangle bkg_middle_b1;
        Rectangle gron;
        Rectangle groff;

        Rectangle scroll_bar;
        Rectangle scroll_bar_bkg;
        Rectangle scroll_bar_t;
        Rectangle scroll_bar_b;

        Rectangle Pixel;
        Rectangle item;
        public ObservableCollection<PlayerData> player_data;
        Vector2 position = new Vector2();
        Vector2 position1 = new Vector2();
        /// <summary>
        /// Height in pixels of one leaderboard row. It is used both for drawing the rows and for
        /// the canvas height in ComputeSize.
        /// </summary>
        int data_size = 32;
        SpriteFont font_title;
        int elapsed_time;
        /// <summary>
        /// x and y are subtracted from the hard-coded layout offsets in Activate, shifting all
        /// content left and up by these amounts.
        /// </summary>
        int x = 46;
        int y = 35;
        Vector2 position_text = new Vector2();
        Rectangle ViewRect;
        string hiscore;
        ScrollTracker scrollTracker = new ScrollTracker();
        int right_shift;
        /// <summary>
        /// Starts at 0, which Draw shows as "You are not in the list". Draw sets it to the 1-based
        /// rank of the row whose UniqueUserName equals SettingsManager.GUID.
        /// </summary>
        int GamerLeadewrbaordState;
        /// <summary>
        /// Milliseconds since the screen started updating. It drives the one-time score request,
        /// while elapsed_time only times the loading dots.
        /// </summary>
        int elapsed_time0;
        /// <summary>
        /// Pixels of keyboard/D-pad scroll queued by HandleInput (±50 per press). Draw applies it
        /// and resets it.
        /// </summary>
        float extra_scroll;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public HiScoreScreen()
            : base("")
        {
            // Enables the tap, drag and flick gestures that ScrollTracker.HandleInput needs for
            // touch scrolling. The screen fades in and out over half a second.
            DrawBackground = false;
            DrawStripes = true;
            this.MoveButtons = false;
            this.ShowActiveButton = false;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            EnabledGestures = GestureType.Tap | GestureType.DragComplete | GestureType.Flick | GestureType.FreeDrag;
            DPadText = "scroll";
            this.SelectText = "submite score";
            this.BackText = "back";
            this.ShowExitButton = false;
        }

        public override void Activate(bool instancePreserved)
        {
            // The whole layout is only built on a fresh activation. A preserved instance keeps its
            // rectangles and data, and in that case base.Activate is not called either.
            if (!instancePreserved)
            {
                // Each SourceRectangle call looks up a named region in the shared menu atlas.
                // Every later Draw call uses MenuTexure.Texture with one of these regions as its
                // source.
                spriteBatch = ScreenManager.SpriteBatch;
                Pixel = ScreenManager.MenuTexure.SourceRectangle("pixel");
                background = ScreenManager.MenuTexure.SourceRectangle("background_middle");

                background_left = ScreenManager.MenuTexure.SourceRectangle("background_left");

                background_left_top = ScreenManager.MenuTexure.SourceRectangle("background_left_top");

                background_left_bottom = ScreenManager.MenuTexure.SourceRectangle("background_left_bottom");

                background_right = ScreenManager.MenuTexure.SourceRectangle("background_right");

                background_right_top = ScreenManager.MenuTexure.SourceRectangle("background_right_top");

                background_right_bottom = ScreenManager.MenuTexure.SourceRectangle("background_right_bottom");

                background_top = ScreenManager.MenuTexure.SourceRectangle("background_top");

                background_bottom = ScreenManager.MenuTexure.SourceRectangle("background_bottom");


                title = ScreenManager.MenuTexure.SourceRectangle("lb_title");

                groff = ScreenManager.MenuTexure.SourceRectangle("lb_submit");

                gron = ScreenManager.MenuTexure.SourceRectangle("lb_submit_pressed");

                scroll_bar = ScreenManager.MenuTexure.SourceRectangle("ScrollBar");
                scroll_bar_b = ScreenManager.MenuTexure.SourceRectangle("ScrollBarB");
                scroll_bar_t = ScreenManager.MenuTexure.SourceRectangle("ScrollBarT");
                scroll_bar_bkg = ScreenManager.MenuTexure.SourceRectangle("ScrollBarBkg");

                background_m = ScreenManager.MenuTexure.SourceRectangle("background_middle_m");
                background_t = ScreenManager.MenuTexure.SourceRectangle("background_middle_t");
                background_b = ScreenManager.MenuTexure.SourceRectangle("background_middle_b");


                // The "1" set is a second frame with its own atlas pieces. Draw paints it after
                // the scroll bar, on top of everything in the list area.
                background1 = ScreenManager.MenuTexure.SourceRectangle("background_middle1");

                background_left1 = ScreenManager.MenuTexure.SourceRectangle("background_left1");

                background_left_top1 = ScreenManager.MenuTexure.SourceRectangle("background_left_top1");

                background_left_bottom1 = ScreenManager.MenuTexure.SourceRectangle("background_left_bottom1");

                background_right1 = ScreenManager.MenuTexure.SourceRectangle("background_right1");

                background_right_top1 = ScreenManager.MenuTexure.SourceRectangle("background_right_top1");

                background_right_bottom1 = ScreenManager.MenuTexure.SourceRectangle("background_right_bottom1");

                background_top1 = ScreenManager.MenuTexure.SourceRectangle("background_top1");

                background_bottom1 = ScreenManager.MenuTexure.SourceRectangle("background_bottom1");




                background_m1 = ScreenManager.MenuTexure.SourceRectangle("background_middle_m1");
                background_t1 = ScreenManager.MenuTexure.SourceRectangle("background_middle_t1");
                background_b1 = ScreenManager.MenuTexure.SourceRectangle("background_middle_b1");

                item = ScreenManager.MenuTexure.SourceRectangle("ScoreItem");

                CurrScreenSize = SettingsManager.ScreenSize;
                // bkg_middle is centred horizontally and fills the height between the top and
                // bottom strips. For example, an 800-wide screen with a 700-wide middle piece
                // gives X = 50. The eight rectangles around it then tile the rest of the screen:
                // left and right are each 50 wide, and the bottom height is the screen height
                // minus the top strip and the middle.
                FullScreen = new Rectangle(0, 0, (int)SettingsManager.ScreenSize.X, (int)SettingsManager.ScreenSize.Y);
                bkg_middle = new Rectangle((FullScreen.Width - background.Width) / 2, background_top.Height, background.Width, FullScreen.Height - background_bottom.Height - background_top.Height);
                bkg_middle_t = new Rectangle(bkg_middle.X, bkg_middle.Y, background_t.Width, background_t.Height);
                bkg_middle_b = new Rectangle(bkg_middle.X, bkg_middle.Y + bkg_middle.Height - background_b.Height, background_b.Width, background_b.Height);

                bkg_left_top = new Rectangle(0, 0, bkg_middle.X, bkg_middle.Y);
                bkg_left = new Rectangle(0, bkg_middle.Y, bkg_middle.X, bkg_middle.Height);
                bkg_left_bottom = new Rectangle(0, bkg_left_top.Height + bkg_left.Height, bkg_middle.X, FullScreen.Height - bkg_left_top.Height - bkg_left.Height);

                bkg_top = new Rectangle(bkg_left.Width, 0, bkg_middle.Width, bkg_middle.Y);
                bkg_bottom = new Rectangle(bkg_left.Width, bkg_top.Height + bkg_middle.Height, bkg_middle.Width, FullScreen.Height - bkg_top.Height - bkg_middle.Height);

                bkg_right_top = new Rectangle(bkg_left.Width + bkg_top.Width, 0, FullScreen.Width - bkg_left.Width - bkg_top.Width, bkg_middle.Y);
                bkg_right = new Rectangle(bkg_left.Width + bkg_top.Width, bkg_middle.Y, FullScreen.Width - bkg_left.Width - bkg_top.Width, bkg_middle.Height);
                bkg_right_bottom = new Rectangle(bkg_left_top.Width + bkg_top.Width, bkg_right_top.Height + bkg_right.Height, FullScreen.Width - bkg_left_top.Width - bkg_top.Width, FullScreen.Height - bkg_right.Height - bkg_right_top.Height);


                // Same nine-slice layout as above, derived from the widths and heights of the "1"
                // atlas pieces.
                bkg_middle1 = new Rectangle((FullScreen.Width - background1.Width) / 2, background_top1.Height, background1.Width, FullScreen.Height - background_bottom1.Height - background_top1.Height);
                bkg_middle_t1 = new Rectangle(bkg_middle1.X, bkg_middle1.Y, background_t1.Width, background_t1.Height);
                bkg_middle_b1 = new Rectangle(bkg_middle1.X, bkg_middle1.Y + bkg_middle1.Height - background_b1.Height, background_b1.Width, background_b1.Height);

                bkg_left_top1 = new Rectangle(0, 0, bkg_middle1.X, bkg_middle1.Y);
                bkg_left1 = new Rectangle(0, bkg_middle1.Y, bkg_middle1.X, bkg_middle1.Height);
                bkg_left_bottom1 = new Rectangle(0, bkg_left_top1.Height + bkg_left1.Height, bkg_middle1.X, FullScreen.Height - bkg_left_top1.Height - bkg_left1.Height);

                bkg_top1 = new Rectangle(bkg_left1.Width, 0, bkg_middle1.Width, bkg_middle1.Y);
                bkg_bottom1 = new Rectangle(bkg_left1.Width, bkg_top1.Height + bkg_middle1.Height, bkg_middle1.Width, FullScreen.Height - bkg_top1.Height - bkg_middle1.Height);

                bkg_right_top1 = new Rectangle(bkg_left1.Width + bkg_top1.Width, 0, FullScreen.Width - bkg_left1.Width - bkg_top1.Width, bkg_middle1.Y);
                bkg_right1 = new Rectangle(bkg_left1.Width + bkg_top1.Width, bkg_middle1.Y, FullScreen.Width - bkg_left1.Width - bkg_top1.Width, bkg_middle1.Height);
                bkg_right_bottom1 = new Rectangle(bkg_left_top1.Width + bkg_top1.Width, bkg_right_top1.Height + bkg_right1.Height, FullScreen.Width - bkg_left_top1.Width - bkg_top1.Width, FullScreen.Height - bkg_right1.Height - bkg_right_top1.Height);

                // The visible list window, inset 7 px on each side. Its top is bkg_middle.Y + 81
                // (92 - 35 + 24), and its height excludes the top and bottom middle strips plus 24
                // px of header.
                ViewRect = new Rectangle(bkg_middle.X + 7, 92 - y + bkg_middle.Y + 24, bkg_middle.Width - 14, bkg_middle.Height - bkg_middle_t.Height - bkg_middle_b.Height - 24);
                StoreItem.Width = ViewRect.Width;
                position = new Vector2(80 - x + bkg_middle.X, 160 - y + bkg_middle.Y);
                position1 = new Vector2(80 - x + bkg_middle.X, bkg_middle_t.Y + bkg_middle_t.Height - 10);
                position_text = new Vector2(320 - x + bkg_middle.X, 235 - y + bkg_middle.Y);
                // ComputeSize runs here before player_data is created, so it takes its null branch
                // and gives the canvas zero height until Update resizes it.
                Vector2 size = ComputeSize();
                Rectangle r = scrollTracker.CanvasRect;
                r.X = 40 - x + bkg_middle.X;
                r.Y = 30 - y + bkg_middle.Y;
                r.Width = (int)size.X;
                r.Height = (int)size.Y;
                scrollTracker.CanvasRect = r;
                scrollTracker.ViewRect = ViewRect;
                // The tracker needs both canvas and view rectangles set before the scroll bar can
                // be sized from them.
                scrollTracker.UpadateScrollBar();

                // Enlarged only after ViewRect is computed, so the top strip Draw paints over the
                // rows also covers the 24-px header band above the list.
                bkg_middle_t.Height += 24;



                player_data = new ObservableCollection<Main.Managers.PlayerData>();

                // The submit button uses the pressed and normal atlas regions. Tapping it goes to
                // SubmiteScore_Tapped.
                ImageButton playButton = new ImageButton(this.ScreenManager, "", gron, groff);
                playButton.Tapped += SubmiteScore_Tapped;
                playButton.FillColor = Color.White;
                playButton.Alpha = 0;
                playButton.Position = new Vector2(545 - x + bkg_middle.X, 40 - y + bkg_middle.Y);

                ActiveButton = -1;


                // font and font_title are assigned after base.Activate, so these values hold even
                // if the base sets fonts during activation.
                base.Activate(instancePreserved);
                font = ScreenManager.LeaderboardDataFont;
                font_title = ScreenManager.LeaderboardDataFont;

  
                hiscore = "total score: " + Main.Managers.ScoreManager.TotalScore();
                // Left edge that puts the total-score text 10 px from the right screen edge, using
                // its unscaled measured width.
                right_shift = (int)SettingsManager.ScreenSize.X - 10 - (int)menu_title.MeasureString(hiscore).X;


                // Two rectangles filling the space to the left and right of the list window, inset
                // by bo. They start 27 + bo from the top and leave 54 + 2·bo of height out.
                empty_space_rects.Add(new Rectangle(bo, 27 + bo, ViewRect.X - bo * 2, (int)SettingsManager.ScreenSize.Y - 54 - bo * 2));
                empty_space_rects.Add(new Rectangle(ViewRect.X + ViewRect.Width + bo, 27 + bo, (int)SettingsManager.ScreenSize.X - ViewRect.X - ViewRect.Width - bo * 2, (int)SettingsManager.ScreenSize.Y - 54 - bo * 2));
            }
        }

        /// <summary>
        /// Only clears the loading label.
        /// </summary>
        public void FillData(List<PlayerData> pd)
        {
            LoadingText = "";
        }

        /// <summary>
        /// Clears the loading label, then asks ScoreManager to submit statistics.
        /// </summary>
        public void StopWaitingAnim()
        {
            LoadingText = "";
            ScoreManager.SubmiteStatistic();
        }

        /// <summary>
        /// Leaves the screen through the same path as the back action.
        /// </summary>
        private void playButton_Tapped(object sender, EventArgs e)
        {
            this.OnCancel();
        }

        /// <summary>
        /// Opens the name entry screen only when there is a positive total score to submit.
        /// HandleInput applies the same check for the select button.
        /// </summary>
        private void SubmiteScore_Tapped(object sender, EventArgs e)
        {
             if (ScoreManager.TotalScore() > 0)
                this.ScreenManager.AddScreen(new LeaderboardInput(this), this.ControllingPlayer);
        }

        /// <summary>
        /// Joins width and height with no separator; for example, 800 and 480 give "800480".
        /// </summary>
        private string ScreenSizeStr()
        {
            return SettingsManager.ScreenSize.X.ToString() + SettingsManager.ScreenSize.Y.ToString();
        }

        /// <summary>
        /// Restarts the loading animation, then hands this screen to ScoreManager.SubmiteScore.
        /// </summary>
        public void SubmiteScore()
        {
            LoadingText = "loading";
            Main.Managers.ScoreManager.SubmiteScore(this);
        }

        public override void Draw(GameTime gameTime)
        {
            // All sprites fade with the transition. c is white scaled by alpha, and c1 is the red
            // used for the current player's row and rank.
            int alpha = (int)(255 * TransitionAlpha);
            Color c = new Color(alpha, alpha, alpha, alpha);
            Color c1 = new Color(alpha, 0, 0, alpha);
            // X = 515 is where the date column starts. Rows also receive 320 (515 - 195), and the
            // score header is right-aligned to end at 495.
            Vector2 zad = new Vector2(515, 0);
            ScreenManager.SpriteBatch.Begin();

            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, this.bkg_middle, background_m, c);


            ScreenManager.SpriteBatch.DrawString(font, LoadingText, position_text, c);

            // Applies queued D-pad scroll directly to the tracker. The origin snaps to 0 when
            // within 1 px, and the unclamped origin is set to match so the two stay equal.
            scrollTracker.ViewOrigin.Y += (int)extra_scroll;
            if (extra_scroll != 0)
            {
                extra_scroll = 0;
                if (Math.Abs(scrollTracker.ViewOrigin.Y) < 1)
                    scrollTracker.ViewOrigin.Y = 0;
                scrollTracker.UnclampedViewOrigin.Y = scrollTracker.ViewOrigin.Y;
            }
            // Row 0's top is the screen's ViewRect.Y minus the tracker's view Y. Row i then sits
            // i·32 px below it.
            position.Y = -scrollTracker.ViewRect.Y + ViewRect.Y;
            for (int i = 0; i < player_data.Count; i++)
            {

                int item_height = data_size;
                Rectangle r;
                // The row background starts 26 px left of the text and is 26 px wider than the
                // window.
                r = new Rectangle((int)position.X - 26, (int)position.Y + i * item_height, ViewRect.Width + 26, item_height);

                spriteBatch.Draw(ScreenManager.MenuTexure.Texture, r, item, c);

                // Only the row matching this device's GUID is drawn in red. Its rank is stored for
                // the status line drawn after base.Draw.
                if (SettingsManager.GUID != player_data[i].UniqueUserName)
                    player_data[i].Draw(ScreenManager.SpriteBatch, font, this.position + new Vector2(0, i * data_size), c, zad - new Vector2(195, 0), zad, i + 1);
                else
                {
                    player_data[i].Draw(ScreenManager.SpriteBatch, font, this.position + new Vector2(0, i * data_size), c1, zad - new Vector2(195, 0), zad, i + 1);
                    GamerLeadewrbaordState = i + 1;

                }
            }

            // These frame pieces must be drawn after the rows. They cover any row that has
            // scrolled above or below the list window, so drawing them first would let rows show
            // over the frame.
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_t, background_t, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_b, background_b, c);


            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left, background_left, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_top, background_left_top, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_bottom, background_left_bottom, c);

            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_top, background_top, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_bottom, background_bottom, c);

            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right, background_right, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_top, background_right_top, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_bottom, background_right_bottom, c);

            // Recomputes the thumb from the current canvas and view rectangles before it is
            // clipped below.
            scrollTracker.UpadateScrollBar();

            // The thumb position is relative to the window top. The next steps clip any part that
            // sticks out of the window. For example, with ViewRect.Y 100 and ScrollBar.Y -20, sy
            // is 80, so dy is 20, sy is pinned to 100 and the thumb is 20 px shorter.
            int sy = ViewRect.Y + scrollTracker.ScrollBar.Y;

            int dy = 0;
            if (sy < ViewRect.Y)
            {
                dy = ViewRect.Y - sy;
                sy = ViewRect.Y;
            }
            else if (sy + scrollTracker.ScrollBar.Height > ViewRect.Y + ViewRect.Height)
                dy = sy + scrollTracker.ScrollBar.Height - (ViewRect.Y + ViewRect.Height);

            int height = scrollTracker.ScrollBar.Height - dy;
            // The thumb is drawn as a stretched middle between a top cap and a bottom cap.
            // Math.Min stops a cap from exceeding a very short thumb.
            Rectangle b = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, sy + scroll_bar_t.Height, scroll_bar.Width, height - scroll_bar_b.Height - scroll_bar_t.Height);
            Rectangle bt = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, sy, scroll_bar.Width, Math.Min(height, scroll_bar_t.Height));
            Rectangle bb = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, sy + height - scroll_bar_b.Height, scroll_bar.Width, Math.Min(height, scroll_bar_b.Height));
            Rectangle scroll_back = new Rectangle(ViewRect.X + ViewRect.Width - scroll_bar.Width, ViewRect.Y, scroll_bar.Width, ViewRect.Height);
            // The track spans the full window height in translucent grey, faded by
            // TransitionAlpha.
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, scroll_back, scroll_bar_bkg, new Color(64, 64, 64, 64) * TransitionAlpha);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, b, scroll_bar, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bt, scroll_bar_t, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bb, scroll_bar_b, c);

            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, this.bkg_middle1, background_m1, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_t1, background_t1, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle_b1, background_b1, c);


            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left1, background_left1, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_top1, background_left_top1, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_bottom1, background_left_bottom1, c);

            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_top1, background_top1, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_bottom1, background_bottom1, c);

            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right1, background_right1, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_top1, background_right_top1, c);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_bottom1, background_right_bottom1, c);


            // The title sprite sits 17 px from the middle panel's left edge and is centred
            // vertically in a 42-px band starting 7 px below the panel top.
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Vector2(bkg_middle.X + 7 + 10, bkg_middle.Y + 7 + (int)((42 - (float)title.Height) / 2)), this.title, c);

            int off = 4;
            // Column headers sit 4 px below position1. "score" is right-aligned by its measured
            // width, and a 631×4 line from the one-pixel atlas region is drawn 30 px below.
            ScreenManager.SpriteBatch.DrawString(font_title, "#", position1
                + new Vector2(0, off), c);
            ScreenManager.SpriteBatch.DrawString(font_title, "name",
                position1 + new Vector2(40, off), c);
            ScreenManager.SpriteBatch.DrawString(font_title, "score",
                position1 + new Vector2(zad.X - 20 - font.MeasureString("score").X, off), c);
            ScreenManager.SpriteBatch.DrawString(font_title, "date",
                position1 + new Vector2(zad.X, off), c);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Rectangle((int)position1.X, (int)position1.Y + 30, 631, 4), Pixel, c);
            // The batch is ended before base.Draw, which draws the menu. A new batch then draws
            // the status texts on top of it.
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);

            ScreenManager.SpriteBatch.Begin();

            string str;
            Vector2 pos;
            if (GamerLeadewrbaordState == 0)
            {
                str = "You are not in the list";
                // Centred horizontally; the Y slides in with TransitionAlpha, 5 px above the
                // total-score line.
                pos = new Vector2(SettingsManager.ScreenSize.X / 2f - font.MeasureString(str).X / 2f, 28f * TransitionAlpha - TopTitleYOffset - 0 - 5);
                
            }
            else 
            {
                str = "You are # " + GamerLeadewrbaordState;
                pos = new Vector2(SettingsManager.ScreenSize.X / 2f - font.MeasureString(str).X / 2f, 28f * TransitionAlpha - TopTitleYOffset - 0 - 5);

            }

            if (GamerLeadewrbaordState > -1)
                ScreenManager.SpriteBatch.DrawString(font_title, str, pos, c1);



            if (DrawStripes == true)
            {
               
                // Drawn at the base's title scale, at the right-aligned X computed in Activate.
                spriteBatch.DrawString(menu_title, hiscore, new Vector2(right_shift, 28f * TransitionAlpha - TopTitleYOffset), Color.White, 0.0f, Vector2.Zero, title_font_scale, SpriteEffects.None, 0);

            }

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Every branch clears the loading label and pushes a message screen. -1 asks the player to
        /// try later, 0 asks them to check the connection, and any other code reports that the
        /// server cannot be reached.
        /// </summary>
        public void ErrorMsg(int err)
        {
            if (err == -1)
            {
                LoadingText = "";
                ScreenManager.AddScreen(new MessageScreen("Connection problem", new string[] { "please try again later"}), ControllingPlayer);
            }
            else if (err == 0)
            {
                LoadingText = "";
                ScreenManager.AddScreen(new MessageScreen("Connection problem", new string[] { "please check your internet connection" }), ControllingPlayer);
            }
            else
            {
                LoadingText = "";
                ScreenManager.AddScreen(new MessageScreen("Connection problem", new string[]{"cannot connect to the server"}), ControllingPlayer);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The best scores are requested once, on the first frame where more than 1000 ms have
            // accumulated.
            elapsed_time0 += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_time0 > 1000)
            {
                if (!GotBestScores)
                {
                    Main.Managers.ScoreManager.GetBestScores(this);
                    GotBestScores = true;
                }
            }

            // While a loading label is shown, one dot is added every 500+ ms. At 10 characters
            // ("loading...") it resets to "loading", so it cycles through 0 to 3 dots.
            if (LoadingText.Length > 0)
            {
                this.elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (elapsed_time > 500)
                {
                    if (LoadingText.Length == 10)
                        LoadingText = "loading";
                    else
                        LoadingText += ".";
                    elapsed_time = 0;
                }
            }
            // Resizes the canvas every frame, so the scroll range follows the current row count
            // while the canvas origin stays unchanged.
            Vector2 size = ComputeSize();
            Rectangle r = scrollTracker.CanvasRect;
            r.Width = (int)size.X;
            r.Height = (int)size.Y;
            scrollTracker.CanvasRect = r;


            scrollTracker.Update(gameTime);
            // Passes false for coveredByOtherScreen, so the base does not treat this screen as
            // covered while a message or input screen sits on top.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Width is fixed at 420. Height is one row per player plus one extra row; for example, 10
        /// players give 352. With no collection yet, the height is 0.
        /// </summary>
        private Vector2 ComputeSize()
        {
            if (player_data == null)
                return new Vector2(420, 0);
            else
                return new Vector2(420, player_data.Count * data_size + data_size);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex p;

            // A null player index accepts the back button from any controller.
            if (input.IsNewButtonPress(Buttons.Back, null, out p))
            {
                ExitScreen();
            }

            // The tracker receives input before the menu actions are evaluated, so drags and
            // flicks scroll the list.
            scrollTracker.HandleInput(input);

            if (menuSelect.Evaluate(input, ControllingPlayer, out p))
            {
                if (ScoreManager.TotalScore() > 0)
                    this.ScreenManager.AddScreen(new LeaderboardInput(this), this.ControllingPlayer);

            }
            base.HandleInput(gameTime, input);

            // Up and down only queue ±50 px; Draw applies the scroll on the next frame.
            if (menuUp.Evaluate(input, ControllingPlayer, out p))
                extra_scroll -= 50;
            if (menuDown.Evaluate(input, ControllingPlayer, out p))
                extra_scroll += 50;
        }

        /// <summary>
        /// Exits the screen first, then lets the base class run its own cancel handling.
        /// </summary>
        protected override void OnCancel()
        {
            ExitScreen();
            base.OnCancel();
        }

        #endregion

    }
}
