/*
 * Defines the normal tower: it clamps its level, sets weapon generation speed constants (start
 * 0.3, increment 0.4) and recomputes speed parameters, with no drawing or behaviour of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Main.Towers
{
    public class MainBase : Tower
    {

        public MainBase(WeaponType weapon_type,
                      int level,
                      int team,
                      int health)
            : base(weapon_type, level, health, team)
        {
            Type = TowerType.Normal;
            if (Level > MaxLevel)
                Level = MaxLevel;

            IncrementalWeaponGenerationSpeed = 0.4f;

            StartWeaponGenerationSpeed = 0.3f;

            sprites_num_l = 5;
            UpdateSpeedParams();
        }
    }
}
