/*
 * Bundles the graphics device, game time, sprite batch, blank texture and draw offset; as a
 * struct, it is copied on every assignment or pass by value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace UserInterfaceSample.Controls {
  public struct DrawContext {
    public GraphicsDevice Device;
    public GameTime GameTime;
    public SpriteBatch SpriteBatch;
    public Texture2D BlankTexture;
    public Vector2 DrawOffset;
  }
}
