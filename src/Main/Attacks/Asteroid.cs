/*
 * Drops a particle-based asteroid straight down from above the screen onto a tower, reporting the
 * impact once when the base curve parameter t reaches 1. The AsteroidParticle base holds the path
 * and particle state. This class seeds that state in the constructor, stops updating it after
 * impact, and lets subclasses change the impact effect through FinalAction.
 */
using System;
using Microsoft.Xna.Framework;
using Particles;
using Effects;
using Main.Towers;
using Main.Managers;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Main.Attacks
{
   
    class Asteroid : AsteroidParticle
    {
        public Vector2 DestinationPos;

        protected Vector2 CurrentPos;

        protected Vector2 Speed;

        protected Tower Tower;

        public int Team { get { return Tower.Team; } }

        static Random rnd = new Random();

        SmokeEffect smoke;

        public Color ExplosionColor;

        public Asteroid(int particle_count, Tower tower, SmokeEffect smoke)
            : base(particle_count, Vector2.Zero)
        {
            Tower = tower;
            this.smoke = smoke;          
            // Starts at the tower's X, above the screen. rnd.Next(1, 15) gives 1 to 14, so Y runs
            // from -60 to -190; for example, 3 gives -80.
            CurrentPos = new Vector2(tower.Position.X, (int)(-50 - rnd.Next(1, 15) * 10));
            // Gives a random value from 20 up to about 39.3, so asteroids in one wave differ.
            t_step = rnd.Next(30, 60) / 1.5f;
            DestinationPos = tower.Position;
            targetPos = CurrentPos;
            myLastpos = targetPos;
            Speed = new Vector2(0, 1);
            Active = true;
            P1 = CurrentPos;
            P2 = DestinationPos;
            ExplosionColor = TeamColors.FireAsteroid;
        }

        public override void Update(GameTime game_time)
        {
            // Clearing Active before FinalAction means the impact sound and shake run only once,
            // even though Update keeps being called.
            if (t >= 1 && Active)
            {
                Active = false;
                FinalAction();
            }
            if (Active)
            {
                base.Update(game_time, CurrentPos);
            }
        }

        /// <summary>
        /// Virtual so subclasses can add to the impact effect; the manager adds the particle
        /// explosion separately.
        /// </summary>
        public virtual void FinalAction()
        {
            MusicManager.PlaySoundEffect(sound_name);
            Camera.Shake();
        }
    }
}
