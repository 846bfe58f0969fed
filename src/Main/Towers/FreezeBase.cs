/*
 * Defines the freeze tower. Its freeze duration starts at 7000 ms and grows by 500 ms with each
 * successful upgrade. It keeps the inherited FreezeShield, when present, positioned, animated and
 * drawn in the second additive pass.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Main.Managers;

namespace Main.Towers
{
    class FreezeBase : Tower
    {
        int freeze_time;
        int IncrementalFreezeTime;



        int shield_frame_width;
        int shield_frame_height;
        int shield_frame_number;
        Vector2 texture_shift;

        public int FreezeTime { get { return freeze_time; } }

        public FreezeBase(WeaponType weapon_type,
                          int level,
                          int team,
                          int health)
            : base(weapon_type, level, health, team)
        {
            Type = TowerType.Freeze;
            if (Level > MaxLevel)
                Level = MaxLevel;

            freeze_time = 7000;
            IncrementalFreezeTime = 500;

            shield_frame_width = 80;
            shield_frame_height = 60;
            shield_frame_number = 19;

            sprites_num_l = 5;
            texture_shift = new Vector2(0, 0);
        }



        public override void UpdateBaseTexture()
        {
            base.UpdateBaseTexture();
        }

        /// <summary>
        /// texture_shift is zero, so the shield sits at Position; every use of FreezeShield is
        /// null-checked because it may not exist.
        /// </summary>
        public override void UpdateSpriteDrawing()
        {
            base.UpdateSpriteDrawing();

            if (FreezeShield != null)
                FreezeShield.Position = Position - texture_shift;
        }

        /// <summary>
        /// freeze_time grows only when the base upgrade succeeds, so a refused upgrade leaves it
        /// unchanged; four upgrades from level 1 reach 9000 ms.
        /// </summary>
        public override bool Upgrade()
        {
            if (base.Upgrade())
            {
                freeze_time += IncrementalFreezeTime;
                return true;
            }
            return false;


        }

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            if (FreezeShield != null)
                FreezeShield.Update(game_time);
        }

        public override void DrawAdditive2(SpriteBatch spriteBatch)
        {
            base.DrawAdditive2(spriteBatch);

            if (FreezeShield != null)
                FreezeShield.Draw(spriteBatch, SpriteSheetAdditive2.Texture);
        }
    }
}
