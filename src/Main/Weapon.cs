/*
 * Models one charge fired from a tower toward another tower. LoadContent fills the shared sprite
 * rectangles and fonts once. Initialize then sets up a single flight from a start tower, a
 * destination tower and a list of path points, and must run before Update. Each Update advances
 * the flight: a launch pulse, a 30-pixel rise above the start tower, growth to a damage-based
 * size, then travel along a Catmull-Rom curve through the path or toward another weapon it is told
 * to follow. Damage sets the drawn number and the goal size, and higher damage lowers the speed
 * cap. A particle cloud bounces inside a radius that scales with size, and the draw methods render
 * pulse, progress bar, particles, heating glow and label in additive and normal passes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Main.Managers;
using Main.Towers;
using MyMath;

using SpriteSheetRuntime;

namespace Main
{
    public class Weapon
    {
        /// <summary>
        /// Shared by every weapon. DrawNorm2 draws the damage number only when this value casts to
        /// 0.
        /// </summary>
        static public Difficulty DifficultyLevel = Difficulty.Normal;
        /// <summary>
        /// Sets the drawn number and the goal size used while the charge grows. Font must already
        /// be loaded by LoadContent. Math.Round rounds halves to even, so a damage of 2.5 shows
        /// "2". The label is centred on Position, and EstimateScale gives 0.03 more goal scale per
        /// full 5 damage, up to 1.0.
        /// </summary>
        public Point GridPosition = new Point();
        public Tower DestinationTower;

        /// <summary>
        /// Reads DestinationTower, so it throws if Initialize has not set a destination yet.
        /// </summary>
        public int DestinationTowerIndex
        {
            get { return DestinationTower.Index; }
        }
        
        /// <summary>
        /// Hit box compared with the destination tower in IsTouchTheHouse. Initialize places it
        /// first, and Update moves it with Position each frame.
        /// </summary>
        Rectangle collision_detection = new Rectangle();
       
        public Vector2 Position;
        public Vector2 DestinationPosition;
        
        /// <summary>
        /// End points of the straight line from the raised launch point to the destination. They
        /// feed the slope-based MoveSpeed, the straight Distance and the heating glow position.
        /// </summary>
        Vector2 P1;
        Vector2 P2;
        float Distance;

        /// <summary>
        /// Scales the milliseconds added to both motion clocks in Update. A value of 2 makes the
        /// charge climb, grow and travel twice as fast per real millisecond.
        /// </summary>
        public float TimeMultiplier = 1.0f;
       
        public bool Active;
        float damage;
        Vector2 TextHalfSize;
        public int FreezeTime;

        String DamageText;
        Vector2 DamageTextPos;

        public int Team;
        public WeaponType Type;
        
       
        /// <summary>
        /// Always 1, so a frame is the whole SourceRect for this team and weapon type.
        /// </summary>
        int frames_number;
        int frame_width; 
        int frame_height;
        /// <summary>
        /// Indexed [team, weapon type] and filled by LoadContent for teams from 1 upward. Row 0
        /// stays all-zero rectangles.
        /// </summary>
        static Rectangle[,] SourceRect;
        static Rectangle[,] SourceRectAdditive;
        
        static Rectangle[] BaseAnimation;

        static Rectangle particle;

        public int Width { get { return frame_width; } }
        public int Height { get { return frame_height; } }
        public Rectangle CollisionRect { get { return this.collision_detection; } }

        
        
        /// <summary>
        /// MoveSpeed comes from the slope of P1-P2 in Initialize. MoveSpeedMultiplier is the
        /// per-flight speed that UpdateWeaponPos divides by 100 to get pixels per scaled
        /// millisecond. Damage tiers cap it between MinMoveSpeedMultiplier and the start speed, in
        /// SpeedStep increments.
        /// </summary>
        public float MoveSpeed;
        public float MoveSpeedMultiplier;
        float MinMoveSpeedMultiplier;
        float SpeedStep;

        /// <summary>
        /// Slope and intercept of the line P1-P2. norm first holds sqrt(a*a+1), then is reused for
        /// the straight distance.
        /// </summary>
        float a;
        float b;
        float norm;
                
        public Color color;
        public Color particle_color;

        float base_glow_scale_x = 0.65f;

        /// <summary>
        /// current_scale eases toward goal_scale. The scale drives RadiusParticles and the particle
        /// count, and start_scale is the floor of every goal computed from damage.
        /// </summary>
        float current_scale;
        float goal_scale;
        float start_scale = 0.7f;

        static SpriteFont Font;
        static FontNumbers FontNum;

        /// <summary>
        /// Launch pulse state. The alpha rises by weapont_anim_alpha_step every 50 ms and then
        /// falls back. P1Start climbs from P1Start1 toward P2Start during the rise, and the
        /// distance between them drives the progress bar.
        /// </summary>
        Vector2 StartPos;
        static Rectangle[] WeaponAnim;
        int elapsed_weapon_anim_time;
        int elapsed_weapon_anim_time_limit;
        int weapont_animation_alpha = 0;
        int weapont_animation_alpha1 = 255;
        int weapont_anim_alpha_step;
        Vector2 P1Start;
        Vector2 P1Start1;
        Vector2 P2Start;
        Vector2 AnimationStep;

        float weapon_grow_scale_step;
        Color cl = Color.White;
        Color cl1 = Color.White;
        Color pcl;

        Color TextColor = new Color(0, 0, 0, 162);
        bool draw_damage;

        /// <summary>
        /// When set, Update moves the charge from Position2 toward this weapon's current position
        /// instead of along the path. FollowT runs from 0 to 1.
        /// </summary>
        Weapon weapon2follow;
        Vector2 Position2;
        float FollowT = 0.0f;

        // anim 1
        static SpriteSheet SpriteSheetAdditive1;
        static SpriteSheet SpriteSheetNormal1;

        // anim 2
        static SpriteSheet SpriteSheetAdditive2;
        static SpriteSheet SpriteSheetNormal2;

        static Vector2 ParticleHalfSize;
        /// <summary>
        /// Capacity of the particle arrays. UpdateParticles keeps the live count near current_scale
        /// times this value.
        /// </summary>
        static int AnnimationParticlesNum = 24;
        int current_particle_number = 0;
        Vector2[] particles_poses;
        Vector2[] particles_velocity;

        public int start_index;
        public int GravityFieldIndex = -1;

        /// <summary>
        /// total_dist is the sum of all segment lengths. weapon_speed_per_interval holds each
        /// segment's share of that sum. curve_length[k] is the length from path[k] to path[k+1].
        /// </summary>
        float total_dist;
        float[] weapon_speed_per_interval;
        Vector2 size_by_two;
        /// <summary>
        /// Points the charge travels through. This is the caller's list, and Update overwrites its
        /// first one or two entries once growth ends.
        /// </summary>
        List<Vector2> path;

        public float MoveSpeedOld;

        /// <summary>
        /// elapsed_time is the clock for the current phase or path segment, and it is reset at each
        /// transition. start_weapon_motion turns on once the launch pulse alpha reaches 240.
        /// </summary>
        double elapsed_time = 0;
        double elapsed_time1 = 0;
        bool start_weapon_motion = false;
        float[] curve_length;

        /// <summary>
        /// Internal phase: 0 is rising, 1 is growing to goal_scale, 2 is moving. This is separate
        /// from the public State.
        /// </summary>
        int WeaponState = 0;
        public WeaponStates State;
        int elapsed_time2;

        /// <summary>
        /// Scratch vectors for the bounce test in UpdateParticles.
        /// </summary>
        Vector2 pp = new Vector2();
        Vector2 v1 = new Vector2();

        /// <summary>
        /// jj is the 0..1 parameter within the current segment. passed_dist is the distance covered
        /// since elapsed_time last reset. v is the speed in pixels per millisecond.
        /// </summary>
        float jj = 0f;
        float passed_dist = 0f;
        float v = 0f;

        Rectangle rect_base_animation;
        Rectangle rect_base_animation1;

        public float Damage
        {
            get { return damage;}
            set { 
                damage = value;
                DamageText = Math.Round(damage).ToString();
                TextHalfSize = Font.MeasureString(DamageText) / 2;
                DamageTextPos = this.Position - TextHalfSize;
                EstimateScale();
            }
        }

        /// <summary>
        /// At scale 0.7 RadiusParticles is 9.8 and Radius is 17.8. At the maximum scale of 1 they
        /// are 14 and 22.
        /// </summary>
        public float Radius { get { return RadiusParticles + 8f; } }
        public float RadiusParticles { get { return current_scale * Weapon.RadiusParticlesMax; } }

        public static float RadiusMax { get { return RadiusParticlesMax + 8f; } }
        public static float RadiusParticlesMax { get { return 14f; } }

        Vector2 point1 = Vector2.Zero;
        Vector2 point2 = Vector2.Zero;
        Vector2 point3 = Vector2.Zero;
        Vector2 point4 = Vector2.Zero;

        /// <summary>
        /// SimplePath switches UpdateWeaponPos to a straight lerp from path[1] to path[2]. ii is
        /// the index of the path point after the current segment, so segment ii-2 runs from
        /// path[ii-2] to path[ii-1].
        /// </summary>
        bool SimplePath = false;
        int ii = 2;

        /// <summary>
        /// Particle arrays are allocated once here. Initialize only resets their count, so the same
        /// Weapon can be initialized again for a new flight.
        /// </summary>
        public Weapon()
        {
            particles_poses = new Vector2[Weapon.AnnimationParticlesNum];
            particles_velocity = new Vector2[Weapon.AnnimationParticlesNum];
            current_particle_number = 0;
        }
       
        /// <summary>
        /// Resets all per-flight state from the start tower. The path needs at least four points,
        /// because curve_length[2] is read. LoadContent must have run, since SourceRect,
        /// BaseAnimation and TeamColors lookups are used.
        /// </summary>
        public void Initialize(Tower start_tower, Tower destination_tower, List<Vector2> path)
        {
            SimplePath = false;

            this.Team = start_tower.Team;
            this.Type = start_tower.WType;
            this.start_index = start_tower.Index;

            AnimationStep = start_tower.WeaponAnimationStep;
            weapon_grow_scale_step = start_tower.WeaponGrowScaleStep;

            frames_number = 1;
            frame_height = SourceRect[Team, (int)Type].Height; 
            frame_width = SourceRect[Team, (int)Type].Width / frames_number;

            State = WeaponStates.Starting;
            this.path = path;
            color = start_tower.HomeColor;
            // Scale starts at 0, so the Height terms below vanish. P1Start is the tower position,
            // and P2Start is exactly 30 pixels above it.
            current_scale = 0.0f;
            
            this.Position = start_tower.Position; 
            this.StartPos = this.Position;

            P1Start = this.Position + new Vector2(0, Height * current_scale / 2.0f);
            this.P1Start1 = this.P1Start;
            P2Start = P1Start + new Vector2(0, -30.0f - Height * current_scale / 2.0f);
            
            this.Position = this.P2Start;

            this.P1 = this.P2Start;
            this.P2 = destination_tower.Position;

            this.DestinationPosition = this.P2;
            this.DestinationTower = destination_tower;
            
            MoveSpeedMultiplier = start_tower.StartWeaponSpeed;
            MinMoveSpeedMultiplier = start_tower.MinWeaponSpeed;

            // move speed calculation!
            if ((P2.X) - (P1.X) == 0.0f)
            {
                a = -(P2.Y - P1.Y);
            }
            else
            {
                a = ((P2.Y - P1.Y) / (P2.X - P1.X));
            }
            b = P1.Y - a * P1.X;
            norm = (float)Math.Sqrt(a * a + 1.0f);
            MoveSpeed = 1.0f / norm / 2.0f;
            norm = (P1 - P2).Length();
            this.Distance = norm;
           
            this.collision_detection.X = (int)this.P1.X - this.Width / 4;
            this.collision_detection.Y = (int)this.P1.Y - this.Height / 8;
            this.collision_detection.Width = this.Width / 8;
            this.collision_detection.Height = this.Height / 4;

            // Splits the start-to-minimum speed range into seven damage tiers. For example, start
            // 10 and min 3 give a step of 1.
            this.SpeedStep = (MoveSpeedMultiplier - MinMoveSpeedMultiplier) / 7.0f;
            MoveSpeedOld = 0.0f;
            this.TimeMultiplier = 1f;

            size_by_two = new Vector2(this.Width / 2 - 4.5f, this.Height / 2 - 4.5f);
            this.elapsed_weapon_anim_time = 0;
            weapont_animation_alpha = 0;
            weapont_anim_alpha_step = 20;
            elapsed_weapon_anim_time_limit = 0;

            // Zero first and third segments mean path[0]==path[1] and path[2]==path[3]. The flight
            // then reduces to the straight middle segment.
            this.curve_length = Weapon.EstimateCurveLength(this.path);
            if (curve_length[0] == 0 && curve_length[2] == 0)
            {
                ii = 3;
                SimplePath = true;
            }
            else
            {
                ii = 2;
            }

            // Each entry becomes its segment's share of the total length. Zero shares except the
            // last become 1. If every segment is zero, total_dist is 0 and the shares come out
            // NaN.
            weapon_speed_per_interval = new float[curve_length.Length];
            total_dist = curve_length.Sum();
            for (int i = 0; i < weapon_speed_per_interval.Length; i++)
            {
                weapon_speed_per_interval[i] = curve_length[i] / total_dist;
            }
            for (int i = 0; i < weapon_speed_per_interval.Length - 1; i++)
            {
                if (weapon_speed_per_interval[i] == 0)
                {
                    weapon_speed_per_interval[i] = 1;
                }
            }

            this.Active = true;
            this.particle_color = TeamColors.GetObjectColors(Team);
            this.FreezeTime = 0;
            if (start_tower.Type == TowerType.Freeze)
            {
                FreezeTime = ((FreezeBase)start_tower).FreezeTime;
            }
           
            // Reads Damage as it stands at this point to cap MoveSpeedMultiplier and set
            // goal_scale, so Damage should be set before Initialize.
            EstimateSpeedMoveMultiplier();
            
            // Arms the 50 ms pulse timer. Update does not start motion until this pulse has lifted
            // the alpha to 240.
            StartWeaponAnimation();

            current_particle_number = 0;
            this.base_glow_scale_x = 0.65f;
            GravityFieldIndex = -1;

            elapsed_time = 0;
            elapsed_time1 = 0;
            start_weapon_motion = false;
            WeaponState = 0;
            elapsed_time2 = 0;
            weapont_animation_alpha1 = 255;

            weapon2follow = null;
            jj = 0f;
            passed_dist = 0f;
            v = 0f;

            // Working copies of the team's progress-bar rectangle. DrawAdditive2 changes their
            // Height and Y without touching the shared array.
            rect_base_animation = BaseAnimation[Team];
            rect_base_animation1 = BaseAnimation[Team];
        }

        //always call before Weapon class initializing!
        static public void LoadContent(ContentManager content_manager, SpriteSheet sprite_sheet_additive1, SpriteSheet sprite_sheet_normal1,
            SpriteSheet sprite_sheet_additive2, SpriteSheet sprite_sheet_normal2)
        {
            Weapon.SpriteSheetAdditive1 = sprite_sheet_additive1;
            Weapon.SpriteSheetNormal1 = sprite_sheet_normal1;

            Weapon.SpriteSheetAdditive2 = sprite_sheet_additive2;
            Weapon.SpriteSheetNormal2 = sprite_sheet_normal2;
            Weapon.SpriteSheetAdditive1 = Weapon.SpriteSheetAdditive2;

            if (content_manager == null)
            {
                throw new ArgumentNullException("content_manager");
            }
            
            Weapon.Font = content_manager.Load<SpriteFont>(@"Fonts/Courier New");
            Weapon.FontNum = new FontNumbers(SpriteSheetNormal2, "TowerInfo");
            FontNum.Space = -1;

            string[] SpriteStr = new string[] { "", "Ice", "Virus" };
            Weapon.SourceRect = new Rectangle[Utils.MaxTeamNumberWithNeutral, Utils.WeaponTypes];
            Weapon.SourceRectAdditive = new Rectangle[Utils.MaxTeamNumberWithNeutral, Utils.WeaponTypes];
            for (int i = 1; i < Utils.MaxTeamNumberWithNeutral; i++)
            {
                for (int j = 0; j < Utils.WeaponTypes; j++)
                {
                    SourceRectAdditive[i, j] = Weapon.SpriteSheetAdditive1.SourceRectangle("Charge" + SpriteStr[j] + Utils.TeamColorsStr[i]);
                    SourceRect[i, j] = Weapon.SpriteSheetNormal1.SourceRectangle("Charge" + SpriteStr[j] + Utils.TeamColorsStr[i]);
                }
            }
            Weapon.WeaponAnim = new Rectangle[Utils.MaxTeamNumberWithNeutral];
            for (int i = 1; i < Utils.MaxTeamNumberWithNeutral; i++)
            {
                Weapon.WeaponAnim[i] = Weapon.SpriteSheetAdditive2.SourceRectangle("WeaponAnim" + Utils.TeamColorsStr[i]);
                
            }

            Weapon.BaseAnimation = new Rectangle[Utils.MaxTeamNumberWithNeutral];
            for (int i = 1; i < Utils.MaxTeamNumberWithNeutral; i++)
            {
                Weapon.BaseAnimation[i] = Weapon.SpriteSheetAdditive2.SourceRectangle("WeaponProgress" + Utils.TeamColorsStr[i]);
            }

            Weapon.particle = Weapon.SpriteSheetAdditive2.SourceRectangle("WeaponParticle");
            ParticleHalfSize = new Vector2(particle.Width / 2, particle.Height / 2); 
        }

        /// <summary>
        /// Switches the charge to chasing w. The chase starts from the current position, so the
        /// target's later movement is picked up each frame.
        /// </summary>
        public void InitTargetToFollow(Weapon w)
        {
            weapon2follow = w;
            Position2 = Position;
            State = WeaponStates.FollowingTarger;
            FollowT = 0.0f;
        }

        public void InitDestruction()
        {
            State = WeaponStates.ReadyToBeDestroyed;
        }

        public void StartWeaponAnimation()
        {
            this.elapsed_weapon_anim_time_limit = 50;
        }

        /// <summary>
        /// Computes, without a Weapon instance, the same slope-based MoveSpeed as Initialize times
        /// the damage-capped multiplier. For a horizontal shot with start 10, min 3 and damage 20,
        /// the result is 0.5 * 5 = 2.5.
        /// </summary>
        static public float GetWeaponSpeed(Tower start_home, Tower destination_home, int damage)
        {
            Vector2 P1 = start_home.Position;
            Vector2 P2 = destination_home.Position;

            float a;
            // move speed calculation!
            if ((P2.X) - (P1.X) == 0.0f)
            {
                a = -(P2.Y - P1.Y);
            }
            else
            {
                a = ((P2.Y - P1.Y) / (P2.X - P1.X));
            }

            float norm;
            float MoveSpeed;
            norm = (float)Math.Sqrt(a * a + 1.0f);
            MoveSpeed = 1.0f / norm / 2.0f;

            float MoveSpeedMultiplier, MinMoveSpeedMultiplier, SpeedStep;
            
            MoveSpeedMultiplier = start_home.StartWeaponSpeed;
            MinMoveSpeedMultiplier = start_home.MinWeaponSpeed;
            SpeedStep = (MoveSpeedMultiplier - MinMoveSpeedMultiplier) / 7.0f;

            MoveSpeedMultiplier = Weapon.EstimateSpeedMoveMultiplier(damage, MoveSpeedMultiplier, MinMoveSpeedMultiplier, SpeedStep);
                    
            return MoveSpeed * MoveSpeedMultiplier;
        }

        /// <summary>
        /// Caps MoveSpeedMultiplier by damage tier. Above 26 the speed is the minimum. Each lower
        /// tier allows one more SpeedStep, and damage from 1 to 3 allows min + 7 steps, which
        /// equals the start speed. The cap only lowers the speed. The final goal_scale is 0.7 +
        /// min(Damage/50, 0.3): damage 10 gives 0.9, and damage 15 or more gives 1.0.
        /// </summary>
        public void EstimateSpeedMoveMultiplier()
        {
            float b = 0.05f;

            if (Damage  > 26)
            {
                this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier;
                goal_scale = 1.0f;
            }
            else if (Damage  > 22)
            {
                if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier + this.SpeedStep * 1)
                {
                    this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier + this.SpeedStep * 1;
                }
                goal_scale = 1.0f - b * 1;
            }
            else if (Damage  > 18)
            {
                if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier + this.SpeedStep * 2)
                {
                    this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier + this.SpeedStep * 2;
                }
                goal_scale = 1.0f - b * 2;
            }
            else if (Damage  > 14)
            {
                if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier + this.SpeedStep * 3)
                {
                    this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier + this.SpeedStep * 3;
                }
                goal_scale = 1.0f - b * 3;
            }
            else if (Damage  > 10)
            {
                if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier + this.SpeedStep * 4)
                {
                    this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier + this.SpeedStep * 4;
                }
                goal_scale = 1.0f - b * 4;
            }
            else if (Damage > 6)
            {
                if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier + this.SpeedStep * 5)
                {
                    this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier + this.SpeedStep * 5;
                }
                goal_scale = 1.0f - b * 4;
            }
            else if (Damage > 3)
            {
                if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier + this.SpeedStep * 6)
                {
                    this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier + this.SpeedStep * 6;
                }
                goal_scale = 1.0f - b * 4;
            }
            else if (Damage >= 1)
            {
                if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier + this.SpeedStep * 7)
                {
                    this.MoveSpeedMultiplier = this.MinMoveSpeedMultiplier + this.SpeedStep * 7;
                }
                goal_scale = 1.0f - b * 4;
            }
            
            goal_scale = start_scale + Math.Min(Damage / 50f, 1f - start_scale);
        }

        /// <summary>
        /// Walks tiers from 50 damage down in steps of 5 and takes the first one reached. Damage 12
        /// stops at i=2, giving 0.7 + 2*0.03 = 0.76. Negative damage matches no tier and leaves
        /// goal_scale unchanged.
        /// </summary>
        public void EstimateScale()
        {
            float d = (1.0f - start_scale) / 10.0f;
            for (int i = 10; i >= 0; i--)
            {
                if (Damage >= i * 5)
                {
                    goal_scale = start_scale + i * d;
                    return;
                }
            }
        }

        /// <summary>
        /// Same tier caps as the instance method, applied to passed-in values. With start 10, min
        /// 3, step 1 and damage 5 (above 3), the cap is 9. Damage below 1 returns the start speed
        /// unchanged.
        /// </summary>
        static private float EstimateSpeedMoveMultiplier(int Damage, float MoveSpeedMultiplier, float MinMoveSpeedMultiplier, float SpeedStep)
        {
            if (Damage > 26)
            {
                MoveSpeedMultiplier = MinMoveSpeedMultiplier;
            }
            else if (Damage > 22)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 1)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 1;
                }
            }
            else if (Damage > 18)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 2)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 2;
                }
            }
            else if (Damage > 14)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 3)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 3;
                }
            }
            else if (Damage > 10)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 4)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 4;
                }
            }
            else if (Damage > 6)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 5)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 5;
                }
            }
            else if (Damage > 3)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 6)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 6;
                }
            }
            else if (Damage >= 1)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 7)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 7;
                }
            }

            return MoveSpeedMultiplier;
        }

        /// <summary>
        /// Same tiers, computed from the tower's speeds. The result is divided by 100, which
        /// matches the pixels-per-millisecond v that UpdateWeaponPos derives from
        /// MoveSpeedMultiplier.
        /// </summary>
        static public float EstimateSpeedMoveMultiplier(int Damage, Tower StartTower)
        {
            var MoveSpeedMultiplier = StartTower.StartWeaponSpeed;
            var MinMoveSpeedMultiplier = StartTower.MinWeaponSpeed;
            var SpeedStep = (MoveSpeedMultiplier - MinMoveSpeedMultiplier) / 7.0f;

            if (Damage > 26)
            {
                MoveSpeedMultiplier = MinMoveSpeedMultiplier;
            }
            else if (Damage > 22)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 1)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 1;
                }
            }
            else if (Damage > 18)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 2)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 2;
                }
            }
            else if (Damage > 14)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 3)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 3;
                }
            }
            else if (Damage > 10)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 4)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 4;
                }
            }
            else if (Damage > 6)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 5)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 5;
                }
            }
            else if (Damage > 3)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 6)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 6;
                }
            }
            else if (Damage >= 1)
            {
                if (MoveSpeedMultiplier > MinMoveSpeedMultiplier + SpeedStep * 7)
                {
                    MoveSpeedMultiplier = MinMoveSpeedMultiplier + SpeedStep * 7;
                }
            }

            return MoveSpeedMultiplier / 100f;
        }

        /// <summary>
        /// Subtracts a fixed 0.15 whenever the speed is above the minimum. It can therefore end up
        /// to 0.15 below the minimum.
        /// </summary>
        public void ReduceSpeedMultiplier()
        {
            if (this.MoveSpeedMultiplier > this.MinMoveSpeedMultiplier)
            {
                this.MoveSpeedMultiplier -= 0.15f;
            }
        }

        /// <summary>
        /// The box starts a quarter width and height up-left of Position and is a quarter of the
        /// frame in size.
        /// </summary>
        public Rectangle GetRectangle()
        {
            return new Rectangle((int)Position.X - this.Width / 4, (int)Position.Y - this.Height / 4, this.Width / 4, this.Height / 4);
        }

        /// <summary>
        /// Runs the launch pulse, then the motion phases, then the heating glow. Motion waits for
        /// start_weapon_motion and pauses while State is HeatingTower.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            this.elapsed_time2 += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Pulse trace with step 20: 0, 20, ... 240 starts motion on the 12th tick. 260 is
            // clamped to 255 and the step flips to -20. The alpha then falls 235 ... 15, -5, at
            // which point the timer stops and the alpha is left at 255.
            if (this.elapsed_weapon_anim_time_limit > 0)
            {
                this.elapsed_weapon_anim_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this.elapsed_weapon_anim_time > this.elapsed_weapon_anim_time_limit)
                {
                    this.elapsed_weapon_anim_time = 0;
                    this.weapont_animation_alpha += this.weapont_anim_alpha_step;
                    if (this.weapont_animation_alpha >= 240 && start_weapon_motion == false)
                    {
                        start_weapon_motion = true;
                    }
                    if (this.weapont_animation_alpha >= 255)
                    {
                        this.weapont_anim_alpha_step = this.weapont_anim_alpha_step * -1;
                        this.weapont_animation_alpha = 255;
                    }
                    if (this.weapont_animation_alpha <= 0 && this.weapont_anim_alpha_step < 0)
                    {
                        this.elapsed_weapon_anim_time_limit = 0;
                        this.elapsed_weapon_anim_time = 0;
                        this.weapont_animation_alpha = 255;
                    }
                }
            }

            if (this.start_weapon_motion == true && State != WeaponStates.HeatingTower)
            {
                this.elapsed_time += (gameTime.ElapsedGameTime.TotalMilliseconds  * TimeMultiplier);
                this.elapsed_time1 += (gameTime.ElapsedGameTime.TotalMilliseconds * TimeMultiplier);

                // weapon grow
                if (WeaponState == 0)
                {

                    // While the pulse timer is armed this waits 50 ms, and after it stops it fires
                    // every frame. P1Start then moves one AnimationStep per frame and snaps to
                    // P2Start when within one step.
                    if (this.elapsed_time > this.elapsed_weapon_anim_time_limit)
                    {
                        P1Start += AnimationStep;
                        if (Vector2.Distance(P1Start, P2Start) <= Math.Sqrt(AnimationStep.X * AnimationStep.X + AnimationStep.Y * AnimationStep.Y))
                        {
                            P1Start = P2Start;
                            elapsed_time = 0;
                            WeaponState = 1;
                        }
                    }
                }
                else if (WeaponState == 1)
                {
                    DamageTextPos = Position - TextHalfSize;
                    // Moves the scale by a fixed step per frame and snaps it when closer than one
                    // step. Growth then ends, the damage label switches on and the public State
                    // becomes Normal.
                    if ((Math.Abs(current_scale - goal_scale) < weapon_grow_scale_step))
                    {
                        current_scale = goal_scale;
                        elapsed_time = 0;
                        draw_damage = true;

                        WeaponState = 2;
                        State = WeaponStates.Normal;
                        // Replaces the path's start with the raised point. When the first two
                        // points were equal, both are replaced so the duplicated start control
                        // point stays. curve_length keeps the lengths measured from the original
                        // first point.
                        if (path[0] == path[1])
                        {
                            path[0] = this.P2Start;
                            path[1] = this.P2Start;
                        }
                        else
                        {
                            path[0] = this.P2Start;
                        }
                    }
                    else if (current_scale != goal_scale)
                    {
                        if (goal_scale > current_scale)
                        {
                            current_scale += weapon_grow_scale_step;
                        }
                        else
                        {
                            current_scale -= weapon_grow_scale_step;
                        }
                    } 
                }
                else
                {
                    // In Dieing the scale shrinks by two 0.005 steps per frame, because
                    // UpdateScale also runs below. The weapon is marked for destruction once the
                    // scale equals zero.
                    if (State == WeaponStates.Dieing)
                    {
                        goal_scale = 0;
                        UpdateScale();
                        if (goal_scale == current_scale)
                        {
                            State = WeaponStates.ReadyToBeDestroyed;
                        }
                    }
                    if (weapon2follow == null)
                    {
                        this.Position = this.UpdateWeaponPos();
                    }
                    else
                    {
                        this.Position = this.UpdateWeaponPos2(Position2, weapon2follow.Position, FollowT);
                        // Twenty frames of 0.05 take FollowT from 0 to 1, after which the weapon
                        // is marked for destruction.
                        FollowT += 0.05f;
                        if (FollowT >= 1.0f)
                        {
                            State = WeaponStates.ReadyToBeDestroyed;
                        }
                    }
                    this.collision_detection.X = (int)this.Position.X - this.Width / 8;
                    this.collision_detection.Y = (int)this.Position.Y - this.Height / 8;
                    this.DamageTextPos = Position - TextHalfSize;
                    UpdateScale();
                }
                UpdateParticles();
            }
            UpdateBaseGlow(gameTime);
        }

        /// <summary>
        /// Runs only while heating the tower. It widens the glow by 0.04 per frame and fades the
        /// second alpha by half the pulse step. With the step at -20, that is 10 per frame: 255
        /// drops below 10 after 25 frames, with the glow scale then at 1.65.
        /// </summary>
        private void UpdateBaseGlow(GameTime gameTime)
        {
            if (State != WeaponStates.HeatingTower)
            {
                return;
            }

            this.elapsed_weapon_anim_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            this.weapont_animation_alpha += this.weapont_anim_alpha_step;
            weapont_animation_alpha1 += (weapont_anim_alpha_step / 2);
            base_glow_scale_x += 0.04f;
            if (weapont_animation_alpha1 < 10)
            {
                State = WeaponStates.ReadyToBeDestroyed;
            }
        }

        /// <summary>
        /// Moves the scale 0.005 per call toward the goal, and snaps when the gap is under 0.00001.
        /// </summary>
        private void UpdateScale()
        {
            if (current_scale != goal_scale)
            {
                if ((Math.Abs(current_scale - goal_scale) < 0.00001f))
                {
                    current_scale = goal_scale;
                    return;
                }

                if (goal_scale > current_scale)
                {
                    current_scale += 0.005f;
                }
                else
                {
                    current_scale -= 0.005f;
                }
            }
        }

        /// <summary>
        /// Remaining distance over speed, in scaled milliseconds. v is 0 until UpdateWeaponPos
        /// first runs, so the float division then yields infinity or NaN.
        /// </summary>
        public float TimeLeft()
        {
            return (total_dist - passed_dist) / v;
        }

        /// <summary>
        /// Both end points are doubled as their own outer control points, so t2 from 0 to 1 runs
        /// from start_pos to destination_pos.
        /// </summary>
        private Vector2 UpdateWeaponPos2(Vector2 start_pos, Vector2 destination_pos, float t2)
        {
            Vector2 T1 = destination_pos;
            Vector2 T2 = destination_pos;
            
            Vector2 P3 = start_pos;
            Vector2 P4 = start_pos;

            // рассчет
            Vector2 T3 = Vector2.CatmullRom(P4, P3, T2, T1, t2);
            return T3;
        }

        /// <summary>
        /// Adds at most one particle per frame when the scale-based count is higher, and drops one
        /// per frame when lower. The count can never exceed 24, because the scale is at most 1.
        /// </summary>
        private void UpdateParticles()
        {
            int num = (int)(current_scale * AnnimationParticlesNum);
            if (num - current_particle_number > 0)
            {
                current_particle_number += 1;
                // Speed and spawn spread grow with scale. At scale 1 the multiplier is 0.8, so
                // each velocity component lies within ±0.4.
                float velocity_multiplier = 0.25f + current_scale * 0.55f;            
                RandomVector2(out particles_velocity[current_particle_number - 1], velocity_multiplier);
                RandomVector2(out particles_poses[current_particle_number - 1], velocity_multiplier);
            }
            else if (num - current_particle_number < 0 && current_particle_number > 0)
            {
                current_particle_number -= 1;
            }

            for (int i = 0; i < current_particle_number; i++)
            {
                particles_poses[i] += particles_velocity[i];
                
                // A particle that leaves the circle gets its velocity's X reflected, provided the
                // step with that velocity would have stayed inside. Otherwise Y is reflected, and
                // if neither works the particle is respawned. Only the velocity changes, so the
                // particle returns on the next frame.
                if (particles_poses[i].Length() > this.RadiusParticles)
                {
                    pp = particles_poses[i];
                    v1 = particles_velocity[i];
                    pp -= particles_velocity[i];
                    v1.X *= -1;
                    pp += v1;
                    if (pp.Length() < this.RadiusParticles)
                    {
                        particles_velocity[i] = v1;
                        continue;
                    }
                    else // after reflect X
                    {
                        pp = particles_poses[i];
                        v1 = particles_velocity[i];
                        pp -= particles_velocity[i];
                        v1.Y *= -1;
                        pp += v1;
                        if (Vector2.Distance(pp, Vector2.Zero) < this.RadiusParticles)
                        {
                            particles_velocity[i] = v1;
                        }
                        else // after removing X and Y reflects
                        {
                            float velocity_multiplier = 0.25f + current_scale * 0.55f;
                            RandomVector2(out particles_velocity[i], velocity_multiplier);
                            RandomVector2(out particles_poses[i], velocity_multiplier);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the phase clock into distance at v pixels per millisecond and divides it by the
        /// current segment length to get jj. For example, v = 0.1, segments of 50 and 100, and t =
        /// 600 give 60 px and jj 1.2. That carries over to jj = 0.1 on the next segment, with
        /// elapsed_time set to 100 and ii to 3.
        /// </summary>
        private Vector2 UpdateWeaponPos()
        {
            float t = (float)this.elapsed_time;
            v = MoveSpeedMultiplier / 100f;// V / V0
            passed_dist = t * v;
            jj = t * v / curve_length[this.ii - 2];
            if (jj >= 1f && !SimplePath)
            {
                if (this.ii < (path.Count))
                {
                    jj = (t * v - curve_length[this.ii - 2]) / curve_length[this.ii - 1];
                    elapsed_time = (int)((t * v - curve_length[ii - 2]) / v);
                    this.ii++;
                }
                else if (this.ii == (path.Count - 1))
                {
                    jj = 1f;
                }
                else
                {
                    // After the final segment, jj and elapsed_time go back to zero.
                    jj = 0f;
                    elapsed_time = 0;
                }
            }

            if (this.ii >= path.Count + 1)
            {
                this.ii = 2;
            }
            if (SimplePath)
            {
                return Vector2.Lerp(path[1], path[2], jj);
            }
            // Collects path[ii-3..ii] with indices clamped to the last point. Points before the
            // start fall back to path[0]. Catmull-Rom then interpolates between the middle two,
            // path[ii-2] and path[ii-1].
            point1 = path[0];
            point2 = path[0];
            point3 = path[0];
            point4 = path[0];
            int index = this.ii >= path.Count ? path.Count - 1 : this.ii;
            point1 = path[index];
            if (this.ii >= 1)
            {
                index = ii - 1 >= path.Count ? path.Count - 1 : ii - 1;
                point2 = path[index];
            }
            if (this.ii >= 2)
            {
                index = ii - 2 >= path.Count ? path.Count - 1 : ii - 2;
                point3 = path[index];
            }
            if (this.ii >= 3)
            {
                index = ii - 3 >= path.Count ? path.Count - 1 : ii - 3;
                point4 = path[index];
            }
            return Vector2.CatmullRom(point4, point3, point2, point1, jj);
        }

        /// <summary>
        /// Uses the same clamped points as UpdateWeaponPos and returns the unit vector from
        /// path[ii-1] back to path[ii-2]. Equal points make the normalized zero vector NaN.
        /// </summary>
        public Vector2 GetMotionDirection()
        {
            point2 = point3 = point4 = Vector2.Zero;
            int index = this.ii >= path.Count ? path.Count - 1 : this.ii;
            point1 = path[index];
            if (this.ii >= 1)
            {
                index = ii - 1 >= path.Count ? path.Count - 1 : ii - 1;
                point2 = path[index];
            }
            if (this.ii >= 2)
            {
                index = ii - 2 >= path.Count ? path.Count - 1 : ii - 2;
                point3 = path[index];
            }
            if (this.ii >= 3)
            {
                index = ii - 3 >= path.Count ? path.Count - 1 : ii - 3;
                point4 = path[index];
            }

            return Vector2.Normalize(point3 - point2);
        }

        /// <summary>
        /// Entry k is the straight distance from point k to point k+1, so four points give three
        /// lengths. A single point gives an empty array. An empty list makes the array size -1,
        /// which throws OverflowException.
        /// </summary>
        public static float[] EstimateCurveLength(List<Vector2> PathPoints)
        {
            float[] ret = new float[PathPoints.Count - 1];
            
            Vector2 point2 = PathPoints[0];
            Vector2 point3 = PathPoints[0];
            for (int ii = 2; ii < PathPoints.Count + 1; ii++)
            {
                int index;
                if (ii >= 1)
                {
                    index = ii - 1 >= PathPoints.Count ? PathPoints.Count - 1 : ii - 1;
                    point2 = PathPoints[index];
                }
                if (ii >= 2)
                {
                    index = ii - 2 >= PathPoints.Count ? PathPoints.Count - 1 : ii - 2;
                    point3 = PathPoints[index];
                }

                float curve_length = 0;

                if (point2 != point3)
                {
                    curve_length += Vector2.Distance(point2, point3);
                }

                ret[ii - 2] = curve_length;
            }

            return ret;
        }

        /// <summary>
        /// Compares the charge's moving hit box with the destination tower's.
        /// </summary>
        public bool IsTouchTheHouse()
        {
            return this.CollisionRect.Intersects(DestinationTower.CollisionRect);
        }

        /// <summary>
        /// Each component is uniform in [-length/2, length/2).
        /// </summary>
        void RandomVector2(out Vector2 vec, float length)
        {
            vec.X = (RandomMath.NextFloat() - 0.5f) * length;
            vec.Y = (RandomMath.NextFloat() - 0.5f) * length;
        }

        Vector2 GetRandomVector2(float length)
        {
            return new Vector2(RandomMath.NextFloat() - 0.5f, RandomMath.NextFloat() - 0.5f) * length;
        }

        /// <summary>
        /// Each component is independently uniform between min_length and max_length.
        /// </summary>
        Vector2 GetRandomVector2(float min_length, float max_length)
        {
            return new Vector2(min_length + RandomMath.NextFloat() * (max_length - min_length),
                               min_length + RandomMath.NextFloat() * (max_length - min_length));
        }
    
        public Vector2[] ParticlesPoses
        {
            get { return particles_poses; }
        }
        public int ParticlesPosesNumber
        {
            get { return current_particle_number; }
        }

        public void DrawAdditive1(SpriteBatch spriteBatch)
        {
            // no drawing
        }

        public void DrawNorm1(SpriteBatch spriteBatch)
        {
            // no drawing
        }

        /// <summary>
        /// Skips destroyed weapons. Otherwise it draws the launch pulse at StartPos. In heating it
        /// draws the widening glow and the full progress bar at the destination and stops there. It
        /// also draws the rising progress bar and the particle cloud.
        /// </summary>
        public void DrawAdditive2(SpriteBatch spriteBatch)
        {
            if (State == WeaponStates.ReadyToBeDestroyed)
            {
                return;
            }

            cl.A = (byte)this.weapont_animation_alpha;
            if (this.elapsed_weapon_anim_time_limit > 0)
            {
                spriteBatch.Draw(Weapon.SpriteSheetAdditive2.Texture, StartPos + new Vector2(-Weapon.WeaponAnim[Team].Width / 2, -2), Weapon.WeaponAnim[Team], cl,
                                 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }

            if (State == WeaponStates.HeatingTower)
            {                
                cl.A = (byte)this.weapont_animation_alpha1;
                spriteBatch.Draw(Weapon.SpriteSheetAdditive2.Texture, P2 + 
                                 new Vector2(-Weapon.WeaponAnim[Team].Width * base_glow_scale_x / 2.0f, -2), Weapon.WeaponAnim[Team], cl,
                                 0, Vector2.Zero, new Vector2(base_glow_scale_x, 1), SpriteEffects.None, 0.0f);

                spriteBatch.Draw(Weapon.SpriteSheetAdditive2.Texture, this.P2 - new Vector2((float)(BaseAnimation[Team].Width / 2), (float)(BaseAnimation[Team].Height / 2 + 6)),
                                 this.rect_base_animation, cl,
                                 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                return;
            }

            if (start_weapon_motion && this.elapsed_weapon_anim_time_limit > 0)
            {
                // The share of the 30-pixel rise still left. At halfway, proc is 0.5, so the
                // bottom half of the bar's source rectangle is drawn, moved down by h so it sits
                // at the bar's base.
                float dist = Math.Abs(P2Start.Y - P1Start.Y);
                float l = Math.Abs(P2Start.Y - P1Start1.Y);
                float proc = dist / l;
                this.rect_base_animation1.Height = (int)(BaseAnimation[Team].Height - BaseAnimation[Team].Height * proc);
                int h = Weapon.BaseAnimation[Team].Height - rect_base_animation1.Height;
                this.rect_base_animation1.Y = Weapon.BaseAnimation[Team].Y + h;
                spriteBatch.Draw(Weapon.SpriteSheetAdditive2.Texture, this.StartPos - new Vector2((float)(BaseAnimation[Team].Width / 2), (float)(BaseAnimation[Team].Height / 2 + 6 - h)),
                                 this.rect_base_animation1, cl,
                                 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }

            if (WeaponState == 1)
            {
                // While growing, particle color channels are scaled by goal/current. At goal 0.9
                // and scale 0.45 the factor is 2, so a small cloud is drawn stronger.
                pcl = particle_color * (goal_scale / current_scale);
                for (int i = 0; i < this.current_particle_number; i++)
                {
                    spriteBatch.Draw(Weapon.SpriteSheetAdditive2.Texture, this.Position + particles_poses[i] - ParticleHalfSize, 
                                     Weapon.particle, pcl,
                                     0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }
            }
            else
            {
                for (int i = 0; i < this.current_particle_number; i++)
                {
                    spriteBatch.Draw(Weapon.SpriteSheetAdditive2.Texture, this.Position + particles_poses[i] - ParticleHalfSize,
                                     Weapon.particle, particle_color,
                                     0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }
            }
        }

        /// <summary>
        /// Draws only the damage number, once the rise is complete and growth has turned on the
        /// label. While following a target the label fades from half to no opacity as FollowT goes
        /// from 0 to 1.
        /// </summary>
        public void DrawNorm2(SpriteBatch spriteBatch, int ind)
        {
             if (State == WeaponStates.HeatingTower)
            {
                return;
            }

             if (State == WeaponStates.ReadyToBeDestroyed)
             {
                 return;
             }

             if (P1Start == P2Start)
             {
                 if ((int)Weapon.DifficultyLevel == 0)
                 {
                     if (this.draw_damage)
                     {
                         if (weapon2follow != null)
                         {
                             Weapon.FontNum.Draw(spriteBatch, DamageTextPos, TextColor * (0.5f - FollowT / 2.0f), DamageText);
                             return;
                         }
                         Weapon.FontNum.Draw(spriteBatch, DamageTextPos, TextColor, DamageText);
                     }
                 }
             }
        }

        /// <summary>
        /// Stretches the source rectangle to length by width and rotates it about point1 to the
        /// segment's angle.
        /// </summary>
        private void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank, color, angle, Vector2.Zero, new Vector2(length, width), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Joins points 0.1 radians apart for one turn of about 6.28 radians. That gives roughly 62
        /// one-pixel-wide segments.
        /// </summary>
        private void DrawCircle(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float radius)
        {
            float delta = 0.1f;
            float phi = delta;
            while (phi < 2*3.14)
            {
                Vector2 point1 = new Vector2(phi - delta, radius);
                Vector2 point2 = new Vector2(phi, radius);
                point1 = pol2cart(point1.X, point1.Y);
                point2 = pol2cart(point2.X, point2.Y);
                point1 += center;
                point2 += center;
                DrawLine(batch, blank, texture, 1, color, point1, point2);
                phi += delta;
            }
        }

        /// <summary>
        /// theta is the angle in radians and rho is the distance from the origin.
        /// </summary>
        private Vector2 pol2cart(float theta, float rho)
        {
            return new Vector2()
            {
                X = (float)(rho * Math.Cos(theta)),
                Y = (float)(rho * Math.Sin(theta))
            };
        }

        /// <summary>
        /// Corners are truncated to whole pixels, and the four edges are drawn top, right, bottom,
        /// left.
        /// </summary>
        private void DrawRectangle(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 p1, Vector2 p2)
        {
            float w = p2.X - p1.X;
            float h = p2.Y - p1.Y;
            Rectangle r = new Rectangle((int)p1.X, (int)p1.Y, (int)w, (int)h);

            DrawLine(batch, blank, texture, width, color, new Vector2(r.X, r.Y),
                     new Vector2(r.X + r.Width, r.Y));

            DrawLine(batch, blank, texture, width, color, new Vector2(r.X + r.Width, r.Y),
                     new Vector2(r.X + r.Width, r.Y + r.Height));

            DrawLine(batch, blank, texture, width, color, new Vector2(r.X, r.Y + r.Height),
                     new Vector2(r.X + r.Width, r.Y + r.Height));

            DrawLine(batch, blank, texture, width, color, new Vector2(r.X, r.Y),
                     new Vector2(r.X, r.Y + r.Height));
        }
    }
}
