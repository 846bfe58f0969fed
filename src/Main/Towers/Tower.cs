/*
 * Models one capturable base: it holds team, level and health, gains or loses health on a timer,
 * turns level into weapon speed and money income, and runs timed upgrades and a capture animation.
 * Static sprite-sheet rectangles and shared settings come from LoadContent and SetStaticParams,
 * which must run before any tower is built. Each tower is then constructed and placed with
 * Initialise, which builds its position-dependent rectangles and animations. Each frame the owner
 * calls Update and then the four draw passes (DrawNorm1, DrawAdditive1, DrawAdditive2, DrawNorm2)
 * against their matching sheets. Setting Position, Level or Team at once recomputes the cached
 * source and destination rectangles that those passes read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml;
using Main.Managers;

namespace Main.Towers {
	/// <summary>
	/// Subclasses can override the virtual texture, level-dependency and draw hooks. The base
	/// versions expect a base strip with one frame per level and a health indicator strip with nine
	/// frames.
	/// </summary>
	public class Tower {
		/// <summary>
		/// Shared by all towers; it picks glow frames and which bone sprite the capture animation
		/// shows.
		/// </summary>
		static private System.Random		rnd = new System.Random();
		/// <summary>
		/// Index into the per-team arrays sized Utils.MaxTeamNumberWithNeutral. Team 0 gets no
		/// health regeneration and no income.
		/// </summary>
		private int my_team;

		public static SpriteSheetRuntime.SpriteSheet SpriteSheetAdditive1;
		public static SpriteSheetRuntime.SpriteSheet SpriteSheetNormal1;
		protected static SpriteSheetRuntime.SpriteSheet SpriteSheetAdditive2;
		protected static SpriteSheetRuntime.SpriteSheet SpriteSheetNormal2;

		public string		HomeColorStr;
		public Color		HomeColor = Color.White;
		
		protected Vector2	position;
		protected int		health; 
		protected static int texture_width;

		public bool 		WasSelected = false;
		public bool			IsAttackSelected = false;
		private bool		isselected = false;
		public bool 		IsSelected { get{ return isselected; } 
									set{ 
											isselected = value;
										} }

		public event EventHandler<EventArgs>	TeamChanged;

		/// <summary>
		/// -1 means no capture animation is running. DrawNorm1 draws the normal base only in that
		/// state, and DrawAdditive1 draws the capture frames in every other state.
		/// </summary>
		private int ChangeTeamAnimationCurrentFrame = -1;
		private int ChangeTeamAnimationCurrentLoop;
		/// <summary>
		/// Copied into ChangeTeamAnimationCurrentLoopsNum when a capture starts. The working copy
		/// is zeroed at the end, so the next capture starts again from this value.
		/// </summary>
		private int ChangeTeamAnimationLoopsNum = 3;
		private int ChangeTeamAnimationFramesInLoop = 2;
		private int ChangeTeamAnimationCurrentLoopsNum;

		/// <summary>
		/// Gates only the pulsing upgrade indicator in Update; the upgrades themselves do not check
		/// it.
		/// </summary>
		public bool			UpdatesUnlocked = true;
		public int			Index = -1;

		/// <summary>
		/// Recomputed at the start of every Update: true when health covers UpgradePrice and Level
		/// is below MaxLevel. It gates the upgrade button hit test and the button drawing.
		/// </summary>
		public bool			PossibleLevelUpdate;
		/// <summary>
		/// Recomputed each Update as Health &gt;= 5.
		/// </summary>
		public bool			PossibleWeaponUpdate;

		protected static Rectangle[]	HomeGraphic;
		protected static Rectangle[]	LoadWeaponGraphic;
		/// <summary>
		/// One info-panel rectangle per team. The widths are halved in InitBaseTexturesWithPos
		/// because each texture holds two animation frames side by side.
		/// </summary>
		protected Rectangle[]			HomeInfoBase;
		protected Rectangle				HomeInfoBaseFreezed;
		protected static Rectangle		HomeGraphicSelected;
		protected static Rectangle		HomeGraphicAttackSelected;
		protected static Rectangle		UpgradeGraphic;

		//Buttons textures
		protected static Rectangle WeaponTypeCenter;
		protected static Rectangle WeaponTypeNormal;
		protected static Rectangle WeaponTypeFreeze;
		protected static Rectangle WeaponTypeVirus;
		protected static Rectangle TowerUpgrade2;
		protected static Rectangle TowerUpgradeButton;
		protected static Rectangle TowerUpgradeCenterButton;

		protected static Rectangle WeaponTypeNormal2;
		protected static Rectangle WeaponTypeFreeze2;
		protected static Rectangle WeaponTypeVirus2;
		protected static Rectangle TowerUpgradeLck2;
		protected static Rectangle WeaponTypeNormalLck2;
		protected static Rectangle WeaponTypeFreezeLck2;
		protected static Rectangle WeaponTypeVirusLck2;
		protected static Rectangle TowerUpgradeAct2;
		protected static Rectangle WeaponTypeNormalAct2;
		protected static Rectangle WeaponTypeFreezeAct2;
		protected static Rectangle WeaponTypeVirusAct2;

		public Vector2 WeaponTypeNormalPos;
		public Vector2 WeaponTypeCenterPos;
		protected Vector2 WeaponTypeNormalPosOriginal;
		protected Vector2 WeaponTypeFreezePos;
		protected Vector2 WeaponTypeVirusPos;
		public Vector2 TowerUpgradePos1;
		public Vector2 WeaponTypeNormalPos1;
		protected Vector2 WeaponTypeFreezePos1;
		protected Vector2 WeaponTypeVirusPos1;
		protected Vector2 UpgradeShadowPos;
		public Vector2 TowerUpgradePos2;
		public Vector2 TowerUpgradeButtonPos;
		public Vector2 WeaponTypeNormalPos2;
		protected Vector2 WeaponTypeFreezePos2;
		protected Vector2 WeaponTypeVirusPos2;

		//Team change animation
		protected static Rectangle Bones1;
		protected static Rectangle Bones2;
		protected static Rectangle Glow;

		/// <summary>
		/// Source selects the level frame from the team's base strip. Dest is the 77x96 box whose
		/// corner is CenterInt.
		/// </summary>
		protected Rectangle HomeGraphicSource = new Rectangle();
		protected Rectangle HomeGraphicDest = new Rectangle();

		protected Rectangle LoadWeaponGraphicSource = new Rectangle();
		protected Rectangle LoadWeaponGraphicDest = new Rectangle();

		protected Rectangle HomeGraphic1Dest = new Rectangle();
		protected Rectangle HomeGraphic1 = new Rectangle();
		protected Rectangle HomeGraphic2 = new Rectangle();
		protected Rectangle GlowSource = new Rectangle();
		protected Rectangle HomeGraphicSource1 = new Rectangle();
		protected Rectangle HomeGraphicSource2 = new Rectangle();
		protected Rectangle Bones1Source = new Rectangle();
		protected Rectangle Bones2Source = new Rectangle();
		protected Rectangle GlowDest = new Rectangle();
		protected Rectangle BonesDest = new Rectangle();

		/// <summary>
		/// Filled from index 1 only, so index 0 keeps an empty rectangle.
		/// </summary>
		private static Rectangle[]		BaseAnimation;
		private Rectangle				collision_rect = new Rectangle();
		/// <summary>
		/// The base's destination box grown by 10 px on each side horizontally and 5 px vertically.
		/// IsPointInside tests taps against it.
		/// </summary>
		public Rectangle				touch_collision_rect = new Rectangle();
		public Rectangle				CollisionRect { get { return collision_rect; }   set { collision_rect = value;} }

		/// <summary>
		/// Holds Position minus half the base size, which is the top-left corner where the base is
		/// drawn.
		/// </summary>
		private Vector2					center = new Vector2();
		public Vector2					Center { get{ return center; } }

		private Point					center_int;
		public Point					CenterInt { get { return center_int; } }
		
		protected float					scale = 1.0f;
        private int selection_frames_num = 10;

		public static SpriteFont		Font;
		public static FontNumbers		     FontNum;
		protected Animation[]				UpdateGraphic;
 		protected Animation					HomeGraphicSelectedAnim;
 		protected Animation					HomeGraphicAttackSelectedAnim;
 		protected Animation					UpgradeAnim;
 		protected Animation[]				InfectionAnim;
 		protected Animation					FreezeShield;
 		protected Animation					VirusShield;

		protected int				MaxLevel = 5;		

		protected int StartUpgradeprice = 5;
		/// <summary>
		/// Example: Level 3 gives 3 * 5 = 15 health.
		/// </summary>
		public int UpgradePrice	{	get { return this.Level * IncrementalUpgradePrice; }}	

		protected static int IncrementalUpgradePrice = 5;
		protected static int SpriteTowersNumber = 5;
		static private Rectangle Pixel;

		/// <summary>
		/// 0 means idle, 1 a level upgrade, 2 a switch to Normal, 3 a switch to Freeze, 4 a switch
		/// to Virus.
		/// </summary>
		public int UpgradeState { get { return upgrade_in_progress; } }

		private Point position_int;
		public Point PositionInt { get { return position_int; } }
		/// <summary>
		/// Every assignment refreshes the integer copy and the corner point. It also refreshes the
		/// weapon launch point, the top point, every position-dependent rectangle and the sprite
		/// sources. This needs LoadContent to have run and the constructor's animations to exist.
		/// </summary>
		public Vector2 Position { 	
			get { return position; }
			set
			{
				position = value;
				position_int.X = (int)position.X;
				position_int.Y = (int)position.Y;
				// Width / 2 is integer division. Example: Position (400,300) gives center
				// (362,252), because 77/2 = 38 and 96/2 = 48.
				center.X = position.X - this.Width / 2;
				center.Y = position.Y - this.Height / 2;
				center_int.X = (int)center.X;
				center_int.Y = (int)center.Y;
				// Weapons start 37.5 px above the base position; PositionTop sits 30 px above.
				weapon_start_pos = position + new Vector2(0f, -37.5f);
                position_top = position + new Vector2( 0f, -30f );
				UpdatePostionDependencies();
				UpdateSpriteDrawing();
			} }

        private Vector2 position_top;
        public Vector2 PositionTop { get { return position_top; } }
		public float X { get { return this.Position.X;} } 
		public float Y { get { return this.Position.Y; } } 

		public int Health { get; set; }
		/// <summary>
		/// Assigning the current team does nothing. Assigning a new team is a capture.
		/// </summary>
		public int Team	{ 
			get 
			{
				return my_team;
			} 
			set
			{
				if( my_team != value )
				{
					// A capture costs one level but never drops below 1. The Level setter
					// recomputes speeds, health cap and sprites.
					if( this.Level > 1 )
					{
						this.Level--;
					}
					// Any pending upgrade is cancelled. The health it already cost is not
					// returned.
					upgrade_in_progress = 0;
					UpgradeAnim.Active = false;
					MusicManager.PlaySoundEffect( "TowerInvade" );
					// UpdateTeam records TeamOld before switching, and the capture animation uses
					// TeamOld.
					UpdateTeam(value);
				}
			} 
		}

		private Vector2		weapon_start_pos; 
		public Vector2		WeaponStartPos { get { return weapon_start_pos; } }

		public TowerType Type { get; set; }
		public WeaponType WType { get; set; }

		public float WeaponGenerationSpeed;
		public float WeaponSpeedMultiplyer;		
		/// <summary>
		/// Used in Update as the number of milliseconds between health ticks, not as a per-second
		/// rate.
		/// </summary>
		public float WeaponPerSecond;

		/// <summary>
		/// Set in the constructor. UpdateSpeedParams combines them with Level.
		/// </summary>
		protected float IncrementalWeaponGenerationSpeed;
		protected float IncrementalWeaponSpeed;
		protected float StartWeaponSpeed1;
		public float StartWeaponSpeed;
		public float MinWeaponSpeed;

		protected float StartWeaponGenerationSpeed;	
		public virtual Vector2 WeaponAnimationStep
		{
			get { return weapon_animation_step; }
		}
		public virtual float WeaponGrowScaleStep
		{
			get { return weapon_growscale_step; }
		}
		/// <summary>
		/// Milliseconds since the last health tick. It keeps growing during a freeze, so the first
		/// tick after a freeze can come at once.
		/// </summary>
		private int elapsed_time; 
		/// <summary>
		/// Frame of the health indicator, from 0 to 8, chosen from the ratio of health to maximum
		/// health.
		/// </summary>
		private int load_counter_index; 
		private int load_counter_width; 

		protected int				width;
		protected int				height;
		public int					Width { get { return width; } }
		public int					Height { get { return height; } }

		protected int 				level;
		public int					Level { 
			get{ return level; } 
			// Has no range check; only the constructor clamps to MaxLevel. The order matters:
			// dependencies first (health cap and weapon steps), then sprite sources, then speeds.
			set { level = value; UpdateLevelDependencies(); UpdateSpriteDrawing(); UpdateSpeedParams();}
		}
		/// <summary>
		/// Frame counts set in the constructor. sprites_num_lw also guards the indicator setup:
		/// while it is 0 the indicator rectangles are left alone.
		/// </summary>
		protected int sprites_num_hg;
		protected int sprites_num_lw;
		protected int sprites_num_l;

		/// <summary>
		/// Top-left of the info panel, placed beside the tower. Pos1 and Pos2 are where the level
		/// and health digits go.
		/// </summary>
		private Vector2 HomeInfoBasePos;
		private Vector2 HomeInfoBasePos1;
		private Vector2 HomeInfoBasePos2;

		/// <summary>
		/// While the limit is above 0 the tower is frozen: it gets no health ticks, no indicator
		/// update and no income until the elapsed time reaches the limit.
		/// </summary>
		private int elapsed_time_without_health;
		private int elapsed_time_without_health_limit;
		/// <summary>
		/// While the limit is above 0 the tower is infected, and each health tick takes a point
		/// away instead of adding one.
		/// </summary>
		private int elapsed_time_virus;
		private int elapsed_time_virus_limit;
		/// <summary>
		/// Income interval in milliseconds, 1000 by default. MakeUpgrade shortens it by
		/// IncrementalMoneyGenerationSpeed.
		/// </summary>
		protected int elapsed_money_time;
		protected int elapsed_money_time_limit;
		/// <summary>
		/// Zero in the base class, so a level upgrade leaves the income interval unchanged unless a
		/// subclass sets it.
		/// </summary>
		protected float IncrementalMoneyGenerationSpeed = 0f;

		public bool IsInfected
		{
			get {
				if( elapsed_time_virus_limit > 0 )
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Selection auras are drawn 25 px below the base position.
		/// </summary>
		private Vector2 selection_shift;

		public int StartDelay = -1;

		/// <summary>
		/// Shared by all towers and set once in SetStaticParams. UpdateMoney adds income to it.
		/// </summary>
		protected static MoneyManager TeamsMoney;
		protected static Vector2 ScreenSize;
 
		/// <summary>
		/// Set in CalcUpgradeTouchDelta as the offset from the weapon button centre to the touch
		/// point.
		/// </summary>
		private Vector2					upgrade_buttons_shift = new Vector2();
		private Vector2					upgrade_buttons_center_shift = new Vector2();

		private	int						max_health;
		public	int						MaxHealth { get { return max_health; } }
		
		/// <summary>
		/// Hit box around the base, grown or shrunk on each side by half of bounding_box_offset.
		/// The offset depends on DifficultyLevel.
		/// </summary>
		private Rectangle				bounding_box = new Rectangle();
		private static int				bounding_box_offset = 20;
		public Rectangle				BoundingBox { get { return bounding_box; } }

		private Vector2					weapon_animation_step = new Vector2();

		private Vector2					update_pos;
		public bool						ShowUpgradeOptions;
		private bool					show_upgrade_buttons;

		public bool						ShowUpgradeButtons
		{
			get{
				return show_upgrade_buttons;
			}
			set
			{
				show_upgrade_buttons = value;
			}
		}
		
		/// <summary>
		/// Set in SetStaticParams. DrawTapUpgradeButtons reads it and needs it to be set first.
		/// </summary>
		private static List<WeaponType> AvailableWeaponTypes;
		/// <summary>
		/// Frame layout of the freeze and virus shield strips: 19 frames of 80x60.
		/// </summary>
		private int			shield_frame_width;
		private int			shield_frame_height;
		private int			shield_frame_number;
		private Vector2		texture_shift;

		/// <summary>
		/// Call once before building any tower. It stores the four sheets and looks up every shared
		/// rectangle by name. It also fixes the frame sizes of the glow, the bones and the base.
		/// </summary>
		public static void LoadContent( ContentManager content, SpriteSheetRuntime.SpriteSheet sha1, SpriteSheetRuntime.SpriteSheet shn1, SpriteSheetRuntime.SpriteSheet sha2, SpriteSheetRuntime.SpriteSheet shn2 )
		{
			SpriteSheetAdditive1 = sha1;
			SpriteSheetNormal1 = shn1;
			SpriteSheetAdditive2 = sha2;
			SpriteSheetNormal2 = shn2;

			Font = content.Load<SpriteFont>("Fonts/Courier New");
			FontNum = new FontNumbers( shn1, "TowerInfo" );
			// Tightens the gap between digits drawn by the number font.
			FontNum.Space = -1;

			BaseAnimation = new Rectangle[Utils.MaxTeamNumberWithNeutral];
			for( int i = 1; i < Utils.MaxTeamNumberWithNeutral; i ++ )
			{
				BaseAnimation[i] = SpriteSheetAdditive2.SourceRectangle("WeaponProgress" + Utils.TeamColorsStr[i]);
			}
			UpgradeGraphic = SpriteSheetAdditive2.SourceRectangle("Upgrade");

			WeaponTypeCenter = SpriteSheetNormal1.SourceRectangle("UpgradeCenter");
			WeaponTypeNormal = SpriteSheetNormal1.SourceRectangle("UpgradeWeaponButton");
			WeaponTypeFreeze = SpriteSheetNormal1.SourceRectangle("UpgradeFreezeButton");
			WeaponTypeVirus = SpriteSheetNormal1.SourceRectangle("UpgradeVirusButton");
			TowerUpgrade2 = SpriteSheetNormal1.SourceRectangle("UpgradeRed2");
			TowerUpgradeButton = SpriteSheetNormal1.SourceRectangle("OUYA_Y");
			TowerUpgradeCenterButton = SpriteSheetNormal1.SourceRectangle("UpgradeButton");

			WeaponTypeNormal2 = SpriteSheetNormal1.SourceRectangle("UpgradeWeaponButton2");
			WeaponTypeFreeze2 = SpriteSheetNormal1.SourceRectangle("UpgradeFreezeButton2");
			WeaponTypeVirus2 = SpriteSheetNormal1.SourceRectangle("UpgradeVirusButton2");
			TowerUpgradeLck2 = SpriteSheetNormal1.SourceRectangle("UpgradeRedLck2");
			WeaponTypeNormalLck2 = SpriteSheetNormal1.SourceRectangle("UpgradeWeaponButtonLck2");
			WeaponTypeFreezeLck2 = SpriteSheetNormal1.SourceRectangle("UpgradeFreezeButtonLck2");
			WeaponTypeVirusLck2 = SpriteSheetNormal1.SourceRectangle("UpgradeVirusButtonLck2");
			TowerUpgradeAct2 = SpriteSheetNormal1.SourceRectangle("UpgradeRedAct2");
			WeaponTypeNormalAct2 = SpriteSheetNormal1.SourceRectangle("UpgradeWeaponButtonAct2");
			WeaponTypeFreezeAct2 = SpriteSheetNormal1.SourceRectangle("UpgradeFreezeButtonAct2");
			WeaponTypeVirusAct2 = SpriteSheetNormal1.SourceRectangle("UpgradeVirusButtonAct2");

			Pixel = SpriteSheetNormal1.SourceRectangle("pixel");

			Bones1 = SpriteSheetNormal1.SourceRectangle("BaseBoneBlack");
			Bones2 = SpriteSheetNormal1.SourceRectangle("BaseBoneBlue");
			Glow = SpriteSheetNormal1.SourceRectangle("TowerGlow");
			HomeGraphicSelected = SpriteSheetAdditive1.SourceRectangle("SelectionAuraAnim");
			HomeGraphicAttackSelected = SpriteSheetAdditive1.SourceRectangle("SelectionAuraAttackAnim");
			HomeGraphic = new Rectangle[Utils.MaxTeamNumberWithNeutral];
			LoadWeaponGraphic = new Rectangle[Utils.MaxTeamNumberWithNeutral];
			for( int i = 0; i < Utils.MaxTeamNumberWithNeutral; i ++ )
			{
				HomeGraphic[i] = SpriteSheetNormal1.SourceRectangle("MainBase" + TeamColors.GetColorStr(i));
				LoadWeaponGraphic[i] = SpriteSheetNormal1.SourceRectangle("Indicator" + TeamColors.GetColorStr(i));
			}
			// The glow and bone strips each hold five frames side by side.
			glow_width = Glow.Width / 5;
			bone_width = Bones1.Width / 5;

			// The base strip holds one frame per level, five in all, so Size is a single frame and
			// Size2 is half of it.
			texture_width = HomeGraphic[0].Width;
			Size = new Vector2( HomeGraphic[0].Width / 5, HomeGraphic[0].Height );
			Size2 = Size / 2.0f;
		}

		/// <summary>
		/// Call before the first tower is built: ScreenSize is read in InitBaseTexturesWithPos and
		/// StretchSpeed, and the weapon list is read when drawing upgrade buttons.
		/// </summary>
		static public void SetStaticParams( MoneyManager teams_money, Vector2 screen_size, List<WeaponType> WeaponTypes )
		{
			TeamsMoney = teams_money;
			ScreenSize = screen_size;
			AvailableWeaponTypes = WeaponTypes;
		}

		/// <summary>
		/// Width, speeds and rectangles are filled in here. The tower stays transparent until
		/// Initialise places it and sets its alpha.
		/// </summary>
		public Tower( WeaponType weapon_type, int level, int health, int team )
		{
 			// No handler can be subscribed to TeamChanged yet, so this only sets colour and sprite
 			// sources and starts no capture animation.
 			UpdateTeam(team);
			this.Health = health;
			// The Level setter runs here before width and the base speeds are set. The
			// UpdateSpeedParams call below and Initialise recompute what it derives.
			this.Level = level;
			this.WType = weapon_type;
			// The only clamp to MaxLevel. Later assignments to Level are not checked.
			if( this.Level > MaxLevel ) 
			{
				this.Level = MaxLevel;
			}
			width = 77;
			height = 96;
			sprites_num_hg = 5;
			sprites_num_lw = 9;
			sprites_num_l = 0;
			IncrementalWeaponGenerationSpeed = 0.2f;
			IncrementalWeaponSpeed = 0.5f;
			StartWeaponGenerationSpeed = 0.25f;
			// StartWeaponSpeed1 keeps the level-1 base, so UpdateSpeedParams can rebuild
			// StartWeaponSpeed without adding the bonus twice.
			StartWeaponSpeed = 6 * SettingsManager.StretchSpeed();
			StartWeaponSpeed1 = StartWeaponSpeed;
			MinWeaponSpeed = 3.5f * SettingsManager.StretchSpeed();
			elapsed_money_time_limit = 1000;

			this.IncrementalMoneyGenerationSpeed = 0f;
			UpdateSpeedParams();

			this.upgrade_in_progress = 0;

			shield_frame_width = 80;
			shield_frame_height = 60;
			shield_frame_number = 19;
			texture_shift = new Vector2( 0f, 0f );
			// The base and the indicator are drawn with TowerColor, so the tower stays invisible
			// until Initialise raises alpha to 255.
			this.TowerColor.A = 0;
			// Position is still zero here, so the info panel side is chosen as the left.
			// Initialise runs this again after placing the tower.
			InitBaseTextures();
			InitBaseTexturesWithPos();			
		}
		
		/// <summary>
		/// Sets Position first, because the rebuilt animations and rectangles below are placed
		/// around it. Then it resets timers and selection, makes the tower visible and fills in
		/// full source and destination sizes.
		/// </summary>
		public void Initialise( Vector2 Position )
		{
			this.Position = Position;
			elapsed_time = 0;
			IsSelected = false;

			PossibleLevelUpdate = false;
			PossibleWeaponUpdate = false;

			alpha = 1f;
			this.TowerColor.A = (byte)(alpha * 255);

			InitBaseTexturesWithPos();	
			this.InitPositionDepencencies();
			UpdateBaseTexture();
			this.InitSpriteDrawing();

			// Forces a collection of the youngest generation to clear garbage from the setup
			// allocations.
			System.GC.Collect( 0 );
		}

		/// <summary>
		/// Shared by the constructor and the Team setter. It swaps the team, drops selection and
		/// refreshes colour and sprites.
		/// </summary>
		private void UpdateTeam( int new_team )
		{
			this.TeamOld = my_team;
			my_team = new_team;
			IsSelected = false;
			UpdateBaseTexture();
			UpdateSpriteDrawing();
			// The capture animation runs only when a handler is attached. It runs three loops, and
			// CapturingTower stays true until UpdateTeamChangeAnimation ends it.
			if( TeamChanged != null )
			{
				Load2TeamsTextures();
				TeamChanged( this, EventArgs.Empty );
				ChangeTeamAnimationCurrentFrame = 0;
				ChangeTeamAnimationCurrentLoop = 0;
				ChangeTeamAnimationCurrentLoopsNum = ChangeTeamAnimationLoopsNum;
				CapturingTower = true;
			}
		}

		/// <summary>
		/// Example at level 1: generation 0.25 and an interval of 1000/0.25 = 4000 ms. At level 2:
		/// 0.25 + 1*(0.2*0.9) = 0.43, about 2326 ms. At level 3: 0.25 + 2*(0.2*0.8) = 0.57, about
		/// 1754 ms.
		/// </summary>
		protected void UpdateSpeedParams()
		{
			// Reads StartWeaponSpeed as the previous call left it, before the next line refreshes
			// it. It then scales the result by the screen diagonal ratio.
			WeaponSpeedMultiplyer = (StartWeaponSpeed + (Level - 1) * IncrementalWeaponSpeed) * StretchSpeed();
			StartWeaponSpeed = StartWeaponSpeed1 + (Level-1) * IncrementalWeaponSpeed * SettingsManager.StretchSpeed();
			// Each level's increment shrinks by 10% per level above 1, so the gain levels off.
			WeaponGenerationSpeed = StartWeaponGenerationSpeed + ((Level - 1) * (IncrementalWeaponGenerationSpeed * (1.0f - 0.1f * (Level - 1))));
			WeaponPerSecond = 1.0f / WeaponGenerationSpeed * 1000.0f;
		}

		/// <summary>
		/// Parses one base element. Enum names are matched without regard to case. A missing or
		/// non-numeric Level, Team, Health, X or Y attribute makes int.Parse throw.
		/// </summary>
		public static BaseParams Load( XmlReader reader )
		{
			BaseParams para = new BaseParams();
			para.type = (TowerType)Enum.Parse(typeof(TowerType), reader["Type"], true);
			// Falls back to the Type attribute when WType is absent.
			para.wtype = (WeaponType)Enum.Parse(typeof(WeaponType), reader["WType"] ?? reader["Type"], true);
			para.level = int.Parse(reader["Level"]);
			para.myteam = int.Parse(reader["Team"]);
			para.health = int.Parse(reader["Health"]);
			para.pos.X = int.Parse(reader["X"]);
			para.pos.Y = int.Parse(reader["Y"]);
			return para;
		}
		
		/// <summary>
		/// Picks level and glow frames for the capture sprites. HomeGraphic1 and HomeGraphic2 hold
		/// real rectangles only after Load2TeamsTextures runs.
		/// </summary>
		private void InitBaseTextures()
		{
			this.GlowSource = new Rectangle( Glow.X + glow_current_frame * glow_width, Glow.Y, glow_width, Glow.Height);
			HomeGraphicSource1.X = HomeGraphic1.X + ((Level - 1) * Width);
			HomeGraphicSource1.Y = HomeGraphic1.Y;
			HomeGraphicSource1.Width = Width;
			HomeGraphicSource1.Height = Height;

			HomeGraphicSource2.X = HomeGraphic2.X + ((Level - 1) * Width);
			HomeGraphicSource2.Y = HomeGraphic2.Y;
			HomeGraphicSource2.Width = Width;
			HomeGraphicSource2.Height = Height;
			
			Bones1Source.X = Bones1.X + ((Level - 1) * bone_width);
			Bones1Source.Y = Bones1.Y;
			Bones1Source.Width = bone_width;
			Bones1Source.Height = Bones1.Height;

			Bones2Source.X = Bones2.X + ((Level - 1) * bone_width);
			Bones2Source.Y = Bones2.Y;
			Bones2Source.Width = bone_width;
			Bones2Source.Height = Bones1.Height;
		}
		/// <summary>
		/// Creates new animation objects each call, all placed around the current Position. It must
		/// therefore run again after the tower is moved, which Initialise does.
		/// </summary>
		private void InitBaseTexturesWithPos()
		{
			FreezeShield = new Animation();
			FreezeShield.Initialize( SpriteSheetAdditive2.SourceRectangle("FreezeSlides"), this.Position - texture_shift, shield_frame_width, shield_frame_height, shield_frame_number, 50, Color.White, 1f, true);

			VirusShield = new Animation();
			VirusShield.Initialize( SpriteSheetAdditive2.SourceRectangle("VirusSlides"), this.Position - texture_shift, shield_frame_width, shield_frame_height, shield_frame_number, 50, Color.White, 1f, true);

			InfectionAnim = new Animation[Utils.MaxTeamNumberWithNeutral];
			for( int i = 0; i < Utils.MaxTeamNumberWithNeutral; i ++ )
			{
				Rectangle textu = SpriteSheetAdditive2.SourceRectangle("Infection" + TeamColors.GetColorStr(i));
				InfectionAnim[i] = new Animation();
				// Six-frame infection strip for each team, drawn 13 px below the base.
				InfectionAnim[i].Initialize( textu, this.Position + new Vector2(0f, 13f), textu.Width / 6, textu.Height, 6, 50, Color.White, 1f, true);
			}
			selection_shift = new Vector2(0f, 25f);
			HomeGraphicSelectedAnim = new Animation();
            HomeGraphicSelectedAnim.Initialize(HomeGraphicSelected, this.Position + selection_shift, HomeGraphicSelected.Width / selection_frames_num, HomeGraphicSelected.Height, selection_frames_num, 50, Color.White, 1f, true);
			// Both selection auras fade in and out instead of snapping: the plain aura over 500
			// ms, the attack aura over 1000 ms.
			HomeGraphicSelectedAnim.SlowDim = true;
			HomeGraphicSelectedAnim.dim_transition_alpha = 0f;
			HomeGraphicSelectedAnim.DimTime = 500f;
			HomeGraphicSelectedAnim.Active = false;

			HomeGraphicAttackSelectedAnim = new Animation();
			HomeGraphicAttackSelectedAnim.Initialize( HomeGraphicAttackSelected, this.Position + selection_shift, HomeGraphicSelected.Width / selection_frames_num, HomeGraphicSelected.Height, selection_frames_num, 50, Color.White, 1f, true);
			HomeGraphicAttackSelectedAnim.SlowDim = true;
			HomeGraphicAttackSelectedAnim.dim_transition_alpha = 0f;
			HomeGraphicAttackSelectedAnim.DimTime = 1000f;
			HomeGraphicAttackSelectedAnim.Active = false;

			UpgradeAnim = new Animation();
			// Thirteen frames at 60 ms each, drawn 15 px above the base.
			UpgradeAnim.Initialize( UpgradeGraphic, this.Position + new Vector2(0f, -15f), UpgradeGraphic.Width / 13, UpgradeGraphic.Height, 13, 60, Color.White, 1f, true);
			// Plays the upgrade sound each time the animation loops.
			UpgradeAnim.LoopAction += new EventHandler<EventArgs>(UpgradeAnim_LoopAction);

			// Towers in the left half of the screen show the info panel to their left (52 px left
			// of the base); the others show it 12 px to the right. Digit offsets are set for each
			// side.
			if( position.X < ScreenSize.X / 2 )
			{
				this.HomeInfoBaseFreezed = SpriteSheetNormal1.SourceRectangle("FreezeLeft");
				HomeInfoBasePos = new Vector2( (int)Position.X - 52, (int)Position.Y + 18 );
				HomeInfoBasePos1 = HomeInfoBasePos + new Vector2(7f, 6f);
				HomeInfoBasePos2 = HomeInfoBasePos + new Vector2(12f, 17f);
				HomeInfoBase = new Rectangle[Utils.MaxTeamNumberWithNeutral];
				for( int i = 0; i < Utils.MaxTeamNumberWithNeutral; i ++ )
				{
					HomeInfoBase[i] = SpriteSheetNormal1.SourceRectangle("IndLeft" + TeamColors.GetColorStr(i));
					HomeInfoBase[i].Width = HomeInfoBase[i].Width / 2;
				}
			}
			else
			{
				this.HomeInfoBaseFreezed = SpriteSheetNormal1.SourceRectangle("FreezeRight");
				HomeInfoBasePos = new Vector2( (int)Position.X + 12, (int)Position.Y + 18 );
				HomeInfoBasePos1 = HomeInfoBasePos + new Vector2(21f, 6f);
				HomeInfoBasePos2 = HomeInfoBasePos + new Vector2(9f, 17f);
				HomeInfoBase = new Rectangle[Utils.MaxTeamNumberWithNeutral];
				for( int i = 0; i < Utils.MaxTeamNumberWithNeutral; i ++ )
				{
					HomeInfoBase[i] = SpriteSheetNormal1.SourceRectangle("IndRight" + TeamColors.GetColorStr(i));
					HomeInfoBase[i].Width = HomeInfoBase[i].Width / 2;
				}
			}
			// Centre of the info panel; the pulsing upgrade indicator is drawn here.
			Vector2 pos = new Vector2( HomeInfoBasePos.X + HomeInfoBase[0].Width / 2, HomeInfoBasePos.Y + HomeInfoBase[0].Height / 2);
			UpdateGraphic = new Animation[Utils.MaxTeamNumberWithNeutral];
			for( int i = 0; i < Utils.MaxTeamNumberWithNeutral; i ++ )
			{
                UpdateGraphic[i] = new Animation();
                // Two frames of 100 ms each, taken from the two halves of the info texture.
                UpdateGraphic[i].Initialize(HomeInfoBase[i], pos, HomeInfoBase[i].Width, HomeInfoBase[i].Height, 2, 100, Color.White, 1f, true);
				
			}

			WeaponTypeNormalPos = Position + new Vector2( 20, -45f );
			WeaponTypeCenterPos = Position + new Vector2( 20, -45f ) + new Vector2( WeaponTypeNormal.Width / 2 - WeaponTypeCenter.Width / 2, WeaponTypeNormal.Height / 2 - WeaponTypeCenter.Height / 2 );
			WeaponTypeNormalPosOriginal = Position + new Vector2( 20, -45f );
			WeaponTypeFreezePos = Position + new Vector2( 1, -65f );
			WeaponTypeVirusPos = Position + new Vector2( 42, -65f );			
			
			// Tap-layout buttons sit centred around the base: the level upgrade 60 px above,
			// Normal 60 px below, Freeze 60 px left and Virus 60 px right. The controller hint is
			// centred on the upgrade button's bottom edge.
			TowerUpgradePos2 = Position + new Vector2( - TowerUpgrade2.Width / 2, -60 - TowerUpgrade2.Height / 2 );
			TowerUpgradeButtonPos = TowerUpgradePos2 + new Vector2( TowerUpgrade2.Width / 2 - TowerUpgradeButton.Width / 2, TowerUpgrade2.Height - TowerUpgradeButton.Height / 2 );
			WeaponTypeNormalPos2 = Position + new Vector2( - WeaponTypeNormal2.Width / 2, 60 - WeaponTypeNormal2.Height / 2 );
			WeaponTypeFreezePos2 = Position + new Vector2( -60 - WeaponTypeFreeze2.Width / 2, -WeaponTypeFreeze2.Height / 2 );
			WeaponTypeVirusPos2 = Position + new Vector2( 60 - WeaponTypeVirus2.Width / 2, -WeaponTypeVirus2.Height / 2 );
		}

		void UpgradeAnim_LoopAction( object sender, EventArgs e )
		{
			MusicManager.PlaySoundEffect( "TowerUpdate1" );
		}

		public virtual void UpdateBaseTexture()
		{
			SetTeamColor();
        }
		
		public virtual void UpdateHomeGrpahic()
		{
			// Example: Level 3 shifts the source 2 * 77 = 154 px along the team's base strip.
			HomeGraphicSource.X = HomeGraphic[this.Team].X + ((Level - 1) * Width);
			HomeGraphicSource.Y = HomeGraphic[this.Team].Y;	
		}

		public virtual void InitHomeGrpahic()
		{
			// Full setup of both rectangles. The later per-frame update changes only the X and Y
			// of the source.
			HomeGraphicSource.X = HomeGraphic[this.Team].X + ((Level - 1) * Width);
			HomeGraphicSource.Y = HomeGraphic[this.Team].Y;		
			HomeGraphicSource.Width = Width;
			HomeGraphicSource.Height = Height;
			
			HomeGraphicDest.X = CenterInt.X;
			HomeGraphicDest.Y = CenterInt.Y;
			HomeGraphicDest.Width = Width;
			HomeGraphicDest.Height = Height;
		}

		public virtual void UpdateHomeGraphicAnimation()
		{
		}

		public virtual void UpdateLoadWeaponGraphic()
		{
			if( sprites_num_lw > 0 )
			{
				LoadWeaponGraphicSource.X = LoadWeaponGraphic[this.Team].X + (load_counter_index * load_counter_width);
				LoadWeaponGraphicSource.Y = LoadWeaponGraphic[this.Team].Y;	
			}
		}

		public virtual void InitLoadWeaponGraphic()
		{
			if( sprites_num_lw > 0 )
			{
				// The indicator strip holds nine frames, so each frame is one ninth of its width.
				load_counter_width = LoadWeaponGraphic[this.Team].Width / sprites_num_lw;
				LoadWeaponGraphicSource.X = LoadWeaponGraphic[this.Team].X + (load_counter_index * load_counter_width);
				LoadWeaponGraphicSource.Y = LoadWeaponGraphic[this.Team].Y;	
				LoadWeaponGraphicSource.Width = load_counter_width;
				LoadWeaponGraphicSource.Height = LoadWeaponGraphic[this.Team].Height;

				// Centred horizontally on Position and drawn 15 px below it.
				LoadWeaponGraphicDest.X = PositionInt.X - load_counter_width / 2;
				LoadWeaponGraphicDest.Y = PositionInt.Y - LoadWeaponGraphic[this.Team].Height / 2 + 15;	
				LoadWeaponGraphicDest.Width = load_counter_width;
				LoadWeaponGraphicDest.Height = LoadWeaponGraphic[this.Team].Height;

				// Built from HomeGraphicDest, so InitHomeGrpahic must run first; InitSpriteDrawing
				// calls them in that order.
				touch_collision_rect.X = HomeGraphicDest.X - 10;
				touch_collision_rect.Y = HomeGraphicDest.Y - 5;
				touch_collision_rect.Width = HomeGraphicDest.Width + 20;
				touch_collision_rect.Height = HomeGraphicDest.Height + 10;
			}
		}

		protected virtual void UpdateLevelDependencies()
		{
			// Example at level 3: the weapon animation step Y is -2, the grow step 0.05, and the
			// health cap 60.
			weapon_animation_step.Y = -1f - (this.level - 1) * 0.5f;
			weapon_growscale_step = 0.03f + (this.level - 1) * 0.01f;
			max_health = this.level * 20;
		}

		/// <summary>
		/// Moves existing rectangles to the new position but keeps their sizes. Their sizes come
		/// from the Init methods called in Initialise.
		/// </summary>
		protected virtual void UpdatePostionDependencies()
		{
			// A square of 10 * stretch px centred on Position. At stretch 1 it is 10x10 and starts
			// 5 px up and left.
			collision_rect.X = (int)(position.X - 5 * SettingsManager.StretchSpeed());
			collision_rect.Y = (int)(position.Y - 5 * SettingsManager.StretchSpeed());
			collision_rect.Width = (int)(10 * SettingsManager.StretchSpeed());
			collision_rect.Height = (int)(10 * SettingsManager.StretchSpeed());

			HomeGraphicDest.X = CenterInt.X;
			HomeGraphicDest.Y = CenterInt.Y;

			LoadWeaponGraphicDest.X = PositionInt.X - load_counter_width / 2;
			LoadWeaponGraphicDest.Y = PositionInt.Y - LoadWeaponGraphic[this.Team].Height / 2 + 15;

			touch_collision_rect.X = HomeGraphicDest.X - 10;
			touch_collision_rect.Y = HomeGraphicDest.Y - 5;

			HomeGraphicSelectedAnim.Position = this.Position + selection_shift;
			HomeGraphicAttackSelectedAnim.Position = this.Position + selection_shift;

			bounding_box.X = PositionInt.X - Width / 2 - bounding_box_offset / 2;
			bounding_box.Y = PositionInt.Y - Height / 2 - bounding_box_offset / 2;

			// Each move also switches to a different random glow frame.
			GetNewGlowIndex();
			GlowDest.X = PositionInt.X - glow_width / 2;
			GlowDest.Y = PositionInt.Y - Glow.Height / 2;

			BonesDest.X = PositionInt.X - bone_width / 2;
			BonesDest.Y = PositionInt.Y - Bones1.Height / 2;

			HomeGraphic1Dest.X = CenterInt.X;
			HomeGraphic1Dest.Y = CenterInt.Y;
		}
		public virtual void UpdateSpriteDrawing()
		{
			UpdateHomeGrpahic();
			UpdateLoadWeaponGraphic();
		}

		public virtual void InitSpriteDrawing()
		{
			InitHomeGrpahic();
			InitLoadWeaponGraphic();
		}

		public virtual bool Upgrade()
		{
			// All three must hold: the level is below MaxLevel, health covers the price, and no
			// other upgrade is pending.
			if( Level < MaxLevel && Health >= UpgradePrice && upgrade_in_progress == 0 )
			{
				MusicManager.PlaySoundEffect( "TowerUpdate1" );
				Health -= UpgradePrice;
				upgrade_in_progress = 1;
				UpgradeAnim.Active = true;
				// The loop count is set to the current level. The new level is applied only when
				// Update finds UpgradeAnim inactive.
				this.UpgradeAnim.LoopsNum = Level;
				return true;
			}
			return false;
		}
		protected void MakeUpgrade()
		{
			upgrade_in_progress = 0;
			Level++;
			// Each level upgrade shortens the income interval by the increment, which is zero in
			// the base class.
			elapsed_money_time_limit -= (int)IncrementalMoneyGenerationSpeed;
		}

		public bool UpgradeToNormalWeapon()
		{
			// Costs 5 health and needs more than 5. WType changes at once;
			// MakeUpgradeToNormalWeapon assigns it again when the animation ends.
			if( Health > 5 && WType != WeaponType.Normal && upgrade_in_progress == 0 )
			{
				Health -= 5;
				upgrade_in_progress = 2;
				this.UpgradeAnim.Active = true;
				this.UpgradeAnim.LoopsNum = 1;
				WType = WeaponType.Normal;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Advances one step each time more than 50 ms has built up. Traced from frame 0 over three
		/// loops, the steps show: old base, bone, base, bone, base, bone, base with glow, and then
		/// the end. The final step clears the animation state and CapturingTower.
		/// </summary>
		private void UpdateTeamChangeAnimation( GameTime game_time )
		{
			if( ChangeTeamAnimationCurrentFrame == -1 )
			{
				return;
			}
			team_change_elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
			if( team_change_elapsed_time > 50 )
			{
				team_change_elapsed_time = 0;
				ChangeTeamAnimationCurrentFrame++;
				show_tower3 = false;
				show_bone1 = false;
				show_bone2 = false;
				show_glow = false;
				// Position inside the current loop. Each finished loop moves the base forward by
				// ChangeTeamAnimationFramesInLoop.
				if( ChangeTeamAnimationCurrentFrame - ChangeTeamAnimationCurrentLoop * ChangeTeamAnimationFramesInLoop == 0 )
				{
					show_tower3 = true;
					show_glow = true;
					GetNewGlowIndex();
					return;
				}
				if( ChangeTeamAnimationCurrentFrame - ChangeTeamAnimationCurrentLoop * ChangeTeamAnimationFramesInLoop == 1 )
				{
					show_tower3 = true;
					show_glow = true;
					GetNewGlowIndex();
					return;
				}
				if( ChangeTeamAnimationCurrentFrame - ChangeTeamAnimationCurrentLoop * ChangeTeamAnimationFramesInLoop == 2 )
				{
					// Next(1, 3) returns 1 or 2, which picks one of the two bone sprites.
					bone_index = rnd.Next(1, 3);
					if( bone_index == 1 )
					{
						show_bone1 = true;
					}
					else
					{
						show_bone2 = true;
					}
					show_glow = true;
					GetNewGlowIndex();
					// If loops remain, the loop counter moves on. On the last loop, the code falls
					// through to the later checks instead.
					if( ChangeTeamAnimationCurrentLoop < ChangeTeamAnimationCurrentLoopsNum - 1)
					{
						ChangeTeamAnimationCurrentLoop++;
						return;
					}
				}
				if( ChangeTeamAnimationCurrentFrame - ChangeTeamAnimationCurrentLoop * ChangeTeamAnimationFramesInLoop == 3 && ChangeTeamAnimationCurrentLoop == ChangeTeamAnimationCurrentLoopsNum - 1)
				{
					show_tower3 = true;
					show_glow = true;
					GetNewGlowIndex();
					return;
				}
				// After the final loop the base shows again and the frame returns to -1. DrawNorm1
				// then resumes normal drawing.
				if( ChangeTeamAnimationCurrentFrame - ChangeTeamAnimationCurrentLoop * ChangeTeamAnimationFramesInLoop >= 4 && ChangeTeamAnimationCurrentLoop >= ChangeTeamAnimationCurrentLoopsNum - 1)
				{
					show_tower3 = true;
					ChangeTeamAnimationCurrentFrame = -1;
					ChangeTeamAnimationCurrentLoop = 0;
					ChangeTeamAnimationCurrentLoopsNum = 0;
					CapturingTower = false;
					return;
				}
			}
		}

		/// <summary>
		/// The elapsed time restarts while the limit grows. Example: limit 2000 with 1500 ms
		/// already passed, plus a new 1000, leaves 3000 ms of freeze still to run.
		/// </summary>
		public void StartFreezeTimer( int timer )
		{
			elapsed_time_without_health = 0;
			elapsed_time_without_health_limit += timer;
		}

		public void StartVirusTimer( int timer )
		{
			// Adds to any remaining infection time, and shows the infection animation of the
			// tower's current team.
			elapsed_time_virus_limit += timer;
			InfectionAnim[Team].Active = true;
		}

		/// <summary>
		/// Looks up the old and new team's base strips so the capture fade can blend between them.
		/// Bone and glow frames follow the current level.
		/// </summary>
		public virtual void Load2TeamsTextures()
		{
			string c = TeamColors.GetColorStr(this.TeamOld);
			string c2 = TeamColors.GetColorStr(this.Team);
			this.HomeGraphic1 = SpriteSheetNormal1.SourceRectangle("MainBase" + c);
			this.HomeGraphic2 = SpriteSheetNormal1.SourceRectangle("MainBase" + c2);
			HomeGraphicSource1.X = HomeGraphic1.X + ((Level - 1) * Width);
			HomeGraphicSource1.Y = HomeGraphic1.Y;

			HomeGraphicSource2.X = HomeGraphic2.X + ((Level - 1) * Width);
			HomeGraphicSource2.Y = HomeGraphic2.Y;
			
			Bones1Source.X = Bones1.X + ((Level - 1) * bone_width);
			Bones2Source.X = Bones2.X + ((Level - 1) * bone_width);
			GetNewGlowIndex();
		}

		private int glow_current_frame;
		private int bone_index;
		private static int glow_width;
		private static int bone_width;
		private int team_change_elapsed_time;
		private bool show_tower3 = false;
		private bool show_bone1 = false;
		private bool show_bone2 = false;
		private bool show_glow = false;

		/// <summary>
		/// Draws again until it gets a frame different from the current one. Five frames exist, so
		/// a different one is always available.
		/// </summary>
		private void GetNewGlowIndex()
		{
			int new_one = rnd.Next(0, 5);
			while ( new_one == glow_current_frame )
			{
				new_one = rnd.Next(0, 5);
			}
			glow_current_frame = new_one;
			GlowSource.X = Glow.X + glow_current_frame * glow_width;
		}

		public void MakeUpgradeToNormalWeapon()
		{
			this.upgrade_in_progress = 0;
			WType = WeaponType.Normal;
		}

		public bool UpgradeToFreezeWeapon()
		{
			if( Health > 5 && WType != WeaponType.Freeze && upgrade_in_progress == 0 )
			{
				Health -= 5;
				upgrade_in_progress = 3;
				this.UpgradeAnim.Active = true;
				this.UpgradeAnim.LoopsNum = 1;
				WType = WeaponType.Freeze;
				return true;
			}
			return false;
		}

		public void MakeUpgradeToFreezeWeapon()
		{
			this.upgrade_in_progress = 0;
			WType = WeaponType.Freeze;
		}

		public bool UpgradeToVirusWeapon()
		{
			if( Health > 5 && WType != WeaponType.Virus && upgrade_in_progress == 0 )
			{
				Health -= 5;
				upgrade_in_progress = 4;
				this.UpgradeAnim.Active = true;
				this.UpgradeAnim.LoopsNum = 1;
				WType = WeaponType.Virus;
				return true;
			}
			return false;
		}

		public void MakeUpgradeToVirusWeapon()
		{
			this.upgrade_in_progress = 0;
			WType = WeaponType.Virus;
		}

		public int FreezeTimer
		{
			get
			{
				return elapsed_time_without_health_limit;
			}
		}

		public void StopFreeze()
		{
			this.elapsed_time_without_health = 0;
			this.elapsed_time_without_health_limit = 0;
		}
		public void StopVirus()
		{
			this.elapsed_time_virus = 0;
			this.elapsed_time_virus_limit = 0;
			InfectionAnim[Team].Active = false;
		}

		private Vector2 InitialUpgradeIndicatorTouch;

		/// <summary>
		/// Detects an upward swipe from the touch stored by CalcUpgradeTouchDelta. The direction
		/// must be within 25 degrees of straight up, and the distance must exceed 50 px.
		/// </summary>
		public bool MoveUpgradeCenter( Vector2 touch_pos )
		{
			update_pos = touch_pos;
			Vector2 current_update_pos = touch_pos - InitialUpgradeIndicatorTouch;
			current_update_pos.Normalize();

			float angle = MathUtils.AngleBetweenVectors( current_update_pos, YNeg );
			// angle_deviation is in degrees, so it is converted to radians before the comparison.
			if( Math.Abs(angle) < angle_deviation * Math.PI / 180)
			{
				if( (touch_pos - InitialUpgradeIndicatorTouch).Length() > max_upgrade_distance )
				{
				    if(InitialUpgradeIndicatorTouch.Y > touch_pos.Y)
					{
						return true;
					}
				}
			}
			return false;
		}

		private Vector2 XPos = new Vector2( 1, 0 );
		private Vector2 YNeg = new Vector2( 0, -1 );
		private int	angle_deviation = 25;
		private int	max_upgrade_distance = 50;

		public bool IsPointInside( Vector2 vect )
		{
			// Coordinates are truncated to whole pixels before the containment test.
			Point p = new Point((int)vect.X, (int)vect.Y);
			return touch_collision_rect.Contains(p);
		}

		/// <summary>
		/// Hits only while a level upgrade is affordable, and only inside the upgrade button placed
		/// above the tower.
		/// </summary>
		public bool IsPointInsideUpdate( Vector2 vect )
		{
			if( !PossibleLevelUpdate )
			{
				return false;
			}
			Point p = new Point((int)vect.X, (int)vect.Y);
			Rectangle r = new Rectangle((int)this.TowerUpgradePos2.X, (int)this.TowerUpgradePos2.Y, TowerUpgrade2.Width, TowerUpgrade2.Height );
			return r.Contains(p);
		}

		public bool IsPointInsideUpgradeIndicator( Vector2 vect )
		{
			if( !PossibleWeaponUpdate )
			{
				return false;
			}
			Point p = new Point((int)vect.X, (int)vect.Y);
			Rectangle r = new Rectangle((int)WeaponTypeNormalPos.X, (int)WeaponTypeNormalPos.Y, WeaponTypeNormal.Width, WeaponTypeNormal.Height );
			return r.Contains(p);
		}

		public virtual void Update(GameTime game_time)
		{
			// Recomputes both availability flags from current health before anything else this
			// frame reads them.
			if( Health >= UpgradePrice & Level < MaxLevel )
			{
				PossibleLevelUpdate = true;
			}
			else
			{
				PossibleLevelUpdate = false;
			}
			if( Health >= 5 )
			{
				PossibleWeaponUpdate = true;
			}
			else
			{
				PossibleWeaponUpdate = false;
			}
			UpdateTeamChangeAnimation(game_time);
			elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
			// The upgrade animation advances only while an upgrade is pending.
			if( upgrade_in_progress > 0 )
			{
				this.UpgradeAnim.Update( game_time );
			}
			// When the animation has stopped, the pending upgrade is applied and the state returns
			// to 0. State 0 matches no case.
			if( !this.UpgradeAnim.Active )
			{
				switch( upgrade_in_progress )
				{
				case 1:
					MakeUpgrade();
					break;
				case 2:
					MakeUpgradeToNormalWeapon();
					break;
				case 3:
					MakeUpgradeToFreezeWeapon();
					break;
				case 4:
					MakeUpgradeToVirusWeapon();
					break;
				}
			}
			// Infection counts down on its own timer whether or not the tower is frozen, and
			// StopVirus ends it.
			if( elapsed_time_virus_limit > 0 )
			{
				if( elapsed_time_virus < elapsed_time_virus_limit )
				{
					elapsed_time_virus += (int)game_time.ElapsedGameTime.TotalMilliseconds;
				}
				else
				{
					this.StopVirus();
				}
				InfectionAnim[Team].Update( game_time );
			}
			// During a freeze the whole else branch is skipped: no health tick, no indicator
			// change and no income.
			if( elapsed_time_without_health_limit > 0 )
			{
				if( elapsed_time_without_health < elapsed_time_without_health_limit )
				{
					elapsed_time_without_health += (int)game_time.ElapsedGameTime.TotalMilliseconds;
				}
				else
				{
					StopFreeze();
				}
			}
			else
			{
				// Each tick changes health by exactly one and resets the timer. Any milliseconds
				// past the interval are dropped.
				if( elapsed_time > WeaponPerSecond )
				{
					if( elapsed_time_virus_limit > 0 )
					{
						// Infection drains health but never below 0.
						if( Health - 1 < 0 )
						{
							Health = 0;
						}
						else
						{
							Health -= 1;
						}
					}
					else
					{
						// Healthy towers regenerate up to MaxHealth. Team 0 never regenerates.
						if( this.Health < this.MaxHealth && this.Team > 0 )
						{
							Health += 1;
						}
					}
					elapsed_time = 0;
				}
				// Example: 30 health at level 2 gives 30/40*8 = 6. Health above the cap gives more
				// than 8, so the index is capped at the last frame.
				float loaded = (float)Health / ((float)this.Level * 20) * 8;
				load_counter_index = (int)Math.Min( loaded, 8 );

				// Uses the frame width set by InitLoadWeaponGraphic.
				LoadWeaponGraphicSource.X = LoadWeaponGraphic[this.Team].X + (load_counter_index * LoadWeaponGraphicSource.Width);

				if( this.UpdatesUnlocked )
				{
					if( this.PossibleLevelUpdate || this.PossibleWeaponUpdate )
					{
						UpdateGraphic[Team].Update( game_time );
					}
				}
				UpdateMoney( game_time );
			}
			if( IsSelected )
			{
				HomeGraphicSelectedAnim.Active = true;
			}
			else
			{	
				HomeGraphicSelectedAnim.Active = false;
			}
			// The attack aura stays on only while the caller sets IsAttackSelected again every
			// frame, because it is cleared here.
			if( IsAttackSelected )
			{
				HomeGraphicAttackSelectedAnim.Active = true;
				IsAttackSelected = false;
			}
			else
			{	
				HomeGraphicAttackSelectedAnim.Active = false;
			}			
			HomeGraphicSelectedAnim.Update( game_time );
			HomeGraphicAttackSelectedAnim.Update( game_time );
			// Only the shield for the current weapon type is animated.
			if ( WType == WeaponType.Freeze )
			{
				FreezeShield.Update( game_time );
			}
			else if ( WType == WeaponType.Virus )
			{
				VirusShield.Update( game_time );
			}

		}

		public virtual void UpdateMoney( GameTime game_time )
		{
			// Team 0 earns nothing. Example: Level 3 adds 3/3 = 1.0 to its team once each time
			// more than 1000 ms have passed.
			if( Team >= 1 )
			{
				this.elapsed_money_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
				if( elapsed_money_time > elapsed_money_time_limit )
				{
					TeamsMoney.AddTeamMoney(Team, (float)this.Level / 3f);
					elapsed_money_time = 0;
				}
			}
		}

		public bool HandleUpgradeTap( Vector2 pos )
		{
			// A tap counts only when it lands on the upgrade button and Upgrade accepts it.
			if( upgrade_in_progress == 0 && IsPointInsideUpdate(pos) )
			{
				if( Upgrade() )
				{
					return true;
				}
			}
			return false;
		}

		public void CalcUpgradeTouchDelta( Vector2 touch_pos ) 
		{
			// Records the swipe start that MoveUpgradeCenter measures from.
			upgrade_buttons_shift = touch_pos - new Vector2( WeaponTypeNormalPos.X + WeaponTypeNormal.Width / 2, WeaponTypeNormalPos.Y + WeaponTypeNormal.Height / 2 );
			InitialUpgradeIndicatorTouch = touch_pos;
		}

		public void ReleaseInitialTouch()
		{
			// Moves the stored swipe start far off-screen after a release.
			InitialUpgradeIndicatorTouch = new Vector2(-100000, -100000);
		}

		protected virtual void DrawTeamChangeAnimation( SpriteBatch spriteBatch )
		{
			if( show_glow )
			{
				spriteBatch.Draw( SpriteSheetNormal1.Texture, GlowDest, GlowSource, Color.White * 0.8f);
			}
			if( show_tower3 )
			{
				// Fades from the old base to the new one as loops pass. With three loops the
				// factor is 1, then 0.67, then 0.33; below 0.5 the new team's base shows at 1 -
				// 0.33 = 0.67.
				float coef1 = ( (float)(this.ChangeTeamAnimationCurrentLoopsNum - ChangeTeamAnimationCurrentLoop) / (float)ChangeTeamAnimationCurrentLoopsNum );
				if( coef1 >= 0.5f )
				{
					float val = coef1;
					spriteBatch.Draw( SpriteSheetNormal1.Texture, HomeGraphicDest, HomeGraphicSource1, Color.White * val,  0, Vector2.Zero, SpriteEffects.None, 0);
				}
				else
				{
					float val = 1 - coef1;
					spriteBatch.Draw( SpriteSheetNormal1.Texture, HomeGraphicDest, HomeGraphicSource2, Color.White * val,  0, Vector2.Zero, SpriteEffects.None, 0);
				}
			}
			if( show_bone1 )
			{
				spriteBatch.Draw( SpriteSheetNormal1.Texture, BonesDest, Bones1Source, Color.White);
			}
			if( show_bone2 )
			{
				spriteBatch.Draw( SpriteSheetNormal1.Texture, BonesDest, Bones2Source, Color.White);
			}	
		}

		protected void DrawTapUpgradeButtons( SpriteBatch spriteBatch )
		{
			// The level button shows pressed, open (with centre button and controller hint), or
			// locked while an upgrade is pending or unaffordable.
			if( PossibleLevelUpdate )
			{
				if( UpgradeTowerIsPressed )
				{
					spriteBatch.Draw( SpriteSheetNormal1.Texture, TowerUpgradePos2, TowerUpgradeAct2, Color.White );
				}
				else
				{
					if( upgrade_in_progress == 0 )
					{
						spriteBatch.Draw( SpriteSheetNormal1.Texture, this.Position - new Vector2( TowerUpgradeCenterButton.Width / 2, TowerUpgradeCenterButton.Height / 2 ), TowerUpgradeCenterButton, Color.White );
						spriteBatch.Draw( SpriteSheetNormal1.Texture, TowerUpgradePos2, TowerUpgrade2, Color.White );
						spriteBatch.Draw( SpriteSheetNormal1.Texture, TowerUpgradeButtonPos, TowerUpgradeButton, Color.White );
					}
					else
					{
						spriteBatch.Draw( SpriteSheetNormal1.Texture, TowerUpgradePos2, TowerUpgradeLck2, Color.White );
					}
				}
			}
			else
			{
				spriteBatch.Draw( SpriteSheetNormal1.Texture, TowerUpgradePos2, TowerUpgradeLck2, Color.White );
			}

			// The weapon row is shown only when the level offers Freeze or Virus. Each button is
			// locked while it matches the current weapon or any upgrade is pending.
			if( AvailableWeaponTypes.Contains(WeaponType.Freeze) || AvailableWeaponTypes.Contains(WeaponType.Virus) )
			{
				if( Health > 5 )
				{
					if( this.UpgradeNormalIsPressed )
					{
						spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeNormalPos2, WeaponTypeNormalAct2, Color.White );
					}
					else
					{
						if( WType != WeaponType.Normal && upgrade_in_progress == 0 )
						{
							spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeNormalPos2, WeaponTypeNormal2, Color.White );
						}
						else
						{
							spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeNormalPos2, WeaponTypeNormalLck2, Color.White );
						}
					}

					if( AvailableWeaponTypes.Contains(WeaponType.Freeze) )
					{
						if( this.UpgradeFreezeIsPressed )
						{
							spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeFreezePos2, WeaponTypeFreezeAct2, Color.White );
						}
						else
						{
							if( WType != WeaponType.Freeze && upgrade_in_progress == 0 )
							{
								spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeFreezePos2, WeaponTypeFreeze2, Color.White );
							}
							else
							{
								spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeFreezePos2, WeaponTypeFreezeLck2, Color.White );
							}
						}
					}
					if( AvailableWeaponTypes.Contains(WeaponType.Virus) )
					{
						if( this.UpgradeVirusIsPressed )
						{
							spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeVirusPos2, WeaponTypeVirusAct2, Color.White );
						}
						else
						{
							if( WType != WeaponType.Virus && upgrade_in_progress == 0 )
							{
								spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeVirusPos2, WeaponTypeVirus2, Color.White );
							}
							else
							{
								spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeVirusPos2, WeaponTypeVirusLck2, Color.White );
							}
						}
					}
				}
				else
				{
					// With 5 health or less, all three weapon buttons show locked.
					spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeNormalPos2, WeaponTypeNormalLck2, Color.White );
					spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeFreezePos2, WeaponTypeFreezeLck2, Color.White );
					spriteBatch.Draw( SpriteSheetNormal1.Texture, WeaponTypeVirusPos2, WeaponTypeVirusLck2, Color.White );
				}
			}
		}

		public virtual void DrawAdditive1(SpriteBatch spriteBatch)
		{
			// Both auras are always drawn; their Active flags and fade, set in Update, decide what
			// shows.
			HomeGraphicSelectedAnim.Draw( spriteBatch, SpriteSheetAdditive1.Texture );
            HomeGraphicAttackSelectedAnim.Draw(spriteBatch, SpriteSheetAdditive1.Texture);

			if( ChangeTeamAnimationCurrentFrame > -1 )
			{
				DrawTeamChangeAnimation( spriteBatch );
			}
		}

		public virtual void DrawNorm1( SpriteBatch spriteBatch )
		{
			// During a capture the normal base and indicator are hidden, and DrawAdditive1 draws
			// the animation instead.
			if( ChangeTeamAnimationCurrentFrame <= -1 )
			{
				spriteBatch.Draw(SpriteSheetNormal1.Texture, HomeGraphicDest, HomeGraphicSource, this.TowerColor, 0, Vector2.Zero, SpriteEffects.None, 0);
				spriteBatch.Draw(SpriteSheetNormal1.Texture, LoadWeaponGraphicDest, LoadWeaponGraphicSource, this.TowerColor, 0, Vector2.Zero, SpriteEffects.None, 0);
			}

			// The pulsing upgrade hint shows only for Utils.MyTeam, and only while the upgrade
			// buttons are hidden.
			if( PossibleLevelUpdate && Team == Utils.MyTeam)
			{
				if( !ShowUpgradeButtons )
				{
					UpdateGraphic[Team].Draw( spriteBatch, SpriteSheetNormal1.Texture );
				}
			}

			// On difficulties other than Normal, enemy and neutral towers hide their level and
			// health panel.
			if( DifficultyLevel == Difficulty.Normal || Team == Utils.MyTeam )
			{
				spriteBatch.Draw( SpriteSheetNormal1.Texture, HomeInfoBasePos, HomeInfoBase[Team], this.TowerColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
				// Level is drawn with two digits and health with three, for example "03" and
				// "045".
				FontNum.Draw( spriteBatch, HomeInfoBasePos1, this.TowerColor, this.Level.ToString("00"));
				FontNum.Draw( spriteBatch, HomeInfoBasePos2, this.TowerColor, this.Health.ToString("000"));
				
				// A frost overlay covers the panel while a freeze is active.
				if( elapsed_time_without_health_limit != 0 )
				{
					spriteBatch.Draw( SpriteSheetNormal1.Texture, HomeInfoBasePos + new Vector2(0f, 2f), HomeInfoBaseFreezed, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
				}
			}
		}

		public virtual void DrawAdditive2(SpriteBatch spriteBatch)
		{
			// Shields are drawn by weapon type: Freeze and Virus each have one, and Normal has
			// none.
			if ( WType == WeaponType.Freeze )
			{
				FreezeShield.Draw( spriteBatch, SpriteSheetAdditive2.Texture );
			}
			else if ( WType == WeaponType.Virus )
			{
				VirusShield.Draw( spriteBatch, SpriteSheetAdditive2.Texture );
			}
			if( upgrade_in_progress > 0 )
			{
				this.UpgradeAnim.Draw( spriteBatch, SpriteSheetAdditive2.Texture );
			}
			if( elapsed_time_virus_limit > 0 )
			{
				InfectionAnim[Team].Draw( spriteBatch, SpriteSheetAdditive2.Texture );
			}
		}

		public virtual void DrawNorm2(SpriteBatch spriteBatch)
		{
			// Tap buttons are drawn only for the local team, while the buttons are toggled on.
			if( ShowUpgradeButtons && Team == Utils.MyTeam )
			{			
				DrawTapUpgradeButtons( spriteBatch );
			}
		}

		/// <summary>
		/// Ratio of the screen diagonal to the diagonal of 1280x720. Example: 1920x1080 gives
		/// sqrt((1920²+1080²)/(1280²+720²)) = 1.5.
		/// </summary>
		public static float StretchSpeed()
		{
			Vector2 test_screen1 = new Vector2 (1280, 720);
			Vector2 test_screen2 = new Vector2 (ScreenSize.X, ScreenSize.Y);
			if (test_screen1 != test_screen2)
			{
				return (float)Math.Sqrt (((test_screen2.X * test_screen2.X) + (test_screen2.Y * test_screen2.Y)) / ((test_screen1.X * test_screen1.X) + (test_screen1.Y * test_screen1.Y)));
			}
			return 1f;
		}

		/// <summary>
		/// Width ratio to 1280, for example 1920 gives 1.5. StretchSpeedY does the same for height
		/// against 720.
		/// </summary>
		public static float StretchSpeedX()
		{
			Vector2 test_screen1 = new Vector2 (1280, 720);
			Vector2 test_screen2 = new Vector2 (ScreenSize.X, ScreenSize.Y);
			if (test_screen1 != test_screen2)
			{
				return test_screen2.X / test_screen1.X;
			}
			return 1f;
		}

		public static float StretchSpeedY()
		{
			Vector2 test_screen1 = new Vector2 (1280, 720);
			Vector2 test_screen2 = new Vector2 (ScreenSize.X, ScreenSize.Y);
			if (test_screen1 != test_screen2)
			{
				return test_screen2.Y / test_screen1.Y;
			}
			return 1f;
		}

		protected void SetTeamColor()
		{
			// Only teams 0 to 4 are mapped. Any other team keeps its previous colour and name.
			switch(this.Team)
			{
				case 0:
					this.HomeColorStr = "Gray";
					this.HomeColor = Color.Gray;
					break;
				case 1:
					this.HomeColorStr = "Red";
					this.HomeColor = Color.Red;
					break;
				case 2:
					this.HomeColorStr = "Green";
					this.HomeColor = Color.Green;
					break;
				case 3:
					this.HomeColorStr = "Blue";
					this.HomeColor = Color.Blue;
					break;
				case 4:
					this.HomeColorStr = "Yellow";
					this.HomeColor = Color.Yellow;
					break;
			}
		}

		public override string ToString()
		{
			// Compact debug line with type, position, level and health.
			string info = "T:" + Type + " P:" + Position + " L:" + Level + " H:" + Health;
			return info;
		}

		/// <summary>
		/// Sets the full size and position of the bounding box, glow, bones and capture base.
		/// UpdatePostionDependencies later moves only their X and Y.
		/// </summary>
		private void InitPositionDepencencies()
		{
			bounding_box.X = PositionInt.X - Width / 2 - bounding_box_offset / 2;
			bounding_box.Y = PositionInt.Y - Height / 2 - bounding_box_offset / 2;
			// With offset 20 a base of 77x96 gets a 97x116 box; with -20 it gets 57x76.
			bounding_box.Height = Height + bounding_box_offset;
			bounding_box.Width = Width + bounding_box_offset;

			GlowDest.X = PositionInt.X - glow_width / 2;
			GlowDest.Y = PositionInt.Y - Glow.Height / 2;
			GlowDest.Width = glow_width;
			GlowDest.Height = Glow.Height;

			BonesDest.X = PositionInt.X - bone_width / 2;
			BonesDest.Y = PositionInt.Y - Bones1.Height / 2;
			BonesDest.Width = bone_width;
			BonesDest.Height = Bones1.Height;

			HomeGraphic1Dest.X = CenterInt.X;
			HomeGraphic1Dest.Y = CenterInt.Y;
			HomeGraphic1Dest.Width = Width;
			HomeGraphic1Dest.Height = Height;
		}

		/// <summary>
		/// Adds the full generation increment without the per-level taper used in
		/// UpdateSpeedParams. At level 1 it returns 1000/0.45, about 2222 ms. At MaxLevel it
		/// returns the current interval.
		/// </summary>
		public float NextWeaponPerSecond()
		{
			if ( Level < MaxLevel )
			{
				float next_weapon_generation_speed = this.WeaponGenerationSpeed + this.IncrementalWeaponGenerationSpeed;
				return 1f / next_weapon_generation_speed * 1000;
			}
			return WeaponPerSecond;
		}

		public int GetHealthWithDist( float dist_speed )
		{
			// Example: 10 health, dist_speed 20 and generation speed 0.25 give round(10 + 5) = 15.
			return (int)Math.Round( Health + dist_speed * this.WeaponGenerationSpeed );
		}

		/// <summary>
		/// Writes the attributes that Load reads, with X and Y truncated to whole numbers.
		/// </summary>
		public void Save( XmlWriter writer )
		{
			writer.WriteStartElement("Base","");
			writer.WriteAttributeString( null, "Type", null, this.Type.ToString() );
			writer.WriteAttributeString( null, "WType", null, this.WType.ToString() );
			writer.WriteAttributeString( null, "Level", null, this.Level.ToString() );
			writer.WriteAttributeString( null, "Team", null, this.Team.ToString() );
			writer.WriteAttributeString( null, "Health", null, this.Health.ToString() );
			writer.WriteAttributeString( null, "X", null, ((int)this.X).ToString() );
			writer.WriteAttributeString( null, "Y", null, ((int)this.Y).ToString() );
			writer.WriteEndElement();
		}

		private static Managers.Difficulty difficulty_level = Difficulty.Normal;

		public static Managers.Difficulty DifficultyLevel
		{
			get 
			{ 
				return difficulty_level;
			}
			// The static offset is read when a bounding box is next computed. Boxes built before
			// the change keep their old size until InitPositionDepencencies runs again.
			set
			{
				difficulty_level = value;
				if( difficulty_level == Difficulty.Normal )
				{
					bounding_box_offset = 20;
				}
				else
				{
					bounding_box_offset = -20;
				}
			}
		}
		
		private Vector2			TowerTopOffset = new Vector2( 0, -37.5f);
		private Color			TowerColor = Color.White;
		private float			alpha;
		/// <summary>
		/// Set by UpdateTeam before the team switch. Load2TeamsTextures uses it to fetch the old
		/// base texture.
		/// </summary>
		public int				TeamOld;
		/// <summary>
		/// True from a capture's start until its animation ends.
		/// </summary>
		public bool				CapturingTower;
		/// <summary>
		/// Public press flags that DrawTapUpgradeButtons reads to draw each button in its pressed
		/// state.
		/// </summary>
		public bool				UpgradeTowerIsPressed = false;
		public bool				UpgradeVirusIsPressed = false;
		public bool				UpgradeFreezeIsPressed = false;
		public bool				UpgradeNormalIsPressed = false;
		/// <summary>
		/// One base frame and half of it, shared by every tower and set in LoadContent.
		/// </summary>
		public static Vector2	Size;
		public static Vector2	Size2;
		private float			weapon_growscale_step;
		/// <summary>
		/// Pending upgrade code: 0 none, 1 level, 2 Normal, 3 Freeze, 4 Virus. Update applies it
		/// and resets it to 0 when UpgradeAnim stops.
		/// </summary>
		private int				upgrade_in_progress;
	}
}
