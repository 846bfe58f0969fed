/*
 * Keeps the game's persistent player settings and unlock progress in one static SettingsData
 * record, exposing its fields through static properties whose setters mostly rewrite the whole
 * record to isolated storage. Initialize creates an instance and adds it to the game's components;
 * the constructor calls Load, which either reads a version-1 binary file or writes defaults when
 * none exists. Level progress flows through LevelUnlockMessage into UnlockSuperAttacks, which
 * compares a level against the thresholds in AttacksLevelAvalab and clears locked flags.
 * GetUnlockedButtons and GetUnlockedWeapons then read those flags. The ScreenSize setter derives a
 * logical resolution and retina scale from the physical screen size.
 */
using System;
using Microsoft.Xna.Framework;
using Main.Towers;
using Main.Managers;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO.IsolatedStorage;



namespace Main.Managers
{
    using StoreItemType = MyScreens.StoreItemType;

    public class SettingsManager : GameComponent
    {
		/// <summary>
		/// Instance created by Initialize and registered as a game component; the static members do
		/// not read it.
		/// </summary>
		private static SettingsManager settingsManger = null;
		public static bool SharingIsActive = false;
		public static bool IsRetinaDisplay = false;
		/// <summary>
		/// Shared backing record for every persisted property below. Save serializes it through the
		/// property getters, and Load fills it field by field.
		/// </summary>
		static SettingsData DataToSave = new SettingsData ();

		public static float LevelPackPrice = 0;
		public static float EnergyDisks1Price = 0;
		public static float EnergyDisks2Price = 0;
		public static float EnergyDisks3Price = 0;

		/// <summary>
		/// Widths above this count as a high-density display; the ScreenSize setter divides the
		/// physical size down to this width.
		/// </summary>
		private static int MAXSCREENWIDTH = 1366;
		/// <summary>
		/// Physical-to-logical pixel ratio; it stays 1 until a screen wider than MAXSCREENWIDTH is
		/// assigned to ScreenSize.
		/// </summary>
		private static float retina_scale = 1.0f;
		public static int WeaponUseType = 0;

		/// <summary>
		/// Equals the length of Guid.ToString() in its default hyphenated format, which is what
		/// GetDeviceID produces.
		/// </summary>
		public static int GUIDLength = 36;
        public SettingsManager(Game game)
            : base(game)
        {
			// Replaces the record with a fresh instance before Load, so any fields the file or
			// Default do not set start from SettingsData's own initial values.
			DataToSave = new SettingsData ();
            Load();
        }

		/// <summary>
		/// Builds the list in a fixed order by testing each locked flag separately, so the result
		/// follows this order rather than the order of unlocking. UnlockSuperAttacks never clears
		/// the black hole, gravity field or bullet time flags, so those buttons appear only when
		/// something else unlocks them.
		/// </summary>
		public static List<BooleanImageGameButtonType> GetUnlockedButtons ()
		{
			List<BooleanImageGameButtonType> buttons = new List<BooleanImageGameButtonType> ();
			if (!SettingsManager.AsteroidAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.AsteroidAttack);
			}
			if (!SettingsManager.FreezeAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.FreezeAttack);
			}
			if (!SettingsManager.VirusAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.VirusAttack);
			}
			if (!SettingsManager.NuclearAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.NuclearAttack);
			}
			if (!SettingsManager.GFAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.GravityField);
			}
			if (!SettingsManager.BHAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.BlackHoleAttack);
			}
			if (!SettingsManager.AsteroidAttackAllLocked) {
				buttons.Add (BooleanImageGameButtonType.AsteroidAttackAll);
			}
			if (!SettingsManager.FreezeAttackAllLocked) {
				buttons.Add (BooleanImageGameButtonType.FreezeAttackAll);
			}
			if (!SettingsManager.VirusAttackAllLocked) {
				buttons.Add (BooleanImageGameButtonType.VirusAttackAll);
			}
			if (!SettingsManager.NeutronAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.NeutronAttack);
			}
			if (!SettingsManager.BTAttackLocked) {
				buttons.Add (BooleanImageGameButtonType.BulletTime);
			}
			return buttons;
		}
		/// <summary>
		/// Level at which each store item becomes available. Several members share a value, so the
		/// storm and times variants unlock at the same level as their base attack; for example,
		/// AAAttack, AAAttackTimes and AAAttackTimes5 are all 3.
		/// </summary>
		private enum AttacksLevelAvalab : int {
			AOAttack = 2,
			AAAttack = 3,
			AAAttackTimes = 3,
			AAAttackTimes5 = 3,
			FOAttack = 5,
			FAAttack = 7,
			FAAttackTimes = 7,
			FAAttackTimes5 = 7,
			VOAttack = 10,
			VAAttack = 13,
			VAAttackTimes = 13,
			VAAttackTimes5 = 13,
			NBAttack = 16,
			NBAttack1 = 20,
			NBAttack1Times = 20,
			NBAttack1Times5 = 20
		};
		/// <summary>
		/// Maps a store item to its unlock level by reading the matching enum member. For an
		/// int-backed enum, GetHashCode yields the underlying value, so AAAttack returns 3 and
		/// NBAttack1 returns 20. Items not listed return 0, which any level already satisfies.
		/// </summary>
		public static int SuperAttacksUnlockLevel (StoreItemType item)
		{
			switch (item) {
			case StoreItemType.AAAttack:
				return AttacksLevelAvalab.AAAttack.GetHashCode ();
			case StoreItemType.AOAttack:
				return AttacksLevelAvalab.AOAttack.GetHashCode ();
			case StoreItemType.FAAttack:
				return AttacksLevelAvalab.FAAttack.GetHashCode ();
			case StoreItemType.FOAttack:
				return AttacksLevelAvalab.FOAttack.GetHashCode ();
			case StoreItemType.VAAttack:
				return AttacksLevelAvalab.VAAttack.GetHashCode ();
			case StoreItemType.VOAttack:
				return AttacksLevelAvalab.VOAttack.GetHashCode ();
			case StoreItemType.NBAttack:
				return AttacksLevelAvalab.NBAttack.GetHashCode ();
			case StoreItemType.NBAttack1:
				return AttacksLevelAvalab.NBAttack1.GetHashCode ();
			case StoreItemType.FAAttackTimes:
				return AttacksLevelAvalab.FAAttackTimes.GetHashCode ();
			case StoreItemType.FAAttackTimes5:
				return AttacksLevelAvalab.FAAttackTimes5.GetHashCode ();
			case StoreItemType.VAAttackTimes:
				return AttacksLevelAvalab.VAAttackTimes.GetHashCode ();
			case StoreItemType.VAAttackTimes5:
				return AttacksLevelAvalab.VAAttackTimes5.GetHashCode ();
			case StoreItemType.AAAttackTimes:
				return AttacksLevelAvalab.AAAttackTimes.GetHashCode ();
			case StoreItemType.AAAttackTimes5:
				return AttacksLevelAvalab.AAAttackTimes5.GetHashCode ();
			case StoreItemType.NBAttack1Times:
				return AttacksLevelAvalab.NBAttack1Times.GetHashCode ();
			case StoreItemType.NBAttack1Times5:
				return AttacksLevelAvalab.NBAttack1Times5.GetHashCode ();
			default:
				return 0;
			}
		}
		/// <summary>
		/// Returns the store caption for a locked item. For the three asteroid-all items, once the
		/// storm variant is usable, the caption names the next purchase instead of the level.
		/// Example: AAAttack with AsteroidAttackAllCanUse false gives "unlock level 3". Unknown
		/// items give an empty string.
		/// </summary>
		public static string SuperAttacksUnlockLevelMsg (StoreItemType item)
		{
			switch (item) {
			case StoreItemType.AAAttack:
				if(SettingsManager.AsteroidAttackAllCanUse) return "unlock fire asteroid";
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.AAAttackTimes:
				return "unlock asteroid storm";
			case StoreItemType.AAAttackTimes5:
				return "unlock fire storm";
			case StoreItemType.AOAttack:
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.FAAttack:
				if(SettingsManager.FreezeAttackAllCanUse) return "unlock ice asteroid";
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.FAAttackTimes:
				return "unlock ice storm";
			case StoreItemType.FAAttackTimes5:
				return "unlock ice storm";
			case StoreItemType.FOAttack:
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.VOAttack:
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.VAAttack:
				if(SettingsManager.VirusAttackAllCanUse) return "unlock toxic asteroid";
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.VAAttackTimes:
				return "unlock toxic storm";
			case StoreItemType.VAAttackTimes5:
				return "unlock toxic storm";
			case StoreItemType.NBAttack:
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.NBAttack1:
				return "unlock level " + SuperAttacksUnlockLevel (item);
			case StoreItemType.NBAttack1Times:
				return "unlock neutron bomb";
			case StoreItemType.NBAttack1Times5:
				return "unlock neutron bomb";
			default:
				return "";
			}
		}
		/// <summary>
		/// Unlocks every attack whose threshold is at or below the level, not only the one that
		/// matches it exactly. Example: level 7 meets the thresholds 2, 3, 5 and 7, so the
		/// asteroid, asteroid storm, ice and ice storm attacks unlock, while the toxic attack at 10
		/// stays locked. Each flag change goes through a saving setter, so level 20 rewrites the
		/// file sixteen times.
		/// </summary>
		public static void UnlockSuperAttacks (int level)
		{
			// Widened to long only for the comparisons; the thresholds are small ints.
			long num = level;
			if (num >= SuperAttacksUnlockLevel(StoreItemType.AOAttack))
			{
				SettingsManager.AsteroidAttackLocked = false;
				SettingsManager.AsteroidAttackCanUse = true;
			}
			if (num >= SuperAttacksUnlockLevel(StoreItemType.AAAttack))
			{
				SettingsManager.AsteroidAttackAllLocked = false;
				SettingsManager.AsteroidAttackAllCanUse = true;
			}
			if (num >= SuperAttacksUnlockLevel(StoreItemType.FOAttack))
			{
				SettingsManager.FreezeAttackLocked = false;
				SettingsManager.FreezeAttackCanUse = true;
			}
			if (num >= SuperAttacksUnlockLevel(StoreItemType.FAAttack))
			{
				SettingsManager.FreezeAttackAllLocked = false;
				SettingsManager.FreezeAttackAllCanUse = true;
			}
			if (num >= SuperAttacksUnlockLevel(StoreItemType.VOAttack))
			{
				SettingsManager.VirusAttackLocked = false;
				SettingsManager.VirusAttackCanUse = true;
			}
			if (num >= SuperAttacksUnlockLevel(StoreItemType.VAAttack))
			{
				SettingsManager.VirusAttackAllLocked = false;
				SettingsManager.VirusAttackAllCanUse = true;
			}
			if (num >= SuperAttacksUnlockLevel(StoreItemType.NBAttack))
			{
				SettingsManager.NuclearAttackLocked = false;
				SettingsManager.NuclearAttackCanUse = true;
			}
			if (num >= SuperAttacksUnlockLevel(StoreItemType.NBAttack1))
			{
				SettingsManager.NeutronAttackLocked = false;
				SettingsManager.NeutronAttackCanUse = true;
			}
		}
		/// <summary>
		/// Returns the button name in element 0 and the message in element 1 for the eight unlock
		/// levels. It returns null if that level's attack is already usable, so the message is
		/// shown only once. For any other level, it returns a two-element array with both entries
		/// null, so callers must check both cases.
		/// </summary>
		public static string[] LevelUnlockMessage (int level)
		{
			string[] line = new string[2];
			// Each branch checks only the CanUse flag of its own attack, then unlocks everything
			// up to that level. Reaching level 3 first, for example, also unlocks the level-2
			// asteroid attack.
			if (level == 2) {
                if (SettingsManager.AsteroidAttackCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "AOButton";
                    line[1] = "Asteroid Attack unlocked";
                    UnlockSuperAttacks(2);
                }
			} else if (level == 3) {
                if (SettingsManager.AsteroidAttackAllCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "AAButton";
                    line[1] = "Asteroid Storm Attack unlocked";
                    UnlockSuperAttacks(3);
                }
			} else if (level == 7) {
                if (SettingsManager.FreezeAttackAllCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "FAButton";
                    line[1] = "Ice Strom Attack unlocked";
                    UnlockSuperAttacks(7);
                }
			} else if (level == 5) {
                if (SettingsManager.FreezeAttackCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "FOButton";
                    line[1] = "Ice Asteroid Attack unlocked";
                    UnlockSuperAttacks(5);
                }
			} else if (level == 10) {
                if (SettingsManager.VirusAttackCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "VOButton";
                    line[1] = "Toxic Asteroid Attack unlocked";
                    UnlockSuperAttacks(10);
                }
			} else if (level == 13) {
                if (SettingsManager.VirusAttackAllCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "VAButton";
                    line[1] = "Toxic Strom Attack unlocked";
                    UnlockSuperAttacks(13);
                }
			} else if (level == 16) {
                if (SettingsManager.NuclearAttackCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "NBButton";
                    line[1] = "Nuclear Bomb unlocked";
                    UnlockSuperAttacks(16);
                }
			} else if (level == 20) {
                if (SettingsManager.NeutronAttackCanUse)
                {
                    line = null;
                }
                else
                {
                    line[0] = "NB1Button";
                    line[1] = "Neutron Bomb unlocked";
                    UnlockSuperAttacks(20);
                }
			}
			return line;
		}

		/// <summary>
		/// The Normal weapon is always present and first; Freeze and Virus follow only when their
		/// locked flags are cleared.
		/// </summary>
		public static List<WeaponType> GetUnlockedWeapons ()
		{
			List<WeaponType> weapons = new List<WeaponType> ();
			weapons.Add (WeaponType.Normal);
			if (!SettingsManager.FreezeWeaponLocked)
				weapons.Add (WeaponType.Freeze);
			if (!SettingsManager.VirusWeaponLocked)
				weapons.Add (WeaponType.Virus);
			return weapons;
		}

		/// <summary>
		/// Must run once at startup before the settings are relied on, because creating the
		/// component is what triggers Load. A null game leaves nothing loaded and DataLoaded false.
		/// </summary>
		public static void Initialize (Game game)
		{
			if (game == null)
				return;
			settingsManger = new SettingsManager (game);
			game.Components.Add (settingsManger);
		}

		/// <summary>
		/// Produces a new random Guid on every call, so the identity persists only because Default
		/// keeps an existing GUID and Save stores it.
		/// </summary>
		private static string GetDeviceID ()
		{
			Guid myGUID = Guid.NewGuid ();
			return myGUID.ToString ();
		}

		/// <summary>
		/// Writes defaults straight into the record without going through the properties, so no
		/// save happens here; callers save afterwards when needed. Version, language and the level
		/// totals are not touched and keep their current values. A GUID that is already set is
		/// preserved, so resetting does not change the player's identity.
		/// </summary>
		private static void Default ()
		{
			MyTeam = 1;
			DataToSave.max_level = 1;
			DataToSave.music_on = true;
			DataToSave.sound_on = true;
			if (DataToSave.GUID == "")
				DataToSave.GUID = GetDeviceID ();
			DataToSave.name = "";
			DataToSave.coins = 0;
			DataToSave.neutron_attack = 5;
			DataToSave.nuclear_attack = 5;
			DataToSave.asteroid_attack = 5;
			DataToSave.virus_attack = 5;
			DataToSave.freeze_attack = 5;

			DataToSave.asteroid_attack_locked = true;
			DataToSave.freeze_attack_locked = true;
			DataToSave.virus_attack_locked = true;
			DataToSave.bh_attack_locked = true;
			DataToSave.gf_attack_locked = true;
			DataToSave.nuclear_attack_locked = true;
			DataToSave.neutron_attack_locked = true;
			DataToSave.freeze_weapon_locked = true;
			DataToSave.virus_weapon_locked = true;
			DataToSave.bt_attack_locked = true;
			DataToSave.asteroid_attack_all_locked = true;
			DataToSave.freeze_attack_all_locked = true;
			DataToSave.virus_attack_all_locked = true;

			DataToSave.level_pack_locked = true;
			// The later assignment wins, so the defaults end with ads turned off.
			DataToSave.show_ads = true;

			DataToSave.show_ads = false;

			DataToSave.bt_attack_canuse = false;
			DataToSave.asteroid_attack_all_canuse = false;
			DataToSave.freeze_attack_all_canuse = false;
			DataToSave.virus_attack_all_canuse = false;

			DataToSave.bh_attack_canuse = false;
			DataToSave.gf_attack_canuse = false;
			DataToSave.nuclear_attack_canuse = false;
			DataToSave.neutron_attack_canuse = false;
			DataToSave.virus_attack_canuse = false;
			DataToSave.freeze_attack_canuse = false;
			DataToSave.asteroid_attack_canuse = false;
			DataToSave.freeze_weapon_canuse = false;
			DataToSave.virus_weapon_canuse = false;

			DataToSave.difficulty_level = Difficulty.Normal;
			DataToSave.input_method = InputMethod.GamePad;
		}

		public static string GetName ()
		{
			return SettingsManager.Name;
		}

		/// <summary>
		/// Set by Load: true only when no settings file existed yet.
		/// </summary>
		public static bool FirstTime;
		/// <summary>
		/// Persisted by Save and LoadVersion1 as its own static field, not in the record; Default
		/// sets it to 1.
		/// </summary>
		public static int MyTeam;

		/// <summary>
		/// Single file in the application's isolated store; Save overwrites it whole each time.
		/// </summary>
		static string filename = "settings.ti";
        static Vector2 screen_size_original;
        static Vector2 screen_size;
        public static Rectangle ScreenRectangleOriginal;
        public static Rectangle ScreenRectangle;

        public static Vector2 ScreenSizeOriginal
        {
            get { return screen_size_original; }
        }

        /// <summary>
        /// Getter returns the logical size used for layout; ScreenSizeOriginal keeps the physical
        /// size that was assigned.
        /// </summary>
        public static Vector2 ScreenSize
        {
            get
            {
                return screen_size;
            }
            set
            {
                // Example: 2732x2048 gives retina_scale 2732/1366 = 2 and a logical size of
                // 1366x1024. A width of 1280 takes the else branch and is used unchanged, and
                // retina_scale keeps whatever value it already had.
                if (value.X > MAXSCREENWIDTH)
                {
                    retina_scale = value.X / MAXSCREENWIDTH;
                    SettingsManager.IsRetinaDisplay = true;
                    screen_size = value;
                    screen_size.X = (float)Math.Round(screen_size.X / retina_scale);
                    screen_size.Y = (float)Math.Round(screen_size.Y / retina_scale);
                }
                else
                {
                    screen_size = value;
                    SettingsManager.IsRetinaDisplay = false;
                }
                // Both rectangles are rebuilt on every assignment so they always match the latest
                // size.
                screen_size_original = value;
                SettingsManager.ScreenRectangleOriginal = new Rectangle(0, 0, (int)screen_size_original.X, (int)screen_size_original.Y);
                SettingsManager.ScreenRectangle = new Rectangle(0, 0, (int)screen_size.X, (int)screen_size.Y);
            }
        }

        /// <summary>
        /// Scales speeds by the ratio of the screen diagonal to a 1280x720 diagonal, using the
        /// logical ScreenSize. Example: 2560x1440 gives sqrt((2560²+1440²)/(1280²+720²)) = 2, while
        /// exactly 1280x720 skips the calculation and returns 1.
        /// </summary>
        public static float StretchSpeed()
        {
            Vector2 original = new Vector2(1280f, 720f);
            Vector2 current = new Vector2(ScreenSize.X, ScreenSize.Y);
            if (original != current)
            {
                return (float)Math.Sqrt((current.X * current.X + current.Y * current.Y) / (original.X * original.X + original.Y * original.Y));
            }

            return 1f;
        }

        public static float RetinaScaleFactor
        {
            get { return retina_scale; }
        }
        /// <summary>
        /// Derived from MyTeam: team 1 faces 2, and any other value, including 2 or 0, faces 1.
        /// </summary>
        public static int EnemyTeam
        {
            get
            {
                if (SettingsManager.MyTeam == 1)
                    return 2;
                else
                    return 1;
            }
        }
        public static Language GameLanguage
        {
            get { return DataToSave.language; }
            set
            {
                DataToSave.language = value;

                Save();
            }
        }

		/// <summary>
		/// Stored as an int: only the value 1 reads as true. Setting false stores -1, so an unset
		/// value also reads as false.
		/// </summary>
		public static bool ShowRateMsg {
			get { 
				if (DataToSave.showratemsg != 1)
					return false;
				return true;
			}
			set {
				if (!value)
					DataToSave.showratemsg = -1;
				else
					DataToSave.showratemsg = 1;
                Save();
			}
		}

        public static Difficulty DifficultyLevel
        {
            get { return DataToSave.difficulty_level; }
            set
            {
                DataToSave.difficulty_level = value;
                Save();
            }
        }

        public static InputMethod GameInput
        {
            get { return DataToSave.input_method; }
            set
            {
                DataToSave.input_method = value;
                Save();
            }
        }

        #region SaveData
        public static int Version
        {
            get { return DataToSave.version; }
            set
            {
                DataToSave.version = value;
                Save();
            }
        }
        public static int MaxLevel
        {
            get { return DataToSave.max_level; }
            set
            {
                DataToSave.max_level = value;
                Save();
            }
        }

        public static int TotalLevelsNumber
        {
            get { return DataToSave.total_levels_number; }
            set
            {
                DataToSave.total_levels_number = value;
                Save();
            }
        }

		/// <summary>
		/// Unlocks the pack and, when the player has reached exactly the last demo level, advances
		/// MaxLevel by one so the first pack level opens. Example: with 10 demo levels and MaxLevel
		/// 10, MaxLevel becomes 11. If MaxLevel is anything else, it is left as is. This rewrites
		/// the file twice, once per setter.
		/// </summary>
		public static void BuyLevelPack ()
		{
			SettingsManager.LevelPackLocked = false;
			if (MaxLevel == TotalDemoLevelsNumber)
				MaxLevel += 1;
		}
		public static int TotalDemoLevelsNumber {
			get { return DataToSave.total_demo_levels_number; }
			set {
				DataToSave.total_demo_levels_number = value;
				Save ();
			}
		}
        public static bool MusicOn
        {
            get { return DataToSave.music_on; }
            set
            {
                DataToSave.music_on = value;
                Save();
            }
        }

        public static bool SoundOn
        {
            get { return DataToSave.sound_on; }
            set
            {
                DataToSave.sound_on = value;
                Save();
            }
        }

        public static string Name
        {
            get { return DataToSave.name; }
            set
            {
                DataToSave.name = value;
                Save();
            }
        }

        /// <summary>
        /// Unlike the other setters, this one does not call Save; the new value reaches disk only
        /// with the next save triggered elsewhere.
        /// </summary>
        public static string GUID
        {
            get { return DataToSave.GUID; }
            set
            {
                DataToSave.GUID = value;
            }
        }

		public static int NuclearAttack {
			get { return DataToSave.nuclear_attack; }
			set {
				DataToSave.nuclear_attack = value;
				Save ();
			}
		}

		
		public static int NeutronAttack {
			get { return DataToSave.neutron_attack; }
			set {
				DataToSave.neutron_attack = value;
				Save ();
			}
		}

		public static int Coins {
			get { return DataToSave.coins; }
			set {
				DataToSave.coins = value;
				Save ();
			}
		}

		public static int VirusAttack {
			get { return DataToSave.virus_attack; }
			set {
				DataToSave.virus_attack = value;
				Save ();
			}
		}

		public static int AsteroidAttack {
			get { return DataToSave.asteroid_attack; }
			set {
				DataToSave.asteroid_attack = value;
				Save ();
			}
		}

		public static int FreezeAttack {
			get { return DataToSave.freeze_attack; }
			set {
				DataToSave.freeze_attack = value;
				Save ();
			}
		}

		public static bool FreezeAttackLocked {
			get{ return DataToSave.freeze_attack_locked; }
			set { 
				DataToSave.freeze_attack_locked = value;
				Save ();
			}
		}

		public static bool VirusAttackLocked {
			get{ return DataToSave.virus_attack_locked; }
			set { 
				DataToSave.virus_attack_locked = value;
				Save ();
			}
		}
		public static bool AsteroidAttackLocked {
			get{ return DataToSave.asteroid_attack_locked; }
			set { 
				DataToSave.asteroid_attack_locked = value;
				Save ();
			}
		}

		public static bool FreezeAttackAllLocked {
			get{ return DataToSave.freeze_attack_all_locked; }
			set { 
				DataToSave.freeze_attack_all_locked = value;
				Save ();
			}
		}

		public static bool VirusAttackAllLocked {
			get{ return DataToSave.virus_attack_all_locked; }
			set { 
				DataToSave.virus_attack_all_locked = value;
				Save ();
			}
		}
		public static bool AsteroidAttackAllLocked {
			get{ return DataToSave.asteroid_attack_all_locked; }
			set { 
				DataToSave.asteroid_attack_all_locked = value;
				Save ();
			}
		}
		public static bool BHAttackLocked {
			get{ return DataToSave.bh_attack_locked; }
			set { 
				DataToSave.bh_attack_locked = value;
				Save ();
			}
		}
		public static bool GFAttackLocked {
			get{ return DataToSave.gf_attack_locked; }
			set { 
				DataToSave.gf_attack_locked = value;
				Save ();
			}
		}
		public static bool NuclearAttackLocked {
			get{ return DataToSave.nuclear_attack_locked; }
			set { 
				DataToSave.nuclear_attack_locked = value;
				Save ();
			}
		}
		
		public static bool NeutronAttackLocked {
			get{ return DataToSave.neutron_attack_locked; }
			set { 
				DataToSave.neutron_attack_locked = value;
				Save ();
			}
		}
		public static bool BTAttackLocked {
			get{ return DataToSave.bt_attack_locked; }
			set { 
				DataToSave.bt_attack_locked = value;
				Save ();
			}
		}

		public static bool VirusWeaponLocked {
			get{ return DataToSave.virus_weapon_locked; }
			set { 
				DataToSave.virus_weapon_locked = value;
				Save ();
			}
		}
		public static bool FreezeWeaponLocked {
			get{ return DataToSave.freeze_weapon_locked; }
			set { 
				DataToSave.freeze_weapon_locked = value;
				Save ();
			}
		}


		public static bool LevelPackLocked {
			get{ return DataToSave.level_pack_locked; }
			set { 
				DataToSave.level_pack_locked = value;
				Save ();
			}
		}

		public static bool ShowAds {
			get {
				return DataToSave.show_ads;
			}
			set {
				DataToSave.show_ads = value;
				Save ();
			}
		}

		public static bool FreezeAttackCanUse {
			get{ return DataToSave.freeze_attack_canuse; }
			set { 
				DataToSave.freeze_attack_canuse = value;
				Save ();
			}
		}
		
		public static bool VirusAttackCanUse {
			get{ return DataToSave.virus_attack_canuse; }
			set { 
				DataToSave.virus_attack_canuse = value;
				Save ();
			}
		}
		public static bool AsteroidAttackCanUse {
			get{ return DataToSave.asteroid_attack_canuse; }
			set { 
				DataToSave.asteroid_attack_canuse = value;
				Save ();
			}
		}
		
		public static bool FreezeAttackAllCanUse {
			get{ return DataToSave.freeze_attack_all_canuse; }
			set { 
				DataToSave.freeze_attack_all_canuse = value;
				Save ();
			}
		}
		
		public static bool VirusAttackAllCanUse {
			get{ return DataToSave.virus_attack_all_canuse; }
			set { 
				DataToSave.virus_attack_all_canuse = value;
				Save ();
			}
		}
		public static bool AsteroidAttackAllCanUse {
			get{ return DataToSave.asteroid_attack_all_canuse; }
			set { 
				DataToSave.asteroid_attack_all_canuse = value;
				Save ();
			}
		}
		public static bool BHAttackCanUse {
			get{ return DataToSave.bh_attack_canuse; }
			set { 
				DataToSave.bh_attack_canuse = value;
				Save ();
			}
		}
		public static bool GFAttackCanUse {
			get{ return DataToSave.gf_attack_canuse; }
			set { 
				DataToSave.gf_attack_canuse = value;
				Save ();
			}
		}
		public static bool NuclearAttackCanUse {
			get{ return DataToSave.nuclear_attack_canuse; }
			set { 
				DataToSave.nuclear_attack_canuse = value;
				Save ();
			}
		}
		
		public static bool NeutronAttackCanUse {
			get{ return DataToSave.neutron_attack_canuse; }
			set { 
				DataToSave.neutron_attack_canuse = value;
				Save ();
			}
		}
		public static bool BTAttackCanUse {
			get{ return DataToSave.bt_attack_canuse; }
			set { 
				DataToSave.bt_attack_canuse = value;
				Save ();
			}
		}
		
		public static bool VirusWeaponCanUse {
			get{ return DataToSave.virus_weapon_canuse; }
			set { 
				DataToSave.virus_weapon_canuse = value;
				Save ();
			}
		}
		public static bool FreezeWeaponCanUse {
			get{ return DataToSave.freeze_weapon_canuse; }
			set { 
				DataToSave.freeze_weapon_canuse = value;
				Save ();
			}
		}

        #endregion

        public static int CurrentLevel;
		/// <summary>
		/// Levels 3 and below, including 0 and negative values, count as tutorial levels.
		/// </summary>
		public static bool IsCurrentLevelTutorial {
			get {
				if (CurrentLevel <= 3)
					return true;
				return false;
			}
		}
		
        /// <summary>
        /// Plain concatenation with no separator, so uniqueness rests on the GUID part.
        /// </summary>
        public static string UniqueUserName
        {
            get
            {
                return Name + DataToSave.GUID;
            }
        }

        #region Load/Save
        /// <summary>
        /// Rewrites the whole file on every call, because FileMode.Create truncates any existing
        /// file. The write order is the file format: it must match LoadVersion1 field for field,
        /// and new fields have to be appended at the end after language so older files can still be
        /// read. Enums are written as ints, and strings carry BinaryWriter's length prefix.
        /// </summary>
        public static void Save()
        {
            IsolatedStorageFile container = IsolatedStorageFile.GetUserStoreForApplication();
            using (IsolatedStorageFileStream dataStream = container.OpenFile(filename, FileMode.Create))
            {
				
                using (BinaryWriter writer = new BinaryWriter(dataStream))
                {
                    // Version comes first because Load reads it alone to choose how to parse the
                    // rest.
                    writer.Write(Version);
                    writer.Write(TotalLevelsNumber);
					// Read from the static field, matching LoadVersion1, which restores it there
					// rather than into the record.
					writer.Write(MyTeam);
                    writer.Write(MaxLevel);
                    writer.Write(MusicOn);
                    writer.Write(SoundOn);
                    writer.Write(Name);
                    writer.Write(GUID);
                    writer.Write(Coins);
                    writer.Write(NuclearAttack);
                    writer.Write(NeutronAttack);
                    writer.Write(AsteroidAttack);
                    writer.Write(VirusAttack);
                    writer.Write(FreezeAttack);

                    writer.Write(BTAttackLocked);
                    writer.Write(VirusAttackAllLocked);
                    writer.Write(FreezeAttackAllLocked);
                    writer.Write(AsteroidAttackAllLocked);
                    writer.Write(NuclearAttackLocked);
                    writer.Write(NeutronAttackLocked);
                    writer.Write(BHAttackLocked);
                    writer.Write(GFAttackLocked);
                    writer.Write(VirusAttackLocked);
                    writer.Write(FreezeAttackLocked);
                    writer.Write(AsteroidAttackLocked);
                    writer.Write(FreezeWeaponLocked);
                    writer.Write(VirusWeaponLocked);

                    writer.Write(LevelPackLocked);
                    writer.Write(BTAttackCanUse);
                    writer.Write(VirusAttackAllCanUse);
                    writer.Write(FreezeAttackAllCanUse);
                    writer.Write(AsteroidAttackAllCanUse);
                    writer.Write(NuclearAttackCanUse);
                    writer.Write(NeutronAttackCanUse);
                    writer.Write(BHAttackCanUse);

                    writer.Write(GFAttackCanUse);
                    writer.Write(VirusAttackCanUse);
                    writer.Write(FreezeAttackCanUse);
                    writer.Write(AsteroidAttackCanUse);
                    writer.Write(FreezeWeaponCanUse);
                    writer.Write(VirusWeaponCanUse);
                    writer.Write((int)DifficultyLevel);
                    writer.Write((int)GameInput);
                    writer.Write(ShowAds);
                    // Last field, which LoadVersion1 reads only if bytes remain.
                    writer.Write((int)GameLanguage);

                    //prevent opening 2 streams at the same time
                    writer.Close();
                    dataStream.Close();

                }
            }
        }

		/// <summary>
		/// Set once Load finishes, even when reading throws, because it is assigned in the finally
		/// block.
		/// </summary>
		public static bool DataLoaded = false;
		
		/// <summary>
		/// Three paths: no file means defaults plus a first save; version 1 means defaults overlaid
		/// by the file's values; any other version means the contents are discarded, defaults are
		/// applied and the file is rewritten. A truncated file makes the reader throw, and that
		/// exception propagates after the finally block runs.
		/// </summary>
		public static void Load ()
		{
			IsolatedStorageFile container = IsolatedStorageFile.GetUserStoreForApplication();

			if (container.FileExists (filename)) {
				FirstTime = false;
				// Opened outside a using block, so the stream is released only when the reader is
				// closed in the finally block.
				IsolatedStorageFileStream dataStream = new IsolatedStorageFileStream (filename, FileMode.Open, container);
				using (BinaryReader reader = new BinaryReader (dataStream)) {

					try {
						// Written directly to the record so the check below reads it without
						// triggering a save.
						DataToSave.version = reader.ReadInt32 ();

						if (Version == 1) {
							// Defaults run first so that any field the version-1 reader does not
							// reach still holds a sane value.
							Default ();
							LoadVersion1 (reader);
						} else {

							Default ();
							// Default does not reset the version, so the rewritten file keeps the
							// version number that was just read.
							Save ();
						}
                        
                    }
                    finally
                    {
                        DataLoaded = true;
                        //prevent opening 2 streams at the same time
                        reader.Close();
                    }

                }
            }
            else
            {
				FirstTime = true;
				Default ();
                Save();
                DataLoaded = true;
            }
        }
		/// <summary>
		/// Must read fields in exactly the order and with the exact types Save writes them; one
		/// mismatch shifts every later field. Ints read back into enums are cast without range
		/// checks.
		/// </summary>
		private static void LoadVersion1(BinaryReader reader)
		{
			DataToSave.total_levels_number = reader.ReadInt32();
			MyTeam = reader.ReadInt32();
			DataToSave.max_level = reader.ReadInt32();
			DataToSave.music_on = reader.ReadBoolean();
			DataToSave.sound_on = reader.ReadBoolean();
			DataToSave.name = reader.ReadString();
			DataToSave.GUID = reader.ReadString();
			DataToSave.coins = reader.ReadInt32();

			DataToSave.nuclear_attack = reader.ReadInt32();
			DataToSave.neutron_attack = reader.ReadInt32();
			DataToSave.asteroid_attack = reader.ReadInt32();
			DataToSave.virus_attack = reader.ReadInt32();
			DataToSave.freeze_attack = reader.ReadInt32();

			DataToSave.bt_attack_locked = reader.ReadBoolean();
			DataToSave.virus_attack_all_locked = reader.ReadBoolean();
			DataToSave.freeze_attack_all_locked = reader.ReadBoolean();
			DataToSave.asteroid_attack_all_locked = reader.ReadBoolean();
			DataToSave.nuclear_attack_locked = reader.ReadBoolean();
			DataToSave.neutron_attack_locked = reader.ReadBoolean();
			DataToSave.bh_attack_locked = reader.ReadBoolean();
			DataToSave.gf_attack_locked = reader.ReadBoolean();
			DataToSave.virus_attack_locked = reader.ReadBoolean();
			DataToSave.freeze_attack_locked = reader.ReadBoolean();
			DataToSave.asteroid_attack_locked = reader.ReadBoolean();
			DataToSave.freeze_weapon_locked = reader.ReadBoolean();
			DataToSave.virus_weapon_locked = reader.ReadBoolean();

			DataToSave.level_pack_locked = reader.ReadBoolean();
			DataToSave.bt_attack_canuse = reader.ReadBoolean();
			DataToSave.virus_attack_all_canuse = reader.ReadBoolean();
			DataToSave.freeze_attack_all_canuse = reader.ReadBoolean();
			DataToSave.asteroid_attack_all_canuse = reader.ReadBoolean();
			DataToSave.nuclear_attack_canuse = reader.ReadBoolean();
			DataToSave.neutron_attack_canuse = reader.ReadBoolean();
			DataToSave.bh_attack_canuse = reader.ReadBoolean();
			DataToSave.gf_attack_canuse = reader.ReadBoolean();
			DataToSave.virus_attack_canuse = reader.ReadBoolean();
			DataToSave.freeze_attack_canuse = reader.ReadBoolean();
			DataToSave.asteroid_attack_canuse = reader.ReadBoolean();
			DataToSave.freeze_weapon_canuse = reader.ReadBoolean();
			DataToSave.virus_weapon_canuse = reader.ReadBoolean();
			// Read into a local first, then cast, because the file stores these enums as plain
			// ints.
			int difficulty_level = reader.ReadInt32();
			DataToSave.difficulty_level = (Difficulty)difficulty_level;
			int input_method = reader.ReadInt32();
			DataToSave.input_method = (InputMethod)input_method;
			DataToSave.show_ads = reader.ReadBoolean();
			// Files saved before the language was written end here and keep the default.
			if (reader.BaseStream.Position < reader.BaseStream.Length)
				DataToSave.language = (Language)reader.ReadInt32();
		}
        #endregion
    }
}
