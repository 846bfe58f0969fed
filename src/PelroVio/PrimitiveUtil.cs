using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroVio {
  /// <summary>
  /// Primitives shared by the electric effects. EnsureInitialization may run on every level
  /// load; it builds them only once per graphics device.
  /// </summary>
  public static class PrimitiveUtil {
    static GraphicsDevice device;

    /// <summary>
    /// A white 1x1 texture, stretched into lines.
    /// </summary>
    internal static Texture2D Pixel { get; private set; }

    public static void EnsureInitialization(GraphicsDevice graphics_device) {
      if (device == graphics_device && Pixel != null)
        return;

      device = graphics_device;
      Pixel = new Texture2D(graphics_device, 1, 1);
      Pixel.SetData(new[] { Color.White });
    }
  }
}
