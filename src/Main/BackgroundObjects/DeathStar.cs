using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Main.Towers;

using MyMath;

namespace Main.BackgroundObjects
{
    /// <summary>
    /// Background object that periodically emits a ring of particles in its team color
    /// and weakens enemy weapons crossing that ring.
    /// </summary>
    class DeathStar : BackgroundObject
    {
        /// <summary>
        /// All possible colors from which DeathStar chooses currently active team.
        /// </summary>
        protected int[] Teams;
        protected Color color;
        /// <summary>
        /// Color of DeathStar defore change with transitionIn computing.
        /// </summary>
        private Color old_color;
        /// <summary>
        /// Target color of DeathStar for correct COlor interpolation.
        /// </summary>
        private Color new_color;
        /// <summary>
        /// Current value of transtition color transition betwen old_color and new_color.
        /// Scale factor value between 0 and 1.
        /// </summary>
        private float ratio;
        /// <summary>
        /// Scale factor accordinly to value of DamageDistnace.
        /// To get from one team to another DamageDistnace steps motion
        /// is required for ratio scale factor.
        /// </summary>
        private float ratio_step;
        private int ratio_undim = min_dim_val;
        /// <summary>
        /// Amout of accumulate elasped time for last team switsh
        /// </summary>
        private int elapsed_time = 0;
        protected int elapsed_wait_time = 0;
        protected int elapsed_start_delay_time = 0;
        /// <summary>
        /// If equal to 1 team for DeathStart is selected at random
        /// othervisw DeathStar sheduels team sequentially.
        /// </summary>
        public int ChangeTeamRandomly;
        #region TechDemo
        protected Random generator = new Random();
        /// <summary>
        /// Number of steps used for the color transition between two teams.
        /// </summary>
        public double DamageDistnace = 50;
        /// <summary>
        /// Number of particles emitted by DeathStar in one cycle.
        /// </summary>
        private int ParticlesNum = 200;
        /// <summary>
        /// Factor for initial velocity computation of particles defining white hole effect
        /// </summary>
        private float minInitialSpeed = 12.6f;
        /// <summary>
        /// Factor for initial velocity computation of particles defining white hole effect
        /// </summary>
        private float maxInitialSpeed = 12.8f;
        /// <summary>
        /// Minimal value for a random between to assign particle opacity.
        /// </summary>
        private float minOpacity = 1f;
        /// <summary>
        /// Maximal value for a random between to assign particle opacity.
        /// </summary>
        private float maxOpacity = 1.0f;
        /// <summary>
        /// Minimal value for a random between to assign particle opacity changes per tick.
        /// </summary>
        private float minOpacitySpeed = -0.065f;
        /// <summary>
        /// Maximal value for a random between to assign particle opacity changes per tick.
        /// </summary>
        private float maxOpacitySpeed = -0.065f;
        public float Radius = 200;
        /// <summary>
        /// Defines how much time in miliseconds before weapon is actually activated during shooting.
        /// This time is needed to give player clueue that shooting is in the process.
        /// </summary>
        protected int WeaponLaunchDelay = 1000;

        private float particle_scale = 0.3f;
        #endregion
        #region Sparks
        // Spakrs visual effect fields
        private float spark_scale = 1.3f;
        private int star_intesity = 255;
        private Color star_color = Color.White;
        private int start_intesity_step = 1;
       
        #endregion
        public DeathStar() 
        {
            // ratio_step is fixed here from the field default of 50, so 1/50 = 0.02 per pause
            // tick. Changing DamageDistnace later has no effect on the transition speed.
            ratio_step = 1 / (float)DamageDistnace;
            BkgObjType = BackgroundObjectType.DeathStar;
        }
        public int[] GetTeams() 
        { 
            return Teams;
        }
        /// <summary>
        /// SPecial initialise delegation.
        /// Extends DeathStar functionality with additional parameters.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="teams"></param>
        /// <param name="speed_time"></param>
        /// <param name="start_delay_time"></param>
        /// <param name="wait_time"></param>
        /// <param name="change_team_randomly"></param>
        public virtual void Initialise(Vector2 position, int[] teams, 
                                       int speed_time, 
                                       int start_delay_time, 
                                       int wait_time, 
                                       int change_team_randomly, 
                                       int max_radius, int converge)
        {
            this.position = position;
            time = speed_time;
            Converge = converge;
            Teams = teams;
            // This random pick is overwritten by Team = teams[0] below. An empty teams array
            // throws here.
            Team = Teams[generator.Next(Teams.Length)];
            elapsed_time = 0;
            elapsed_wait_time = 0;
            elapsed_start_delay_time = 0;
            ratio = 1f;
            WaitTime = wait_time;
            StartDelayTime = start_delay_time;
            ChangeTeamRandomly = change_team_randomly;

            particle = new Rectangle[4];
            particle[0] = SpriteSheetAdditive1.SourceRectangle("particle1");
            particle[1] = SpriteSheetAdditive1.SourceRectangle("particle2");
            particle[2] = SpriteSheetAdditive1.SourceRectangle("particle3");
            particle[3] = SpriteSheetAdditive1.SourceRectangle("particle4");

            pixel = SpriteSheetAdditive1.SourceRectangle("pixel");
            spark = SpriteSheetAdditive1.SourceRectangle("spark");
            // Half the sprite size, so subtracting it from position centres each particle on the
            // star.
            particle_size = new Vector2(particle[0].Width / 2, particle[0].Height / 2);
            spark_size = new Vector2(spark.Width * spark_scale / 2.0f, spark.Height * spark_scale / 2.0f);

            StarGraphic = SpriteSheetAdditive1.SourceRectangle("Star");

            width = StarGraphic.Width;
            height = StarGraphic.Height;

            Team = teams[0];
            color = TeamColors.GetObjectColors(Team);

            MaxRadius = max_radius;
            CurrentRadius = 1;
            IncreseStep = 0.5f;

            UpdateGraphicPos();

            // Initilaise particle system that creates white hole effects

            ParticlePoses = new Vector2[ParticlesNum];
            ParticleDirs = new Vector2[ParticlesNum];
            ParticleVelocities = new Vector2[ParticlesNum];
            ParticleAccelerations = new Vector2[ParticlesNum];
            ParticleSource = new Rectangle[ParticlesNum];

            for (int i = 0; i < ParticlesNum; ++i)
            {
                float speed = RandomMath.RandomBetween(minInitialSpeed, maxInitialSpeed);
                float acceleration = RandomMath.RandomBetween(minAcceleration, maxAcceleration);
                // RandomMath.RandomBetween(0, 360) is passed straight to Cos and Sin, so the value
                // is treated as radians. It still covers the full circle because it spans many
                // turns.
                Vector2 direction = PickRandomDirection(0,360);
                ParticleDirs[i] = direction;
                ParticleVelocities[i] = ParticleDirs[i] * speed;
                ParticleAccelerations[i] = ParticleDirs[i] * acceleration;

                ParticlePoses[i] = position - particle_size;
                // Cycles through the four particle sprites evenly.
                int idx = i % 4;
                ParticleSource[i] = particle[idx];
            }

            Opacity = RandomMath.RandomBetween(minOpacity, maxOpacity);
            OpacitySpeed = RandomMath.RandomBetween(minOpacitySpeed, maxOpacitySpeed);

            // Ring radius is tracked from the average speed and acceleration, not from individual
            // particles. UpdateWeapon hits are tested against this radius.
            avgVelocity = (maxInitialSpeed + minInitialSpeed) / 2.0f;
            avgAcceleration = (maxAcceleration + minAcceleration) / 2.0f;

            // CurrentRadius1 is the ring radius that UpdateWeapon tests. CurrentRadius is a
            // separate grow/shrink value.
            CurrentRadius1 = 0;
        }
        protected virtual Vector2 PickRandomDirection(float min_val, float max_val)
        {
            float theta = RandomMath.RandomBetween(min_val, max_val);
            return new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta));
        }
        public override void Update(GameTime game_time, int completed_action)
        {
            // The start-delay timer and the pulse timer run every frame, even during the start
            // delay and the pause.
            this.elapsed_start_delay_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            this.elapsed_star_int_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            if (this.elapsed_star_int_time > Time)
            {
                this.elapsed_star_int_time = 0;
                // The star brightness swings between roughly 100 and 255, one step per Time ms.
                // The < 100 branch flips the direction without clamping, so the value can dip to
                // 99.
                this.star_intesity += this.start_intesity_step;
                if (this.star_intesity > 255)
                {
                    this.start_intesity_step *= -1;
                    this.star_intesity = 255;
                } else if (this.star_intesity < 100)
                {
                    this.start_intesity_step *= -1;
                }
                this.star_color = Color.FromNonPremultiplied(this.color.R, this.color.G, this.color.B, this.star_intesity);
            }
            // Particles, ring and team switching stay frozen until StartDelayTime has passed since
            // the last cycle end.
            if (this.elapsed_start_delay_time < this.StartDelayTime) return;

            // Uppdate tesch spark particle system

            if (!FinishedCicle)
            {
                current_total_active_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                elapsed_time1 += (int)game_time.ElapsedGameTime.TotalMilliseconds;

                // dt is in seconds while the other timers here are in milliseconds. Speeds are
                // therefore in pixels per second.
                float dt = (float)game_time.ElapsedGameTime.TotalSeconds - dt_init;
                this.avgVelocity += this.avgAcceleration * dt;
                this.CurrentRadius1 += this.avgVelocity * dt;

                // Opacity decreases by OpacitySpeed per second. At -0.065 it takes about 15 s to
                // fall from 1 to below 0.05.
                Opacity = MathHelper.Clamp(Opacity + OpacitySpeed * dt, 0.0f, 1.0f);
                for (int particle = 0; particle < ParticlesNum; ++particle)
                {
                    ParticleVelocities[particle] += ParticleAccelerations[particle] * dt;
                    ParticlePoses[particle] += ParticleVelocities[particle] * dt;
                }

                // computes new DS radius if necessary
                // DS is "grow and shrink" or "shrink and grow" ude to Converge flag.
                if (elapsed_time > Time)
                {
                    elapsed_time = 0;
                    CurrentRadius += IncreseStep;
                    
                    // Converge == 1 ends the cycle when CurrentRadius grows to MaxRadius and
                    // shrinks back to 0. Any other value ends it when the particles fade out.
                    if (Converge == 1)
                    {
                        if (CurrentRadius > MaxRadius)
                        {
                            CurrentRadius = MaxRadius;
                            IncreseStep *= -1;
                            // Returning here delays the shrink by one Time tick.
                            return;
                        }
                        // we are in to final stage - need to wait while the wain sequens 
                        // is finished
                        if (CurrentRadius <= 0) 
                        {
                            CurrentRadius = 0;
                            IncreseStep *= -1;
                            FinishedCicle = true;
                            elapsed_start_delay_time = 0;
                            // new DS team distibution between all possible colors from Teams array
                            SelectNewTeam();
                            return;
                        }
                    }
                    else
                    {
                        if (this.Opacity < 0.05f) 
                        {
                            // Restored so that Draw and UpdateWeapon see a valid value. Load sets
                            // it again when the particles restart.
                            this.Opacity = 1.0f;     // reset opacity for the next cycle
                            CurrentRadius = 0;
                            FinishedCicle = true;
                            elapsed_start_delay_time = 0;
                            // Statistics are only gathered in the fade-out mode, so
                            // TeamChangeTimeAvg and ActiveTimeAvg keep their defaults when
                            // Converge == 1.
                            team_changed_num++;
                            // These store running totals, not per-cycle times. Dividing them by
                            // team_changed_num therefore gives averages.
                            total_active_time = current_total_active_time;
                            total_pause_time = current_total_pause_time;
                            // new DS team distibution between all possible colors from Teams array
                            SelectNewTeam();
                            return; 
                        
                        }
                    }
                }
            }
            else    // pause between cycles: finish color transition and restart particles
            {
                current_total_pause_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                elapsed_wait_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                elapsed_time1 += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                // The colour moves one ratio_step per frame during the pause. If WaitTime is
                // shorter than the transition, the next cycle starts before the colour is
                // finished.
                if (ratio != 1f)
                {
                    if (ratio + ratio_step < 1f)
                    {
                        ratio += ratio_step;
                        color = Utils.ColorInterpolation(old_color, new_color, ratio);
                    }
                    else
                    {
                        ratio = 1f;
                        color = new_color;
                    }
                }
               
                // Restarts the particles with fresh speeds but keeps each particle's original
                // direction.
                if (elapsed_wait_time > WaitTime) 
                {
                    for (int particle = 0; particle < ParticlesNum; ++particle)
                    {
                        float speed = RandomMath.RandomBetween(minInitialSpeed, maxInitialSpeed);
                        float acceleration = RandomMath.RandomBetween(minAcceleration, maxAcceleration);
                        ParticleVelocities[particle] = ParticleDirs[particle] * speed;
                        ParticleAccelerations[particle] = ParticleDirs[particle] * acceleration;
                        ParticlePoses[particle] = position - particle_size;
                    }
                    Opacity = RandomMath.RandomBetween(minOpacity, maxOpacity);
                    OpacitySpeed = RandomMath.RandomBetween(minOpacitySpeed, maxOpacitySpeed);

                    avgVelocity = (maxInitialSpeed + minInitialSpeed) / 2.0f;
                    avgAcceleration = (maxAcceleration + minAcceleration) / 2.0f;
                    CurrentRadius1 = 0;

                    elapsed_time = 0;
                    elapsed_wait_time = 0;
                    // Cleared so that the TeamOverTime offset counts from the new cycle start.
                    elapsed_time1 = 0;
                    FinishedCicle = false;
                }
            }
        }
        /// <summary>
        /// Selects the next DS team at the end of an active cycle.
        /// </summary>
        private void SelectNewTeam()
        {
            // A single team never changes, so the colour transition is also skipped.
            if (Teams.Length == 1) return;

            if (ChangeTeamRandomly == 1)
            {
                int team_idx = generator.Next(Teams.Length); ;
                // Re-rolls until the team differs from the current one. This ends only if Teams
                // holds some value other than Team, and duplicate values all count as the same
                // team.
                while (Teams[team_idx] == Team)
                {
                    team_idx = generator.Next(Teams.Length);
                }
                Team = Teams[team_idx];
            }
            else
            {
                // Moves to the entry after the first one equal to the current Team, wrapping to
                // index 0. If Team is not in Teams, it stays unchanged.
                for (int i = 0; i < Teams.Length; ++i)
                {
                    if (Teams[i] == Team)
                    {
                        if (i != Teams.Length - 1)
                        {
                            Team = Teams[i + 1];
                            break;
                        }
                        else
                        {
                            Team = Teams[0];
                            break;
                        }
                    }
                }
            }
            elapsed_time = 0;
            // Starts the transition from the colour currently shown, which may itself be part way
            // through an earlier transition.
            old_color = color;
            color = TeamColors.GetObjectColors(Team);
            new_color = color;
            // The first step is applied at once, so the pause loop takes about DamageDistnace - 1
            // further frames.
            ratio = ratio_step;
            color = Utils.ColorInterpolation(old_color, new_color, ratio);
        }
        /// <summary>
        /// Computes DeathStar team at specified time.
        /// If at specified time DS in transtion state -1 is returned.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        int TeamOverTime(float time)
        {
            // Shifts the query time by the launch delay and by the time already spent in the
            // current cycle, so the prediction starts from where the star is now, not from the
            // start of a cycle.
            float t = time + WeaponLaunchDelay + elapsed_time1;
            // Number of whole rounds through all teams, where one round is TeamChangeTimeAvg *
            // Teams.Length. With the defaults (30000 ms, 4 teams) a round is 120000 ms, so t =
            // 250000 gives tt = floor(249000 / 120000) = 2.
            float tt = (float)Math.Floor((t - 1000) / (TeamChangeTimeAvg * Teams.Length));
            // Time left over inside the current round. With the numbers above, t0 = 250000 - 2 *
            // 120000 = 10000.
            float t0 = t - tt * TeamChangeTimeAvg * Teams.Length;
            // Index of the team slot inside the round. With t0 = 10000 and 30000 ms per slot, P =
            // floor(9000 / 30000) = 0.
            float P = (float)Math.Floor((t0 - 1000) / TeamChangeTimeAvg);
            // Time already spent inside that slot. The team only counts while this is below
            // ActiveTimeAvg; after that the slot is taken as pause or colour transition.
            float delta_t = t0 - P * TeamChangeTimeAvg;

            // The predicted order starts at the current Team and follows the Teams array order,
            // wrapping to index 0. It ignores random selection.
            int[] Teams_s = new int[Teams.Length];
            int team_idx = Math.Max(0, Array.IndexOf(Teams, Team));

            Teams_s[0] = Team;
            for (int i = 1; i < Teams.Length; ++i)
            {
                Teams_s[i] = Teams[(team_idx + i) % Teams.Length];
            }

            int team = -1;
            if (delta_t < ActiveTimeAvg)
            {
                // The same floor as P. It stays within range because t0 is below one full round,
                // so the index is below Teams.Length.
                team = Teams_s[(int)Math.Floor((t0 - 1000) / TeamChangeTimeAvg)];
            }
            return team;
        }
        /// <summary>
        /// Compares the DS team at the moments the weapon enters and leaves the DS with the tower team.
        /// Returns supppress value in interval of [0 28] depending on current DS team color
        /// </summary>
        /// <param name="tower_team"></param>
        /// <param name="weapon_travel_time_to_ds"></param>
        /// <param name="weapon_travel_time_in_ds"></param>
        /// <returns></returns>
        public int IsTeamDifferentOverTime(int tower_team, float weapon_travel_time_to_ds, float weapon_travel_time_in_ds)
        {
            // A single-team star that matches the tower can never suppress. Any other case must be
            // predicted through time.
            if (Team == tower_team && Teams.Length == 1) return 0;

            int team_s = TeamOverTime(weapon_travel_time_to_ds); 
            int team_e = TeamOverTime(weapon_travel_time_to_ds + weapon_travel_time_in_ds);

            // Each end of the crossing adds 14 when the predicted team is active and hostile, so
            // the result is 0, 14 or 28.
            int suppress_value = 0;    // no suppression when transition to other team is occuring
            if (team_s != -1)     // suppress is ON when DS is in active state
            {
                if (team_s != tower_team)
                {
                    suppress_value += 14;
                }
            }

            if (team_e != -1)
            {
                if (team_e != tower_team)
                {
                    suppress_value += 14;
                }
            }
            return suppress_value;
        }
        public Dictionary<Point, float> DengerousPath = null;
        public float[,] DengerousPathLength;

        /// <summary>
        /// Computes so called health losses due to DeathStar presence
        /// on the way of the weapon from one tower to another.
        /// </summary>
        /// <param name="tower1"></param>
        /// <param name="tower2"></param>
        /// <param name="weapon_speed"></param>
        /// <returns></returns>
        public float HealthLosses(Tower tower1, Tower tower2, float weapon_speed)
        {
            if (DengerousPath == null) return 0;
            
            float distance_with_distnace = 0;

            // A missing tower pair counts as a path that never crosses the star.
            if (DengerousPath.ContainsKey(new Point(tower1.Index, tower2.Index))) distance_with_distnace = DengerousPath[new Point(tower1.Index, tower2.Index)];

            // No dangerous stretch means no loss. This return also keeps the DengerousPathLength
            // lookup from running for such pairs.
            if (distance_with_distnace == 0) return 0;

            // Assumes the dangerous stretch sits in the middle of the path, so half of the safe
            // length lies before the ring. For example, a 1000 path with a 400 dangerous part
            // gives 300 of travel before reaching the star.
            float distance_without_damage = (DengerousPathLength[tower1.Index, tower2.Index] - distance_with_distnace) / 2;

            // weapon_speed must be non-zero. Zero gives an infinite float time rather than an
            // exception.
            float weapon_travel_time_to_ds = distance_without_damage / weapon_speed;
           
            float weapon_travel_time_in_ds = distance_with_distnace / weapon_speed;

            int suppress_value = IsTeamDifferentOverTime(tower1.Team,
                                                         weapon_travel_time_to_ds, 
                                                         weapon_travel_time_in_ds);
            return suppress_value;
        }
        public override void DrawAdditive1(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(SpriteSheetAdditive1.Texture, star_pos, StarGraphic, this.star_color);
            if (!FinishedCicle)
            {
                // Draw spark decay effect
                
                spriteBatch.Draw(SpriteSheetAdditive1.Texture, star_pos, StarGraphic, TeamColors.GetObjectColors(Team) * 5 * Opacity);
                spriteBatch.Draw(SpriteSheetAdditive1.Texture, star_pos, StarGraphic, TeamColors.GetObjectColors(Team) * 5 * Opacity);
                spriteBatch.Draw(SpriteSheetAdditive1.Texture, star_pos, StarGraphic, TeamColors.GetObjectColors(Team) * 5 * Opacity);

                for (int particle = 0; particle < ParticlesNum; ++particle)
                {
                    // Particles use the interpolated color, while the flash above uses the final
                    // team colour straight away.
                    spriteBatch.Draw(SpriteSheetAdditive1.Texture, ParticlePoses[particle], ParticleSource[particle], color * Opacity, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                }
            }
        }
        private void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank, color, angle, Vector2.Zero, new Vector2(length, width), SpriteEffects.None, 0);  
        }

        private Vector2 pol2cart(float theta, float rho)
        {
            Vector2 r = new Vector2();
            r.X = (float)(rho * Math.Cos(theta));
            r.Y = (float)(rho * Math.Sin(theta));
            return r;
        }
        private void DrawElipse(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float a, float b)
        {
            float increment = 0.1f;
            // Steps angles in 0.1 rad up to about 2π. The radius comes from the polar form of an
            // ellipse with semi-axes a and b.
            for (float t = increment; t < 6.28; t += increment)
            {
                Vector2 p1 = new Vector2(t - increment, a * b / (float)Math.Sqrt(b * b * Math.Cos(t - increment) * Math.Cos(t - increment) + a * a * Math.Sin(t - increment) * Math.Sin(t - increment)));
                Vector2 p2 = new Vector2(t, a * b / (float)Math.Sqrt(b * b * Math.Cos(t) * Math.Cos(t) + a * a * Math.Sin(t) * Math.Sin(t)));
                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);
                p1 += center;
                p2 += center;
                DrawLine(batch, blank, texture, 1f, color, p1, p2);
            }

        }

        private void DrawCircle(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float radius)
        {
            float increment = 0.1f;
            // Starting at t = 0 makes the first segment run from -0.1 rad, which closes the
            // circle.
            for (float t = 0; t <= 6.28; t += increment)
            {
                Vector2 p1 = new Vector2(t - increment, radius);
                Vector2 p2 = new Vector2(t, radius);
                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);
                p1 += center;
                p2 += center;
                DrawLine(batch, blank, texture, 1f, color, p1, p2);
            }
        }

        private void DrawSpiral(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            Vector2 delta = point2 - point1;
            double angle = Math.Atan2(delta.Y, delta.X);
            if (angle < 0)
            {
                angle = 2 * Math.PI + angle;
            }
            double distance = Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y);
            double start_radius = 5;
            // Growth per turn is chosen so that the spiral reaches the target distance at the
            // angle of point2.
            double growth = Math.Pow(distance / start_radius, angle / (2 * Math.PI));
            // This log ratio simplifies to 2π² / angle. A zero angle gives an infinite value.
            double total_angle = 2 * Math.PI * Math.Log10(distance / start_radius) / Math.Log10(growth);
            double end_angle = angle + Math.Floor(total_angle / (2 * Math.PI)) * 2 * Math.PI;
            // Squashes the spiral vertically.
            float y_scale = 0.5879f;
            if (end_angle > 0)
            {
                for (float theta = 0; theta <= end_angle; theta += 0.1f)
                {
                    double rho = start_radius * Math.Pow(growth, theta / (2 * Math.PI));
                    Vector2 point = Vector2.Zero;
                    point.X = (float)(rho * Math.Cos(theta)) + point1.X;
                    point.Y = (float)(rho * Math.Sin(theta) * y_scale + point1.Y);
                    batch.Draw(texture, point, blank, Color.White);
                }
                return;
            }
            for (float theta = 0; theta >= end_angle; theta -= 0.1f)
            {
                double rho = start_radius * Math.Pow(growth, theta / (2 * Math.PI));
                Vector2 point = Vector2.Zero;
                point.X = (float)(rho * Math.Cos(theta)) + point1.X;
                point.Y = (float)(rho * Math.Sin(theta) * y_scale + point1.Y);
                batch.Draw(texture, point, blank, Color.White);
            }
        }

        #region HelpFunctions
        public override bool IsPointInside(Vector2 pos)
        {
            Point point = new Point((int)pos.X, (int)pos.Y);
            return bounding_rect.Contains(point);
        }
            
        #endregion
        protected override void UpdateGraphicPos()
        {
            star_pos = position - new Vector2(StarGraphic.Width / 2, StarGraphic.Height / 2);
            bounding_rect = new Rectangle((int)star_pos.X, (int)star_pos.Y, StarGraphic.Width, StarGraphic.Height);
        }
        /// <summary>
        /// If weapon of another team is on the ring of expanding particles
        /// its damage is decreased by two units.
        /// 
        /// DeathStar team shold be different from team of weapon.
        /// Nothing happens between cycles or when particles are almost transparent.
        /// </summary>
        /// <param name="balloon"></param>
        /// <returns></returns>
        public override int UpdateWeapon(Weapon balloon, int gf_index)
        {
            // Return 1 means the weapon is unaffected and 2 means it was hit. Own-team weapons,
            // the pause, and almost invisible rings never suppress.
            if (balloon.Team == Team || FinishedCicle || Opacity < 0.2f) return 1;
            // The hit band is one weapon radius wide, just outside the ring. The weapon loses 2
            // damage on each frame it stays in the band.
            if (Vector2.Distance(position, balloon.Position) > CurrentRadius1 && Vector2.Distance(position, balloon.Position) < CurrentRadius1 + balloon.Radius)
            {
                balloon.Damage -= 2;
                return 2;
            }
            return 1;
        }

        public override void Save(XmlWriter writer)
        {
            //<BackgroundObject Type= "DeathStar" TeamsNumber = "4" Team0 = "1" Team1 = "2" Team2 = "3" Team3 = "4" StartDelayTime = "10000" 
            //ChangeTeamRandomly = "0" WaitTime = "1000" Converge = "1" MaxRadius = "1200" Time = "500" X="1000" Y="1000" />
            writer.WriteStartElement("BackgroundObject");
            writer.WriteAttributeString("Type", "DeathStar");

            // Load reads TeamsNumber first to know how many TeamN attributes to expect, so the two
            // must stay consistent.
            writer.WriteAttributeString("TeamsNumber", Teams.Length.ToString());
            for (int i = 0; i < Teams.Length; ++i)
            {
                writer.WriteAttributeString("Team" + i, Teams[i].ToString());
            }

            
            writer.WriteAttributeString("StartDelayTime", this.StartDelayTime.ToString());

            writer.WriteAttributeString("ChangeTeamRandomly", this.ChangeTeamRandomly.ToString());
            writer.WriteAttributeString("WaitTime", this.WaitTime.ToString());
            writer.WriteAttributeString("Converge", this.Converge.ToString());
            writer.WriteAttributeString("MaxRadius", this.MaxRadius.ToString());
            writer.WriteAttributeString("Time", this.Time.ToString());
            // Position is saved as an invariant-culture float, and Load reads X and Y the same way.
            writer.WriteAttributeString("X", this.Position.X.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Y", this.Position.Y.ToString(CultureInfo.InvariantCulture));

            writer.WriteEndElement();
        }

        public override void Load(XmlReader reader, Vector2 level_screen_size)
        {
            Vector2 pos = new Vector2();

            int teams_number = int.Parse(reader["TeamsNumber"]);
            int[] teams = new int[teams_number];

            for (int i = 0; i < teams_number; ++i)
            {
                teams[i] = int.Parse(reader["Team" + i]);
            }

                    
            int time = int.Parse(reader["Time"]);
            int ChangeTeamRandomly = int.Parse(reader["ChangeTeamRandomly"]);
            int StartDelayTime = int.Parse(reader["StartDelayTime"]);
            int WaitTime = int.Parse(reader["WaitTime"]);
            int Converge = int.Parse(reader["Converge"]);
            int MaxRadius = int.Parse(reader["MaxRadius"]);

            pos.X = float.Parse(reader["X"], CultureInfo.InvariantCulture);
            pos.Y = float.Parse(reader["Y"], CultureInfo.InvariantCulture);

            // Scales the saved position to the current level screen size before it is used.
            pos = StretchPos(pos, level_screen_size);

            // The parameter order differs from the XML order: time is passed before the delay, and
            // converge goes last.
            Initialise(pos, teams, time, StartDelayTime, WaitTime, ChangeTeamRandomly, MaxRadius, Converge);
        }

        #region Statistics
        float team_changed_num = 0;
        public float TeamChangeTimeAvg
        {
            get
            {
                // Before any cycle has finished, the prediction assumes a 30 s cycle with 15 s
                // active.
                if (team_changed_num == 0) return 30000;
                return (total_active_time + total_pause_time) / (team_changed_num);
            }
        }

        public float ActiveTimeAvg
        {
            get
            {
                if (team_changed_num == 0) return 15000;
                return total_active_time / (team_changed_num);
            }
        }
        float total_active_time = 0;
        float total_pause_time = 0;
        private float current_total_active_time = 0;
        private float current_total_pause_time = 0;
        #endregion
        #region SparkEffectFields
        private Rectangle pixel;
        private Rectangle spark;
        private Rectangle[] particle;
        private Vector2 particle_size;
        private Vector2 spark_size;
        #endregion
        #region WhiteNoiseEffectFields
        private bool FinishedCicle = false;
        #endregion
        #region WhiteHoleEffectFields
        public float MaxRadius;
        private float CurrentRadius;
        private float IncreseStep;
        public int Converge;
        public int WaitTime;
        #endregion
        #region DrawStarFields
        private Rectangle StarGraphic;
        private Rectangle bounding_rect;
        private Vector2 star_pos;
        private int elapsed_star_int_time = 0;
        #endregion

        private Vector2[] ParticlePoses;
        private Rectangle[] ParticleSource;
        private Vector2[] ParticleDirs;
        private Vector2[] ParticleVelocities;
        private Vector2[] ParticleAccelerations;
        private float Opacity = 1f;
        private float OpacitySpeed = 0;
        private float minAcceleration = 0f;
        private float maxAcceleration = 0f;
        private float dt_init = 0;
        private float avgAcceleration = 0;
        private float avgVelocity = 0;
        private float CurrentRadius1 = 0f;
        private int elapsed_time1 = 0;

        /// <summary>
        /// Static and initialised after the instance fields in the text, but static initialisers
        /// run first, so ratio_undim gets 100.
        /// </summary>
        private static int min_dim_val = 100;
    }
}
