using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

namespace UserInterfaceSample.Controls
{
    /// <summary>
    /// Base of the UI controls: a position inside the parent, an automatic size, and children
    /// that are drawn, updated and given input after the control itself.
    /// </summary>
    public class Control
    {
        private Vector2 size;
        private bool sizeValid = false;
        private List<Control> children = new List<Control>();

        /// <summary>
        /// Offset of the control's top-left corner inside its parent.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// The result of ComputeSize, kept until InvalidateAutoSize is called.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                if (!sizeValid)
                {
                    size = ComputeSize();
                    sizeValid = true;
                }
                return size;
            }
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public Control this[int index]
        {
            get { return children[index]; }
        }

        /// <summary>
        /// Makes the next read of Size compute it again.
        /// </summary>
        protected void InvalidateAutoSize()
        {
            sizeValid = false;
        }

        /// <summary>
        /// context.DrawOffset is this control's top-left corner on screen; each child is drawn at
        /// that corner plus its own Position.
        /// </summary>
        public virtual void Draw(DrawContext context)
        {
            Vector2 origin = context.DrawOffset;
            for (int i = 0; i < children.Count; i++)
            {
                context.DrawOffset = origin + children[i].Position;
                children[i].Draw(context);
            }
        }

        /// <summary>
        /// By default the size is the box, from the control's corner, that holds every child.
        /// </summary>
        public virtual Vector2 ComputeSize()
        {
            Vector2 bounds = Vector2.Zero;
            for (int i = 0; i < children.Count; i++)
            {
                bounds = Vector2.Max(bounds, children[i].Position + children[i].Size);
            }
            return bounds;
        }

        public virtual void Update(GameTime gameTime)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].Update(gameTime);
            }
        }

        public virtual void HandleInput(InputState input)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].HandleInput(input);
            }
        }

        /// <summary>
        /// Draws a control tree in a batch of its own, with the control's corner at offset plus
        /// its Position.
        /// </summary>
        public static void BatchDraw(Control control, GraphicsDevice device, SpriteBatch spriteBatch, Vector2 offset, GameTime gameTime)
        {
            DrawContext context = new DrawContext();
            context.Device = device;
            context.GameTime = gameTime;
            context.SpriteBatch = spriteBatch;
            context.DrawOffset = offset + control.Position;

            spriteBatch.Begin();
            control.Draw(context);
            spriteBatch.End();
        }
    }
}
