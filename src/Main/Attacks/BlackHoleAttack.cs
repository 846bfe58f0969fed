/*
 * A black hole that belongs to one team and switches itself off once its fixed lifetime has
 * passed, using BlackHole for drawing, animation and weapon effects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Main.BackgroundObjects;

namespace Main.Attacks
{
    class BlackHoleAttack : BlackHole
    {
        public BlackHoleAttack()
        {
            elapsed_active_time = 0;
        }

        public void Initialise(Vector2 position, int active_time, int team, int start_delay_time, int change_team_randomly)
        {
            // Wrapping the single team in a one-element array means BlackHole.Update never changes
            // team.
            base.Initialise(position, new int[] { team }, 0, start_delay_time, change_team_randomly);
            this.active_time = Utils.BlackHoleAttackActiveTime;
        }

        public override void Update(GameTime game_time, int completed_action)
        {
            elapsed_active_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;

            // Strict comparison: with a 1000 ms lifetime and 16 ms frames, Active turns false on
            // the 63rd frame (1008 ms), and the base update still runs on that frame.
            if (elapsed_active_time > active_time)
                Active = false;
            base.Update(game_time, completed_action);
        }

        int active_time;
        int elapsed_active_time;
    }
}
