/*
 * Builds a menu screen that centres a list of buttons, slides them in from the left, and draws a
 * background, optional stars, top and bottom strips, a title and a bar of controller hints.
 * Activate fixes the screen size and places every button whose Position is still zero. It also
 * appends the optional exit button, records each button's resting X in TransitionX1 and parks the
 * button off-screen to the left. Update eases each button toward that X (or toward TransitionX2
 * when ButtonMotionDirection is 1) and fades PauseAlpha. HandleInput moves the active index with
 * wrap-around and calls virtual hooks for select, Y and cancel; Draw marks the active button and
 * renders everything in two sprite batches. The buttons already in menuButtons and the protected
 * flags set before Activate decide the layout.
 */
using System;
using System.Collections.Generic;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Effects;

namespace GameStateManagementSample
{
    internal class PhoneMenuScreen : GameScreen
    {
        /// <summary>
        /// Layout defaults tuned for a 480-pixel-high screen; Activate scales StartY and ButtonsGap
        /// up for taller screens.
        /// </summary>
        protected float StartY = 150;
        protected float ButtonsGap = 4;
        protected int ButtonWidth = 800;
        /// <summary>
        /// Fraction of the remaining distance a button covers per update while sliding, so 0.1
        /// moves it a tenth of the way each frame.
        /// </summary>
        protected float ButtonsSpeed = 0.1f;
        protected int TopTitleYOffset = 22;

        private TimeSpan ElapsedTime = TimeSpan.Zero;
        protected ContentManager content;
        protected SpriteBatch spriteBatch;

        private StarManager2 StarManager;

        /// <summary>
        /// Source rectangles inside the shared menu atlases, looked up by name in Activate; they
        /// are empty until the matching Draw flag is on.
        /// </summary>
        protected Rectangle button_stripe =new Rectangle();
        protected Rectangle backgroundTexture = new Rectangle();
        protected Rectangle[] menu_strips;
        protected Rectangle menu_vert_strips;

        private string menuTitle;
        
        protected SpriteFont font;
        protected SpriteFont menu_title;
        protected SpriteFont menu_title_numbers;
        protected SpriteFont menu_button;

        /// <summary>
        /// Per-button X targets: TransitionX1 holds each button's resting X for the slide-in,
        /// TransitionX2 the exit targets for the slide to the right, and ButtonsPosX each button's
        /// list index as a float.
        /// </summary>
        protected float[] TransitionX1;
        protected float[] TransitionX2;
        protected float[] ButtonsPosX;

        protected bool DrawVerticalStripes;
        protected bool DrawButtonStripes;
        protected bool DrawBackground = true;
        protected bool DrawStripes = true;
        protected bool MoveButtons = true;
        protected bool ShowActiveButton = true;
        protected bool ActivateSM = true;

        protected Vector2 CurrScreenSize;
        protected Rectangle FullScreen;

        private int active_button;
        protected int ButtonMotionDirection = 0; // 0 - right to center, 1 - from center to left
        protected int ButtonsNum = 0;

        protected int RowsNum = 0;

        /// <summary>
        /// Draw order, navigation order and the arrays above all use this list's indices.
        /// </summary>
        protected List<Button> menuButtons = new List<Button>();
        protected IList<Button> MenuButtons { get { return menuButtons; } }

        private int FrameRate = 0;
        private int FrameCounter = 0;
 
        protected float VertStripeAlpha = 1f;

        /// <summary>
        /// Rises toward 1 while another screen covers this one and falls back to 0 otherwise, in
        /// steps of 1/32 per update.
        /// </summary>
        protected float PauseAlpha = 0f;
        private float XLim;

        private Color VertStripeColor;
        
        protected bool ShowExitButton = true;
        protected string exit_bt_title = "back";
        protected ImageButton exit_button;

        protected Rectangle background = new Rectangle();
        protected Rectangle background_left;
        protected Rectangle background_left_top;
        protected Rectangle background_left_bottom;
        protected Rectangle background_right;
        protected Rectangle background_right_top;
        protected Rectangle background_right_bottom;
        protected Rectangle background_top;
        protected Rectangle background_bottom;
        protected Rectangle button_base = new Rectangle();
        protected Rectangle title_base = new Rectangle();
        protected Rectangle title = new Rectangle();
        protected Rectangle bkg_left;
        protected Rectangle bkg_left_top;
        protected Rectangle bkg_left_bottom;
        protected Rectangle bkg_right;
        protected Rectangle bkg_right_top;
        protected Rectangle bkg_right_bottom;
        protected Rectangle bkg_top;
        protected Rectangle bkg_bottom;
        protected Rectangle bkg_middle;

        protected List<Rectangle> empty_space_rects = new List<Rectangle>();

        /// <summary>
        /// Drawing flags; Activate only loads the atlas regions for the flags that are on when it
        /// runs.
        /// </summary>
        protected int bo = 10;
        protected float title_font_scale = 1;

        /// <summary>
        /// Each action lists the gamepad buttons and keys that trigger it.
        /// </summary>
        protected InputAction menuUp;
        protected InputAction menuDown;
        protected InputAction menuSelect;
        protected InputAction menuSelectPressed;
        protected InputAction menuCancel;
        protected InputAction menuYButton;

        private int counter;

        private Rectangle DPad;
        private Rectangle ButtonA;
        private Rectangle ButtonB;
        private Rectangle ButtonY;

        private float DPadScale;
        private float ButtonScale;

        private int DPADTYPE = 2;
        protected string DPadText = "navigate";
        protected string SelectText = "select";
        protected string YButton = "";
        protected string BackText = "exit";
        /// <summary>
        /// Only records the title and creates the input actions; positions, textures and fonts need
        /// ScreenManager and are set in Activate.
        /// </summary>
        public PhoneMenuScreen(string title)
        {
            menuTitle = title;
            menu_strips = new Rectangle[2];

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            // The last argument of each action makes it react to a fresh press; menuSelectPressed
            // passes false so it stays true while the key is held.
            menuUp = new InputAction(
                new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp },
                new Keys[] { Keys.Up },
                true);
           
            menuDown = new InputAction(
                new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown },
                new Keys[] { Keys.Down },
                true);

            menuSelect = new InputAction(
                new Buttons[] { Buttons.A, Buttons.Start },
                new Keys[] { Keys.Enter, Keys.Space },
               true);

            menuSelectPressed = new InputAction(
                new Buttons[] { Buttons.A, Buttons.Start },
                new Keys[] { Keys.Enter, Keys.Space },
               false);

            menuCancel = new InputAction(
                new Buttons[] { Buttons.B, Buttons.Back },
                new Keys[] { Keys.Escape },
               true);

            menuYButton = new InputAction(
               new Buttons[] { Buttons.Y  },
               new Keys[] { Keys.D },
              true);
        }
        public override void Activate(bool instancePreserved)
        {
            // Must run first: it sets CurrScreenSize, FullScreen and spriteBatch, and the layout
            // below depends on them.
            SetScreenSize();

            // sizeCoef is 0 at 480 pixels high and 1 at 800, so an 800-high screen gives a gap of
            // 4 + 10 = 14 and a first row at 150 + 180 = 330.
            float sizeCoef = (CurrScreenSize.Y - 480) / 320;
            ButtonsGap = (ButtonsGap + sizeCoef*10);
            float currY = (StartY + sizeCoef*180);

            // With a fixed row count the block is centred vertically instead: 3 rows of height 80
            // with gap 4 on a 480 screen start at (480 - 240 - 8) / 2 = 116. This reads
            // menuButtons[0], so RowsNum needs at least one button.
            if (RowsNum != 0)
                currY = (CurrScreenSize.Y - RowsNum * menuButtons[0].Size.Y - (RowsNum - 1) * ButtonsGap) / 2;

            float CenterX = CurrScreenSize.X / 2;
           
            // preparing exit button
            if (ShowExitButton)
            {
                Rectangle ba = ScreenManager.MenuTexure.SourceRectangle("menu_strip_bot");
                Rectangle bap = ScreenManager.MenuTexure.SourceRectangle("menu_strip_bot_pr");
                exit_button = new ImageButton(ScreenManager, exit_bt_title, ba, bap);
                exit_button.Tapped += ExitButtonTapped;
                exit_button.FillColor = Color.White;
                exit_button.Alpha = 1;
                exit_button.Position = new Vector2(0, (int)(FullScreen.Height - (27 * TransitionAlpha)) - this.menu_strips[1].Height + 20);
                exit_button.DrawText = true;
                exit_button.SetSize(FullScreen.Width, ba.Height);
                exit_button.font = ScreenManager.MainMenuTopTitle;
                exit_button.ButtonShiftPressed = new Vector2(0, 0);
                exit_button.TextShift = new Vector2(0, 4);
                exit_button.IsExitButton = true;
                menuButtons.Add(exit_button);
            }

            if (MoveButtons)
            {          
                // Buttons with a preset Position keep it, while the others stack downward from
                // currY, each centred on the screen's mid-line.
                for (int j = 0; j < MenuButtons.Count; j++)
                {
                    Button mb = MenuButtons[j];

                    if (mb == exit_button)
                        continue;

                    if (mb.Position == Vector2.Zero)
                    {
                        // A button flagged AsPreviousRow shares the row of the button before it,
                        // so currY steps back one row and the pair is centred together, the second
                        // button placed just right of the first.
                        if (mb.AsPreviousRow)
                        {

                            Button PrevRowButton = MenuButtons[j - 1];
                            currY -= (PrevRowButton.Size.Y + ButtonsGap);
                            PrevRowButton.Position = new Vector2(CenterX - (PrevRowButton.Size.X + mb.Size.X) / 2, currY);                 
                            mb.Position = new Vector2(PrevRowButton.Position.X + PrevRowButton.Size.X, currY);                           
                            
                            currY += mb.Size.Y + ButtonsGap;
                        }
                        else
                        {
                            mb.Position = new Vector2(CenterX - mb.Size.X / 2, currY);
                            currY += mb.Size.Y + ButtonsGap;
                        }
                    }

                    XLim = (CurrScreenSize.X - (CenterX - mb.Size.X / 2)) / 4 + CenterX - mb.Size.X / 2;
                }

                // Each button starts further left than the one before it: with ButtonWidth 800 the
                // first sits at -800 and the second at -1600, so they arrive in a staggered
                // cascade.
                TransitionX1 = new float[menuButtons.Count];
                ButtonsPosX = new float[menuButtons.Count];
                int ButtonsLeft = 1;

                for (int i = 0; i < menuButtons.Count; i++)
                {
                    ButtonsPosX[i] = ButtonsLeft - 1; 
                    TransitionX1[i] = menuButtons[i].Position.X;
                    menuButtons[i].PX = -ButtonWidth * ButtonsLeft;
                    ButtonsLeft++;
                }
            }

            // The count includes the exit button when it is shown, so gamepad navigation can reach
            // it.
            ButtonsNum = MenuButtons.Count;

            // The content manager is created once and reused if the screen is activated again.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            if (DrawBackground)
                backgroundTexture = ScreenManager.MenuTexure1.SourceRectangle("MainBackground");

            if (DrawStripes)
            {
                this.menu_strips[0] = ScreenManager.MenuTexure.SourceRectangle("menu_strip_top");
                this.menu_strips[1] = ScreenManager.MenuTexure.SourceRectangle("menu_strip_bot");
            }

            if (DrawVerticalStripes)
            {
                menu_vert_strips = ScreenManager.MenuTexure.SourceRectangle("Stripe");
                VertStripeColor = Color.White*VertStripeAlpha;
            }

            if (DrawButtonStripes)
                button_stripe = ScreenManager.MenuTexure.SourceRectangle("ButtonStripe");

            ButtonA = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
            ButtonB = ScreenManager.MenuTexure1.SourceRectangle("OUYA_A");
            ButtonY = ScreenManager.MenuTexure1.SourceRectangle("OUYA_Y");

            // Hint icons are scaled to the height of the top strip image, so they fit inside the
            // bottom strip.
            DPadScale = (float)(menu_strips[0].Height) / DPad.Height;
            ButtonScale = (float)(menu_strips[0].Height - 2) / ButtonA.Height;
         
            menu_title = this.ScreenManager.MainMenuTopTitle;
            menu_title_numbers = this.ScreenManager.MainMenuTopTitle;
            menu_button = this.ScreenManager.MainMenuBottomButtons;
 
            // When ActivateSM is false StarManager stays null, and Update and Draw skip it.
            if (ActivateSM)
            {
                StarManager = new Effects.StarManager2(ScreenManager.MenuTexure, CurrScreenSize);
                StarManager.GenerateStars();
            }
            else
                StarManager = null;

            base.Activate(instancePreserved);
        }
        /// <summary>
        /// Tapping the exit button does the same as the cancel input.
        /// </summary>
        private void ExitButtonTapped(object sender, EventArgs e)
        {
            OnCancel();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // At 1/32 per update the pause fade takes 32 updates to go fully in or out.
            if (coveredByOtherScreen)
                this.PauseAlpha = Math.Min(this.PauseAlpha + 1f / 32, 1);
            else
                this.PauseAlpha = Math.Max(this.PauseAlpha - 1f / 32, 0);


            // Once per second the frame counter is copied into FrameRate and reset; the leftover
            // time is carried over, not dropped.
            this.ElapsedTime += gameTime.ElapsedGameTime;
            if (this.ElapsedTime > TimeSpan.FromSeconds(1))
            {
                this.ElapsedTime -= TimeSpan.FromSeconds(1);
                this.FrameRate = this.FrameCounter;
                this.FrameCounter = 0;
            }

            // tbNum counts only the buttons that are not the exit button, so it matches the array
            // indices only while the exit button comes after them in the list.
            int tbNum = 0;

            foreach (Button b in this.menuButtons)
            {
                if (b == exit_button)
                    continue;
                b.Alpha = this.TransitionAlpha;

                // Before Activate builds the arrays, buttons only get their alpha.
                if (TransitionX1 == null || TransitionX1.Length == 0)
                    continue;

                if (this.ButtonMotionDirection == 0) 
                {                 
                    
                        // The extra 20 keeps the step at least 2 pixels near the end, so the
                        // button reaches its target instead of slowing forever. With target 240
                        // and X -800 the step is 106; at X 239 it is 2.1, which overshoots, so X
                        // snaps to 240.
                        float shp = Math.Max((TransitionX1[tbNum] - b.Position.X + 20) * ButtonsSpeed, 0);
                                           

                        if (b.Position.X + shp >= TransitionX1[tbNum])
                            b.PX = TransitionX1[tbNum];
                        else
                            b.PX = b.Position.X + shp;
                    
                   
                }
                else
                {
                    // Moving to the right, a button only moves once it has been given a positive
                    // target, and it covers the ButtonsSpeed fraction of the remaining gap each
                    // update.
                    if (TransitionX2[tbNum] > 0)
                        b.PX = b.Position.X + (TransitionX2[tbNum] - b.Position.X) * ButtonsSpeed;
                }
                tbNum++;
            }

            // While the last button has no exit target, this scans from the end and gives at most
            // one button per update a target off the right edge. A button gets its target once the
            // button before it (or the first of its row pair) lies more than half a width to its
            // right, which chains the buttons off one after another.
            if (this.TransitionX2 != null)
            {
                if (this.TransitionX2[this.menuButtons.Count - 1] == 0)
                {
                    for (int i = this.menuButtons.Count - 1; i > 0; i--)
                    {

                        if (MenuButtons[i - 1] == exit_button)
                            continue;

                        if (!MenuButtons[i - 1].AsPreviousRow)
                        {
                            if (this.menuButtons[i - 1].Position.X > this.menuButtons[i].Position.X + this.menuButtons[i - 1].Size.X / 2 && this.ButtonMotionDirection == 1)
                            {
                                // The target is the screen width plus (Count - i) button widths.
                                // With 4 buttons, i = 2, width 300 and screen width 800 that is
                                // 800 + 2 * 300 = 1400, so earlier buttons travel further.
                                this.TransitionX2[i] = CurrScreenSize.X + ((float)(this.menuButtons.Count - ButtonsPosX[i] + 1.0f - 1)) * this.menuButtons[i].Size.X;

                                if ((i + 1) < menuButtons.Count)
                                {
                                    // A row partner gets a target one button width further right,
                                    // so the pair leaves side by side.
                                    if (this.menuButtons[i + 1].AsPreviousRow)
                                    {
                                        this.TransitionX2[i + 1] = this.TransitionX2[i] + this.menuButtons[i].Size.X;
                                    }
                                }
                                break;
                            }
                        }
                        else
                        {
                            if (this.menuButtons[i - 2].Position.X > this.menuButtons[i].Position.X + this.menuButtons[i - 2].Size.X / 2 && this.ButtonMotionDirection == 1)
                            {
                                this.TransitionX2[i] = CurrScreenSize.X + ((float)(this.menuButtons.Count - ButtonsPosX[i] + 1.0f - 1)) * this.menuButtons[i].Size.X;
                                break;
                            }
                        }
                    }
                }
            }

            if (ShowExitButton)
            {
                // The exit button rises with the transition: at alpha 0 it sits at the screen
                // bottom, at alpha 1 it is 27 pixels higher.
                exit_button.PX = 0;
                exit_button.PY = FullScreen.Height - (27 * TransitionAlpha);                 
            }

            if (StarManager != null)
                StarManager.Update(gameTime);

            // The base class is always told the screen is not covered; being covered only fades
            // PauseAlpha here.
            coveredByOtherScreen = false;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        /// <summary>
        /// Base cancel behaviour only plays the exit sound; overrides add the navigation.
        /// </summary>
        protected virtual void OnCancel()
        {
            Main.Managers.MusicManager.PlaySoundEffect("MenuExit");
        }
       
        /// <summary>
        /// Does nothing when no button is active; otherwise marks the active button pressed and
        /// raises its tap, as a touch would.
        /// </summary>
        protected virtual void OnGamepadSelect()
        {
            if (ActiveButton == -1)
                return;

            menuButtons[ActiveButton].IsPressed = true;
            menuButtons[ActiveButton].OnTapped();
           
        }

        protected virtual void OnGamepadYButton()
        {

        }
        /// <summary>
        /// The change sound plays only when the index really changes. Setting -1 clears the
        /// selection without a sound and is the value the wrap-around checks in HandleInput test
        /// for.
        /// </summary>
        protected int ActiveButton
        {
            set
            {
                if (value == -1)
                {
                    active_button = value;
                    return;
                }

                if (value != active_button)
                {
                    Main.Managers.MusicManager.PlaySoundEffect("MenuButtonChange");
                    active_button = value;
                }
            }
            get
            {
                return this.active_button;
            }
        }
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex player;

            if (menuCancel != null && menuCancel.Evaluate(input, ControllingPlayer, out player))
                OnCancel();

            if (ButtonsNum > 0)
            {
                // Up and down wrap at the ends: with 3 buttons, up from 0 gives -1 and then 2, and
                // down from 2 gives 3 and then 0.
                if (this.menuUp.Evaluate(input, ControllingPlayer, out player))
                {
                    ActiveButton -= 1;
                    if (ActiveButton < 0)
                        ActiveButton = ButtonsNum - 1;

                    counter--;
                }

                if (this.menuDown.Evaluate(input, ControllingPlayer, out player))
                {
                    ActiveButton += 1;
                    if (ActiveButton == ButtonsNum)
                        ActiveButton = 0;
                    counter++;
                }
            

                
            }
           
            // Select takes priority: when both fire in the same frame, the Y action is not
            // checked.
            if (menuSelect.Evaluate(input, ControllingPlayer, out player))
            {
                OnGamepadSelect();
            }
            else if (menuYButton.Evaluate(input, ControllingPlayer, out player))
                OnGamepadYButton();
             

            // Pressed states are cleared every frame after the select handling, then set again on
            // the active button only while select is held, so the button looks pressed exactly as
            // long as the key is down.
            foreach (Button b in menuButtons)
            {
                b.IsPressed = false;
            }

            if (menuSelectPressed.Evaluate(input, ControllingPlayer, out player))
                if (ActiveButton > -1 && menuButtons.Count > 0)
                    menuButtons[ActiveButton].IsPressed = true;

            base.HandleInput(gameTime, input);
        }
        public override void Draw(GameTime gameTime)
        {
            // Background and stars use additive blending, so scaling the tint by TransitionAlpha
            // fades them up from black.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            if (DrawBackground)
            {
                spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, FullScreen, backgroundTexture, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
                if (StarManager != null)
                    StarManager.Draw(spriteBatch, TransitionAlpha);
               
            }

           

            spriteBatch.End();
            // Strips, text, hints and buttons are drawn in a second batch with non-premultiplied
            // alpha blending.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (DrawVerticalStripes)
            {
                // During a transition, alternate stripe columns slide in from opposite edges. At
                // alpha 0.5 on a 480-high screen, even columns start at y 240 and odd ones at
                // -240; both reach 0 at alpha 1, where a single full-screen draw replaces them.
                if (TransitionAlpha == 1)
                    spriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Rectangle(FullScreen.X, FullScreen.Y, FullScreen.Width, FullScreen.Height), menu_vert_strips, VertStripeColor);
                else
                {
                    for (int i = 0; i < FullScreen.Width; i += this.menu_vert_strips.Width * 2)
                        this.spriteBatch.Draw(this.ScreenManager.MenuTexure.Texture, new Rectangle(i, (int)(FullScreen.Height - FullScreen.Height * TransitionAlpha), this.menu_vert_strips.Width, FullScreen.Height), this.menu_vert_strips, VertStripeColor);
                    for (int i = this.menu_vert_strips.Width; i < FullScreen.Width; i += this.menu_vert_strips.Width * 2)
                        this.spriteBatch.Draw(this.ScreenManager.MenuTexure.Texture, new Rectangle(i, (int)(FullScreen.Height * TransitionAlpha - FullScreen.Height), this.menu_vert_strips.Width, FullScreen.Height), this.menu_vert_strips, VertStripeColor);
                }

            }

            if (DrawStripes)
            {
                // The top strip moves from y -20 at alpha 0 to y 7 at alpha 1.
                spriteBatch.Draw(this.ScreenManager.MenuTexure.Texture, new Rectangle(0, (int)(27 * TransitionAlpha - 20), FullScreen.Width, this.menu_strips[0].Height), this.menu_strips[0], Color.White);
                
                if (!ShowExitButton)
                    spriteBatch.Draw(this.ScreenManager.MenuTexure.Texture, new Rectangle(0, (int)(FullScreen.Height - (27 * TransitionAlpha)) - this.menu_strips[1].Height + 20, FullScreen.Width, this.menu_strips[1].Height), this.menu_strips[1], Color.White);

                spriteBatch.DrawString(this.menu_title, menuTitle, new Vector2(10, (28 * TransitionAlpha - TopTitleYOffset)), Color.White, 0, Vector2.Zero, title_font_scale, SpriteEffects.None, 0f);

                Vector2 textSizeSelect = menu_button.MeasureString(SelectText);
                Vector2 textSizeExit = menu_button.MeasureString(BackText);
                Vector2 textSizeY = menu_button.MeasureString(YButton);

                float gap1 = 10f;
                float gap2 = 20f;

                // Each hint block is an icon, gap1, its text and a trailing gap2, with the text
                // drawn at the right end of its block. With a 40-pixel icon, select text 60 wide
                // and exit text 40 wide, the blocks are 130 and 90 wide, 220 in total.
                float ba1Width = ButtonA.Width * ButtonScale + gap1 + textSizeSelect.X + gap2;
                float sw1 = textSizeSelect.X + gap2;
                float baX1 = 0;
                float yw1 = 0;
                if (YButton != "")
                {
                    baX1 = ButtonY.Width * ButtonScale + gap1 + textSizeY.X + gap2;
                    yw1 = textSizeY.X + gap2;

                }
                float ba2Width = ButtonB.Width * ButtonScale + gap1 + textSizeExit.X;
                float sw2 = textSizeExit.X;




                // Without a cancel action only the select block counts toward the width; the Y
                // block is included only when YButton has text.
                float totalWidth;
                if (menuCancel != null)
                {
                    totalWidth = ba1Width + ba2Width;
                    if (YButton != "")
                        totalWidth += baX1;
                }
                else
                    totalWidth = ba1Width;

                
                // The hint bar is centred and rounded to whole pixels: 220 wide on an 800-wide
                // screen starts at X 290, with the select text at 340 and the back icon at 290 +
                // 220 - 90 = 420.
                float X = (float)Math.Round((FullScreen.Width - totalWidth) / 2);
                float Y = (float)Math.Round(FullScreen.Height - (27 * TransitionAlpha));



                spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(X, Y), ButtonA, Color.White, 0, Vector2.Zero, ButtonScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(menu_button, SelectText, new Vector2(X + ba1Width - sw1, Y), Color.White);

                if (YButton != "")
                {

                    spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(X + ba1Width, Y), ButtonY, Color.White, 0, Vector2.Zero, ButtonScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(menu_button, YButton, new Vector2(X + ba1Width + baX1 - yw1, Y), Color.White);
                }


                if (menuCancel != null)
                {
                    // The back hint is anchored to the right end of the bar, and its text ends
                    // exactly at X + totalWidth.
                    spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(X + totalWidth - ba2Width, Y), ButtonB, Color.White, 0, Vector2.Zero, ButtonScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(menu_button, BackText, new Vector2(X + totalWidth - sw2, Y), Color.White);
                }

            }

            // All buttons are reset and only the one at ActiveButton is flagged, so a stale
            // highlight never stays when the index changes or ShowActiveButton is off.
            foreach (Button mb in menuButtons)
                mb.IsActive = false;
            
               
            for (int i = 0; i < menuButtons.Count; i++)
            {
                if (DrawButtonStripes)
                {
                    // The button stripe takes its Y from the button's border but spans the full
                    // screen width at the stripe image's own height.
                    Rectangle br = menuButtons[i].BorderPos;
                    br.X = 0;
                    br.Width = this.FullScreen.Width;
                    br.Height = this.button_stripe.Height;
                    spriteBatch.Draw(this.ScreenManager.MenuTexure.Texture, br, this.button_stripe, Color.White * TransitionAlpha);
                }
                if (ShowActiveButton && ActiveButton == i)
                    menuButtons[i].IsActive = true;

                menuButtons[i].Draw(this);
            }
            
            spriteBatch.End();
           
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// Refreshes the size-dependent state from the current settings; every later layout uses
        /// these values.
        /// </summary>
        protected void SetScreenSize()
        {
            CurrScreenSize = Main.Managers.SettingsManager.ScreenSize;
            spriteBatch = ScreenManager.SpriteBatch;
            font = ScreenManager.Font;

            FullScreen = new Rectangle(0, 0, (int)CurrScreenSize.X, (int)CurrScreenSize.Y);
        }
        /// <summary>
        /// Splits the screen into a centred background rectangle and eight surrounding tiles. On
        /// 800x480 with a 400x240 background: middle (200,120,400,240), left_top (0,0,200,120),
        /// right_top (600,0,200,120), and bottom tiles starting at y 360.
        /// </summary>
        protected void SetBkgParams()
        {
            this.bkg_middle = new Rectangle(((int)CurrScreenSize.X - background.Width) / 2, ((int)CurrScreenSize.Y - background.Height) / 2, background.Width, background.Height);

            this.bkg_left_top = new Rectangle(0, 0, this.bkg_middle.X, this.bkg_middle.Y);
            this.bkg_left = new Rectangle(0, this.bkg_middle.Y, this.bkg_middle.X, this.bkg_middle.Height);
            // Bottom and right tiles take the screen size minus the tiles before them, so any odd
            // pixel left by the halving goes to them: an 801-wide screen gives right tiles 201
            // wide.
            this.bkg_left_bottom = new Rectangle(0, this.bkg_left_top.Height + this.bkg_left.Height, this.bkg_middle.X, (int)CurrScreenSize.Y - this.bkg_left_top.Height - this.bkg_left.Height);

            this.bkg_top = new Rectangle(this.bkg_left.Width, 0, this.bkg_middle.Width, this.bkg_middle.Y);
            this.bkg_bottom = new Rectangle(this.bkg_left.Width, this.bkg_top.Height + this.bkg_middle.Height, this.bkg_middle.Width, (int)CurrScreenSize.Y - this.bkg_top.Height - this.bkg_middle.Height);

            this.bkg_right_top = new Rectangle(this.bkg_left.Width + this.bkg_top.Width, 0, (int)CurrScreenSize.X - this.bkg_left.Width - this.bkg_top.Width, this.bkg_middle.Y);
            this.bkg_right = new Rectangle(this.bkg_left.Width + this.bkg_top.Width, this.bkg_middle.Y, (int)CurrScreenSize.X - this.bkg_left.Width - this.bkg_top.Width, this.bkg_middle.Height);
            this.bkg_right_bottom = new Rectangle(this.bkg_left_top.Width + this.bkg_top.Width, this.bkg_right_top.Height + this.bkg_right.Height, (int)CurrScreenSize.X - this.bkg_left_top.Width - this.bkg_top.Width, (int)CurrScreenSize.Y - this.bkg_right.Height - this.bkg_right_top.Height);
        }

    }
}
