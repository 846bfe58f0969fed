/*
 * A background object that belongs to one team at a time. It cycles through a list of teams on a
 * timer with a fade-out and fade-in, and draws a team-coloured animation and spiral particles.
 * Initialise builds the animations, so it must run before Update or drawing, and it needs
 * BackgroundObject.LoadContent to have run first; Load reads the attributes written by Save,
 * remaps the position and calls Initialise. UpdateWeapon drains damage from weapons of other teams
 * that come close. HealthLosses and IsTeamDifferentOverTime use the same switching timer to
 * predict the health a weapon will lose on a path between two towers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Effects;
using System.Xml;
using SpriteSheetRuntime;

namespace Main.BackgroundObjects
{
    class BlackHole : BackgroundObject
    {
        /// <summary>
        /// One animation per sprite colour row, in the order grey, red, green, blue, yellow; the
        /// current team number indexes it directly, so team values must be 0 to 4.
        /// </summary>
        protected AnimationMultiRow[] Graphics;
        protected AnimationMultiRow CurrentGraphic;
        /// <summary>
        /// The fade runs between 255 and this floor, changing by dim_step each frame.
        /// </summary>
        private static int min_dim_val = 100;
        private static int dim_step = 20;
        protected Color color;

        protected int[] Teams;
        protected Random generator = new Random();

        private float ratio_step;
        private int ratio_dim = 255;
        private int ratio_undim = min_dim_val;

        /// <summary>
        /// Radius in pixels used by HealthLosses, and the reference distance in UpdateWeapon's
        /// drain formula.
        /// </summary>
        public double DamageDistnace = 75;
        private float sin = 0.342f;
        /// <summary>
        /// Integer division halves width, so with the width 110 set in Initialise, a is 55 and b is
        /// about 18.8.
        /// </summary>
        public float a { get { return width / 2; } }
        public float b { get { return a * (float)sin; } }

        /// <summary>
        /// Milliseconds counted since the last completed team switch. It only advances after the
        /// start delay has passed and when there is more than one team.
        /// </summary>
        protected int elapsed_time;

        /// <summary>
        /// 1 switches to a random different team; any other value moves to the next team in array
        /// order.
        /// </summary>
        public int ChangeTeamRandomly = 0;

        protected int elapsed_start_delay_time;
        /// <summary>
        /// Milliseconds added to a weapon's travel time when predicting which team the hole will
        /// have.
        /// </summary>
        protected int WeaponLaunchDelay = 1300;

        protected Rectangle pixel;

        ParticleSpiralManager spiral_particles;
        /// <summary>
        /// Count and total duration of completed switch cycles, used by TeamChangeTimeAvg.
        /// </summary>
        float team_changed_num = 0;
        float total_time = 0;

        /// <summary>
        /// Returns 0 in three cases: no path data is set, the segment between the towers passes
        /// farther than DamageDistnace from the hole, or the hole is predicted to keep tower1's
        /// team. Otherwise travel time t is path length over speed, and the loss is t/25 scaled by
        /// closeness. Example: length 300 and speed 2 give t = 150; distance 30 gives (75-30)/75 =
        /// 0.6, so the loss is 6 * 0.6 = 3.6.
        /// </summary>
        public float HealthLosses(Main.Towers.Tower tower1, Main.Towers.Tower tower2, float weapon_speed)
        {
            if (DengerousPath == null)
                return 0;
            float distance = MathUtils.DistToSegment(tower1.Position, tower2.Position, Position);
            if (distance > DamageDistnace)
                return 0;
            // Indexed by the two towers' Index values.
            float t = DengerousPathLength[tower1.Index, tower2.Index] / weapon_speed;
            int is_team_different_at_block_time_interval = IsTeamDifferentOverTime(tower1.Team, t);
            if (is_team_different_at_block_time_interval == 0)
                return 0;
            float distance_ratio = ((float)DamageDistnace - distance) / (float)DamageDistnace;
            var health_losses = (t / 25) * distance_ratio;
            return health_losses;
        }

        /// <summary>
        /// Returns 0 when a weapon from tower_team is predicted to pass unharmed and 1 otherwise.
        /// With random switching the next team cannot be predicted, so any multi-team hole counts
        /// as different.
        /// </summary>
        public int IsTeamDifferentOverTime(int tower_team, float weapon_travel_time)
        {
            float delay = 1000;
            if (Teams.Length > 1)
            {
                if (ChangeTeamRandomly == 1)
                    return 1;

                // Counts whole switch intervals up to the weapon's arrival, shifted by 1000 ms;
                // using floor for k keeps remainder in 0 to Teams.Length - 1 even when the count
                // is negative. Example: an average of 5000, travel of 2000 and elapsed 3000 give
                // 2000+1300+3000 = 6300. Then floor(5300/5000) = 1, remainder is 1, and intra_time
                // is 6300 - 5000 = 1300.
                float teams_ellapsed = (float)Math.Floor((weapon_travel_time + WeaponLaunchDelay + elapsed_time - 1000) / TeamChangeTimeAvg);
                float k = (float)Math.Floor(teams_ellapsed / Teams.Length);
                float remainder = teams_ellapsed - k * Teams.Length;

                float intra_time = weapon_travel_time + WeaponLaunchDelay + elapsed_time - teams_ellapsed * TeamChangeTimeAvg;

                // Teams in the order they will be taken, starting from the current one; with Teams
                // {0,2,3} and Team 2 this is {2,3,0}, so remainder 1 predicts team 3.
                int[] current_teams = new int[Teams.Length];
                current_teams[0] = Team;
                int start_index = Array.IndexOf(Teams, Team);
                for(int i = 1; i < Teams.Length; ++i)
                {
                    // This predicts the order by stepping through the Teams array from Team,
                    // as Update does.
                    current_teams[i] = Teams[(start_index + i) % Teams.Length];
                }

                // A matching team only counts as safe when arrival falls more than 1000 ms from
                // either end of the predicted interval; the example's 1300 qualifies when the
                // average is 5000.
                if (current_teams[(int)remainder] == tower_team && intra_time > delay && intra_time < TeamChangeTimeAvg - delay)
                    return 0;
                else
                    return 1;
            }
            else
            {
                if (Team == tower_team)
                    return 0;
                else
                    return 1;
            }
        }

        /// <summary>
        /// Before any switch has completed this is Time; afterwards it is the measured average,
        /// which includes the fade frames, e.g. cycles of 5200 and 5400 ms give 5300.
        /// </summary>
        public float TeamChangeTimeAvg
        {
            get
            {
                if (total_time == 0)
                    return Time;
                else
                    return total_time / team_changed_num;
            }
        }

        public int[] GetTeams()
        {
            return Teams;
        }

        public BlackHole()
        {
            ratio_step = 1.0f / (float)DamageDistnace;
            BkgObjType = BackgroundObjectType.BlackHole;
            spiral_particles = new ParticleSpiralManager();
        }

        /// <summary>
        /// Reads the additive sprite sheet, so BackgroundObject.LoadContent must have run; teams
        /// must be non-empty.
        /// </summary>
        public virtual void Initialise(Vector2 position, int[] teams, int time, int start_delay_time, int change_team_randomly)
        {
            this.position = position;
            Teams = teams;
            Team = Teams[generator.Next(Teams.Length)];
            this.time = time;
            elapsed_time = 0;
            elapsed_start_delay_time = 0;

            color = TeamColors.GetObjectColors(Team);

            StartDelayTime = start_delay_time;
            ChangeTeamRandomly = change_team_randomly;

            pixel = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("pixel");

            // Five rows of six frames each, named by colour plus a frame number from 1 to 6.
            List<Microsoft.Xna.Framework.Rectangle[]> List = new List<Microsoft.Xna.Framework.Rectangle[]>();
            Rectangle[] list = new Rectangle[] { };
            int k = 6;
            list = new Rectangle[k];
            for (int i = 0; i < k; i++) list[i] = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("BlackHoleGrey" + (i + 1).ToString());
            List.Add(list);
            list = new Rectangle[k];
            for (int i = 0; i < k; i++) list[i] = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("BlackHoleRed" + (i + 1).ToString());
            List.Add(list);
            list = new Rectangle[k];
            for (int i = 0; i < k; i++) list[i] = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("BlackHoleGreen" + (i + 1).ToString());
            List.Add(list);
            list = new Rectangle[k];
            for (int i = 0; i < k; i++) list[i] = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("BlackHoleBlue" + (i + 1).ToString());
            List.Add(list);
            list = new Rectangle[k];
            for (int i = 0; i < k; i++) list[i] = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("BlackHoleYellow" + (i + 1).ToString());
            List.Add(list);

            Graphics = new AnimationMultiRow[5];
            width = 110; //30px per each angle
            height = 46; // 23 px each level
            for (int i = 0; i < 5; ++i)
            {
                var ab = new AnimationMultiRow();
                ab.Initialize(List[i], position, width, height, 30, 50, Color.White, 1.0f, true);
                Graphics[i] = ab;

            }
            // The starting team and its animation come from the first entry of teams.
            Team = teams[0];
            CurrentGraphic = Graphics[teams[0]];
            ratio_dim = 255;
            ratio_undim = min_dim_val;
        }

        /// <summary>
        /// Animation and particles update every frame; team switching waits for the start delay and
        /// needs more than one team.
        /// </summary>
        public override void Update(GameTime game_time, int completed_action)
        {
            elapsed_start_delay_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            if (Teams.Length > 1 && elapsed_start_delay_time > StartDelayTime)
            {
                elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                Color cur_color = Color.White;
                // Once Time has passed, each frame first dims from 255 by 20 until the value is at
                // most 120: seven frames, ending at 115. It then switches team and brightens from
                // 100 by 20 until the value exceeds 255: eight frames, ending at 260. On the next
                // frame it records the cycle and resets.
                if (elapsed_time > Time)
                {
                    if (ratio_dim > min_dim_val + dim_step)
                    {
                        ratio_dim -= dim_step;
                        cur_color = Color.FromNonPremultiplied(ratio_dim, ratio_dim, ratio_dim, ratio_dim);
                    }
                    else
                    {
                        // ratio_undim reaches 120 on the same frame it is first raised, so the
                        // team switches only once per cycle.
                        if (ratio_undim < min_dim_val + dim_step)
                        {
                            if (ChangeTeamRandomly == 1)
                            {
                                // Draws again until the team differs, so Teams must hold at least
                                // two distinct values or this loop never ends.
                                int new_team = generator.Next(Teams.Length);
                                while (Teams[new_team] == Team)
                                    new_team = generator.Next(Teams.Length);
                                Team = Teams[new_team];
                            }
                            else
                            {
                                // Uses the first entry equal to the current team and wraps from
                                // the last entry to the first.
                                for (int i = 0; i < Teams.Length; ++i)
                                    if (Teams[i] == Team)
                                    {
                                        if (i != Teams.Length - 1)
                                        { Team = Teams[i + 1]; }
                                        else
                                        {
                                            Team = Teams[0];
                                        }
                                        break;
                                    }
                            }
                            CurrentGraphic = Graphics[Team];
                        }
                        if (ratio_undim <= 255)
                        {
                            ratio_undim += dim_step;
                            cur_color = Color.FromNonPremultiplied(ratio_undim, ratio_undim, ratio_undim, ratio_undim);
                        }
                        else
                        {
                            // elapsed_time kept growing through both fades, so the recorded cycle
                            // is longer than Time.
                            total_time += elapsed_time;
                            team_changed_num += 1;
                            elapsed_time = 0;
                            ratio_dim = 255;
                            ratio_undim = min_dim_val;
                        }
                    }
                    // On the reset frame cur_color is still White, restoring full brightness.
                    CurrentGraphic.color = cur_color;
                }
            }
            spiral_particles.Update(game_time);
            CurrentGraphic.Update(game_time);
        }

        public override void DrawAdditive1(SpriteBatch spriteBatch)
        {
            // The animation is drawn from the additive sheet's texture, with particles drawn on
            // top.
            CurrentGraphic.Draw(spriteBatch, SpriteSheetAdditive1.Texture);
            spiral_particles.Draw(spriteBatch);
        }

        /// <summary>
        /// Stretches the source rectangle along the segment: rotated to its angle, scaled to its
        /// length along it and to width across it.
        /// </summary>
        void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture,
           float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank, color,
                       angle, Vector2.Zero, new Vector2(length, width),
                       SpriteEffects.None, 0);
        }

        private Vector2 pol2cart(float theta, float rho)
        {
            Vector2 pt = new Vector2();
            pt.X = (float)(rho * Math.Cos(theta));
            pt.Y = (float)(rho * Math.Sin(theta));

            return pt;
        }

        /// <summary>
        /// Joins points on the ellipse's polar radius ab / sqrt(b²cos²θ + a²sin²θ), taken every 0.1
        /// radians, with one-pixel lines.
        /// </summary>
        void DrawElipse(SpriteBatch batch, Rectangle blank, Texture2D texture,
            float width, Color color, Vector2 center, float a, float b)
        {
            float dt = 0.1f;
            for (float theta = dt; theta < Math.PI * 2; theta += dt)
            {
                Vector2 point1 = new Vector2(theta - dt, (a * b) / ((float)Math.Sqrt(b * b * Math.Cos(theta - dt) * Math.Cos(theta - dt) + a * a * Math.Sin(theta - dt) * Math.Sin(theta - dt))));
                Vector2 point2 = new Vector2(theta, (a * b) / ((float)Math.Sqrt(b * b * Math.Cos(theta) * Math.Cos(theta) + a * a * Math.Sin(theta) * Math.Sin(theta))));
                point1 = pol2cart(point1.X, point1.Y);
                point2 = pol2cart(point2.X, point2.Y);
                point1 += center;
                point2 += center;
                DrawLine(batch, blank, texture, 1, color, point1, point2);
            }
        }

        /// <summary>
        /// Same chord approach as DrawElipse, with a constant radius.
        /// </summary>
        void DrawCircle(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float radius)
        {
            float dt = 0.1f;
            for (float theta = dt; theta < Math.PI * 2; theta += dt)
            {
                Vector2 point1 = new Vector2(theta - dt, radius);
                Vector2 point2 = new Vector2(theta, radius);
                point1 = pol2cart(point1.X, point1.Y);
                point2 = pol2cart(point2.X, point2.Y);
                point1 += center;
                point2 += center;
                DrawLine(batch, blank, texture, 1, color, point1, point2);
            }
        }

        /// <summary>
        /// Plots single sprites along rr = 5·b^(i/2π) from angle 0 to t in 0.1 steps, where b and t
        /// come from the angle and distance from point1 to point2; y is scaled by 0.5879 to flatten
        /// the curve.
        /// </summary>
        void DrawSpiral(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            Vector2 diff = point2 - point1;
            double theta = Math.Atan2(diff.Y, diff.X);

            // Maps Atan2's negative angles into the 0 to 2π range.
            if (theta < 0)
                theta = (Math.PI * 2) + theta;

            double r = Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);

            double a = 5;
            double b = Math.Pow(r / a, theta / (Math.PI * 2));
            double t1 = ((Math.PI * 2) * Math.Log10(r / a) / Math.Log10(b));
            double t = theta + (Math.Floor(t1 / (Math.PI * 2)) * 2 * Math.PI);
            float ddy = 0.5879f; //разный y-радиус
            Vector2 m;
            if (t > 0)
            {
                for (float i = 0; i <= t; i += 0.1f)
                {
                    double rr = a * Math.Pow(b, i / (Math.PI * 2));
                    m = Vector2.Zero;                    
                    m.X = (float)(rr * Math.Cos(i)) + point1.X;
                    m.Y = (float)(rr * Math.Sin(i) * ddy + point1.Y);
                    batch.Draw(texture, m, blank, Color.White);                    
                }
            }
            else
            {
                for (float i = 0; i >= t; i -= 0.1f)
                {
                    double rr = a * Math.Pow(b, i / (Math.PI * 2));
                    m = Vector2.Zero;
                    m.X = (float)(rr * Math.Cos(i)) + point1.X;
                    m.Y = (float)(rr * Math.Sin(i) * ddy + point1.Y);
                    batch.Draw(texture, m, blank, Color.White);
                }
            }
        }

        /// <summary>
        /// Hit testing follows the current team's animation.
        /// </summary>
        public override bool IsPointInside(Vector2 pos)
        {
            return CurrentGraphic.IsPointIndide(pos);
        }

        /// <summary>
        /// All five animations move together so a team switch keeps the hole in place; Graphics is
        /// null until Initialise, so Position must not be set before then.
        /// </summary>
        protected override void UpdateGraphicPos()
        {
            for (int i = 0; i < 5; ++i)
            {
                Graphics[i].Position = position;
            }
        }
        /// <summary>
        /// Returns 1 on every path. Weapons of the hole's own team are left untouched. Others are
        /// checked against three zones: a centre zone of radius Radius + 7, and two side zones 23
        /// pixels to the right and left with radius Radius + 4. Only the first zone hit applies.
        /// </summary>
        public override int UpdateWeapon(Main.Weapon balloon, int gf_index)
        {
            if (balloon.Team == Team) 
                return 1; //balloon was passed, continue calculation

            double vector_len = Vector2.Distance(balloon.Position, Position);

            int spiral_length = 15;
            int spiral_radius = 8;

            if (vector_len < balloon.Radius + spiral_length / 2)
            {
                // Particles run from the hole to the midpoint between the hole and the weapon.
                Vector2 spiral_end = balloon.Position - (balloon.Position - Position) / 2;
                spiral_particles.AddParticle(Position, spiral_end, TeamColors.GetObjectColors(balloon.Team));
                // Damage drops by (75 - d) / 85 and is clamped at zero; at d = 10 that is 65/85,
                // about 0.76.
                double result = (DamageDistnace - vector_len) / (DamageDistnace + 10);
                balloon.Damage = (float)Math.Max(0, balloon.Damage - result);
                SpiralEnd = balloon.Position;
                return 1;
            }
                
            double vector_len_up = Vector2.Distance(balloon.Position, (Position + new Vector2(spiral_length + spiral_radius, 0)));
            if (vector_len_up < balloon.Radius + spiral_radius / 2)
            {
                Vector2 spiral_end = balloon.Position - (balloon.Position - Position) / 2;
                spiral_particles.AddParticle(Position, spiral_end, balloon.color);
                double result = (DamageDistnace - vector_len_up) / (DamageDistnace + 10);
                balloon.Damage = (float)Math.Max(0, balloon.Damage - result);
                SpiralEnd = balloon.Position;
                return 1;
            }
            double vector_len_down = Vector2.Distance(balloon.Position, (Position + new Vector2(-spiral_length - spiral_radius, 0)));
            if (vector_len_down < balloon.Radius + spiral_radius / 2)
            {
                Vector2 spiral_end = balloon.Position - (balloon.Position - Position) / 2;
                spiral_particles.AddParticle(Position, spiral_end, balloon.color);
                // This zone uses 74 instead of 75, so it drains 1/85 less than the other zones at
                // the same distance.
                double result = (DamageDistnace - 1 - vector_len_down) / (DamageDistnace + 10);
                balloon.Damage = (float)Math.Max(0, balloon.Damage - result);
                SpiralEnd = balloon.Position;
                return 1;
            }
            return 1;
        }

        /// <summary>
        /// HealthLosses returns 0 while this is null.
        /// </summary>
        public Dictionary<Point, float> DengerousPath;
        public float[,] DengerousPathLength;

        Vector2 SpiralEnd;

        /// <summary>
        /// Writes one element whose attributes Load reads back by the same names; teams are stored
        /// as TeamsNumber plus Team0, Team1 and so on.
        /// </summary>
        public override void Save(XmlWriter writer)
        {
            writer.WriteStartElement("BackgroundObject", "");
            //object type
            writer.WriteAttributeString("", "Type", "", "BlackHole");
            //set of teams
            writer.WriteAttributeString("", "TeamsNumber", "", Teams.Length.ToString());
            for (int i = 0; i < Teams.Length; ++i)
                writer.WriteAttributeString("", "Team" + i, "", Teams[i].ToString());
            //set start delay time
            writer.WriteAttributeString("", "StartDelayTime", "", StartDelayTime.ToString());
            //change team randomly flag
            writer.WriteAttributeString("", "ChangeTeamRandomly", "", ChangeTeamRandomly.ToString());
            //time
            writer.WriteAttributeString("", "Time", "", Time.ToString());
            //position
            writer.WriteAttributeString("", "X", "", Position.X.ToString());
            writer.WriteAttributeString("", "Y", "", Position.Y.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// The reader must be on a saved element; int.Parse and float.Parse throw if an attribute
        /// is missing or malformed. The position is remapped from the level's screen size with
        /// StretchPos before Initialise.
        /// </summary>
        public override void Load(XmlReader reader, Vector2 level_screen_size)
        {
            Vector2 position = new Vector2();
            //teams
            int teams_number = int.Parse(reader["TeamsNumber"]);
            int[] teams = new int[teams_number];
            for (int i = 0; i < teams_number; ++i)
                teams[i] = int.Parse(reader["Team" + i]);
            //time
            int time = int.Parse(reader["Time"]);
            //change team randomly flag
            int change_team_randomly = int.Parse(reader["ChangeTeamRandomly"]);
            //start delay time
            int start_delay_time = int.Parse(reader["StartDelayTime"]);
            //position
            position.X = float.Parse(reader["X"]);
            position.Y = float.Parse(reader["Y"]);
            position = StretchPos(position, level_screen_size);

            Initialise(position, teams, time, start_delay_time, change_team_randomly);
        }

    }
}
