/*
 * Declares message kinds, store currencies and store item kinds; the first two have no modifier,
 * so they are internal to the assembly.
 */
namespace MyScreens {
  enum GameMessageType {
    Goal,
    MTower,
    FTower,
    DTower,
    GravityField,
    BlackHole,
    Quasar,
    DeathStar,
  }
  enum StoreItemMoneyType {
    Coins,
    Money,
  }
  /// <summary>
  /// Values run from 0 to 34 in declaration order; AOAttackTimes is 30 while AAAttackTimes is 13,
  /// so the Times members do not form one contiguous range.
  /// </summary>
  public enum StoreItemType {
    AOAttack,
    FOAttack,
    VOAttack,
    GFAttack,
    BHAttack,
    AAAttack,
    FAAttack,
    VAAttack,
    NBAttack,
    NBAttack1,
    BTButton,
    VWeapon,
    FWeapon,
    AAAttackTimes,
    FAAttackTimes,
    VAAttackTimes,
    NBAttackTimes,
    NBAttack1Times,
    AAAttackTimes5,
    FAAttackTimes5,
    VAAttackTimes5,
    NBAttackTimes5,
    NBAttack1Times5,
    PowerPack,
    Coins1,
    Coins2,
    Coins3,
    Level,
    Ads,
    Transform,
    AOAttackTimes,
    FOAttackTimes,
    VOAttackTimes,
    GFAttackTimes,
    BHAttackTimes,
  }
}
