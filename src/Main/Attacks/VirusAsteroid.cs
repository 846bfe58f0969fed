/*
 * An asteroid that lands on its target tower, takes health from it and then starts the tower's
 * virus timer. The constructor replaces texture, sound and explosion colour before calling
 * LoadParticles, and FinalAction runs the base landing behaviour before applying the damage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Main.Towers;


namespace Main.Attacks
{
    class VirusAsteroid : Asteroid
    {

        public static int Damage = 10;
        public static int Timer = 10000;

        public VirusAsteroid(int particle_count, Tower tower, Particles.SmokeEffect smoke)
            : base(particle_count, tower, smoke)
        {
            texture_name = "VirusFireBall";
            sound_name = "ToxicAsteroid";
            ExplosionColor = TeamColors.ToxicAsteroid;
            LoadParticles();
        }

        public override void FinalAction()
        {
            base.FinalAction();

            if (Tower.Health >= Damage)
            {
                Tower.Health = Tower.Health - Damage;

            }
            else
            {

                Tower.Health = 0;

            }

            Tower.StartVirusTimer(Timer);
        }
    }
}
