/*
 * Declares the four transition and visibility states a screen can be in.
 */
namespace GameStateManagement {
  public enum ScreenState {
    TransitionOn,
    Active,
    TransitionOff,
    Hidden,
  }
}
