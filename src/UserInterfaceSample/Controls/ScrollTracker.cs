using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;

namespace UserInterfaceSample.Controls
{
    /// <summary>
    /// Scrolls a view over a taller canvas by dragging a finger. A released list keeps gliding
    /// and slows down, and a list pulled past either end springs back.
    ///
    /// ViewOrigin is the scroll offset inside the canvas (0 is the top), kept between 0 and the
    /// canvas size less the view size. UnclampedViewOrigin is the same offset before that limit,
    /// and Update moves ViewRect's corner to ViewOrigin.
    /// </summary>
    public class ScrollTracker
    {
        // Share of the glide speed left after one second.
        const float GlideDecay = 0.05f;
        // How fast an over-scrolled list returns to its end, per second.
        const float SpringBack = 10f;

        public Rectangle CanvasRect;
        public Rectangle ViewRect;

        /// <summary>
        /// The scroll bar inside the view: Y is its offset from the top of the view and Height its
        /// length. While the list is pulled past an end, the bar runs past the view too.
        /// </summary>
        public Rectangle ScrollBar;

        public Vector2 ViewOrigin;
        public Vector2 UnclampedViewOrigin;

        Vector2 velocity;
        Vector2 lastOrigin;

        bool isTracking;
        int touchId;
        Vector2 lastTouchPosition;

        Vector2 MaxOrigin
        {
            get
            {
                return new Vector2(Math.Max(0, CanvasRect.Width - ViewRect.Width),
                                   Math.Max(0, CanvasRect.Height - ViewRect.Height));
            }
        }

        /// <summary>
        /// The bar's length is the share of the canvas that is visible, its offset the share that
        /// is scrolled past. A canvas shorter than the view gives a bar as long as the view.
        /// </summary>
        public void UpadateScrollBar()
        {
            float scale = (float)ViewRect.Height / Math.Max(CanvasRect.Height, ViewRect.Height);

            ScrollBar.Y = (int)(UnclampedViewOrigin.Y * scale);
            ScrollBar.Height = (int)(ViewRect.Height * scale);
        }

        /// <summary>
        /// Follows the first finger on the panel. Gestures are left alone, so the screen can still
        /// read them.
        /// </summary>
        public void HandleInput(InputState input)
        {
            foreach (TouchLocation tl in input.TouchState)
            {
                if (tl.State == TouchLocationState.Pressed && !isTracking)
                {
                    isTracking = true;
                    touchId = tl.Id;
                    lastTouchPosition = tl.Position;
                    velocity = Vector2.Zero;
                }
                else if (tl.State == TouchLocationState.Moved && isTracking && tl.Id == touchId)
                {
                    // Dragging the finger down pulls the list down, towards its top.
                    UnclampedViewOrigin -= tl.Position - lastTouchPosition;
                    lastTouchPosition = tl.Position;
                }
                else if (tl.State == TouchLocationState.Released && isTracking && tl.Id == touchId)
                {
                    isTracking = false;
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector2 max = MaxOrigin;

            if (isTracking)
            {
                // The list moves with the finger; its speed is kept for when the finger lifts.
                if (dt > 0)
                    velocity = (UnclampedViewOrigin - lastOrigin) / dt;
            }
            else
            {
                UnclampedViewOrigin += velocity * dt;
                velocity *= (float)Math.Pow(GlideDecay, dt);

                Vector2 clamped = Vector2.Clamp(UnclampedViewOrigin, Vector2.Zero, max);
                if (clamped != UnclampedViewOrigin)
                {
                    // Past an end the glide stops and the list eases back to the end.
                    velocity = Vector2.Zero;
                    UnclampedViewOrigin = Vector2.Lerp(UnclampedViewOrigin, clamped, Math.Min(1f, SpringBack * dt));
                    if (Vector2.Distance(UnclampedViewOrigin, clamped) < 1f)
                        UnclampedViewOrigin = clamped;
                }
            }
            lastOrigin = UnclampedViewOrigin;

            ViewOrigin = Vector2.Clamp(UnclampedViewOrigin, Vector2.Zero, max);
            ViewRect.X = (int)ViewOrigin.X;
            ViewRect.Y = (int)ViewOrigin.Y;
        }
    }
}
