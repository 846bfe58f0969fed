/*
 * Shows an about panel built from a nine-slice background and two image buttons. One button opens
 * a social page and the other composes a feedback email, both through Android intents. Activate
 * runs once per new instance: it reads shared textures and fonts from ScreenManager, has the base
 * class set up the background rectangles, places the buttons relative to bkg_middle, and records
 * the empty areas around that panel. Draw paints the panel at the transition fade, then lets the
 * base class draw the buttons over it. If an intent cannot be started, a MessageScreen showing the
 * contact address is pushed instead.
 */
using System;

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

using Android.App;
using Android.Content;
using Android.Net;
namespace MyScreens
{
    class AboutScreen : PhoneMenuScreen
    {
        /// <summary>
        /// Visible panel area; the constructor's value is only a default, because Activate replaces
        /// it with bkg_middle after the base activation.
        /// </summary>
        private Rectangle ViewRect;
        Activity activity;
        // background
        Vector2 bkg_pos = Vector2.Zero;
        Vector2 version_pos = new Vector2(180, 154);
        Vector2 company_name_pos = new Vector2(394, 337);
        /// <summary>
        /// Reference origin of the hard-coded layout coordinates: each position subtracts x and y
        /// and adds bkg_middle's corner, so (157 - x, 198 - y) puts the first button 7 px right of
        /// and 104 px below the panel's top-left.
        /// </summary>
        int x = 150;
        int y = 94;

        /// <summary>
        /// Recipient for the feedback email and the address shown by both fallback message screens.
        /// </summary>
        string email_addr = "contact@studio.example";

        /// <summary>
        /// The title is empty, and the base class is told not to draw its own background, to draw
        /// stripes, to keep buttons in place and to hide its exit button; both transitions last
        /// half a second.
        /// </summary>
        public AboutScreen() : base("")
        {
            DrawBackground = false;
            DrawStripes = true;
            MoveButtons = false;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            ViewRect = new Rectangle(40, 30, 720, 420);
            BackText = "back";
            ShowExitButton = false;

        }

        public override void Activate(bool instancePreserved)
        {
            // Setup happens only for a fresh instance; a preserved instance keeps its buttons and
            // rectangles, so running this again would add a second set of each to the lists.
            if (!instancePreserved)
            {
                SetScreenSize();

                activity = ScreenManager.CurrentActivity;

                spriteBatch = ScreenManager.SpriteBatch;
                font = ScreenManager.AboutFont;


                // Sprite-sheet source rectangles: the middle plus eight edge and corner pieces
                // form the nine-slice background drawn in Draw, followed by the button and title
                // decorations.
                background = ScreenManager.MenuTexure.SourceRectangle("set_background_middle");
                background_left = ScreenManager.MenuTexure.SourceRectangle("set_background_left");
                background_left_top = ScreenManager.MenuTexure.SourceRectangle("set_background_left_top");
                background_left_bottom = ScreenManager.MenuTexure.SourceRectangle("set_background_left_bottom");
                background_right = ScreenManager.MenuTexure.SourceRectangle("set_background_right");
                background_right_top = ScreenManager.MenuTexure.SourceRectangle("set_background_right_top");
                background_right_bottom = ScreenManager.MenuTexure.SourceRectangle("set_background_right_bottom");
                background_top = ScreenManager.MenuTexure.SourceRectangle("set_background_top");
                background_bottom = ScreenManager.MenuTexure.SourceRectangle("set_background_bottom");
                button_base = ScreenManager.MenuTexure.SourceRectangle("set_button_base");
                title_base = ScreenManager.MenuTexure.SourceRectangle("set_title_base");
                title = ScreenManager.MenuTexure.SourceRectangle("ab_title");

                Rectangle facebook_selected_s = ScreenManager.MenuTexure.SourceRectangle("facebook_pr");
                Rectangle facebook_s = ScreenManager.MenuTexure.SourceRectangle("facebook");
                Rectangle shed_s = ScreenManager.MenuTexure.SourceRectangle("SettingsbuttonSelectionRed");
                // Called before the buttons are placed, because their positions are computed from
                // bkg_middle.
                SetBkgParams();

                // set the menu
                Vector2 textshift = new Vector2(6, 0);

                // Icon-only button with an empty label; shed_s is passed to both buttons as the
                // third rectangle, and the button starts at Alpha 0 at panel offset (7, 104).
                ImageButton facebook_button = new ImageButton(ScreenManager, "", facebook_s, facebook_selected_s, shed_s);
                facebook_button.Tapped += new EventHandler<EventArgs>(facebook_button_tapped);
                facebook_button.Position = new Vector2(157 - x + bkg_middle.X, 198 - y + bkg_middle.Y);
                facebook_button.FillColor = Color.White;
                facebook_button.Alpha = 0f;
                MenuButtons.Add(facebook_button);

                Rectangle contact_s = ScreenManager.MenuTexure.SourceRectangle("contact");
                Rectangle contact_selected_s = ScreenManager.MenuTexure.SourceRectangle("contact_pr");

                // Sits 70 px below the social button at offset (7, 174) and, unlike that button,
                // draws its label shifted 6 px right by textshift.
                ImageButton contact = new ImageButton(ScreenManager, "", contact_s, contact_selected_s, shed_s);
                contact.Tapped += new EventHandler<EventArgs>(contuct_button_tapped);
                contact.Position = new Vector2(157 - x + bkg_middle.X, 268 - y + bkg_middle.Y);
                contact.FillColor = Color.White;
                contact.TextShift = textshift;
                contact.DrawText = true;
                contact.Alpha = 0f;
                MenuButtons.Add(contact);

                // Base activation runs only after both buttons are in MenuButtons, and ViewRect is
                // taken from bkg_middle after it.
                base.Activate(instancePreserved);
                // The four rectangles added below cover the screen outside the panel. The left and
                // right strips span the height minus 27 px margins at top and bottom, and the top
                // and bottom strips span the panel width plus bo on each side, with the bottom
                // strip starting at the panel's lower edge. Their height is Y - 27 - bo - H - (Y -
                // H) / 2; for a 480 px screen, a 420 px panel and bo = 2 that is 480 - 27 - 2 -
                // 420 - 30 = 1.
                ViewRect = bkg_middle;

                // left
                empty_space_rects.Add(new Rectangle(
                    bo,
                    27 + bo,
                    ViewRect.X - bo * 2,
                    (int)CurrScreenSize.Y - 54 - bo * 2));
                // top
                empty_space_rects.Add(new Rectangle(
                   ViewRect.X - bo,
                    27 + bo,
                    ViewRect.Width + bo * 2,
                     (int)CurrScreenSize.Y - 27 - bo - ViewRect.Height - ((int)CurrScreenSize.Y - ViewRect.Height) / 2
                    ));
                // right
                empty_space_rects.Add(new Rectangle(
                    ViewRect.X + ViewRect.Width + bo,
                    27 + bo,
                    (int)CurrScreenSize.X - ViewRect.X - ViewRect.Width - bo * 2,
                    (int)CurrScreenSize.Y - 54 - bo * 2));
                // bottom
                empty_space_rects.Add(new Rectangle(
                   ViewRect.X - bo,
                   ViewRect.Y + ViewRect.Height,
                    ViewRect.Width + bo * 2,
                     (int)CurrScreenSize.Y - 27 - bo - ViewRect.Height - ((int)CurrScreenSize.Y - ViewRect.Height) / 2));

            }
        }

        void playButton_Tapped(object sender, EventArgs e)
        {
            OnCancel();
        }

        /// <summary>
        /// Builds an ACTION_SEND intent with the address as a one-item recipient array, a fixed
        /// subject and the message/rfc822 type, which limits the candidates to email clients, and
        /// starts it from the game's Android activity. Any exception, such as having no matching
        /// app, pushes a MessageScreen showing the address instead.
        /// </summary>
        void contuct_button_tapped(object sender, EventArgs e)
        {
            try
            {
                Intent emailIntent = new Intent(Android.Content.Intent.ActionSend);
                emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new string[]{
                email_addr});
                emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, "Tower Invaders Android feedback");
                emailIntent.SetType("message/rfc822");
                ((Android.Content.Context)Microsoft.Xna.Framework.Game.Activity).StartActivity(emailIntent);
            }
            catch
            {
                ScreenManager.AddScreen(new MessageScreen("Cannot open an email application",
                                     new string[] { "please contact us at", email_addr}),
                                     ControllingPlayer);
            }


        }

        /// <summary>
        /// Opens the social page with an ACTION_VIEW intent on a parsed URI; on any exception the
        /// same contact-address message is pushed over this screen.
        /// </summary>
        void facebook_button_tapped(object sender, EventArgs e)
        {
            try
            {
                Android.Net.Uri url = Android.Net.Uri.Parse("http://social.example/TowerInvaders");
                Intent intent = new Intent(Intent.ActionView, url);
                ((Android.Content.Context)Microsoft.Xna.Framework.Game.Activity).StartActivity(intent); 
            }
            catch (Exception)
            {
                ScreenManager.AddScreen(new MessageScreen("Cannot open webpage",
                                     new string[] { "please contact us at",email_addr }),
                                     ControllingPlayer);
            }
        
        }

        void twitter_button_tapped(object sender, EventArgs e) { }

        /// <summary>
        /// Passes false for coveredByOtherScreen, so the screen-manager base does not start
        /// transitioning this screen off while a MessageScreen from a failed intent sits on top of
        /// it.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
		{
            // TransitionAlpha runs from 0 to 1 over the fade; it is scaled to a byte and put in
            // all four channels, giving a premultiplied fade, so 0.5 gives (127, 127, 127, 127).
            int alpha = (int)(255 * TransitionAlpha);
            Color color = new Color(alpha, alpha, alpha, alpha);

            spriteBatch.Begin();

            // Nine-slice background: the middle first, then the left column, the top and bottom
            // edges, and the right column, with each source piece stretched into its destination
            // rectangle.
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_middle, background, color);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left, background_left, color);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_top, background_left_top, color);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_left_bottom, background_left_bottom, color);

            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_top, background_top, color);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_bottom, background_bottom, color);

            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right, background_right, color);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_top, background_right_top, color);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, bkg_right_bottom, background_right_bottom, color);

            // Decorations at panel offsets: a button_base at (7, 7) behind the title, title_base
            // at (14, 41), the title at (20, 11), and a second button_base at (7, 103), one pixel
            // above the social button.
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Vector2(157 - x + bkg_middle.X, 101 - y + bkg_middle.Y), button_base, color);
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Vector2(164 - x + bkg_middle.X, 135 - y + bkg_middle.Y), title_base, color);
 
            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Vector2(170 - x + bkg_middle.X, 105 - y + bkg_middle.Y), title, color);

            ScreenManager.SpriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Vector2(157 - x + bkg_middle.X, 197 - y + bkg_middle.Y), button_base, color);

            spriteBatch.End();
            // Base drawing comes after End so the buttons appear over the panel.
            base.Draw(gameTime);
		}

        /// <summary>
        /// ExitScreen starts this screen's transition off before the base cancel logic runs.
        /// </summary>
        protected override void OnCancel()
        {
            ExitScreen();
            base.OnCancel();
        }
    }
}
