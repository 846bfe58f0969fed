/*
 * Builds and runs the bottom row of attack buttons and the top status readouts of the game screen.
 * AddButtons, usually reached through AddButtonToList and then InitButtons, creates a fixed set of
 * eight buttons, locks any type not in the given list, and records which buttons the gamepad
 * cursor may visit. Update recomputes each button's Active flag from its cost or from the team's
 * money. HandleTap and HandleGamePad change the selection from touch or from D-pad and arrow-key
 * input, and Draw renders the panels, the cursor highlight and the buttons. Save writes the
 * unlocked attack types back as XML elements that AddButtonToList can read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using GameStateManagementSample;
using System.Xml;
using SpriteSheetRuntime;

namespace Main.Managers
{
    class ButtonManager
    {
        /// <summary>
        /// Number font built from the TowerInfo sprite-sheet entry; it is handed to every button
        /// created in AddBooleanImageGameButton.
        /// </summary>
        FontNumbers Font1;
        /// <summary>
        /// Number font built from the panel1 entry, used for the top readouts and for the text
        /// measurements in UpdateTextPoses.
        /// </summary>
        FontNumbers font1;
        MoneyManager money_manager;

        /// <summary>
        /// Source rectangles of the readout icons: Score comes from the Time18 entry and is drawn
        /// as the left readout, Energy as the middle one and Level as the right one. Times is the
        /// cost icon of the left button group, Energy1 that of the right group, and EnergyLocked
        /// the locked cost icon of both groups.
        /// </summary>
        Rectangle Score;
        Rectangle Level;
        Rectangle Energy;
        Rectangle Energy1;
        Rectangle Times;
        Rectangle EnergyLocked;

        Rectangle PanelTop;
        Rectangle PanelBottom;

        /// <summary>
        /// Recovery timer limit given to the VirusAttack, FreezeAttack and AsteroidAttack buttons;
        /// NuclearAttack gets three times this value (30000).
        /// </summary>
        public static int TimerRecharge = 10 * 1000;

        /// <summary>
        /// Costs of the right-hand attack buttons; Update enables such a button only while team
        /// money is strictly greater than its cost.
        /// </summary>
        public static int AsteroidAttackCost = 200;
        public static int FreezeAttackCost = 300;
        public static int VirusAttackCost = 400;   
        public static int NuclearAttackCost = 500;

        public static int GravityAttackCost = 200;
        public static int BlackHoleAttackCost = 400;

        /// <summary>
        /// Screen-space destinations of the two panels, set by AddButtons; PanelBottomDest is also
        /// the hit area tested by IsInsidePanel.
        /// </summary>
        public Rectangle PanelTopDest;
        public Rectangle PanelBottomDest;

        /// <summary>
        /// All buttons in creation order; indexes stored in avalable_buttons and ActiveButtonIndex,
        /// and those passed to GetButton(int), refer to this list.
        /// </summary>
        private List<BooleanImageGameButton> buttons = new List<BooleanImageGameButton>();
        /// <summary>
        /// Top-left corners of the left, middle and right readout icons; the matching fields ending
        /// in 1 hold where each readout's text starts. UpdateTextPoses sets both sets.
        /// </summary>
        Vector2 text_pos_left;
        Vector2 text_pos_middle;
        Vector2 text_pos_right;

        ContentManager content;
        SpriteSheet sprite_sheet;
        Vector2 ScreenSize;

        /// <summary>
        /// D-pad and arrow-key actions read by HandleGamePad: left and right move the cursor, up
        /// and down change CurrentSpeed.
        /// </summary>
        protected InputAction menu_left;
        protected InputAction menu_right;
        protected InputAction menu_up;
        protected InputAction menu_down;

        /// <summary>
        /// Gap between the button row and the bottom edge of the screen. BottomPanelAdition is
        /// computed once, at type initialisation, from this value (10 + 10 = 20), so changing
        /// ButtonYShift later does not change the panel height.
        /// </summary>
        public static int ButtonYShift = 10;
        public static int BottomPanelAdition = 10 + ButtonYShift;

        /// <summary>
        /// Returns the type of the first button whose Value is set, or None. As a side effect it
        /// stores that button's position in ActiveButtonIndex, or -1, and
        /// StartWaitTimerForActiveButton relies on this.
        /// </summary>
        public BooleanImageGameButtonType ActiveButton
        {
            get
            {
                for(int i = 0; i < buttons.Count; ++i)
                    if(buttons[i].Value)
                    {
                        ActiveButtonIndex = i;
                        return buttons[i].Type;
                    }
                ActiveButtonIndex = -1;
                return BooleanImageGameButtonType.None;    
            }
        }

        /// <summary>
        /// Linear search by type; returns the first match, or null when no button of that type was
        /// created.
        /// </summary>
        public BooleanImageGameButton GetButton(BooleanImageGameButtonType button_type)
        {
            for(int i = 0; i < buttons.Count; ++i)
                if(buttons[i].Type == button_type)
                    return buttons[i];
            return null;
        }
        /// <summary>
        /// current_active_button is the gamepad cursor, an index into avalable_buttons rather than
        /// into buttons; it stays -1 until AddButtons finds an unlocked button. ActiveButtonIndex
        /// is an index into buttons and is refreshed only by reading ActiveButton.
        /// </summary>
        int current_active_button = -1;
        int ActiveButtonIndex = -1;
        /// <summary>
        /// Indexes into buttons of every button that is not AlwaysLocked, in creation order; filled
        /// at the end of AddButtons.
        /// </summary>
        List<int> avalable_buttons = new List<int>();

        /// <summary>
        /// Type of the button under the gamepad cursor, mapped through avalable_buttons; None while
        /// the cursor is -1.
        /// </summary>
        public BooleanImageGameButtonType ActiveButtonTypeGamePad
        {
            get
            {
                if(CurrentActiveButton != -1)
                    return buttons[avalable_buttons[CurrentActiveButton]].Type;
                return BooleanImageGameButtonType.None;
            }
        }
        /// <summary>
        /// Button under the gamepad cursor, or null while the cursor is -1.
        /// </summary>
        public BooleanImageGameButton ActiveButtonGamePad
        {
            get
            {
                if(CurrentActiveButton != -1)
                    return buttons[avalable_buttons[CurrentActiveButton]];
                return null;
            }
        }
        /// <summary>
        /// Cost of the button under the gamepad cursor, or -1 while the cursor is -1.
        /// </summary>
        public int ActiveButtonGamePadCost
        {
            get
            {
                if(CurrentActiveButton != -1)
                    return buttons[avalable_buttons[CurrentActiveButton]].Cost;
                return -1;
            }
        }
        /// <summary>
        /// The getter reads the button under the gamepad cursor, while the setter writes the first
        /// button whose Value is set, so the two can refer to different buttons. The setter does
        /// nothing when no Value is set.
        /// </summary>
        public int ActiveButtonCost
        {
            get
            {
                return ActiveButtonGamePadCost;
            }
            set
            {
                for(int i = 0; i < buttons.Count; ++i)
                    if(buttons[i].Value)
                    {
                        buttons[i].Cost = value;
                        return;
                    }
            }
        }
        Rectangle ActiveButtonIndicator;
        /// <summary>
        /// True when any BulletTime button has its Value set; false when there is none.
        /// </summary>
        public bool IsActiveBulletTimeButton
        {
            get
            {
                for(int i = 0; i < buttons.Count; ++i)
                    if(buttons[i].Type == BooleanImageGameButtonType.BulletTime && buttons[i].Value)
                        return true;
                return false;
            }
        }
        /// <summary>
        /// Pixel gap between a readout icon and its text, used by UpdateTextPoses.
        /// </summary>
        int inidicator_text_distance = 4;
        Vector2 text_pos_right1;
        Vector2 text_pos_middle1;
        Vector2 text_pos_left1;
        /// <summary>
        /// Reading ActiveButton here is required, because it refreshes ActiveButtonIndex before
        /// that index is used to start the wait timer.
        /// </summary>
        public void StartWaitTimerForActiveButton()
        {
            if(ActiveButton != BooleanImageGameButtonType.None)
                buttons[ActiveButtonIndex].StartWaitTimer();
        }

        /// <summary>
        /// Clears Value only on buttons with the Discret timer type; buttons with other timer types
        /// keep their state.
        /// </summary>
        public void SwitchOffAllButtons()
        {
            for(int i = 0; i < buttons.Count; ++i)
                if(buttons[i].TimerType == BooleanImageGameButtonTimerType.Discret)
                    buttons[i].Value = false;
        }

        /// <summary>
        /// Speed factor changed by HandleGamePad; it moves between 1 and 2, and 1.5 can be reached
        /// through the down action.
        /// </summary>
        public float CurrentSpeed = 1f;

        /// <summary>
        /// Types collected by AddButtonToList and later passed to AddButtons by InitButtons.
        /// </summary>
        List<BooleanImageGameButtonType> buttons_type = new List<BooleanImageGameButtonType>();

        /// <summary>
        /// Caches the screen size from SettingsManager and looks up the fonts and icon rectangles
        /// in the sprite sheet; no buttons exist until AddButtons runs.
        /// </summary>
        public ButtonManager(ContentManager content, SpriteSheet sprite_sheet, MoneyManager money_manager)
        {
            this.money_manager = money_manager;
            this.content = content;
            this.sprite_sheet = sprite_sheet;
            ScreenSize = SettingsManager.ScreenSize;

            Font1 = new FontNumbers(sprite_sheet, "TowerInfo");
            font1 = new FontNumbers(sprite_sheet, "panel1");

            PanelTop = sprite_sheet.SourceRectangle("PanelTop");
            PanelBottom = sprite_sheet.SourceRectangle("PanelBottom");
            Score = sprite_sheet.SourceRectangle("Time18");
            Level = sprite_sheet.SourceRectangle("Level");
            Energy = sprite_sheet.SourceRectangle("Energy");
            Energy1 = sprite_sheet.SourceRectangle("Energy1");
            Times = sprite_sheet.SourceRectangle("EnergyCost");
            EnergyLocked = sprite_sheet.SourceRectangle("EnergyLd");

            // The final true argument makes each action fire only on a new press, so holding a
            // direction moves the cursor once.
            menu_left = new InputAction(
                    new Buttons[] { Buttons.DPadLeft },
                    new Keys[] { Keys.Left },
                    true);
            menu_right = new InputAction(
                    new Buttons[] { Buttons.DPadRight },
                    new Keys[] { Keys.Right },
                    true);
            menu_up = new InputAction(
                    new Buttons[] { Buttons.DPadUp },
                    new Keys[] { Keys.Up },
                    true);
            menu_down = new InputAction(
                    new Buttons[] { Buttons.DPadDown },
                    new Keys[] { Keys.Down },
                    true);    
        }

        /// <summary>
        /// Rebuilds the button list from scratch and creates all eight buttons whatever the
        /// argument holds. A type missing from the argument is still added but marked AlwaysLocked,
        /// so both the gamepad cursor and Save skip it.
        /// </summary>
        public void AddButtons(List<BooleanImageGameButtonType> buttons)
        {
            this.buttons = new List<BooleanImageGameButton>();

            // Every button is laid out with the size of the BTButton entry. WS is the spacing
            // between buttons and is zero here, so x reduces to I * WO.
            Rectangle graph = sprite_sheet.SourceRectangle("BTButton");
            Rectangle blank = sprite_sheet.SourceRectangle("pixel");
            int WO = graph.Width,
                WS = 0,
                HO = graph.Height;

            int I;

            // Left group: four buttons placed from the left edge at x = 0, WO, 2*WO and 3*WO, with
            // their top at ScreenSize.Y - HO - ButtonYShift. Their costs come from
            // SettingsManager, and each gets a timer limit of 20000.
            I = 0;
            Rectangle timer = sprite_sheet.SourceRectangle("b3");

            Rectangle ready = sprite_sheet.SourceRectangle("VAButton");
            Rectangle ready_p = sprite_sheet.SourceRectangle("VAButtonPr");
            Rectangle locked = sprite_sheet.SourceRectangle("AAButtonLd");
            Rectangle locked1 = sprite_sheet.SourceRectangle("AAButtonLd");

            // draw_icon_cost stays false for the left group and is set to true for the right
            // group.
            bool draw_icon_cost = false;
            // The negated Contains call marks the button AlwaysLocked when its type was not in the
            // argument list.
            AddBooleanImageGameButton(new Vector2(I * (WO + WS) + WS, ScreenSize.Y  -  HO - ButtonYShift), false, ready_p, ready, locked, locked, blank, Times, EnergyLocked, 20000, SettingsManager.VirusAttack, BooleanImageGameButtonType.VirusAttackAll, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.VirusAttackAll), draw_icon_cost);
            ++I;

            ready = sprite_sheet.SourceRectangle("FAButton");
            ready_p = sprite_sheet.SourceRectangle("FAButtonPr");
            locked = sprite_sheet.SourceRectangle("AAButtonLd");
            locked1 = sprite_sheet.SourceRectangle("AAButtonLd");
            AddBooleanImageGameButton(new Vector2(I * (WO + WS) + WS, ScreenSize.Y  -  HO - ButtonYShift), false, ready_p, ready, locked, locked, blank, Times, EnergyLocked, 20000, SettingsManager.FreezeAttack, BooleanImageGameButtonType.FreezeAttackAll, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.FreezeAttackAll), draw_icon_cost);
            ++I;

            ready = sprite_sheet.SourceRectangle("AAButton");
            ready_p = sprite_sheet.SourceRectangle("AAButtonPr");
            locked = sprite_sheet.SourceRectangle("AAButtonLd");
            locked1 = sprite_sheet.SourceRectangle("AAButtonLd");
            AddBooleanImageGameButton(new Vector2(I * (WO + WS) + WS, ScreenSize.Y  -  HO - ButtonYShift), false, ready_p, ready, locked, locked, blank, Times, EnergyLocked, 20000, SettingsManager.AsteroidAttack, BooleanImageGameButtonType.AsteroidAttackAll, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.AsteroidAttackAll), draw_icon_cost);
            ++I;

            ready = sprite_sheet.SourceRectangle("NB1Button");
            ready_p = sprite_sheet.SourceRectangle("NB1Button");
            locked = sprite_sheet.SourceRectangle("NB1ButtonLd");
            locked1 = sprite_sheet.SourceRectangle("NB1ButtonLd");
            AddBooleanImageGameButton(new Vector2(I * (WO + WS) + WS, ScreenSize.Y  -  HO - ButtonYShift), false, ready_p, ready, locked, locked, blank, Times, EnergyLocked, 20000, SettingsManager.NeutronAttack, BooleanImageGameButtonType.NeutronAttack, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.NeutronAttack), draw_icon_cost);

            I = 4;

            ready = sprite_sheet.SourceRectangle("NBButton");
            ready_p = sprite_sheet.SourceRectangle("NBButtonPr");
            locked = sprite_sheet.SourceRectangle("NBButtonLd");
            locked1 = sprite_sheet.SourceRectangle("NBButtonLd1");
            draw_icon_cost = true;
            AddBooleanImageGameButton(new Vector2((ScreenSize.X - I * (WO + WS) + WS), (ScreenSize.Y  -  HO - ButtonYShift)), false, ready_p, ready, locked, locked, blank, Energy1, EnergyLocked, 3 * TimerRecharge, NuclearAttackCost, BooleanImageGameButtonType.NuclearAttack, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.NuclearAttack), draw_icon_cost);

            --I;

            ready = sprite_sheet.SourceRectangle("VOButton");
            ready_p = sprite_sheet.SourceRectangle("VOButtonPr");
            locked = sprite_sheet.SourceRectangle ("AOButtonLd");
            locked1 = sprite_sheet.SourceRectangle("AOButtonLd1");
            draw_icon_cost = true;
            AddBooleanImageGameButton(new Vector2((ScreenSize.X - I * (WO + WS) + WS), (ScreenSize.Y  -  HO - ButtonYShift)), false, ready_p, ready, locked, locked, blank, Energy1, EnergyLocked, TimerRecharge, VirusAttackCost, BooleanImageGameButtonType.VirusAttack, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.VirusAttack), draw_icon_cost);

            --I;

            ready = sprite_sheet.SourceRectangle("FOButton");
            ready_p = sprite_sheet.SourceRectangle("FOButtonPr");
            locked = sprite_sheet.SourceRectangle ("AOButtonLd");
            locked1 = sprite_sheet.SourceRectangle("AOButtonLd");
            AddBooleanImageGameButton(new Vector2((ScreenSize.X - I * (WO + WS) + WS), (ScreenSize.Y  -  HO - ButtonYShift)), false, ready_p, ready, locked, locked, blank, Energy1, EnergyLocked, TimerRecharge, FreezeAttackCost, BooleanImageGameButtonType.FreezeAttack, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.FreezeAttack), draw_icon_cost);

            --I;

            ready = sprite_sheet.SourceRectangle("AOButton");
            ready_p = sprite_sheet.SourceRectangle("AOButtonPr");
            ready = sprite_sheet.SourceRectangle("AOButton");
            ready_p = sprite_sheet.SourceRectangle("AOButtonPr");
            locked = sprite_sheet.SourceRectangle ("AOButtonLd");
            locked1 = sprite_sheet.SourceRectangle("AOButtonLd");
            AddBooleanImageGameButton(new Vector2((ScreenSize.X - I * (WO + WS) + WS), (ScreenSize.Y  -  HO - ButtonYShift)), false, ready_p, ready, locked, locked, blank, Energy1, EnergyLocked, TimerRecharge, AsteroidAttackCost, BooleanImageGameButtonType.AsteroidAttack, BooleanImageGameButtonTimerType.Discret, !buttons.Contains(BooleanImageGameButtonType.AsteroidAttack), draw_icon_cost);
            --I;

            // The top panel spans the screen width at its source height. The bottom panel starts
            // BottomPanelAdition (20) pixels above the screen bottom minus HO and runs down to the
            // screen bottom, which leaves 10 pixels above the buttons and ButtonYShift (10) below
            // them.
            PanelTopDest = new Rectangle(0, 0, (int)ScreenSize.X, PanelTop.Height);
            PanelBottomDest = new Rectangle(0, (int)ScreenSize.Y  -  HO - BottomPanelAdition, (int)ScreenSize.X, HO + BottomPanelAdition);

            UpdateTextPoses(0);

            ActiveButtonIndicator = sprite_sheet.SourceRectangle("SelectionBlue");

            // Collects the unlocked buttons for gamepad navigation. The cursor ends on the last
            // one added, and stays -1 if every button is locked.
            for(int i = 0; i < this.buttons.Count; ++i)
            {
                if(!this.buttons[i].AlwaysLocked)
                {
                    avalable_buttons.Add(i);
                    current_active_button = avalable_buttons.Count - 1;
                }
            }
        }

        /// <summary>
        /// Lays out the three readouts right to left from the top-right corner. Each icon is
        /// centred vertically on y = 15, each group reserves room for a fixed digit count (two on
        /// the right, six in the middle, three on the left), and D = 30 pixels separates the
        /// groups.
        /// </summary>
        public void UpdateTextPoses(int level)
        {
            Vector2 right_pos = new Vector2(15, 15);
            int D = 30;

            float temp = font1.MeasureString("00").X;
            float temp3 = font1.MeasureString("00000").Y;

            // Worked example: with ScreenSize.X = 800, a 30-pixel Level icon and 24 pixels for two
            // digits, the right icon starts at 800 - 15 - 30 - 24 - 4 = 727.
            text_pos_right = new Vector2(ScreenSize.X - right_pos.X - Level.Width - temp - inidicator_text_distance, right_pos.Y - Level.Height/2);
            // The text starts inidicator_text_distance pixels past the icon's right edge and is
            // centred on the icon's vertical middle; Level.Height/2 uses integer division.
            text_pos_right1 = text_pos_right + new Vector2(inidicator_text_distance + Level.Width, Level.Height/2-temp3/2);

            temp = font1.MeasureString("000000").X;

            // The middle icon sits D pixels left of the right icon, after room for six digits, its
            // own width and the icon-to-text gap.
            text_pos_middle = new Vector2(text_pos_right.X - D - temp - inidicator_text_distance - Energy.Width, right_pos.Y - Energy.Height/2);
            text_pos_middle1 = text_pos_middle + new Vector2(inidicator_text_distance + Energy.Width, Energy.Height/2-temp3/2);

            temp = font1.MeasureString("000").X;

            text_pos_left = new Vector2(text_pos_middle.X - D - temp - inidicator_text_distance - Score.Width, right_pos.Y - Score.Height / 2);
            text_pos_left1 = text_pos_left + new Vector2(inidicator_text_distance + Score.Width, Score.Height/2-temp3/2);
        }

        /// <summary>
        /// Returns null for an index outside the list, unlike GetActionCost, which indexes the list
        /// directly.
        /// </summary>
        public BooleanImageGameButton GetButton(int index)
        {
            return (index > -1 && index < buttons.Count) ? buttons[index] : null;
        }

        public int GetActionCost(int i)
        {
            return buttons[i].Cost;
        }

        /// <summary>
        /// Creates one button with empty text, the shared Font1, full alpha and a white fill. RT is
        /// 0 for BulletTime, the three All attacks and NuclearAttack, and 1 for every other type;
        /// it is passed straight to the button constructor.
        /// </summary>
        public void AddBooleanImageGameButton(Vector2 position, bool value, Rectangle graphic_on, Rectangle graphic_off, Rectangle graphic_locked, Rectangle graphic_locked1, Rectangle graphic_indicator, Rectangle icon_cost, Rectangle icon_cost_locked, int timer, int cost, BooleanImageGameButtonType type, BooleanImageGameButtonTimerType timer_type, bool AlwaysLocked, bool draw_icon_cost)
        {
            int RT = 1;
            if(type == BooleanImageGameButtonType.BulletTime || type == BooleanImageGameButtonType.AsteroidAttackAll || type == BooleanImageGameButtonType.FreezeAttackAll || type == BooleanImageGameButtonType.VirusAttackAll || type == BooleanImageGameButtonType.NuclearAttack)
                RT = 0;
            BooleanImageGameButton button = new BooleanImageGameButton("", value, graphic_on, graphic_off, graphic_locked, graphic_locked1, graphic_indicator, icon_cost, icon_cost_locked, position, Font1, type, timer_type, RT, draw_icon_cost);
            button.Alpha = 1f;
            button.FillColor = Microsoft.Xna.Framework.Color.White;
            button.SetRecoveryTimerLimit(timer);
            button.Cost = cost;
            button.AlwaysLocked = AlwaysLocked;
            buttons.Add(button);
        }

        /// <summary>
        /// Clears IsPressed on every button; Value, which marks the selected button, is left
        /// unchanged.
        /// </summary>
        public void UnselectAll()
        {
            for(int i = 0; i < buttons.Count; ++i)
                buttons[i].IsPressed = false;
        }

        /// <summary>
        /// Runs each button's own update, then recomputes Active. BulletTime and the three All
        /// attacks are active while their Cost is non-zero. Every other type needs team money
        /// strictly above its cost, so 200 money against a cost of 200 leaves the button inactive.
        /// </summary>
        public void Update(GameTime game_time)
        {
            for(int i = 0; i < buttons.Count; ++i)
            {
                buttons[i].Update(game_time);
                int money = money_manager.GetTeamMoney(Utils.MyTeam);
                if(buttons[i].Type == BooleanImageGameButtonType.AsteroidAttackAll || buttons[i].Type == BooleanImageGameButtonType.FreezeAttackAll || buttons[i].Type == BooleanImageGameButtonType.BulletTime || buttons[i].Type == BooleanImageGameButtonType.VirusAttackAll)
                {
                    if(buttons[i].Cost == 0)
                        buttons[i].Active = false;
                    else
                        buttons[i].Active = true;
                }
                else
                if(money > buttons[i].Cost)
                    buttons[i].Active = true;
                else
                    buttons[i].Active = false;
            }
        }

        /// <summary>
        /// Draws the left readout: its icon at text_pos_left and the text at text_pos_left1; the
        /// middle and right variants below follow the same pattern.
        /// </summary>
        public void DrawLeftPanelText(SpriteBatch sprite_batch, string text, Texture2D texture)
        {
            sprite_batch.Draw(texture, text_pos_left, Score, Microsoft.Xna.Framework.Color.White);
            font1.Draw(sprite_batch, text_pos_left1, Microsoft.Xna.Framework.Color.White, text);
        }

        public void DrawMiddlePanelText(SpriteBatch sprite_batch, string text, Texture2D texture)
        {
            sprite_batch.Draw(texture, text_pos_middle, Energy, Microsoft.Xna.Framework.Color.White);
            font1.Draw(sprite_batch, text_pos_middle1, Microsoft.Xna.Framework.Color.White, text);
        }

        public void DrawRightPanelText(SpriteBatch sprite_batch, string text, Texture2D texture)
        {
            sprite_batch.Draw(texture, text_pos_right, Level, Microsoft.Xna.Framework.Color.White);
            font1.Draw(sprite_batch, text_pos_right1, Microsoft.Xna.Framework.Color.White, text);
        }

        /// <summary>
        /// Left and right move the cursor through avalable_buttons with wrap-around (left from 0
        /// goes to the last index). Both do nothing when fewer than two buttons are available.
        /// </summary>
        public void HandleGamePad(InputState input, PlayerIndex? ControllingPlayer)
        {
            PlayerIndex player;
            if(menu_left.Evaluate(input, ControllingPlayer, out player))
            {
                if(avalable_buttons.Count > 1)
                {
                    CurrentActiveButton = CurrentActiveButton - 1;
                    if(CurrentActiveButton < 0)
                        CurrentActiveButton = avalable_buttons.Count - 1;
                }
            }

            if(menu_right.Evaluate(input, ControllingPlayer, out player))
            {
                if(avalable_buttons.Count > 1)
                {
                    CurrentActiveButton = CurrentActiveButton + 1;
                    if(CurrentActiveButton > avalable_buttons.Count - 1)
                        CurrentActiveButton = 0;
                }
            }

            // Up toggles between 1 and 2; any other value, such as 1.5, goes back to 1.
            if(menu_up.Evaluate(input, ControllingPlayer, out player))
            {
                if(CurrentSpeed == 1f)
                    CurrentSpeed = 2f;
                else
                    CurrentSpeed = 1f;
            }
            // Down lowers the speed by 0.5 only from 1.5 or more, so 2 becomes 1.5 and then 1. It
            // is also ignored when fewer than two buttons are available.
            if(menu_down.Evaluate(input, ControllingPlayer, out player))
            {
                if(avalable_buttons.Count > 1)
                    if(CurrentSpeed >= 1.5f)
                        CurrentSpeed -= 0.5f;
            }
        }

        /// <summary>
        /// Draws both panels first, then each button. The cursor highlight is drawn just before its
        /// button, so the button covers it. The highlight lookup needs the cursor to be a valid
        /// index whenever avalable_buttons is non-empty, which AddButtons ensures.
        /// </summary>
        public void Draw(SpriteBatch sprite_batch, Texture2D texture)
        {
            sprite_batch.Draw(texture, PanelTopDest, PanelTop, Microsoft.Xna.Framework.Color.White);
            sprite_batch.Draw(texture, PanelBottomDest, PanelBottom, Microsoft.Xna.Framework.Color.White);

            for(int i = 0; i < buttons.Count; ++i)
            {
                if(avalable_buttons.Count > 0 && avalable_buttons[CurrentActiveButton] == i)
                {
                    sprite_batch.Draw(texture, buttons[i].FullBorder, ActiveButtonIndicator, Microsoft.Xna.Framework.Color.White);
                }
                buttons[i].Draw(sprite_batch, texture);
            }
        }

        /// <summary>
        /// The setter plays the SuperAttackChange sound only when the value actually changes, so
        /// assigning the same index stays silent.
        /// </summary>
        private int CurrentActiveButton
        {
            get
            {
                return current_active_button;
            }
            set
            {
                if(current_active_button != value)
                {
                    current_active_button = value;
                    MusicManager.PlaySoundEffect("SuperAttackChange");
                }
            }
        }

        /// <summary>
        /// Truncates the point to integer pixels and tests it against the bottom panel only.
        /// </summary>
        public bool IsInsidePanel(Vector2 point)
        {
            Point p = new Point((int)point.X, (int)point.Y);
            return PanelBottomDest.Contains(p);
        }

        /// <summary>
        /// Stops at the first button whose HandleTap reports a hit. A BulletTime hit starts its
        /// wait timer and returns false without touching other buttons. Any other hit deselects
        /// every other button, and the result is true only for types other than BulletTime, the
        /// three All attacks and NuclearAttack, for example AsteroidAttack or NeutronAttack. No hit
        /// returns false.
        /// </summary>
        public bool HandleTap(Vector2 curRect)
        {
            bool result = false;

            foreach(Button button in buttons)
            {
                if(button.HandleTap(curRect))
                {
                    if(((BooleanImageGameButton)button).Type == BooleanImageGameButtonType.BulletTime)
                    {
                        ((BooleanImageGameButton)button).StartWaitTimer();
                        break;
                    }

                    if(((BooleanImageGameButton)button).Type == BooleanImageGameButtonType.AsteroidAttackAll || ((BooleanImageGameButton)button).Type == BooleanImageGameButtonType.FreezeAttackAll || ((BooleanImageGameButton)button).Type == BooleanImageGameButtonType.VirusAttackAll || ((BooleanImageGameButton)button).Type == BooleanImageGameButtonType.NuclearAttack)
                        result = false;
                    else
                        result = true;
                    for(int j = 0; j < buttons.Count; ++j)
                        if(buttons[j] != button)
                            buttons[j].Value = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the Type attribute of the current element and parses it case-insensitively into
        /// the button enum; Enum.Parse throws for a missing attribute or an unknown name. Duplicate
        /// types are kept.
        /// </summary>
        public void AddButtonToList(XmlReader reader)
        {
            BooleanImageGameButtonType type = (BooleanImageGameButtonType)Enum.Parse(typeof(BooleanImageGameButtonType), reader["Type"], true);
            buttons_type.Add(type);
        }

        /// <summary>
        /// Must run after all AddButtonToList calls, because AddButtons decides each button's lock
        /// from the collected list.
        /// </summary>
        public void InitButtons()
        {
            AddButtons(buttons_type);
        }

        /// <summary>
        /// Writes one Button element with a Type attribute for each unlocked button other than
        /// NuclearAttack, BulletTime and the three All attacks; the output has the shape
        /// AddButtonToList reads.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            for(int i = 0; i < buttons.Count; ++i)
            {
                if(buttons[i].Type != BooleanImageGameButtonType.NuclearAttack && buttons[i].Type != BooleanImageGameButtonType.AsteroidAttackAll
                   && buttons[i].Type != BooleanImageGameButtonType.FreezeAttackAll && buttons[i].Type != BooleanImageGameButtonType.VirusAttackAll
                   && buttons[i].Type != BooleanImageGameButtonType.BulletTime && !buttons[i].AlwaysLocked)
                {
                    writer.WriteStartElement("Button", "");
                    writer.WriteAttributeString(null, "Type", null, buttons[i].Type.ToString());
                    writer.WriteEndElement();
                }
            }
        }
    }
}
