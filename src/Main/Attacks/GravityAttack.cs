/*
 * Runs a one-team gravity field for a limited time and then switches it off. Initialise gives the
 * base field a single team and a zero switch interval, so the base never cycles owners. Update
 * adds each frame's milliseconds before deciding whether the field is still active, then runs the
 * base update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Main.BackgroundObjects;
using SpriteSheetRuntime;

namespace Main.Attacks
{
    class GravityAttack : GravityField
    {
        int active_time;
        int elapsed_time;
        public GravityAttack()
        {
            elapsed_time = 0;
        }

        public void Initialise(Vector2 position, int active_time, int team, int width, int height, int start_delay_time, int change_team_randomly)
        {
            Initialise(position, new int[] { team }, 0, width, height, start_delay_time, change_team_randomly);
            this.active_time = Utils.GravityAttackActiveTime;

        }

        public override void Update(GameTime game_time, int completed_action)
        {
            elapsed_time += (int)(game_time.ElapsedGameTime.TotalMilliseconds);

            if (elapsed_time > active_time)
            {
                Active = false;
            }
            base.Update(game_time, completed_action);
        }

    }
}
