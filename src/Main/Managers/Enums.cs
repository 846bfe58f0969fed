/*
 * Declares game-button kinds and timer modes, difficulty levels, input methods and theme-playing
 * states; each value is implicit, counting from zero in declaration order.
 */
namespace Main.Managers {
  public enum BooleanImageGameButtonTimerType {
    Discret,
    Continuous,
    DiscretTap,
    SlideUpDown,
  }
  public enum BooleanImageGameButtonType {
    NeutronAttack,
    NuclearAttack,
    GravityField,
    AsteroidAttack,
    FreezeAttack,
    VirusAttack,
    AsteroidAttackAll,
    FreezeAttackAll,
    VirusAttackAll,
    BulletTime,
    BlackHoleAttack,
    QuasarAttack,
    Pause,
    None,
  }
  public enum Difficulty {
    Normal,
    Hard,
  }
  public enum InputMethod {
    Touch,
    Mouse,
    GamePad,
  }
  /// <summary>
  /// Has no access modifier, so it is internal to its assembly, unlike the public enums above.
  /// </summary>
  enum ThemePlayingType {
    Nothing,
    Intro,
    Main,
  }
}
