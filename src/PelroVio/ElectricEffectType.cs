/*
 * Lists the electric effect types: straight line, Bezier curve or Catmull-Rom spline.
 */
namespace PelroVio {
  public enum ElectricEffectType {
    Line,
    Bezier,
    CatmullRom,
  }
}
