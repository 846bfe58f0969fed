/*
 * Declares the tower kinds and weapon kinds, each numbered from zero.
 */
namespace Main.Towers {
  public enum TowerType {
    Normal,
    FastShooter,
    Defender,
    MoneyMaker,
    Freeze,
  }
  public enum WeaponType {
    Normal,
    Freeze,
    Virus,
  }
}
