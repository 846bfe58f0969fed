/*
 * Declares the language choice, a sender-plus-arguments score event delegate and weapon state
 * values.
 */
namespace Main {
  public enum Language {
    En,
    Ru,
  }
  public delegate void ScoreEventHandler(object sender, ScoreEventArgs e);
  public enum WeaponStates {
    Starting,
    Normal,
    FollowingTarger,
    Dieing,
    HeatingTower,
    Disapering,
    ReadyToBeDestroyed,
  }
}
