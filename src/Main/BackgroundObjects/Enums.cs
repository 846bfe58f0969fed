/*
 * Declares the kinds of background object and the directions a quasar ray can cover.
 */
namespace Main.BackgroundObjects {
  public enum BackgroundObjectType {
    Hint,
    BlackHole,
    GravityField,
    Fence,
    Quasar,
    DeathStar,
    Nuclear,
  }
  public enum QuasarRayType {
    Vertical,
    Horizontal,
    VerticalHorizontal,
  }
}
