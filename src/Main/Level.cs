/*
 * Runs one level of the game by tying together managers for towers, weapons, money, enemies,
 * buttons, background objects, effects and particles. The constructor loads the sprite sheets and
 * builds the managers; Load fills them from an XML level file, and Save writes them back. Each
 * frame the caller runs Update, which steps the managers in a fixed order, times four stages,
 * eases per-team health toward the real totals for the energy bar and returns the end-of-game
 * code. The Draw methods then render passes through the caller's SpriteBatch. Touch input goes to
 * one of two handlers chosen by the level index, and Load must run before Update because it sets
 * the energy-bar geometry and links the managers to each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameStateManagement;

using Main.Managers;
using Main.Towers;
using Main.BackgroundObjects;
using Main.Attacks;



using System.IO.IsolatedStorage;
using System.IO;
using System.Xml;

using System.Diagnostics;
using SpriteSheetRuntime;
using Particles;

namespace Main
{
    /// <summary>
    /// One instance is reused from level to level: Load clears the home, weapon, money and
    /// background-object managers and refills them, while the sprite sheets and managers built in
    /// the constructor stay for the life of the object.
    /// </summary>
    class Level
    {
        /// <summary>
        /// Counts successful super attacks (all-asteroid, all-freeze, all-virus and neutron)
        /// launched from the touch handlers; nuclear and single-target attacks are not counted. It
        /// is never reset here, so it keeps adding up across loads.
        /// </summary>
        public int UsedSuperAttacks = 0;
        
        private List<int> bkgobj_visibility;  // 0 - False, 1 - True
        public Background background;
        public BackgroundObjectsManager bkgobj_manager;
        public HomeManager home_manager;
        public WeaponManger weapon_manager;
        MoneyManager money_manager;
        public EnemyManager enemy_manager;
        ButtonManager button_manager;
        ContentManager content;
        /// <summary>
        /// SpriteSheetNormal2 is not loaded separately; the constructor makes it the same object as
        /// SpriteSheetNormal1.
        /// </summary>
        public SpriteSheet SpriteSheetNormal1, SpriteSheetNormal2;
        SpriteSheet SpriteSheetAdditive1, SpriteSheetAdditive2; 
        /// <summary>
        /// Level index set by Load; HandlingTouch sends levels 1 to 3 to the tutorial handler, and
        /// Load gives level 2 extra setup.
        /// </summary>
        int level;

        List<float[]> weights;
        float[,] game_result;

        /// <summary>
        /// Total game time in whole milliseconds; each frame's elapsed time is cut down to an int
        /// before it is added, so a 16.67 ms frame adds 16.
        /// </summary>
        int elapsed_time;
        /// <summary>
        /// Team count including the extra slot, used to size the money manager's accounts.
        /// </summary>
        int TeamsNumber;
        /// <summary>
        /// Four source rectangles, one per bar colour, indexed by team position in DrawEnergy; a
        /// team index above 3 would have no rectangle.
        /// </summary>
        List<Rectangle> energy_bar_graphic = new List<Rectangle>();
        /// <summary>
        /// Screen rectangle of each team's part of the energy bar, rebuilt every Update and read by
        /// DrawEnergy.
        /// </summary>
        Rectangle[] team_health_pos;
        /// <summary>
        /// Smoothed copy of the towers' per-team health; it is null until the first Update, and
        /// Load does not reset it.
        /// </summary>
        float[] TotalHealth;
        /// <summary>
        /// Energy-bar geometry set by UpdateEnergyBarParams at the end of Load; all are zero until
        /// then.
        /// </summary>
        int start_x_def, start_y_def, bar_height, ind_width;

        EffectsManager effects_manager;

        /// <summary>
        /// Stores the new size here and passes it to the static BackgroundObject, so every
        /// background object shares the same screen size.
        /// </summary>
        public void UpdateScreenSize(Vector2 ss)
        {
            ScreenSize = ss;
            BackgroundObject.SetScreenSize(ScreenSize);
        }

        Vector2 ScreenSize;

        #region Debug_frame_time
        /// <summary>
        /// Starts at -1 and goes up once per Load, so it reads 0 after the first load.
        /// </summary>
        int iterations = -1;
        /// <summary>
        /// Each list holds per-frame stage times in tenths of a millisecond (milliseconds times
        /// 10). A list is trimmed only when it already holds more than frames2save entries, so it
        /// holds at most 201 values.
        /// </summary>
        public List<float> TimeDL1 = new List<float>();
        public List<float> TimeDL2 = new List<float>();
        public List<float> TimeDL3 = new List<float>();
        public List<float> TimeDL4 = new List<float>();
        Stopwatch FrametimeStopwatch = new Stopwatch();
        int frames2save = 200;
        #endregion

        // Partical System
        ParticleManager particle_manager;

        /// <summary>
        /// Upgrade gestures: a touch that moves more than this many pixels from where it was
        /// pressed, in scaled coordinates, no longer counts as inside the upgrade area.
        /// </summary>
        int angle_deviation = 25;
        int max_upgrade_distance = 80;

        // Color-correction of an image
        Effect effect1;

        /// <summary>
        /// Per-team health feeding the energy bar, indexed like team_health_pos; shared by Update,
        /// CalculateTeamsHealth and DrawEnergy, which draws only entries above zero.
        /// </summary>
        float[] health_sum;

        /// <summary>
        /// Construction order matters: the sprite sheets must load before the static LoadContent
        /// calls that take them, and the particle, money and button managers must exist before the
        /// managers that receive them, with the home manager built last.
        /// </summary>
        public Level(ContentManager content, GraphicsDevice graphic, 
                    ContentManagerSpriteSheet _contentManagerSpriteSheet,
                    ScreenManager screen_manager)
        {
            level = 0;

            this.content = content;

            // TeamsNumber counts the extra team slot, while the per-team arrays below use
            // Utils.MaxTeamNumber.
            TeamsNumber = Utils.MaxTeamNumberWithNeutral;

            ScreenSize = SettingsManager.ScreenSize;

            String sprite_sheet_add1 = "Content/TextureListAdditive1";
            String sprite_sheet_norm1 = "Content/TextureListNormal1";
            String sprite_sheet_add2 = "Content/TextureListAdditive2";

            SpriteSheetNormal1 = _contentManagerSpriteSheet.Load<SpriteSheet>(sprite_sheet_norm1);
            SpriteSheetAdditive2 = _contentManagerSpriteSheet.Load<SpriteSheet>(sprite_sheet_add2);
            SpriteSheetAdditive1 = _contentManagerSpriteSheet.Load<SpriteSheet>(sprite_sheet_add1);

            // Both normal-blend names point to one sheet, so anything drawn through
            // SpriteSheetNormal2 uses the first normal texture.
            SpriteSheetNormal2 = SpriteSheetNormal1;
            effects_manager = new EffectsManager(SpriteSheetAdditive2);
            
            // Graphic 
            Background.LoadContent(content, SpriteSheetNormal1);
            Weapon.LoadContent(content, null, SpriteSheetNormal1, SpriteSheetAdditive2, SpriteSheetNormal1);
            Hint.LoadContent(content, SpriteSheetNormal1);
            Effects.AsteroidParticle.LoadContent(SpriteSheetAdditive2);
            Main.Attacks.Attack.LoadContent(SpriteSheetAdditive2);
            Particles.ParticleSystem.LoadContent(content, SpriteSheetAdditive2, SpriteSheetNormal2);
            Lightning.LoadContent(SpriteSheetAdditive1);

            // Passes the size from SettingsManager to BackgroundObject before any background
            // object is created.
            UpdateScreenSize(ScreenSize);
            particle_manager = new ParticleManager();

            // Load the background object manager.
            background = new Background(graphic);

            // Create game object manager.
            bkgobj_manager = new BackgroundObjectsManager();

            // Create weapon manager
            weapon_manager = new WeaponManger(particle_manager);
            weapon_manager.EffectsManager = effects_manager;

            // Create money manager
            money_manager = new MoneyManager(TeamsNumber, ButtonManager.TimerRecharge);

            // Creat enemy manager
            enemy_manager = new EnemyManager();

            // Create button states
            button_manager = new ButtonManager(content, SpriteSheetNormal1, money_manager);

            // Create home manager
            home_manager = new HomeManager(weapon_manager, enemy_manager,
                                           money_manager, particle_manager, button_manager, 
                                           Utils.MyTeam);

            // weights and game_result are allocated here and are not read by any method of this
            // class.
            weights = new List<float[]>();
            game_result = new float[100, 11];

            // One rectangle per team, without the extra slot; Update maps team j of the bar to
            // health index j + 1.
            team_health_pos = new Rectangle[Utils.MaxTeamNumber];

            // The order of these adds sets the bar colour per team position: 0 red, 1 green, 2
            // blue, 3 yellow.
            energy_bar_graphic.Add(SpriteSheetNormal1.SourceRectangle("EnergyRed"));
            energy_bar_graphic.Add(SpriteSheetNormal1.SourceRectangle("EnergyGreen"));
            energy_bar_graphic.Add(SpriteSheetNormal1.SourceRectangle("EnergyBlue"));
            energy_bar_graphic.Add(SpriteSheetNormal1.SourceRectangle("EnergyYellow"));

            Info.LoadContent(content, screen_manager.MenuTexure, ScreenSize);

            health_sum = new float[Utils.MaxTeamNumber];
        }

        // Initialize background
        public void InitBackground(string texture_name, string fog_texture_name, 
                                   float fog_speed, int level_index)
        {
            // Passes straight through to the background; level_index reaches Background.Initialise
            // unchanged.
            background.Initialise(texture_name, fog_texture_name, fog_speed, level_index);
        }

        public void InitPanel(List<BooleanImageGameButtonType> buttons)
        {
            // Adds buttons to those already on the panel; Load also adds the unlocked buttons, so
            // calling this after Load adds to that set.
            button_manager.AddButtons(buttons);
        }

        public ButtonManager GetButtonManager()
        {
            return button_manager;
        }

        /// <param name="em"> - New enemy manager</param>
        internal void SetEnemyManager(EnemyManager em)
        {
            // The home manager keeps its own reference, so it is updated too; otherwise towers
            // would keep using the old enemy manager.
            enemy_manager = em;
            home_manager.SetEnemyManager(em);
        }

        /// <summary>
        /// Event handler: the sender must be a BooleanImageGameButton, or the cast throws
        /// InvalidCastException; -1 is passed as the first argument and the button's Cost is passed
        /// on.
        /// </summary>
        bool AsteroidsAttackAll(object sender, EventArgs e)
        {
            return home_manager.AsteroidAttack(-1,((BooleanImageGameButton)sender).Cost);
        }

        /// <summary>
        /// Same sender rule as AsteroidsAttackAll: it passes -1 and the tapped button's cost to the
        /// home manager.
        /// </summary>
        void FreezeHealthGenerationAll(object sender, EventArgs e)
        {
            home_manager.FreezeHealthGeneration(-1, ((BooleanImageGameButton)sender).Cost);
        }

        /// <summary>
        /// ClearBases
        /// </summary>
        public void ClearBases()
        {
            // Empties the towers and background objects and resets the background to the "none"
            // textures with zero fog speed; weapons, money and enemies are left as they are.
            home_manager.Clear();
            bkgobj_manager.Clear();
            background.Initialise("none", "none", 0, 1);
        }

        public void AddBase(TowerType house_type, WeaponType weapon_type, int level, int myteam, int health, Vector2 pos)
        {
            // The level parameter here shadows the field and is passed only to the home manager;
            // it does not change the level index.
            home_manager.Add(house_type, weapon_type, level, myteam, health, pos);
        }

        public void AddHint(Vector2 pos, string title, string text, 
                            int width, int height, int type, 
                            int completed_action, bool is_blinking)
        {
            // Any type outside 0 to 4 becomes 0, so a hint of type 7 is added as type 0.
            if ((type < 0) || (type > 4))
                type = 0;
            bkgobj_manager.AddHint(pos, width, height, title, text, 
                                   type, completed_action, is_blinking);
        }

        public void AddBlackHole(Vector2 pos, int[] teams, int time, int start_delay_time, 
                        int change_team_randomly)
        {
            // The add methods below pass their arguments unchanged to the background-object
            // manager; teams lists the affected team indices, and times and flags are read there.
            bkgobj_manager.AddBlackHole(pos, teams, time, start_delay_time, change_team_randomly);
        }

        public void AddQuasar(Vector2 pos, int[] teams, int time, QuasarRayType ray, 
                              int ray_duration, int ray_change, int vertical_ray_first,
                              int start_delay_time, int change_team_randomly)
        {
            bkgobj_manager.AddQuasar(pos, teams, time, ray, ray_duration, ray_change, 
                vertical_ray_first, start_delay_time, change_team_randomly);
        }

        public void AddGravityField(Vector2 pos, int[] teams, int time, int width, int height, 
                              int start_delay_time, int change_team_randomly)
        {
            bkgobj_manager.AddGravityField(pos, teams, time, width, height, start_delay_time, 
                                           change_team_randomly);
        }

        public void AddDeathStar(Vector2 pos, int[] teams, int time, int start_delay_time,
                                 int wait_time, int change_team_randomly, int max_radius,
                                 int converge)
        {
            bkgobj_manager.AddDeathStar(pos, teams, time, start_delay_time, wait_time, 
                                 change_team_randomly, max_radius, converge);
        }

        public void AddFence(Vector2 p1, Vector2 p2, int[] teams)
        {
            bkgobj_manager.AddFence(p1, p2, teams);
        }

        /// <summary>
        /// Update level state
        /// </summary>
        /// <param name="game_time"></param>
        /// Returns:
        ///     0 = The game goes on
        ///     1 or 2 = One side has no health left
        /// 
        public int Update(GameTime game_time, GameTime game_time_button_manager)
        {
            // Stage timing: the stopwatch is reset and restarted before each stage, so each TimeDL
            // list holds only its own stage's time.
            elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            FrametimeStopwatch.Reset();
            FrametimeStopwatch.Start();
            effects_manager.Update(game_time);
            FrametimeStopwatch.Stop();

            // Track frame time
            if (TimeDL1.Count > frames2save)
                TimeDL1.RemoveAt(0);
            // Stage 1 is the effects manager alone.
            TimeDL1.Add((float)FrametimeStopwatch.Elapsed.TotalMilliseconds * 10);
            FrametimeStopwatch.Reset();
            FrametimeStopwatch.Start();

            // Update money and buttons
            money_manager.Update(game_time);
            // Buttons use their own GameTime, so they can run at a different rate from the game
            // clock, as the caller supplies it.
            button_manager.Update(game_time_button_manager);

            // Update backgound image
            background.Update(game_time);

            // Update background objects
            bkgobj_manager.Update(game_time, current_touch_state);

            FrametimeStopwatch.Stop();

            // Track frame time
            if (TimeDL2.Count > frames2save)
                TimeDL2.RemoveAt(0);
            // Stage 2 covers money, buttons, background and background objects.
            TimeDL2.Add((float)FrametimeStopwatch.Elapsed.TotalMilliseconds * 10);
            FrametimeStopwatch.Reset();
            FrametimeStopwatch.Start();

            // Update weapon states
            weapon_manager.Update(game_time);

            FrametimeStopwatch.Stop();

            // Track frame time
            if (TimeDL3.Count > frames2save)
                TimeDL3.RemoveAt(0);
            // Stage 3 is the weapon manager alone.
            TimeDL3.Add((float)FrametimeStopwatch.Elapsed.TotalMilliseconds * 10);
            FrametimeStopwatch.Reset();
            FrametimeStopwatch.Start();

            // Update comp team states
            home_manager.UpdateAllEnemies(game_time);
            FrametimeStopwatch.Stop();

            // Track frame time
            if (TimeDL4.Count > frames2save)
                TimeDL4.RemoveAt(0);
            // Stage 4 is the enemy update in the home manager.
            TimeDL4.Add((float)FrametimeStopwatch.Elapsed.TotalMilliseconds * 10);
            
            // Check computer team lives
            int retval = 0;
            // This result is replaced below; the value returned comes from the health totals, and
            // CheckHomeLives is called each frame for its own work.
            retval = home_manager.CheckHomeLives(game_time);
            
            int start_x = start_x_def;
            
            // On the first frame the smoothed totals start at the real values, so the bar does not
            // grow in from zero.
            if (TotalHealth == null)
            {
                TotalHealth = new float[Utils.MaxTeamNumberWithNeutral];
                Array.Copy(home_manager.TowersTotalHealth, TotalHealth, TotalHealth.Length);
            }

            for (int i = 0; i < TotalHealth.Length; i++)
            {
                // Each frame moves a third of the way to the real value: shown 100 and real 40
                // gives 100 + (40 - 100) * 0.33 = 80.2, then 60.3 on the next frame.
                TotalHealth[i] = MathHelper.Lerp(TotalHealth[i], home_manager.TowersTotalHealth[i], 0.33f);
            }

            // Index 0 is left out of the bar total; only indices 1 and up share the bar width.
            float total_health = TotalHealth.Skip(1).Sum();
            int j_max = 0, ind_width_cur;
            // Lays teams left to right in proportion to health. With ind_width 800 and healths 300
            // and 100, the bars are 600 and 200 pixels wide, starting at x 0 and 600. Teams with
            // zero health get no new rectangle and take no space.
            for (int j = 0; j < team_health_pos.Length; j++)
            {
                health_sum[j] = TotalHealth[j + 1];
                if (health_sum[j] > 0)
                {
                    ind_width_cur = (int)(health_sum[j] / total_health * ind_width);
                    team_health_pos[j] = new Rectangle(start_x, 
                        start_y_def, ind_width_cur, bar_height);
                    start_x += ind_width_cur;
                    j_max = j;
                }
            }
            
            // The last team with health is stretched to the bar's right edge, which fills pixels
            // lost to int truncation; for example, widths 266, 266 and 266 out of 800 leave the
            // last bar 268 wide.
            team_health_pos[j_max].Width = start_x_def + ind_width - team_health_pos[j_max].X;
            
            // The end check uses real health, not the smoothed values, so the result does not wait
            // for the bar to catch up.
            total_health = home_manager.TowersTotalHealth.Skip(1).Sum();

            // Health index 1 is treated as the enemy side, and everything else after index 0 as
            // allies.
            float enemy_health = home_manager.TowersTotalHealth[1];
            float ally_health = total_health - enemy_health;
            
            retval = 0;
            // Returns 1 when allies have no health and TowersTeamCount[1] is zero; otherwise it
            // returns 2 when the enemy has no health and TowersTeamCount[0] is zero; if both sides
            // are empty, 1 wins.
            if ((ally_health == 0) && (home_manager.TowersTeamCount[1] == 0))
            {
                retval = 1;
            }
            else
                if ((enemy_health == 0) && (home_manager.TowersTeamCount[0] == 0))
                {
                    retval = 2;
                }

            // Particles are updated last and are not timed.
            particle_manager.Update(game_time);

            return retval;
        }

        /// <summary>
        /// Only acts on level 1, and only while tower 0 is selected and towers 1 and 2 are not. It
        /// then hides every background object except index 1. This needs at least three towers and
        /// two visibility entries.
        /// </summary>
        private void UpdateBkgobjVisibility()
        {
            // If the player control is selected than hide the hint.
            if (level == 1)
            {

                if (home_manager.Towers[0].IsSelected &&
                   !home_manager.Towers[1].IsSelected &&
                   !home_manager.Towers[2].IsSelected)
                {
                    for (int i = 0; i < bkgobj_visibility.Count; i++)
                        bkgobj_visibility[i] = 0;

                    bkgobj_visibility[1] = 1;
                }
            }
        }

        /// <summary>
        /// The Draw methods only send sprites to the given batch; the caller sets up the batch and
        /// its blend state. Within a pass, later calls draw on top.
        /// </summary>
        public void DrawAdditive1(GraphicsDevice graphicsDevice, SpriteBatch sprite_batch)
        {
            // Draw background objects
            bkgobj_manager.DrawAdditive1(sprite_batch);
            home_manager.DrawAdditive1(sprite_batch);   // Draw home
        }

        public void DrawBackground(GraphicsDevice graphicsDevice, 
                                SpriteBatch spriteBatch, bool coveredByOtherScreen)
        {
            // Draw background image
            background.Draw2(spriteBatch);
        }

        public void DrawNorm1(GraphicsDevice graphicsDevice,
                             SpriteBatch sprite_batch)
        {
            // Draw background objects
            bkgobj_manager.DrawNorm1(sprite_batch);
            home_manager.DrawNorm1(sprite_batch);   // Draw home
        }


        public void DrawAdditive2(GraphicsDevice graphicsDevice, SpriteBatch sprite_batch)
        {
            // The atmospheric layer is drawn first in this pass so that objects, bases,
            // explosions, effects and particles appear over it.
            background.DrawAdditive(sprite_batch); // Draw atmospheric effect
            // Draw background objects
            bkgobj_manager.DrawAdditive2(sprite_batch);

            // Draw all homes(bases)
            home_manager.DrawAdditive2(sprite_batch);

            // Draw explosions
            weapon_manager.DrawAdditive2(graphicsDevice, sprite_batch);
            
            // Draw other effects
            effects_manager.DrawAdditive(graphicsDevice, sprite_batch);

            // Draw particles
            particle_manager.DrawAdditive(sprite_batch);
        }

        /// <summary>
        /// Draw body and exterior of the level
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void DrawNorm2(GraphicsDevice graphicsDevice,
                              SpriteBatch sprite_batch)
        {
            // Draw background objects
            bkgobj_manager.DrawNorm2(sprite_batch);

            // Draw all homes(bases)
            home_manager.DrawNorm2(sprite_batch);

            // Draw Weapons
            weapon_manager.DrawNorm2(graphicsDevice, sprite_batch);
            // Normal-blend particles are drawn last, on top of the weapons.
            particle_manager.DrawNormal(sprite_batch);
        }

        public void DrawEnergy(GraphicsDevice graphicsDevice,SpriteBatch sprite_batch)
        {
            // Draws only teams with health, using the rectangles from the last Update; before the
            // first Update after Load, health_sum is all zero and nothing is drawn.
            for (int i = 0; i < health_sum.Length; i++)
            {
                if (health_sum[i] > 0)
                {
                    Rectangle sr = energy_bar_graphic[i];
                    // Only the source width is matched to the bar, so the texture is cropped to
                    // the bar's width rather than stretched.
                    sr.Width = team_health_pos[i].Width;

                    // Team 0's strip is flipped horizontally; the other teams draw as they are.
                    if (i == 0)
                        sprite_batch.Draw(SpriteSheetNormal1.Texture, team_health_pos[i], sr,
                            Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
                    else
                        sprite_batch.Draw(SpriteSheetNormal1.Texture, team_health_pos[i], sr,Color.White);

                }
            }
        }

        // Drawing panel with control buttons
        public void DrawPanel(GraphicsDevice graphicsDevice, SpriteBatch sprite_batch)
        {
            // Draw panel with control buttons
            button_manager.Draw(sprite_batch, SpriteSheetNormal2.Texture);

            // Money is padded to six digits, so 42 shows as "000042".
            button_manager.DrawMiddlePanelText(sprite_batch, money_manager.GetTeamMoney(Utils.MyTeam).ToString("000000"), SpriteSheetNormal2.Texture);
        }

        public void DrawScore(SpriteBatch sprite_batch, int score)
        {
            // Score is padded to three digits; values over 999 show in full.
            button_manager.DrawLeftPanelText(sprite_batch, score.ToString("000"), SpriteSheetNormal1.Texture);
        }

        public void DrawLevel(SpriteBatch sprite_batch, int level)
        {
            // Level is padded to two digits, so 7 shows as "07".
            button_manager.DrawRightPanelText(sprite_batch, level.ToString("00"), SpriteSheetNormal1.Texture);
        }


        /// <summary>
        /// Levels 1, 2 and 3 use the tutorial handler, which also advances TutorialInfo steps;
        /// every other level, including 0 before any Load, uses the normal handler.
        /// </summary>
        public void HandlingTouch(GameTime game_time, InputState input, PlayerIndex? ControllingPlayer)
        {
            switch (level)
            {
                case 1:
                case 2:
                case 3:
                    HandleButtonsTouchNormalTouchTutorial(input);
                    break;
                default:
                    HandleButtonsTouchNormalTouch(input);
                    break;
            }
        }
        // Handling all inputs
        public void InputHandling(GameTime game_time, InputState input, PlayerIndex? ControllingPlayer)
        {
            // Only the first gamepad slot is checked; when it was connected, both the towers and
            // the buttons receive the input.
            if (input.GamePadWasConnected[0])
            {
                home_manager.HandleGamePad(input);
                button_manager.HandleGamePad(input, ControllingPlayer);
            }
        }

        /// <summary>
        /// This is used when this player's base is destroyed.
        /// </summary>
        private void SetZeroHealth()
        {
            // Sets every tower that is not on the player's team to the player's team; towers
            // already on the player's team are left as they are.
            for (int i = 0; i < home_manager.Towers.Count; i++)
            {
                if (home_manager.Towers[i].Team != Utils.MyTeam)
                {
                    home_manager.Towers[i].Team = Utils.MyTeam;
                }
            }
        }

        /// <summary>
        /// Touch state shared by both touch handlers: last_touch_count remembers the previous
        /// frame's finger count, and init_click_pos holds where the latest press began.
        /// </summary>
        int current_touch_state;
        Vector2 cur_pointer_pos, prev_pointer_pos;
        int last_touch_count = 0;
        int last_click_result;
        Vector2 init_click_pos;

        /// <summary>
        /// This function handles touch inputs, which affect the player's spaceship.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="gameTime"></param>
        public void HandleButtonsTouchNormalTouch(InputState input)
        {
            // If touch state is empty -> unselect all
            if ((input.TouchState.Count == 0) && (input.Gestures.Count == 0))
            {
                // Reset here so a new two-finger touch is seen as new.
                last_touch_count = 0;
                return; // Nothing is pressed
            }

            // Two fingers select all towers only on the frame the second finger arrives; holding
            // them afterwards does nothing, and the rest of the input for that frame is skipped.
            if ((input.TouchState.Count == 2) && (last_touch_count != 2))
            {
                home_manager.SelectAllTowers(true);
                last_touch_count = input.TouchState.Count;
                return;
            }
            last_touch_count = input.TouchState.Count;

            Vector2 position;
            foreach (TouchLocation touch_l in input.TouchState)
            {
                // Touch positions are divided by the retina factor so towers and upgrade areas
                // work in logical screen coordinates.
                position = touch_l.Position;
                if (SettingsManager.IsRetinaDisplay)
                    position = position / SettingsManager.RetinaScaleFactor;
                if (touch_l.State == TouchLocationState.Pressed)
                {
                    // A press starts a possible upgrade gesture and remembers its start point for
                    // the distance check below.
                    home_manager.HandleUpgradeAreaFirstTouch(position);
                    init_click_pos = position;
                }
                else
                    if (touch_l.State == TouchLocationState.Moved)
                    {
                        home_manager.HandleUpgradeAreaTouch(position);
                        // Moving more than max_upgrade_distance (80) from the press point clears
                        // TouchInsideUpdateArea, so a long drag stops counting as an upgrade
                        // gesture.
                        if (Vector2.Distance(position, init_click_pos) > max_upgrade_distance)
                            home_manager.TouchInsideUpdateArea = false;
                    }
                else
                    if (touch_l.State == TouchLocationState.Released)
                    {
                        home_manager.HandleUpgradeAreaRelease();
                    }
                
            }

            bool is_pressed;
            int res;

            // Checking all tapping
            foreach (var gesture in input.Gestures)
            {
                position = gesture.Position;

                if (SettingsManager.IsRetinaDisplay)
                    position = position / SettingsManager.RetinaScaleFactor;

                switch (gesture.GestureType)
                {
                    case GestureType.Tap:

                        // Check selection of the base
                        is_pressed = button_manager.HandleTap(position * SettingsManager.RetinaScaleFactor);

                        // None and BulletTime count as no weapon selected, so the tap goes to
                        // tower selection instead.
                        if ((button_manager.ActiveButton != BooleanImageGameButtonType.None) &&
                            (button_manager.ActiveButton != BooleanImageGameButtonType.BulletTime))
                        {
                            // Handle asteroid attack
                            if (button_manager.ActiveButton == BooleanImageGameButtonType.AsteroidAttack)
                                home_manager.LaunchAsteroid(position);
                            // Handle super asteroid attack
                            else
                                if (button_manager.ActiveButton == BooleanImageGameButtonType.AsteroidAttackAll)
                                {
                                    // A super attack is counted only when the launch reports
                                    // success.
                                    if (home_manager.LaunchAllAsteroids())
                                        UsedSuperAttacks++;
                                }
                                
                            // Handle super freeze attack
                            else
                                if (button_manager.ActiveButton == BooleanImageGameButtonType.FreezeAttackAll)
                                {
                                    if (home_manager.LaunchAllFreezeAsteroids())
                                        UsedSuperAttacks++;
                                }
                            // Handle super virus attack
                            else
                                if (button_manager.ActiveButton == BooleanImageGameButtonType.VirusAttackAll)
                                {
                                    if (home_manager.LaunchAllVirusAsteroids())
                                        UsedSuperAttacks++;
                                }
                            // Handle nuclear attack
                            else
                                    if (button_manager.ActiveButton == BooleanImageGameButtonType.NuclearAttack)
                                    {
                                        // The nuclear attack takes the active button's cost and is
                                        // not counted as a super attack.
                                        home_manager.LaunchNuclearAttack(button_manager.ActiveButtonCost);
                                    }
                                    else
                                        // Handle neutron attack
                                        if (button_manager.ActiveButton == BooleanImageGameButtonType.NeutronAttack)
                                        {
                                            if (home_manager.LaunchNeutronAttack())
                                                UsedSuperAttacks++;
                                        }
                                        else
                                            if (button_manager.ActiveButton == BooleanImageGameButtonType.GravityField)
                                            {
                                                // Gravity-field and black-hole attacks fire only
                                                // when the tap did not hit a button, so tapping the
                                                // button itself does not launch one where it sits.
                                                if (!is_pressed)
                                                    home_manager.LaunchGFAttack(position);
                                            }
                                            else
                                                if (button_manager.ActiveButton == BooleanImageGameButtonType.FreezeAttack)
                                                {
                                                    home_manager.LaunchFreezeAsteroid(position);
                                                }
                                                else
                                                    if (button_manager.ActiveButton == BooleanImageGameButtonType.VirusAttack)
                                                    {
                                                        home_manager.LaunchVirusAsteroid(position);
                                                    }
                                                    else
                                                        if (button_manager.ActiveButton == BooleanImageGameButtonType.BlackHoleAttack)
                                                            if (!is_pressed)
                                                            {
                                                                home_manager.LaunchBHAttack(position);
                                                            }
                            // After any tap off the panel, all buttons are switched off, so a
                            // selected weapon fires once and must be picked again.
                            if (!is_pressed)
                                button_manager.SwitchOffAllButtons();
                        }
                        else
                            if (!is_pressed)
                            {
                                // A result of 0 from the tower tap clears the whole selection;
                                // other results leave it as it is.
                                res = home_manager.HandleTowerTap(position);
                                if (res == 0)
                                    home_manager.SelectAllTowers(false);
                            }

                        break;

                    // Selecting all bases to attack all at once.
                    case GestureType.DoubleTap:
                        // A double tap fires every weapon at the point and leaves the method, so
                        // any later gestures in this frame are dropped.
                        home_manager.AttackWithAllWeapon(position);
                        return;
                }
            }
        }

        /// <summary>
        /// Clears both the panel's selection and the tower selection.
        /// </summary>
        private void UnselectAll()
        {
            // Unselect all towers
            button_manager.UnselectAll();
            // Unselect all towers
            home_manager.SelectAllTowers(false);
        }

        /// <summary>
        /// This function handles touch inputs, which affect the player's spaceship.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="gameTime"></param>
        public void HandleButtonsTouchNormalTouchTutorial(InputState input)
        {
            // If touch state is empty -> unselect all
            if ((input.TouchState.Count == 0) && (input.Gestures.Count == 0))
            {
                // Same first steps as the normal handler; TutorialInfo.CurrentAction of -1 marks
                // the current tutorial step as done.
                last_touch_count = 0;
                return; // Nothing is pressed
            }

            if ((input.TouchState.Count == 2) && (last_touch_count != 2))
            {
                // Tutorial level 3, step 0 ends when the player makes the two-finger select-all.
                if ((home_manager.TutorialInfo.Level == 3) && (home_manager.TutorialInfo.CurrentAction == 0))
                    home_manager.TutorialInfo.CurrentAction = -1;
                home_manager.SelectAllTowers(true);
                last_touch_count = input.TouchState.Count;
                return;
            }
            last_touch_count = input.TouchState.Count;

            Vector2 position;
            foreach (TouchLocation touch_l in input.TouchState)
            {
                position = touch_l.Position;
                if (SettingsManager.IsRetinaDisplay)
                    position = position / SettingsManager.RetinaScaleFactor;
                if (touch_l.State == TouchLocationState.Pressed)
                {
                    home_manager.HandleUpgradeAreaFirstTouch(position);
                    init_click_pos = position;
                }
                else
                    if (touch_l.State == TouchLocationState.Moved)
                    {
                        // In the tutorial, the upgrade touch's return value is kept to check
                        // progress.
                        int is_updated = home_manager.HandleUpgradeAreaTouch(position);
                        // Tutorial level 1 ends from step 2 when the upgrade touch returns 1.
                        // Tutorial level 2 moves from step 2 to 3 when it returns 2 while towers 1
                        // and 3 are both selected, so this needs at least four towers.
                        if (
                            (home_manager.TutorialInfo.Level == 1) &&
                            (home_manager.TutorialInfo.CurrentAction == 2) &&
                            (is_updated == 1)
                           )
                        {
                            home_manager.TutorialInfo.CurrentAction = -1;
                        }
                        else
                        if (
                            (home_manager.TutorialInfo.Level == 2) &&
                            (home_manager.TutorialInfo.CurrentAction == 2) &&
                            (is_updated == 2) &&
                            (home_manager.Towers[1].IsSelected) &&
                            (home_manager.Towers[3].IsSelected)
                           )
                        {
                            home_manager.TutorialInfo.CurrentAction = 3;
                        }
                        // The distance check still runs after the tutorial checks, with the same
                        // 80-pixel limit as the normal handler.
                        if (Vector2.Distance(position, init_click_pos) > max_upgrade_distance)
                            home_manager.TouchInsideUpdateArea = false;
                    }
                else
                    if (touch_l.State == TouchLocationState.Released)
                    {
                        home_manager.HandleUpgradeAreaRelease();
                    }
                
            }

            bool is_pressed;
            int res;

            // Checking all tapping
            foreach (var gesture in input.Gestures)
            {
                position = gesture.Position;
                if (SettingsManager.IsRetinaDisplay)
                    position = position / SettingsManager.RetinaScaleFactor;

                switch (gesture.GestureType)
                {
                    case GestureType.Tap:
                        is_pressed = button_manager.HandleTap(position * SettingsManager.RetinaScaleFactor);

                        // Check the second tutorial level conditions
                        if ((home_manager.TutorialInfo.Level == 2) &&
                            (home_manager.TutorialInfo.CurrentAction == 0))
                        {
                            if (is_pressed)
                            {
                                home_manager.TutorialInfo.CurrentAction = 1;
                                ((Hint)bkgobj_manager.objects[2]).CompletedAction = 1;
                            }
                        }

                        if ((button_manager.ActiveButton != BooleanImageGameButtonType.None) &&
                            (button_manager.ActiveButton != BooleanImageGameButtonType.BulletTime))
                        {
                            // Handle asteroid attack
                            if (button_manager.ActiveButton == BooleanImageGameButtonType.AsteroidAttack)
                            {
                                bool is_launched;
                                // A successful asteroid launch during tutorial level 2, step 1
                                // moves it to step 2.
                                is_launched = home_manager.LaunchAsteroid(position);
                                if ((home_manager.TutorialInfo.Level == 2) &&
                                    (home_manager.TutorialInfo.CurrentAction == 1))
                                {
                                    if (is_launched)
                                    {
                                        home_manager.TutorialInfo.CurrentAction = 2;
                                    }
                                }
                            }
                            
                            // Handle super asteroid attack
                            if (button_manager.ActiveButton == BooleanImageGameButtonType.AsteroidAttackAll)
                            {
                                if (home_manager.LaunchAllAsteroids())
                                    UsedSuperAttacks++;
                            }
                                // Handle super freeze attack
                            else
                                if (button_manager.ActiveButton == BooleanImageGameButtonType.FreezeAttackAll)
                                {
                                    if (home_manager.LaunchAllFreezeAsteroids())
                                        UsedSuperAttacks++;
                                }
                                // Handle super virus attack
                                else
                                    if (button_manager.ActiveButton == BooleanImageGameButtonType.VirusAttackAll)
                                    {
                                        if (home_manager.LaunchAllVirusAsteroids())
                                            UsedSuperAttacks++;
                                    }
                            // Handle nuclear attack
                                    else
                                        if (button_manager.ActiveButton == BooleanImageGameButtonType.NuclearAttack)
                                        {
                                            home_manager.LaunchNuclearAttack(button_manager.ActiveButtonCost);
                                        }
                                        else
                                            // Handle neutron attack
                                            if (button_manager.ActiveButton == BooleanImageGameButtonType.NeutronAttack)
                                            {
                                                if (home_manager.LaunchNeutronAttack())
                                                    UsedSuperAttacks++;
                                            }
                                            else
                                                if (button_manager.ActiveButton == BooleanImageGameButtonType.GravityField)
                                                {
                                                    if (!is_pressed)
                                                        home_manager.LaunchGFAttack(position);
                                                }
                                                else
                                                    if (button_manager.ActiveButton == BooleanImageGameButtonType.FreezeAttack)
                                                    {
                                                        home_manager.LaunchFreezeAsteroid(position);
                                                    }
                                                    else
                                                        if (button_manager.ActiveButton == BooleanImageGameButtonType.VirusAttack)
                                                        {
                                                            home_manager.LaunchVirusAsteroid(position);
                                                        }
                                                        else
                                                        if (button_manager.ActiveButton == BooleanImageGameButtonType.BlackHoleAttack)
                                                            if (!is_pressed)
                                                            {
                                                                home_manager.LaunchBHAttack(position);
                                                            }
                            if (!is_pressed)
                                button_manager.SwitchOffAllButtons();
                        }
                        else
                            if (!is_pressed)
                            {
                                // Tutorial level 1 moves from step 0 to 1 on tower-tap result 3,
                                // and from 1 to 2 on result 4. Because of the else-if, at most one
                                // step is taken per tap.
                                res = home_manager.HandleTowerTap(position);

                                // Check the fith cond. for the first tutorial level

                                if ((home_manager.TutorialInfo.Level == 1) &&
                                    (home_manager.TutorialInfo.CurrentAction == 0))
                                {
                                    if (res == 3)
                                        home_manager.TutorialInfo.CurrentAction = 1;
                                }
                                else
                                    if ((home_manager.TutorialInfo.Level == 1) &&
                                        (home_manager.TutorialInfo.CurrentAction == 1))
                                    {
                                        if ((res == 4))
                                            home_manager.TutorialInfo.CurrentAction = 2;
                                    }

                                // A result of 0 still clears the selection, after any tutorial
                                // step change.
                                if (res == 0)
                                    home_manager.SelectAllTowers(false);
                            }
                        break;
                    // Selecting all bases to attack all at once.
                    case GestureType.DoubleTap:
                        // Unlike the normal handler, this does not return, so later gestures in
                        // the same frame are still handled.
                        home_manager.AttackWithAllWeapon(position);

                        // Check condition for the second level of tutorial
                        if ((home_manager.TutorialInfo.Level == 2) &&
                            (home_manager.TutorialInfo.CurrentAction == 3))
                        {
                            home_manager.TutorialInfo.CurrentAction = -1;
                        }

                        break;
                }
            }
        }

        private PelroVio.ElectricEffect electricEffect;
        List<Rectangle> electricPointTextures = new List<Rectangle>();
        /// <summary>
        /// Lifetime given to the single electric flow built in InitElectricEffect.
        /// </summary>
        private TimeSpan LifeSpan = TimeSpan.FromSeconds(10.2);

        /// <summary>
        /// Reads the three source rectangles ElectricPoint1 to ElectricPoint3 but builds the effect
        /// from the first only. The effect is a line with density 5 and one flow.
        /// </summary>
        private void InitElectricEffect()
        {
            for (int i = 1; i < 4; i++)
            {
                Rectangle point = SpriteSheetAdditive2.SourceRectangle("ElectricPoint" + i.ToString());
                electricPointTextures.Add(point);
            }

            // Initialize the electric effect.
            electricEffect = new PelroVio.ElectricEffect(electricPointTextures[0], 1);
            electricEffect.Density = 5;
            electricEffect.EffectType = PelroVio.ElectricEffectType.Line;

            int num_nodes = 5;
            float cur_val = 1.0f / num_nodes, cur_disttr = 0;
            PelroVio.ElectricFlow myFlow;

            // The loop runs only once, for k = 0, and adds a single flow.
            for (int k = 0; k < 1; k++)
            {
                // Define the electric effect
                myFlow = electricEffect.AddFlow(LifeSpan);
                Vector2 pos1 = new Vector2()
                {
                    X = 660,
                    Y = 280
                };
                Vector2 pos2 = new Vector2()
                {
                    X = 685,
                    Y = 238
                };
                Vector2 pos = Vector2.Zero;
                // Places num_nodes + 1 = 6 nodes at fractions 0, 0.2, 0.4, 0.6, 0.8 and 1.0 of the
                // way from (660, 280) to (685, 238). For example, the node at 0.4 is (670, 263.2).
                for (int j = 0; j <= num_nodes; j++)
                {
                    // Integer math: (num_nodes - 1) / 2 is 2, so the deviations for j = 0 to 5 are
                    // 0, 30, 60, 30, 0 and -30.
                    float deviation = ((num_nodes - 1) / 2 - Math.Abs(j - (num_nodes - 1) / 2)) * 30;
                    pos.X = (1-cur_disttr) * pos1.X + cur_disttr * pos2.X;
                    pos.Y = (1-cur_disttr) * pos1.Y + cur_disttr * pos2.Y;
                    myFlow.AddNode(pos, deviation, 1);
                    cur_disttr = cur_disttr + cur_val;
                }
            }
        }

        /// <summary>
        /// Same proportional layout as Update, but from raw health rather than the smoothed values.
        /// It clears all rectangles first, and it does not stretch the last bar to the edge. The
        /// parameter shadows the field of the same name.
        /// </summary>
        private void CalculateTeamsHealth(ref Rectangle[] team_health_pos)
        {
            int start_x = start_x_def;
            // If every team's health is zero, nothing is divided, because only teams above zero
            // are laid out.
            var total_health = home_manager.TowersTotalHealth.Skip(1).Sum();

            Array.Clear(team_health_pos, 0, team_health_pos.Length);

            for (int i = 0; i < team_health_pos.Length; i++)
            {
                health_sum[i] = home_manager.TowersTotalHealth[i + 1];
                if (health_sum[i] > 0)
                {
                    int ind_width_cur = (int)(health_sum[i] / total_health * ind_width);
                    team_health_pos[i] = new Rectangle(start_x,
                        start_y_def, ind_width_cur, bar_height);
                    start_x += ind_width_cur;
                }
            }
        }

        // Save level into a file
        // level_index - index of the level to be saved
        public void Save(int level_index, Vector2 screen_size)
        {
            // The name built here is replaced on the next line; the Content/Levels form is used
            // only by the last fallback.
            String file_name = string.Format("Content/Levels/{0}.xml", level_index);
            file_name = string.Format("{0}.xml", level_index);
            FileStream file_stream;
            // FileMode.Create replaces any existing file. Two absolute directories are tried in
            // turn, then the relative Content/Levels path. If that also fails, the exception goes
            // to the caller.
            try
            {
                file_stream = new FileStream("D:/Documents/Dropbox/Invaders/" + file_name, FileMode.Create);
            }
            catch
            {
                try
                {
                    file_stream = new FileStream("E:/Dropbox/Invaders/" + file_name, FileMode.Create);
                }
                catch
                {
                    file_name = string.Format("Content/Levels/{0}.xml", level_index);
                    file_stream = new FileStream(file_name, FileMode.Create);
                }
            }
                
            XmlWriterSettings st = new XmlWriterSettings();
            st.Indent = true;
            // Writes a root Level element with Name, Width, Height and Background attributes,
            // followed by the enemy, home, background-object and background sections in that
            // order.
            XmlWriter xmlWriter = XmlWriter.Create(file_stream,st);

            // Write level information
            xmlWriter.WriteStartElement("Level","");
            xmlWriter.WriteAttributeString("Name", level_index.ToString());
            // Sizes are written with float ToString; Load reads them with int.Parse and uses the
            // screen size instead if parsing fails, for example for 800.5.
            xmlWriter.WriteAttributeString("Width", screen_size.X.ToString());
            xmlWriter.WriteAttributeString("Height", screen_size.Y.ToString());
            xmlWriter.WriteAttributeString("Background", background.BackgroundTexture);
            // Write level phyisics info
            enemy_manager.Save(xmlWriter); // contained teams

            // Write home(bases) info
            home_manager.Save(xmlWriter);

            // Write added background objects
            bkgobj_manager.Save(xmlWriter);

            // Write level background info
            background.Save(xmlWriter);

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            // The writer is closed before the stream so buffered XML is flushed to the file.
            xmlWriter.Close();
            file_stream.Close();
        }

        // Load level from a file
        // file_index - index of the file to load
        // level_index - index of the level
        public void Load(int file_index, int level_index)
        {
            // The home, weapon, money and background-object managers are cleared before reading.
            // The enemy manager and background are not cleared, so they keep data from earlier
            // loads until the file replaces it.
            level = level_index;
            home_manager.Clear();
            weapon_manager.Clear();
            money_manager.Clean();
            bkgobj_manager.Clear();

            Stream stream = null;
            XmlReader level_reader;
            IsolatedStorageFileStream isoStream = null;

            String file_name = string.Format("{0}.xml", file_index);

            // A negative index reads level.xml from isolated storage. If that file is missing, the
            // method returns with the managers already cleared, so the level stays empty.
            if (file_index< 0)
            {
                String filename = @"level.xml";
                IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();

                if (storage.FileExists(filename))
                {
                    isoStream = new IsolatedStorageFileStream(filename,
                        FileMode.Open, storage);

                    level_reader = XmlReader.Create(isoStream);
                }
                else
                    return;
            }
            else
            {
                // A zero or positive index reads Content/Levels/{index}.xml from the title
                // container; an error opening it goes to the caller.
                stream = TitleContainer.OpenStream("Content/Levels/"+file_name);
                
                level_reader = XmlReader.Create(stream);
            }

            XmlReaderSettings set = new XmlReaderSettings();
            
            Vector2 level_size = new Vector2();
            List<BooleanImageGameButtonType> buttons = new List<BooleanImageGameButtonType>();

            // Static tower settings are set before any element is parsed, so towers created by
            // home_manager.Load see the current money manager, screen size and unlocked weapons.
            Tower.SetStaticParams(money_manager, ScreenSize, SettingsManager.GetUnlockedWeapons());
            // Flips WeaponUseType between 0 and 1 on every call, so two loads in a row return it
            // to its starting value.
            if (SettingsManager.WeaponUseType == 0) // If old weapon design
            {
                // Change weapon use to new design
                SettingsManager.WeaponUseType = 1;
            }
            else
            {
                // Change weapon use to old design
                SettingsManager.WeaponUseType = 0;
            }

            while (level_reader.Read())
            {
                // Only elements with attributes are dispatched, so an element written with no
                // attributes is skipped here.
                if (level_reader.HasAttributes)
                    switch (level_reader.Name)
                    {
                        // The Level element loads tower and background-object content, so it must
                        // come before any Base or BackgroundObject element. A missing or
                        // non-integer Width or Height falls back to the screen size.
                        case "Level":

                            try
                            {
                                level_size.X = int.Parse(level_reader["Width"]);
                                level_size.Y = int.Parse(level_reader["Height"]);
                            }
                            catch
                            {
                                level_size.X = ScreenSize.X;
                                level_size.Y = ScreenSize.Y;
                            }

                            Tower.LoadContent(content, SpriteSheetAdditive1, SpriteSheetNormal1, SpriteSheetAdditive2, SpriteSheetNormal1);
                            BackgroundObject.LoadContent(SpriteSheetAdditive1, SpriteSheetNormal1, content.Load<SpriteFont>("Fonts/Courier New"));

                            break;
                        // Load current base(house) info from xml
                        case "Base":
                            home_manager.Load(level_reader, level_size);
                            break;
                        // Load background
                        case "Background":
                            background.Load(level_reader, level_index);
                            break;
                        // Team and CompTeamParams elements both go to the enemy manager, which
                        // reads whichever element the reader is on.
                        case "Team":
                            enemy_manager.Load(level_reader);
                            break;
                            // Load parameters of heuristic computer player
                            case "CompTeamParams":
                            enemy_manager.Load(level_reader);
                            break;
                        case "BackgroundObject":
                            // Load backgroung objects
                            bkgobj_manager.Load(level_reader, level_size);
                            break;
                    }
            }

            level_reader.Close();
            // Only the stream that was opened is closed, matching the branch chosen above.
            if (file_index >= 0)
            {
                stream.Close();
            }
            else if (isoStream != null)
            {
                isoStream.Close();
            }

            // Team 1 is added after the file is read, so it is added to any teams the file
            // supplied.
            enemy_manager.AddTeam(1, 2500, 1);
       
            // Links the managers to each other only after all elements are read, so the home and
            // weapon managers see the complete set of towers, enemies and objects.
            home_manager.SetEnemyManager(enemy_manager);
            home_manager.SetBkgObjManager(bkgobj_manager);

            weapon_manager.SetDefenceBases(home_manager.GetDefenceBases());
            weapon_manager.SetBackgroundObjects(bkgobj_manager.GetObjects());

            Effects.ParticleSpiralManager.LoadContent(SpriteSheetAdditive1);

            // Draw a panel according to the unlocked weapons
            List<BooleanImageGameButtonType> unloc_weapons = SettingsManager.GetUnlockedButtons();
            // Panel buttons come from the unlocked list in the settings, not from the level file.
            button_manager.AddButtons(unloc_weapons);
            
            // Initialize visibility list
            bkgobj_visibility = bkgobj_manager.InitVisibilityList();

            // ShortPathes1 is read right after ComputeLevelParams, which must run first.
            home_manager.ComputeLevelParams();

            weapon_manager.ShortPathes = home_manager.ShortPathes1;

            Tower.DifficultyLevel = SettingsManager.DifficultyLevel;
            Weapon.DifficultyLevel = SettingsManager.DifficultyLevel;

            SettingsManager.CurrentLevel = level;
            // Level 2 gives team 1 200 money and marks hint index 2 as completed, the same change
            // the tutorial makes at level 2, step 0.
            switch (level)
            {
                case 1:
                    break;
                case 2:
                    money_manager.AddTeamMoney(1, 200);
                    ((Hint)bkgobj_manager.objects[2]).CompletedAction = 1;
                    break;
                default:
                    break;
            }

            iterations++;

            // Energy-bar geometry is set last; Update's bar layout relies on it having run.
            UpdateEnergyBarParams();
        }

        private void UpdateEnergyBarParams()
        {
            // Energy bar parameters
            start_x_def = 0;
            // The bar spans the full screen width at the top edge and is 3 pixels high.
            ind_width = (int)ScreenSize.X;
            start_y_def = 0;
            bar_height = 3;
        }
    }

}
