/*
 * Implements the defender tower: a defence charge absorbs weapon damage and refills after a
 * level-dependent delay, and the tower draws a flattened elliptical ring and two animated shield
 * layers. Either SubstructDefendWeapon overload spends the charge in defend_weapon, and only
 * Update refills it. ShieldFront and ShieldRear exist only after UpdateBaseTexture has run with
 * loaded sprite sheets, so it must come before Update, the position and level hooks and the draw
 * methods.
 */
using Main.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Main.Towers
{
    public class DefendBase : Tower
    {
        protected Rectangle ShieldLight;
        protected Rectangle ShieldColor;
        protected Animation ShieldFront;
        protected Animation ShieldRear;
        protected Vector2 ShieldDest;
        int defend_elapsed_time = 0;
        /// <summary>
        /// Milliseconds before a spent charge refills: 1000 at level 1, 800 at level 5.
        /// </summary>
        int DefendReactionTime { get { return 1000 - (Level-1) * 50; } }
        public bool CanDefend = true;
        int shield_frame_width;
        int shield_frame_height;
        int shield_frame_number;
        Vector2 texture_shift;

        /// <summary>
        /// TopOffest is indexed by Level-1, so this covers levels 1 to 5; the point is 16 pixels
        /// below Position minus half the height at level 1 and 0 pixels below it at level 5.
        /// </summary>
        public Vector2 LightningPos { get { return Position + new Vector2(0, -Height / 2 + TopOffest[Level - 1]); } }

        Rectangle pixel;
        int elapsed_circle_time = 0;

        /// <summary>
        /// Unrounded DefLength formula for any level; with StretchSpeed() returning 1 and level 1
        /// it gives 200 + 30 + 15 = 245.
        /// </summary>
        public static float A(int level) { return deflen_start + deflen_mult * level + deflen_extra; }
        public static float B(int level) { return A(level) * sin; }
        public static float deflen_start { get { return (float)200  * Tower.StretchSpeed(); } }
        public static float deflen_mult { get { return (float)30 * Tower.StretchSpeed(); } }
        public static float deflen_extra { get { return (float)15 * Tower.StretchSpeed(); } }
        /// <summary>
        /// Rounded defence radius for the current Level, 245 at level 1 and 365 at level 5 when the
        /// stretch factor is 1.
        /// </summary>
        public int DefLength
        {
            get
            {
                return (int)Math.Round((deflen_start + deflen_mult * Level + deflen_extra));
            }
        }
        /// <summary>
        /// Semi-axes of the drawn ring: a adds one more deflen_extra to DefLength, and b is a times
        /// sin, so level 1 at stretch 1 gives 260 and about 109.9.
        /// </summary>
        public float a { get { return DefLength + deflen_extra; } }
        public float b { get { return a * sin; } }
        /// <summary>
        /// One dictionary per level, indexed by Level-1, mapping a (tower1_index, tower2_index)
        /// pair to the distance HealthLosses uses. It starts empty, so HealthLosses returns 0 until
        /// it is filled.
        /// </summary>
        public List<Dictionary<Point, float>> DangerousPath;

        int[] TopOffest;
        int defend_weapon;

        public int DefendWeapon { get { return defend_weapon; } }
        /// <summary>
        /// Takes Level from a positive charge and returns what is left. A refill sets the charge to
        /// Level, so one call usually empties it to 0. It goes negative if Level rose since the
        /// last refill.
        /// </summary>
        public int SubstructDefendWeapon()
        {
            if (defend_weapon > 0)
            {
                defend_weapon -= Level;
            }
            return defend_weapon;
        }
        /// <summary>
        /// Subtracts the whole remaining charge from weapon.Damage (charge 3 turns damage 10 into
        /// 7). It then sets the charge to -1 so Update starts the recharge timer. A charge of 0 or
        /// less leaves the weapon untouched.
        /// </summary>
        public void SubstructDefendWeapon(Weapon weapon)
        {
            if (defend_weapon > 0)
            {
                weapon.Damage -= defend_weapon;                
                defend_weapon = -1;
            }
        }
        /// <summary>
        /// Turns the stored distance s into travel time t = s / weapon_speed, then into reaction
        /// periods times Level: s = 600, speed 2, level 1 gives 300 / 1000 * 1 = 0.3. Returns 0 if
        /// no dictionary exists for this Level; weapon_speed must be nonzero.
        /// </summary>
        public float HealthLosses(int tower1_index, int tower2_index, float weapon_speed)
        {
            if (DangerousPath == null || DangerousPath.Count < Level)
                return 0f;

            float s = 0f;
            if (DangerousPath[Level-1].ContainsKey(new Point(tower1_index, tower2_index)))
            {
                s = DangerousPath[Level - 1][new Point(tower1_index, tower2_index)];
            }
            float t = s / weapon_speed;
            float hl = ((float)t / (DefendReactionTime)) * Level;
            return hl;
        }

        /// <summary>
        /// Ratio of vertical to horizontal semi-axis shared by the ring, DrawCircle and
        /// isInsideDefenceArea.
        /// </summary>
        public static float sin = 0.4226f;

        float ring_alpha;

        float step = 0.01f;
        float circle_length = 0.03f;
        float circle_length1 = 0.09f;

        float start_step = 0f;
        public DefendBase(WeaponType weapon_type,
                      int level,
                      int team,
                      int health)
            : base(weapon_type, level, health, team)
        {
            Type = TowerType.Defender;
            if (Level > MaxLevel)
                Level = MaxLevel;

            TopOffest = new int[5];
            TopOffest[0] = 16;
            TopOffest[1] = 12;
            TopOffest[2] = 8;
            TopOffest[3] = 4;
            TopOffest[4] = 0;

            IncrementalWeaponGenerationSpeed = 0.15f;
            StartWeaponGenerationSpeed = 0.2f;

            defend_elapsed_time = 0;

            shield_frame_width = 100;
            shield_frame_height = 76;
            shield_frame_number = 19;

            sprites_num_l = 5;
            texture_shift = new Vector2(0, 14);

            CanDefend = true;

            defend_weapon = Level;

            UpdateSpeedParams();

            DangerousPath = new List<Dictionary<Point, float>>();
        }

        

        /// <summary>
        /// Frame duration in milliseconds, 100 at level 1 down to 80 at level 5, so the shields
        /// animate faster at higher levels.
        /// </summary>
        public int FrameTime
        {
            get
            {
                return 100 - (Level-1) * 5;
            }
        }
        /// <summary>
        /// Rebuilds both team-coloured shield animations, raised by texture_shift. Returns before
        /// creating them if the first additive sheet is not loaded.
        /// </summary>
        public override void UpdateBaseTexture()
        {
            base.UpdateBaseTexture();

            if (SpriteSheetAdditive1 == null)
                return;

            ShieldFront = new Animation();
            ShieldFront.Initialize(SpriteSheetAdditive2.SourceRectangle("BaseShieldFront" + HomeColorStr), Position - texture_shift, shield_frame_width, shield_frame_height, shield_frame_number, FrameTime, Color.White, 1, true);

            ShieldRear = new Animation();
            ShieldRear.Initialize(SpriteSheetAdditive1.SourceRectangle("BaseShieldRear" + HomeColorStr), Position - texture_shift, shield_frame_width, shield_frame_height, shield_frame_number, FrameTime, Color.White, 1, true);

            pixel = SpriteSheetAdditive1.SourceRectangle("pixel");

            ShieldDest = new Vector2((int)(Position.X - Width / 2 + 3), (int)(Position.Y - Height / 2) - 13);
        }

        protected override void UpdatePostionDependencies()
        {
            base.UpdatePostionDependencies();

            ShieldFront.Position = Position - texture_shift;
            ShieldRear.Position = Position - texture_shift;
        }
        protected override void UpdateLevelDependencies()
        {
            base.UpdateLevelDependencies();

            ShieldFront.frame_time = FrameTime;
            ShieldRear.frame_time = FrameTime;
        }
        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            ShieldFront.Update(game_time);
            ShieldRear.Update(game_time);

            // The sine term maps to 0..1, so ring_alpha swings between 0.6 and 1.1 over about 6.28
            // seconds.
            ring_alpha = ((float)Math.Sin(game_time.TotalGameTime.TotalSeconds)*0.5f + 0.5f) * 0.5f + 0.6f;

            // A zero or negative charge means it was just spent; it refills to Level only after
            // DefendReactionTime has passed.
            if (defend_weapon <= 0)
            {
                defend_elapsed_time += (int)(game_time.ElapsedGameTime.TotalMilliseconds);
                if (defend_elapsed_time > DefendReactionTime)
                {
                    defend_elapsed_time = 0;
                    defend_weapon = Level;
                }
            }

            // Every 800 ms the dash start angle advances by step (0.01 rad). It wraps to 0 once it
            // passes circle_length1 - step, cycling through about nine positions.
            elapsed_circle_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_circle_time > 800)
            {
                elapsed_circle_time = 0;
                start_step += step;
                if (start_step > circle_length1 - step)
                    start_step = 0;
            }


        }
        public override void DrawAdditive1(SpriteBatch spriteBatch)
        {
            base.DrawAdditive1(spriteBatch);

            // The ring fills a 2a by 2(b+1) box centred on Position, tinted with the team colour
            // scaled by ring_alpha.
            spriteBatch.Draw(SpriteSheetAdditive1.Texture,
                             new Rectangle((int)(Position.X - a),
                                           (int)(Position.Y - b),
                                           (int)(2 * a),
                                           (int)(2 * (b + 1))),
                                           SpriteSheetAdditive1.SourceRectangle("DTRing"), TeamColors.GetObjectColors(Team) * ring_alpha);
            ShieldRear.Draw(spriteBatch, SpriteSheetAdditive1.Texture);
        }
        public override void DrawAdditive2(SpriteBatch spriteBatch)
        {
            base.DrawAdditive2(spriteBatch);

            ShieldFront.Draw(spriteBatch, SpriteSheetAdditive2.Texture);
        }
        /// <summary>
        /// Rotates the blank source region to the angle between the points and stretches it by
        /// their distance on X and by width on Y. The stretch is in pixels only when blank is a 1x1
        /// region.
        /// </summary>
        void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color,
              Vector2 point1, Vector2 point2)
        {
            var angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            var length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank, color, angle, Vector2.Zero, new Vector2(length, width), SpriteEffects.None, 0);
        }
        Vector2 pol2cart(float theta, float rho)
        {
            return new Vector2()
            {
                X = (float)(rho * Math.Cos(theta)),
                Y = (float)(rho * Math.Sin(theta))
            };
        }
        /// <summary>
        /// Samples the ellipse's polar radius a*b / sqrt(b²cos²r + a²sin²r) every circle_length1
        /// radians and draws one unscaled blank texel per sample, giving a dotted outline.
        /// </summary>
        void DrawElipse(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float a, float b)
        {
            for (float r = 0; r <= Math.PI * 2; r += circle_length1)
            {
                Vector2 p1 = new Vector2(r - step / 5, a * b / (float)Math.Sqrt(b * b * Math.Cos(r - step) * Math.Cos(r - step) + a * a * Math.Sin(r - step) * Math.Sin(r - step)));
                Vector2 p2 = new Vector2(r, a * b / (float)Math.Sqrt(b * b * Math.Cos(r) * Math.Cos(r) + a * a * Math.Sin(r) * Math.Sin(r)));

                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);

                p1 += center;
                p2 += center;

                batch.Draw(texture, p2, blank, color);
            }
        }
        /// <summary>
        /// Same sampling as DrawElipse, but joins each sample to a point just before it in angle
        /// with a 1-pixel line, giving short dashes.
        /// </summary>
        void DrawElipse1(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float a, float b)
        {
            for (float r = 0; r <= Math.PI * 2; r += circle_length1)
            {
                Vector2 p1 = new Vector2(r - step / 5, a * b / (float)Math.Sqrt(b * b * Math.Cos(r - step) * Math.Cos(r - step) + a * a * Math.Sin(r - step) * Math.Sin(r - step)));
                Vector2 p2 = new Vector2(r, a * b / (float)Math.Sqrt(b * b * Math.Cos(r) * Math.Cos(r) + a * a * Math.Sin(r) * Math.Sin(r)));

                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);

                p1 += center;
                p2 += center;

                DrawLine(batch, blank, texture, 1f, color, p1, p2);
            }
        }
        /// <summary>
        /// Draws dashes circle_length (0.03 rad) long every circle_length1 (0.09 rad) and squashes
        /// Y by sin to match the ring. Raising start_step rotates the pattern; at 0 the first dash
        /// spans -0.03 to 0 rad.
        /// </summary>
        void DrawCircle(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float radius, float start_step)
        {
            for (float r = start_step; r < Math.PI * 2; r += circle_length1)
            {
                Vector2 p1 = new Vector2(r - circle_length, radius);
                Vector2 p2 = new Vector2(r, radius);

                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);

                p1.Y = p1.Y * DefendBase.sin;
                p2.Y = p2.Y * DefendBase.sin;

                p1 += center;
                p2 += center;

                DrawLine(batch, blank, texture, 1f, color, p1, p2);
            }
        }
        /// <summary>
        /// Strict ellipse test with semi-axes DefLength + 25 and that times sin, 270 and about
        /// 114.1 at level 1 with stretch 1. A point 100 right and 50 below gives 0.137 + 0.192 ≈
        /// 0.33, so it is inside. Points on the edge return false.
        /// </summary>
        public bool isInsideDefenceArea(Vector2 pos)
        {
            float p = DefLength + 25;
            float q = (DefLength + 25) * DefendBase.sin;

            float r = (Position.X - pos.X) * (Position.X - pos.X) / (p * p) + 
                        (Position.Y - pos.Y) * (Position.Y - pos.Y) / (q * q);

            if (r < 1)
                return true;

            return false;
        }
    }
}
