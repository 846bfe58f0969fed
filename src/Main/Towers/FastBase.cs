/*
 * Defines the fast-shooting tower: its constructor sets faster weapon generation and speed
 * constants scaled by SettingsManager.StretchSpeed(). A looping home animation follows the tower's
 * position and level. The animation made in the constructor is an empty placeholder, and
 * UpdateBaseTexture replaces it with the 100x50, ten-frame sprite once the sprite sheets exist.
 */
using Main.Managers;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Main.Towers
{
    public class FastBase : Tower
    {
        protected int sprites_num_a;

        protected Animation HomeGraphicAnimation;
        public FastBase(WeaponType weapon_type,
               int level,
               int team,
               int health)
            : base(weapon_type, level, health, team)
        {
            Type = TowerType.FastShooter;
            Team = team;
            Health = health;
            if (level > MaxLevel)
                Level = MaxLevel;
            else
                Level = level;


            IncrementalWeaponGenerationSpeed = 0.25f;
            IncrementalWeaponSpeed = 1.5f;
            StartWeaponGenerationSpeed = 0.3f;

            // Start speed is 22 and the minimum is 12, both times the stretch factor;
            // StartWeaponSpeed1 keeps a copy of the start value.
            StartWeaponSpeed = (float)22 * SettingsManager.StretchSpeed();
            StartWeaponSpeed1 = StartWeaponSpeed;
            MinWeaponSpeed = (float)12 * SettingsManager.StretchSpeed();

            HomeGraphicAnimation = new Animation();

            UpdateSpeedParams();

            sprites_num_a = 10;

            sprites_num_l = 5;
        }

        /// <summary>
        /// Per-frame drift of the weapon sprite, upward 1.5 at level 1 and 4.3 at level 5.
        /// </summary>
        public override Vector2 WeaponAnimationStep
        {
            get
            {
                return new Vector2(0, -1.5f - (level-1) * 0.7f);
            }
        }

        /// <summary>
        /// Per-frame growth of the weapon sprite's scale: 0.05 at level 1, 0.13 at level 5.
        /// </summary>
        public override float WeaponGrowScaleStep
        {
            get
            {
                return 0.05f + (level-1)*0.02f;
            }
        }
        

        public override void UpdateBaseTexture()
        {
            base.UpdateBaseTexture();
            
            if (SpriteSheetAdditive1 == null)
                return;

            HomeGraphicAnimation = new Animation();

            HomeGraphicAnimation.Initialize(SpriteSheetAdditive2.SourceRectangle("BaseSpeedy" + HomeColorStr), Position, 100, 50, sprites_num_a, FrameTime, Color.White, 1, true);
        }

        /// <summary>
        /// Frame time in milliseconds, 90 at level 1 down to 70 at level 5.
        /// </summary>
        public int FrameTime
        {
            get
            {
                return 90 - (Level-1) * 5;
            }
        }

        

        protected override void UpdateLevelDependencies()
        {
            base.UpdateLevelDependencies();

            HomeGraphicAnimation.frame_time = FrameTime;
        }

        protected override void UpdatePostionDependencies()
        {
            base.UpdatePostionDependencies();

            HomeGraphicAnimation.Position = Position;
        }
        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            HomeGraphicAnimation.Update(game_time);
        }
        
        public override void DrawAdditive2(SpriteBatch spriteBatch)
        {
            base.DrawAdditive2(spriteBatch);
            HomeGraphicAnimation.Draw(spriteBatch, SpriteSheetAdditive2.Texture);
        }
    }
}
