/*
 * An asteroid that lands on its target tower, runs the base landing behaviour in FinalAction,
 * takes health from the tower and then starts the tower's freeze timer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Main.Towers;

namespace Main.Attacks
{
    class IceAsteroid : Asteroid
    {
        public static int Damage = 10;
        public static int Timer = 10000;

        public IceAsteroid(int particle_count, Tower tower, Particles.SmokeEffect smoke)
            : base(particle_count, tower, smoke)
        {
            sound_name = "IceAsteroid";

            ExplosionColor = TeamColors.IceAsteroid;

            P2.Y = P2.Y - 75;
        }

        public override void FinalAction()
        {
            base.FinalAction();


            // Health is clamped at zero: a tower at 7 health hit for Damage 10 ends at 0, not -3.
            if (Tower.Health >= Damage)
            {
                Tower.Health = Tower.Health - Damage;

            }
            else
            {

                Tower.Health = 0;

            }

            Tower.StartFreezeTimer(Timer);
            
        }
    }
}
