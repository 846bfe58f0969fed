/*
 * Defines the money-making tower: on a fixed interval it adds income to its team. It shows a
 * looping 100x70, ten-frame animation that tracks the tower's position and level. The constructor
 * derives speed values from the inherited start and increment constants before UpdateSpeedParams
 * runs. UpdateBaseTexture replaces the placeholder animation with the real one.
 */
using Main.Managers;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Main.Towers
{
    public class MoneyBase : Tower
    {
        protected int sprites_num_a;

        protected Animation HomeGraphicAnimation;
        public MoneyBase(WeaponType weapon_type,
                      int level,
                      int team,
                      int health)
            : base(weapon_type, level, health, team)
        {
            Type = TowerType.MoneyMaker;
            if (Level > MaxLevel)
                Level = MaxLevel;

            sprites_num_l = 5;

            IncrementalMoneyGenerationSpeed = 40;
            // These use the constructor's level argument, not the clamped Level. A generation
            // speed of 0.5 would give WeaponPerSecond = 1000 / 0.5 = 2000.
            WeaponSpeedMultiplyer = StartWeaponSpeed + (level - 1) * IncrementalWeaponSpeed;
            WeaponGenerationSpeed = StartWeaponGenerationSpeed + (level - 1) * IncrementalWeaponGenerationSpeed;
            WeaponPerSecond = (1 / WeaponGenerationSpeed) * 1000;

            UpdateSpeedParams();

            HomeGraphicAnimation = new Animation();

            sprites_num_a = 10;
        }

        public override Vector2 WeaponAnimationStep
        {
            get
            {
                return new Vector2(0, -1.5f - (level - 1) * 0.7f);
            }
        }

        public override float WeaponGrowScaleStep
        {
            get
            {
                return 0.05f + (level - 1) * 0.02f;
            }
        }

        public override void UpdateBaseTexture()
        {
            base.UpdateBaseTexture();

            if (SpriteSheetAdditive1 == null)
                return;

            HomeGraphicAnimation = new Animation();

            HomeGraphicAnimation.Initialize(SpriteSheetAdditive2.SourceRectangle("ETowerAnimation" + HomeColorStr), Position, 100, 70, sprites_num_a, FrameTime, Color.White, 1, true);
        }

        public int FrameTime
        {
            get
            {
                return 90 - (Level-1) * 5;
            }
        }

        /// <summary>
        /// Teams below 1 earn nothing, and their timer does not advance. Each time the timer passes
        /// elapsed_money_time_limit, the team gets Level / 3 + Health / 3, for example 1 + 10 = 11
        /// at level 3 and health 30. The timer then resets to 0, so leftover time is dropped.
        /// </summary>
        public override void UpdateMoney(GameTime game_time)
        {
            if (Team < 1)
                return;

            elapsed_money_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_money_time > elapsed_money_time_limit)
            {
                TeamsMoney.AddTeamMoney(Team, Level / 3f + Health / 3f);
                elapsed_money_time = 0;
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
