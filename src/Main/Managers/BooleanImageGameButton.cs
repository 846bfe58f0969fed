/*
 * An on/off button drawn from sprite-sheet regions that also shows a cost number and a recovery
 * cooldown. StartWaitTimer derives a pixels-per-millisecond rate k from RecoveryWaitTimerLimit,
 * which SetRecoveryTimerLimit supplies. Update then advances elapsed_time each frame and resizes
 * an overlay over the button and an indicator bar beside it. With the SlideUpDown timer type the
 * cooldown runs once from zero to the limit and blocks taps meanwhile. With the other type the bar
 * drains while Value is on and refills while it is off, turning Value off when it empties. Draw
 * picks the locked, on or off image from Active, AlwaysLocked, the cooldown and Value.
 */
using GameStateManagement;
using GameStateManagementSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Main.Managers
{
    internal class BooleanImageGameButton : BooleanButton
    {
        /// <summary>
        /// Setting the cost to 0 also deactivates the button, so HandleTap ignores it until Active
        /// is set again; other values leave Active alone.
        /// </summary>
        public int Cost { get { return cost; } set { if (value == 0) { Active = false; } cost = value; } }

        public bool DrawText = false;
        public bool Active { get { return active; } set { active = value; } }
        bool active = false;
        int cost;
        int RecoveryWaitTimerLimit;
        int CurrentRecoveryWaitTimer = 0;
        int elapsed_time = 0;

        FontNumbers Font;

        /// <summary>
        /// Becomes true again when Update resets CurrentRecoveryWaitTimer to 0, which happens only
        /// in SlideUpDown mode.
        /// </summary>
        public bool CanUse { get { if (CurrentRecoveryWaitTimer > 0) { return false; } return true; } }

        Rectangle GraphicSourceOn;
        Rectangle GraphicSourceOff;
        Rectangle GraphicLocked;
        Rectangle GraphicLocked1;
        Rectangle waite_timer;

        Rectangle GraphicIndicator;
        Rectangle CurrentGraphicIndicator;
        Rectangle indicator_waite_timer;

        Vector2 GraphicIconPos;

        Rectangle GraphicIcon;

        Rectangle GraphicIconLocked;

        Vector2 TextPos;

        public BooleanImageGameButtonType Type;
        public BooleanImageGameButtonTimerType TimerType;

        /// <summary>
        /// Starts true, so Draw shows only the locked images, even while Active, until a caller
        /// clears it.
        /// </summary>
        public bool AlwaysLocked = true;
        bool DrawGraphicIcon = true;

        /// <summary>
        /// The button box extended 10 pixels downward.
        /// </summary>
        public Rectangle FullBorder { get { Rectangle f = BorderPos;f.Height += 10;return f; } }

        public BooleanImageGameButton(string option, bool value, 
            Rectangle graphic_on,
            Rectangle graphic_off,
            Rectangle graphic_locked,
            Rectangle graphic_locked1,
            Rectangle graphic_indicator,
            Rectangle icon_cost,
            Rectangle icon_cost_locked,
            Vector2 position, FontNumbers font, BooleanImageGameButtonType type, BooleanImageGameButtonTimerType timer_type, int IndicatorPos, bool draw_icon_cost)
            : base(option, value)
        {
            GraphicSourceOn = graphic_on;
            GraphicSourceOff = graphic_off;
            GraphicLocked = graphic_locked;
            GraphicLocked1 = graphic_locked1;
            GraphicIndicator = graphic_indicator;
            CurrentGraphicIndicator = graphic_indicator;
            GraphicIcon = icon_cost;
            GraphicIconLocked = icon_cost_locked;
            DrawGraphicIcon = draw_icon_cost;
            Font = font;
            Type = type;
            TimerType = timer_type;
            Position = position;
            DrawText = false;
            Active = false;
            // Size comes from the on-image; hit tests use Position and this Size and ignore
            // button_shift.
            Size.X = graphic_on.Width;
            Size.Y = graphic_on.Height;
            // The cooldown overlay starts at the button's position with the full locked-image
            // size; Update later changes only its height.
            waite_timer = new Rectangle((int)Position.X, (int)Position.Y, graphic_locked.Width, graphic_locked.Height);
            // IndicatorPos 1 puts the indicator bar at Position and moves the button image right
            // by the bar's width; any other value draws the image at Position and the bar just
            // past its right edge.
            if (IndicatorPos == 1)
            {
                indicator_waite_timer = new Rectangle((int)Position.X, (int)Position.Y, graphic_indicator.Width, graphic_indicator.Height);
                button_shift = new Vector2(graphic_indicator.Width, 0);
            }
            else
            {
                indicator_waite_timer = new Rectangle((int)Position.X + (int)Size.X, (int)Position.Y, graphic_indicator.Width, graphic_indicator.Height);
                button_shift = new Vector2(0, 0);
            }
            // cost is still 0 here, so the text is measured as "0" and the positions below are
            // fixed for that width; later Cost changes do not move them.
            Vector2 s_size = Font.MeasureString(Cost.ToString());
            // Places the icon so its right edge meets the left edge of text centred on the image,
            // with its bottom at the image bottom plus ButtonManager.ButtonYShift.
            GraphicIconPos = new Vector2(Position.X + GraphicSourceOn.Width / 2 - GraphicIcon.Width - s_size.X / 2, Position.Y + GraphicSourceOn.Height - GraphicIcon.Height + ButtonManager.ButtonYShift);
            if (DrawGraphicIcon)
            {
                // The text is vertically centred on the icon.
                TextPos = new Vector2(Position.X + GraphicSourceOn.Width / 2 - s_size.X / 2, GraphicIconPos.Y + (GraphicIcon.Height - s_size.Y)/2);
            }
            else
            {
                TextPos = new Vector2(GraphicIconPos.X + GraphicIcon.Width, GraphicIconPos.Y + (GraphicIcon.Height - s_size.Y)/2);
            }
        }

        /// <summary>
        /// For the BulletTime type the timer starts as if full: the overlay is hidden, the
        /// indicator is at full height, and CurrentRecoveryWaitTimer holds the limit, which the
        /// non-SlideUpDown branch of Update never resets.
        /// </summary>
        public void SetRecoveryTimerLimit(int limit)
        {
            RecoveryWaitTimerLimit = limit;
            if (Type == BooleanImageGameButtonType.BulletTime)
            {
                CurrentRecoveryWaitTimer = RecoveryWaitTimerLimit;
                elapsed_time = RecoveryWaitTimerLimit;
                waite_timer.Height = 0;
                indicator_waite_timer.Height = GraphicIndicator.Height;
            }
        }
        /// <summary>
        /// k converts elapsed milliseconds to pixels and stays 0 until StartWaitTimer; k1 is the
        /// signed speed at which elapsed_time moves in the non-SlideUpDown mode.
        /// </summary>
        float k;
        float k1;
        public void Update(GameTime game_time)
        {
            if (TimerType == BooleanImageGameButtonTimerType.SlideUpDown)
            {
                if (CurrentRecoveryWaitTimer > 0)
                {
                    elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    // The overlay shrinks and the indicator grows linearly: with Size.Y 100 and a
                    // limit of 2000 ms, k is 0.05, so after 500 ms the overlay is 75 px tall and
                    // the indicator 25 px.
                    waite_timer.Height = (int)(Size.Y - (elapsed_time) * k);
                    indicator_waite_timer.Height = (int)((elapsed_time) * k);
                    // Anchors the indicator's bottom edge so that it grows upward.
                    indicator_waite_timer.Y = (int)Position.Y + GraphicIndicator.Height - indicator_waite_timer.Height;
                    // Cropping the source to the same height keeps the locked image unscaled while
                    // the overlay shrinks.
                    GraphicLocked.Height = waite_timer.Height;
                    // The cooldown ends on the first frame past the limit, after which HandleTap
                    // accepts taps again.
                    if (elapsed_time > CurrentRecoveryWaitTimer)
                    {
                        CurrentRecoveryWaitTimer = 0;
                        elapsed_time = 0;
                    }
                }
            }
            else
            {
                // Frame time is scaled by k1 and truncated to whole milliseconds; at k1 -4 a 16 ms
                // frame removes 64 from elapsed_time.
                elapsed_time += (int)(k1 * game_time.ElapsedGameTime.TotalMilliseconds);

                if (Value)
                {
                    // While Value is on the bar drains; on reaching zero it switches to refilling
                    // and turns Value off.
                    if (elapsed_time <= 0)
                    {
                        elapsed_time = 0;
                        k1 = 1;
                        Value = !Value;
                    }
                }
                else
                {
                    // While off, the bar refills and is clamped at the limit.
                    if (elapsed_time >= RecoveryWaitTimerLimit)
                    {
                        elapsed_time = RecoveryWaitTimerLimit;
                    }
                }
                // Until StartWaitTimer gives k a value, the overlay is hidden and the indicator
                // stays full.
                if (k == 0)
                {
                    waite_timer.Height = 0;
                    indicator_waite_timer.Height = GraphicIndicator.Height;
                }
                else
                {
                    waite_timer.Height = (int)(Size.Y - (elapsed_time) * k);
                    indicator_waite_timer.Height = (int)((elapsed_time) * k);
                    indicator_waite_timer.Y = (int)Position.Y + GraphicIndicator.Height - indicator_waite_timer.Height;
                    GraphicLocked.Height = waite_timer.Height;
                }
            }
        }

        public void StartWaitTimer()
        {
            if (TimerType == BooleanImageGameButtonTimerType.SlideUpDown)
            {
                // Restarts the cooldown so that it runs from zero up to the limit.
                k = Size.Y / RecoveryWaitTimerLimit;
                CurrentRecoveryWaitTimer = RecoveryWaitTimerLimit;
                elapsed_time = 0;
            }
            else
            {
                // In this mode only the rate and direction change: the bar drains four times as
                // fast while Value is on and refills at real time while off, and elapsed_time
                // keeps its current amount.
                k = Size.Y / (float)RecoveryWaitTimerLimit;

                if (Value)
                {
                    k1 = -4f;
                }
                else
                {
                    k1 = 1;
                }
            }
        }

        Vector2 button_shift;

        public override bool HandleTap(Vector2 tap)
        {
            
            // An inactive button, or a running SlideUpDown cooldown, swallows the tap and reports
            // a miss; otherwise the base test runs, and its OnTapped flips Value.
            if (!Active)
            {
                return false;
            }

            if (TimerType == BooleanImageGameButtonTimerType.SlideUpDown && CurrentRecoveryWaitTimer != 0)
            {
                return false;
            }

            return base.HandleTap(tap);
            
        }

        public override void Draw(SpriteBatch sprite_batch, Texture2D texture)
        {
            // When the button is inactive or AlwaysLocked is set, both locked images are drawn at
            // Position without button_shift.
            if (Active && !AlwaysLocked)    
            {
                if (CurrentRecoveryWaitTimer > 0)
                {
                    if (TimerType == BooleanImageGameButtonTimerType.SlideUpDown)
                    {
                        // During a SlideUpDown cooldown the off image is shown under the shrinking
                        // overlay.
                        sprite_batch.Draw(texture, Position + button_shift, GraphicSourceOff, FillColor * Alpha);
                        sprite_batch.Draw(texture, waite_timer, GraphicLocked, Color.FromNonPremultiplied(255, 255, 255, 255));
                    }
                    else
                    {
                        if (Value)
                        {
                            sprite_batch.Draw(texture, Position + button_shift, GraphicSourceOn, FillColor * Alpha);
                        }
                        else
                        {
                            sprite_batch.Draw(texture, Position + button_shift, GraphicSourceOff, FillColor * Alpha);
                        }
                        sprite_batch.Draw(texture, waite_timer, GraphicLocked, Color.FromNonPremultiplied(255, 255, 255, 255));
                    }
                }
                else
                {
                    if (Value)
                    {
                        sprite_batch.Draw(texture, Position + button_shift, GraphicSourceOn, FillColor * Alpha);
                    }
                    else
                    {
                        sprite_batch.Draw(texture, Position + button_shift, GraphicSourceOff, FillColor * Alpha);
                    }
                }
            }
            else
            {
                sprite_batch.Draw(texture, Position, GraphicLocked1, Color.FromNonPremultiplied(255, 255, 255, 255));
                sprite_batch.Draw(texture, Position, GraphicLocked, Color.FromNonPremultiplied(255, 255, 255, 255));
            }

            // The cost is shown whenever it is non-negative; only the icon switches between its
            // normal and locked region, depending on whether the button is active and out of
            // cooldown.
            if (Cost >= 0)
            {
                if (Active && CurrentRecoveryWaitTimer == 0)
                {
                    if (DrawGraphicIcon)
                    {
                        sprite_batch.Draw(texture, GraphicIconPos, GraphicIcon, FillColor * Alpha);
                    }
                    Font.Draw(sprite_batch, TextPos, TextColorOn * Alpha, Cost.ToString());
                }
                else
                {
                    if (DrawGraphicIcon)
                    {
                        sprite_batch.Draw(texture, GraphicIconPos, GraphicIconLocked, FillColor * Alpha);
                    }
                    Font.Draw(sprite_batch, TextPos, TextColorOn * Alpha, Cost.ToString());
                }
            }
        }
    }
}
