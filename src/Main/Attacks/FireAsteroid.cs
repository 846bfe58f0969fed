/*
 * An asteroid with fire sprite, sound and explosion colour. When its final action runs, it clears
 * virus and freeze effects on its tower and subtracts a fixed amount of health.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Main.Towers;
using Particles;
using Main.BackgroundObjects;

namespace Main.Attacks
{
    class FireAsteroid : Asteroid
    {
        public FireAsteroid(int particle_count, Tower tower, SmokeEffect smoke)
            : base(particle_count, tower, smoke)
        {
            texture_name = "FireBall";
            sound_name = "FireAsteroid";
            ExplosionColor = TeamColors.FireAsteroid;
            LoadParticles();
        }

        /// <summary>
        /// Static, so one value is shared by every fire asteroid.
        /// </summary>
        public static int Damage = 10;

        public override void FinalAction()
        {
            base.FinalAction();

            Tower.StopVirus();
            Tower.StopFreeze();

            // Health never goes below zero: with Damage 10, health 25 becomes 15 and health 7
            // becomes 0.
            if (Tower.Health >= Damage)
                Tower.Health -= Damage;
            else
                Tower.Health = 0;
        }

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);
        }
    }
}
