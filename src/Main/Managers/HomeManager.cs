/*
 * Keeps every tower of a level in one list and runs everything that touches them: per-frame
 * updates and team health totals, drawing, touch and gamepad selection of source and target
 * towers, the player's special attacks, and the computer teams' attack, upgrade and rescue
 * decisions. Towers are built by Load or Add. ComputeLevelParams must then run once, after the
 * background objects are set, because it builds the distance and path matrices, neighbour lists,
 * hulls and per-tower arrays that later calls index by tower position. SetEnemyManager must
 * precede UpdateAllEnemies, since it creates the per-team timers. Shots go out through
 * WeaponManger.Add, specials through AttacksManager and payments through MoneyManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

using GameStateManagement;

using Main.Towers;
using Main.Attacks;
using Particles;
using Microsoft.Xna.Framework.Input;
using Main.BackgroundObjects;

namespace Main.Managers
{
    /// <summary>
    /// Two kinds of state live here. Level geometry (matrices, fence paths, hulls, neighbour lists)
    /// is built once by ComputeLevelParams. Interaction state (selector positions, mode flags,
    /// timers) is written by the input handlers and read by CheckHomeLives on the next frame.
    /// </summary>
    class HomeManager
    {
        /// <summary>
        /// A tower's position in this list is the index used by every matrix, parallel array and
        /// neighbour list. Load sets Tower.Index to that position; Add does not.
        /// </summary>
        public List<Tower> Towers;
        /// <summary>
        /// For each tower, the indices of towers joined to it by a straight segment that crosses no
        /// edge of any third tower's bounding box, as found by FindNeighbors.
        /// </summary>
        public List<List<int>> TowersNeighbors;
        /// <summary>
        /// Indexed by team number from 1 up; slot 0 stays null. Each entry concatenates the
        /// neighbour lists of that team's towers, so it may repeat indices and include the team's
        /// own towers.
        /// </summary>
        public List<int>[] TeamNeighbors;
        /// <summary>
        /// Distinct form of TeamNeighbors. UpdateEnemies4 walks it to find targets and skips
        /// entries that already belong to the attacking team.
        /// </summary>
        public List<int>[] UniqueTeamNeighbors;
        /// <summary>
        /// Positions that feed the two convex hulls. The player's towers bound the source selector,
        /// and all towers bound the target selector.
        /// </summary>
        public List<Microsoft.Xna.Framework.Vector2> MyTowersPos;
        public List<Microsoft.Xna.Framework.Vector2> AllTowersPos;

        /// <summary>
        /// Used only by Load, to stagger tower start delays.
        /// </summary>
        private Random generator = new Random();

        public int Count
        {
            get { return Towers.Count; }
        }

        public Rectangle GetFullScreen
        {
            get { return fullscreen; }
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0..Count-1.
        /// </summary>
        public Main.Towers.Tower GetBase(int indx)
        {
            if ((indx >= 0) & (indx < Count))
            {
                return Towers[indx];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns false for an out-of-range index. Removal shifts every later tower down one
        /// place, while the arrays and matrices built by ComputeLevelParams keep their old size and
        /// indexing.
        /// </summary>
        public bool DeleteBase(int indx)
        {
            if ((indx >= 0) & (indx < Count))
            {
                Towers.RemoveAt(indx);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Balloon counts are kept by the weapon manager; this method only forwards them.
        /// </summary>
        public int[] GetBalloonsCounter()
        {
            return weapon_manager.GetBalloonsCounter();
        }

        public void ZeroBalloonsCounter()
        {
            weapon_manager.ZeroBalloonsCounter();
        }


        int[] minim_health = new int[] { 3, 6, 8, 9, 10, 10, 11, 12, 13, 13, 14, 14, 15, 16, 16, 17, 17, 17, 18, 18, 19, 19, 19, 20, 20, 20, 21, 21, 21, 22, 22, 22, 23, 23, 23 };
        private MoneyManager money;
        private WeaponManger weapon_manager;
        private EnemyManager enemy_manager;
        private AttacksManager attacks_manager;
        private ButtonManager button_manager;
        private BackgroundObjectsManager bkgobj_manager;
        private ParticleManager particle_manager;
        private Vector2 current_screen_size;
        public TutorialInfo TutorialInfo;
        /// <summary>
        /// Straight centre-to-centre distances. ComputePathMatrix sets the entry to 0 for pairs
        /// whose line is cut by a fence, and a minimum cost of 0 makes UpdateEnemies send nothing
        /// from that tower.
        /// </summary>
        private float[,] DistanceMatrix;
        /// <summary>
        /// Travel length between towers: either the straight distance or the accumulated
        /// fence-detour length from ComputePathMatrix. UpdateEnemies4 divides it by shot speed to
        /// estimate arrival time.
        /// </summary>
        private float[,] RealDistanceMatrix;
        /// <summary>
        /// Adjacency matrix over Count tower nodes followed by two nodes per fence: Count+2k for
        /// the fence's start point and Count+2k+1 for its end point. float.MaxValue marks a missing
        /// edge.
        /// </summary>
        private float[,] PathMatrix;
        /// <summary>
        /// Scratch dictionary keyed by (from tower, to tower). ComputeDengerousPath fills a new one
        /// for each zone or object and hands it over, so this field holds only the last one built.
        /// </summary>
        private Dictionary<Point, float> ConstantDengerousPath;
        private float[,] ConstantDengerousPathLength;
        /// <summary>
        /// Node sequences from ComputePathMatrix, keyed by Vector2(from, to). Entries exist only
        /// for fence-blocked pairs.
        /// </summary>
        private Dictionary<Vector2, List<int>> ShortPathes;
        /// <summary>
        /// Waypoint list for every ordered pair of distinct towers, keyed by Vector2(from, to). It
        /// always has at least four points, because short paths are padded with repeated end
        /// points.
        /// </summary>
        public Dictionary<Vector2, List<Vector2>> ShortPathes1;
        /// <summary>
        /// The player's team. Several checks in this class use Utils.MyTeam instead of this field.
        /// </summary>
        private int MyTeam;
        private int EnemyTeam;
        /// <summary>
        /// Set true whenever a tower gets selected. HandleTowerTap uses it to decide between
        /// choosing a source and choosing a target.
        /// </summary>
        private bool IsSelected;
        /// <summary>
        /// Index of the tower whose upgrade buttons are open, or -1 when none are.
        /// </summary>
        public int IsUpgradeMenuShown;
        private bool IsAllSelected;
        /// <summary>
        /// Per-team milliseconds since the last attack plan (elapsed_time), upgrade pass and rescue
        /// pass, indexed by team number. SetEnemyManager creates these lists.
        /// </summary>
        private List<int> elapsed_time;
        private List<int> elapsed_upgrade_time;
        private List<int> elapsed_protect_time;
        /// <summary>
        /// Team of the last tower picked by a tap.
        /// </summary>
        private int Team;

        /// <summary>
        /// A [team, tower] table created in ComputeDistanceMatrix and shared with the weapon
        /// manager. Here a positive entry is read as that team having an attack on that tower.
        /// </summary>
        private int[,] attacked_list;
        /// <summary>
        /// Per-team sum of tower health plus the damage carried by that team's in-flight
        /// projectiles. CheckHomeLives zeroes and rebuilds it every frame.
        /// </summary>
        public float[] TowersTotalHealth = new float[Utils.MaxTeamNumberWithNeutral];
        /// <summary>
        /// The constructor fixes these at four slots.
        /// </summary>
        private int[] team_health_amount;
        private Rectangle[] team_health_pos;
        /// <summary>
        /// Count x Count per-direction extra cost for pairs whose line passes near a black hole or
        /// quasar. It is created on the first FillAffectedWays call, sized by the tower count at
        /// that time.
        /// </summary>
        private int[,] affected_ways1;
        /// <summary>
        /// One entry {from, to, object index, distance} per hit found by FillAffectedWays. Entries
        /// are appended on every call and never removed.
        /// </summary>
        List<float[]> affected_ways = new List<float[]>();
        /// <summary>
        /// Starts huge so that the first UpdateEnemies4 call runs FillAffectedWays. After that it
        /// holds the hit count of the last pass, and 0 stops further passes.
        /// </summary>
        int obstacles_number = 10000000;
        private Rectangle fullscreen;
        private float ScreenDiagonal;
        /// <summary>
        /// Hull of the player's towers, rebuilt after any capture, and hull of all towers.
        /// UpdatePointer keeps the source and target selectors inside them.
        /// </summary>
        private List<Vector2> ConvexHullPts;
        private List<Vector2> ConvexHullAllTowersPts;
        /// <summary>
        /// [0] counts the player's towers and [1] counts towers of teams numbered above MyTeam;
        /// both are rebuilt each CheckHomeLives. Lower-numbered teams, such as neutral 0, land in
        /// neither slot.
        /// </summary>
        public int[] TowersTeamCount = new int[2];
        /// <summary>
        /// Incremented each time a gamepad-launched all-towers or neutron special succeeds.
        /// </summary>
        public int UsedSuperAttacks;
        private Difficulty LevelDifficulty;
        /// <summary>
        /// Counts gamepad upgrade presses. Y is read with IsButtonDown, so every frame the button
        /// is held adds one.
        /// </summary>
        private int UpgradeCounter;
        private Vector2[] touched_edge;
        /// <summary>
        /// Wall-clock durations. TimeD is the last measured AI phase in UpdateAllEnemies; TimeD1 is
        /// the whole of the last UpdateEnemies4 call.
        /// </summary>
        public TimeSpan TimeD;
        public TimeSpan TimeD1;
        public List<TimeSpan> TimeDL1 = new List<TimeSpan>();
        public List<TimeSpan> TimeDL2 = new List<TimeSpan>();
        public List<TimeSpan> TimeDL3 = new List<TimeSpan>();
        public List<TimeSpan> TimeDL4 = new List<TimeSpan>();
        /// <summary>
        /// Time-slicing state for UpdateAllEnemies: milliseconds waited so far, the team to resume
        /// at, the per-phase budget in milliseconds, the waiting flag, and which phase to resume (0
        /// means run all three).
        /// </summary>
        int waite_timer = 0;
        int start_i = 2;
        int waite_timer_th = 5;
        int start_waite_timer = 0;
        int update_part = 0;
        /// <summary>
        /// Selects which AsteroidAvailability slot gates the ice option in UpdateEnemies4. It is
        /// set to 2 after an ice estimate and back to 1 after a virus estimate.
        /// </summary>
        int asteroid_cost_index = 1;
        /// <summary>
        /// Scratch per-tower and per-team arrays sized in ComputeLevelParams and reused by
        /// UpdateEnemies4. towers_under_attack holds the damage other teams have in flight toward
        /// each tower.
        /// </summary>
        float[] towers_under_attack;
        int[] teams_health;
        int[] teams_health_with_weapon;
        /// <summary>
        /// Marks towers that UpdateEnemies4 has sent in an attack. Entries are set to 1 and never
        /// cleared in this class.
        /// </summary>
        int[] towers_used_in_attack;
        /// <summary>
        /// Candidate lists rebuilt inside UpdateEnemies4. They are kept as fields but are only
        /// meaningful during that call.
        /// </summary>
        List<AttackTower> attack_list = new List<AttackTower>();
        List<AttackTower> attack_list_different_teams = new List<AttackTower>();
        List<AttackTower> attack_list_same_teams = new List<AttackTower>();
        /// <summary>
        /// Distance and time (time divided by 1000) of each attack launched by the last
        /// UpdateEnemies4 plan.
        /// </summary>
        List<float> distance_to_tower = new List<float>();
        List<float> time_to_tower = new List<float>();
        bool[] first_update_pas = new bool[Utils.MaxTeamNumberWithNeutral];
        /// <summary>
        /// Per-tower highlight animation: milliseconds since the last frame step, and the current
        /// frame from 0 to 9.
        /// </summary>
        int[] elapsed_selection_time;
        int[] selection_index;
        /// <summary>
        /// Parallel lists filled by SendWeapon: the i-th weapon came from the i-th tower.
        /// AttackWithAllWeapon1 relies on that pairing.
        /// </summary>
        List<Tower> resently_selected_towers;
        List<Weapon> resently_sent_weapon;
        Color touched_edge_color = Color.Green;
        Vector2 last_free_drag_pos = new Vector2(1e+06f);
        /// <summary>
        /// Index of the tower whose upgrade dial is being dragged, or -1.
        /// </summary>
        int weapon_update_tower_index = -1;
        /// <summary>
        /// True while a touch that began on one of the player's towers is driving the upgrade dial.
        /// </summary>
        public bool TouchInsideUpdateArea;
        private List<int>[] TowersNeedHelp;

        /// <summary>
        /// Variables used in tower selection and attack procedure
        /// </summary>
        int SelectCounter, AttackCounter;
        int completed_action = -1;
        bool show_attack = false;
        bool show_attack_old = false;

        /// <summary>
        /// HandleGamePad recomputes these flags on every call. selecting_source and
        /// selecting_target mean the stick is steering the source or target selector.
        /// select_all_towers means every player tower takes part in the attack.
        /// </summary>
        bool selecting_source = false;
        int target_tower = -1;
        bool selecting_target = false;
        int target_attack_tower = -1;
        bool select_all_towers = false;

        /// <summary>
        /// Upgrade-mode flags set from the shoulder buttons. The _old copies make the mode sound
        /// play only on the first frame of a press.
        /// </summary>
        bool show_upgrades = false;
        bool show_upgrades_old = false;
        bool show_all_upgrades = false;

        /// <summary>
        /// The source tower under the selector and the target tower, each -1 when none.
        /// target_attack_tower is set to -1 while the stick steers the target, which keeps A and Y
        /// from sending until the selector snaps to a tower again.
        /// </summary>
        int current_tower = -1;
        int current_attack_tower = -1;
        /// <summary>
        /// -1 when no touch attack is pending. Otherwise it counts milliseconds since a target tap,
        /// and CheckHomeLives sends at half health once it passes 300.
        /// </summary>
        int TapTimer = -1;
        int AttackIndex = -1;
        /// <summary>
        /// Screen positions of the two selectors; (-1,-1) before any placement.
        /// </summary>
        Vector2 selector_pos = new Vector2(-1f, -1f);
        Vector2 selector_pos_target = new Vector2(-1f, -1f);
        /// <summary>
        /// Half of the 150-pixel selection sprite. Subtracting it from a position draws the sprite
        /// centred on that position.
        /// </summary>
        Vector2 selector_size = new Vector2(75f, 75f);
        Vector2 selector_velocity = Vector2.Zero;

        Vector2 selector_attack_pos = new Vector2(-1f, -1f);
        Vector2 selector_attack_pos_target = new Vector2(-1f, -1f);
        Vector2 selector_attack_size = new Vector2(150f, 75f);
        Vector2 selector_attack_velocity = Vector2.Zero;


        /// <summary>
        /// Last stick reading after the dead-zone shift and the Y flip.
        /// </summary>
        Vector2 thumbstick_left_pos = Vector2.Zero;
        Vector2 dir_to_target_old = Vector2.Zero;
        Vector2 dir_to_attack_target_old = Vector2.Zero;
        /// <summary>
        /// Pixels per second added to selector velocity per unit of stick deflection. The
        /// constructor multiplies it by SettingsManager.StretchSpeed().
        /// </summary>
        float velocity_multiplier = 300f;
        /// <summary>
        /// Stick deflection shorter than this length is ignored.
        /// </summary>
        float thumbstick_th = 0.3f;

        /// <summary>
        /// Chord and segment end points collected by ComputeDengerousPath for every hit it finds.
        /// </summary>
        List<Vector2[]> Lines;

        /// <summary>
        /// Stores the shared managers and sizes the fixed arrays. The timer lists stay null until
        /// SetEnemyManager runs.
        /// </summary>
        public HomeManager(WeaponManger weapon_manager, EnemyManager enemy_manager, MoneyManager money,
            ParticleManager particle_manager, ButtonManager button_manager, int MyTeam)
        {
            this.money             = money;
            this.weapon_manager    = weapon_manager;
            this.enemy_manager     = enemy_manager;
            this.particle_manager  = particle_manager;
            this.button_manager    = button_manager;
            this.MyTeam            = MyTeam;
            attacks_manager        = new AttacksManager(particle_manager);
            // Only teams 1 and 2 are paired: MyTeam 1 makes EnemyTeam 2, and any other value makes
            // it 1.
            if (MyTeam == 1)
            {
                EnemyTeam = 2;
            }
            else
            {
                EnemyTeam = 1;
            }
            Towers = new List<Tower>();
            IsSelected = false;
            IsAllSelected = false;
            IsUpgradeMenuShown = -1;
            team_health_amount = new int[4];
            team_health_pos = new Rectangle[4];
            // Screen size is read once, here. Load rescales tower positions to it, and
            // CloseToScreenBorder measures against it.
            current_screen_size = SettingsManager.ScreenSize;

            fullscreen = new Rectangle(0, 0, (int)current_screen_size.X, (int)current_screen_size.Y);
            // Diagonal length of the screen in pixels; for example, 1280 x 720 gives about 1468.6.
            ScreenDiagonal = (float)Math.Sqrt(current_screen_size.X * current_screen_size.X + current_screen_size.Y * current_screen_size.Y);
            TowersNeedHelp = new List<int>[Utils.MaxTeamNumberWithNeutral];
            for (int i = 0; i < Utils.MaxTeamNumberWithNeutral; i++)
                TowersNeedHelp[i] = new List<int>();
            velocity_multiplier *= SettingsManager.StretchSpeed();
        }

        /// <summary>
        /// Creates one tower of the requested type at pos. A type that matches none of the four
        /// branches adds nothing. Unlike Load, this leaves Index and StartDelay unset.
        /// </summary>
        public void Add(TowerType house_type, WeaponType weapon_type, int level, int myteam, int health, Vector2 pos)
        {
            if (house_type == TowerType.Normal)
            {
                MainBase tmp = new MainBase(weapon_type, level, myteam, health);
                tmp.Initialise(pos);
                Towers.Add(tmp);
            }
            if (house_type == TowerType.FastShooter)
            {
                FastBase tmp = new FastBase(weapon_type, level, myteam, health);
                tmp.Initialise(pos);
                Towers.Add(tmp);
            }
            if (house_type == TowerType.MoneyMaker)
            {
                MoneyBase tmp = new MoneyBase(weapon_type, level, myteam, health);
                tmp.Initialise(pos);
                Towers.Add(tmp);
            }
            if (house_type == TowerType.Defender)
            {
                DefendBase tmp = new DefendBase(weapon_type, level, myteam, health);
                tmp.Initialise(pos);
                Towers.Add(tmp);
            }
        }

        /// <summary>
        /// Replaces the enemy manager and builds the three per-team timer lists. Slot 0 is left as
        /// InitElapsedTime made it.
        /// </summary>
        public void SetEnemyManager(EnemyManager enemy_manager)
        {
            this.enemy_manager = enemy_manager;
            this.elapsed_time = enemy_manager.InitElapsedTime();
            this.elapsed_upgrade_time = enemy_manager.InitElapsedTime();
            this.elapsed_protect_time = enemy_manager.InitElapsedTime();
            for (int i = 1; i < elapsed_time.Count; ++i)
            { 
                // Starting 500 ms short of the period makes the first attack plan come 500 ms in;
                // with a period of 4000 the timer starts at 3500. The upgrade timer starts at half
                // the period, so its first pass comes after 2000 ms. The rescue timer keeps its
                // initial value.
                this.elapsed_time[i] = enemy_manager.GetTime(i) - 500;
                this.elapsed_upgrade_time[i] = enemy_manager.GetTime(i) / 2;
            }
        }

        public void SetBkgObjManager(BackgroundObjectsManager bkgobj_manager)
        {
            this.bkgobj_manager = bkgobj_manager;
        }

        public void SetMoneyManager(MoneyManager money_manager)
        {
            this.money = money_manager;
        }

        /// <summary>
        /// Empties the list only; matrices and per-tower arrays keep their old size.
        /// </summary>
        public void Clear()
        {
            Towers.Clear();
        }

        public void UpdateIndividualHome(int i, GameTime game_time)
        {
            Towers[i].Update(game_time);
        }

        /// <summary>
        /// Tutorial set-up. Both selectors are first placed on the nearest towers, then pinned to
        /// fixed tower indices for levels 1 and 2, so those levels need at least three and four
        /// towers respectively.
        /// </summary>
        public void SetGamepadParams(int level)
        {
            SetGamepadPointer();
            if (level == 1)
            {
                current_attack_tower = 2;
                target_attack_tower = 2;
                selector_attack_pos = Towers[2].Position;
                SetLevelParams(level);
            }
            if (level == 2)
            {
                current_tower = 3;
                target_tower = 3;
                selector_pos = Towers[current_tower].Position;
                current_attack_tower = 0;
                target_attack_tower = 0;
                selector_attack_pos = Towers[current_attack_tower].Position;
                SetLevelParams(level);
            }
        }
        public void SetLevelParams(int level)
        {
            // Resets the attack and rescue timers for levels 1 and 2 to InitElapsedTime's values,
            // dropping the offsets SetEnemyManager applied. The upgrade timer keeps its state.
            if (level == 1)
            {
                this.elapsed_time = enemy_manager.InitElapsedTime();
                this.elapsed_protect_time = enemy_manager.InitElapsedTime();
            }
            if (level == 2)
            {
                this.elapsed_time = enemy_manager.InitElapsedTime();
                this.elapsed_protect_time = enemy_manager.InitElapsedTime();
            }
        }

        /// <summary>
        /// Moves a selector by velocity (already scaled by frame time) while keeping it inside the
        /// convex polygon ConvexHullPts. Callers treat an unchanged result as blocked and zero the
        /// velocity. A hull of fewer than two points pins the selector in place.
        /// </summary>
        private Vector2 UpdatePointer(List<Vector2> ConvexHullPts, Vector2 current_pos, Vector2 velocity)
        {
            if (ConvexHullPts.Count <= 1)
                return current_pos;
            int prev_ind = -1;
            int next_ind = -1;

            // Free move: the destination is still inside the hull.
            if (ConvexHull.IsPointInside(ConvexHullPts, current_pos + velocity))
            {
                current_pos += velocity;
            }
            else
            {
                int ind = -1;

                // Looks for a vertex exactly equal to the current position. Selectors sit on
                // vertices after snapping to a tower.
                for (int i = 0; i < ConvexHullPts.Count; ++i)
                {
                    if (ConvexHullPts[i] == current_pos)
                    {
                        ind = i;
                        if (i > 0)
                            prev_ind = i - 1;
                        else
                            prev_ind = ConvexHullPts.Count - 1;
                        if (i != ConvexHullPts.Count - 1)
                        {
                            next_ind = i + 1;
                            break;
                        }
                        else
                        {
                           next_ind = 0;
                           break;
                        }
                    }
                }
                if (ind > -1)
                {
                    // On a vertex, the selector slides along whichever adjacent edge points closer
                    // to the requested direction, at the requested speed. It moves only if that
                    // edge is within 90 degrees of the request; otherwise it stays put. Equal
                    // angles keep the raw velocity.
                    float max_ang = (float)Math.PI / 2f;
                    if (ConvexHullPts.Count > 2)
                    {
                        float prev_ang = MathUtils.AngleBetweenVectors(ConvexHullPts[prev_ind] - ConvexHullPts[ind], velocity);
                        float next_ang = MathUtils.AngleBetweenVectors(ConvexHullPts[next_ind] - ConvexHullPts[ind], velocity);

                        if (prev_ang < next_ang)
                        {
                            Vector2 prev_new_vel = ConvexHullPts[prev_ind] - ConvexHullPts[ind];
                            prev_new_vel = Vector2.Normalize(prev_new_vel) *Vector2.Distance(velocity, Vector2.Zero);
                            float angle_prev = MathUtils.AngleBetweenVectors(prev_new_vel, velocity);
                            if (angle_prev < max_ang)
                            {
                                current_pos += prev_new_vel;
                            }
                        }
                        else if (next_ang < prev_ang)
                        {
                            Vector2 next_new_vel = ConvexHullPts[next_ind] - ConvexHullPts[ind];
                            next_new_vel = Vector2.Normalize(next_new_vel) * Vector2.Distance(velocity, Vector2.Zero);
                            float angle_next = MathUtils.AngleBetweenVectors(next_new_vel, velocity);

                            if (angle_next < max_ang)
                            {
                                current_pos += next_new_vel;
                            }
                        }
                        else if (prev_ang == next_ang)
                        {
                            current_pos += velocity;
                        }
                    }
                    else
                    {
                        // A two-point hull is a single segment, so only the edge toward the other
                        // point is tried.
                        Vector2 prev_new_vel = ConvexHullPts[prev_ind] - ConvexHullPts[ind];
                        prev_new_vel = Vector2.Normalize(prev_new_vel) * Vector2.Distance(velocity, Vector2.Zero);
                        float angle_prev = MathUtils.AngleBetweenVectors(prev_new_vel, velocity);
                        if (angle_prev < max_ang)
                        {
                            current_pos += prev_new_vel;
                        }
                    }
                }
                else
                {
                    // Not on a vertex: find a hull edge (prev_ind1, i) that the step crosses,
                    // starting with the edge that closes the polygon.
                    touched_edge = null;
                    
                    int prev_ind1 = ConvexHullPts.Count - 1;
                    for (int i = 0; i < ConvexHullPts.Count; i++)
                    {
                        bool res = MathUtils.IsIntersect(ConvexHullPts[i], ConvexHullPts[prev_ind1], current_pos, current_pos + velocity);
                        if (res)
                        {
                            float a = ConvexHullPts[i].X;
                            float b = ConvexHullPts[i].Y;
                            float c = ConvexHullPts[prev_ind1].X;
                            float d = ConvexHullPts[prev_ind1].Y;

                            float m = current_pos.X;
                            float n = current_pos.Y;

                            // Projects the current position onto the edge's line. For the edge
                            // (0,0)-(10,0) and position (5,3), lambda = (0*5 - 10*3) / 100 = -0.3.
                            // That gives x4 = 5 and y4 = 3 - 3 = 0, the foot of the perpendicular.
                            float lambda = ((d - b) * (m - a) - (c - a) * (n - b)) / ((d - b) * (d - b) + (c - a) * (c - a));

                            float x4 = m - lambda * (d - b);
                            float y4 = n + lambda * (c - a);

                            current_pos.X = x4;
                            current_pos.Y = y4;

                        }
                        // Once the selector lies on this edge, it slides along it at half speed in
                        // the edge direction closer to the requested one. If the slide would leave
                        // the segment, it snaps to the nearer end instead. touched_edge and its
                        // colour record which case ran.
                        bool fake_res = MathUtils.IsOnLineSegment(ConvexHullPts[i], ConvexHullPts[prev_ind1], current_pos);
                        if (fake_res)
                        {
                            touched_edge = new Vector2[3];
                            touched_edge[0] = ConvexHullPts[i];
                            touched_edge[1] = ConvexHullPts[prev_ind1];
                            touched_edge[2] = current_pos + velocity;
                            touched_edge_color = Color.Green;

                            float prev_ang = MathUtils.AngleBetweenVectors(ConvexHullPts[prev_ind1] - ConvexHullPts[i], velocity);
                            float next_ang = MathUtils.AngleBetweenVectors(ConvexHullPts[i] - ConvexHullPts[prev_ind1], velocity);
                            Vector2 new_vel = Vector2.Zero;
                            if (prev_ang < next_ang)
                            {
                                new_vel = ConvexHullPts[prev_ind1] - ConvexHullPts[i];
                            }
                            else if (next_ang < prev_ang)
                            {
                                new_vel = ConvexHullPts[i] - ConvexHullPts[prev_ind1];
                            }
                            new_vel = Vector2.Normalize(new_vel) * Vector2.Distance(velocity, Vector2.Zero) / 2f;
                            if (MathUtils.IsOnLineSegment(ConvexHullPts[i], ConvexHullPts[prev_ind1], current_pos + new_vel))
                            {
                                current_pos += new_vel;
                                touched_edge_color = Color.Red;
                            }
                            else
                            {
                                if (Vector2.Distance(current_pos, ConvexHullPts[i]) < Vector2.Distance(current_pos, ConvexHullPts[prev_ind1]))
                                {
                                    current_pos = ConvexHullPts[i];
                                    touched_edge_color = Color.Orange;
                                }
                                else
                                {
                                    current_pos = ConvexHullPts[prev_ind1];
                                    touched_edge_color = Color.Violet;
                                }
                            }
                            // Only the first edge the selector lies on is handled.
                            break;
                        }
                        prev_ind1 = i;
                    }
                }
            }
            return current_pos;
        }

        /// <summary>
        /// Snaps the source selector to the nearest tower of Utils.MyTeam, then the target selector
        /// to the nearest other tower measured from the source's new spot. Each candidate is stored
        /// as Vector2(distance, index), so one sort by X yields the index. OrderBy is stable, so on
        /// equal distance the lower index wins.
        /// </summary>
        public void SetGamepadPointer()
        {
            List<Vector2> dists = new List<Vector2>();
            for (int j = 0; j < Count; j++)
                if (Towers[j].Team == Utils.MyTeam)
                    dists.Add(new Vector2(Vector2.Distance(selector_pos, Towers[j].Position), j));
            if (dists.Count > 0)
            {
                dists = dists.OrderBy(x => x.X).ToList();
                target_tower = (int)dists[0].Y;
                selector_pos = Towers[target_tower].Position;
                current_tower = target_tower;
                selector_velocity = Vector2.Zero;
            }

            // Without a player tower, the target selector is left where it was.
            if (current_tower > -1)
            {
                dists = new List<Vector2>();
                for (int j = 0; j < Count; j++)
                    if (j != current_tower)
                        dists.Add(new Vector2(Vector2.Distance(selector_pos, Towers[j].Position), j));
                if (dists.Count > 0)
                {
                    dists = dists.OrderBy(x => x.X).ToList();
                    target_attack_tower = (int)dists[0].Y;
                    selector_attack_pos = Towers[target_attack_tower].Position;
                    current_attack_tower = target_attack_tower;
                    selector_attack_velocity = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// Per-frame update: fires a pending touch attack, advances the highlight animation,
        /// rebuilds team totals, updates every tower, moves or snaps both selectors, advances
        /// tutorial steps and applies particle waves. It always returns 0. ComputeLevelParams must
        /// have run first, so the per-tower arrays and hulls exist.
        /// </summary>
        public int CheckHomeLives(GameTime game_time)
        {
            // A target tap that sees no other action for 300 ms becomes a half-health send from
            // all selected towers. SendWeapon resets TapTimer to -1.
            if (TapTimer != -1)
            {
                TapTimer += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                if (TapTimer > 300)
                {
                    SendWeapon(AttackIndex, 0);
                    IsSelected = false;
                    IsAllSelected = false;
                }
            }
            Array.Clear(TowersTotalHealth, 0, TowersTotalHealth.Length);
            Array.Clear(TowersTeamCount, 0, TowersTeamCount.Length);

            // Highlight frames step every 50 ms through 0..9 and then wrap. In all-towers mode
            // every player tower animates.
            if (select_all_towers | show_all_upgrades)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (select_all_towers | show_all_upgrades)
                    {
                        elapsed_selection_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                        if (Towers[i].Team == MyTeam && elapsed_selection_time[i] > 50)
                        {
                            elapsed_selection_time[i] = 0;
                            selection_index[i]++;
                            if (selection_index[i] > 9)
                                selection_index[i] = 0;
                        }
                    }
                }
                // On top of the loop's increment, the current tower gets seven more frame-lengths
                // (eight in all), so its highlight steps on almost every frame.
                elapsed_selection_time[current_tower] += (int)game_time.ElapsedGameTime.TotalMilliseconds*7;
            }
            else
            {
                // In single mode, only the current tower animates.
                if (current_tower >-1)
                {
                    elapsed_selection_time[current_tower] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    if (elapsed_selection_time[current_tower] > 50)
                    {
                        elapsed_selection_time[current_tower] = 0;
                        selection_index[current_tower]++;
                        if (selection_index[current_tower] > 9)
                            selection_index[current_tower] = 0;
                    }
                }
            }
            // Team health is indexed by team number, neutral 0 included.
            for (int i = 0; i < Count; i++)
            {
                TowersTotalHealth[Towers[i].Team] += Towers[i].Health;
                if (Towers[i].Team == MyTeam)
                    TowersTeamCount[0]++;
                else if (Towers[i].Team > MyTeam)
                    TowersTeamCount[1]++;
                Towers[i].Update(game_time);
            }

            // Damage carried by a team's projectiles still in the Normal state counts toward its
            // total, so health in flight still counts for that team.
            for (int i = 0; i < weapon_manager.Count; i++)
            {
                if (weapon_manager.Projectiles[i].State == WeaponStates.Normal)
                    TowersTotalHealth[weapon_manager.Projectiles[i].Team] += weapon_manager.Projectiles[i].Damage;
            }

            // While the stick steers the source, the selector glides inside the player's hull.
            // When steering stops, it snaps to the nearest player tower; if there is none,
            // current_tower becomes -1.
            if (selecting_source)
            {
                Vector2 result_pos = UpdatePointer(ConvexHullPts, selector_pos, selector_velocity * (float)game_time.ElapsedGameTime.TotalSeconds);
                if (result_pos != selector_pos)
                    selector_pos = result_pos;
                else
                    selector_velocity = Vector2.Zero;

                // Drag: velocity is scaled by 1 - 0.5*dt each frame. At 60 frames a second that is
                // about 0.9917 per frame, so half the speed is lost after roughly 1.4 seconds.
                float breaking = 0.5f;
                selector_velocity *= 1f - breaking * (float)game_time.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                List<Vector2> dists = new List<Vector2>();
                for (int i = 0; i < Count; i++)
                    if (Towers[i].Team == Utils.MyTeam)
                        dists.Add(new Vector2(Vector2.Distance(selector_pos, Towers[i].Position), i));
                if (dists.Count > 0)
                {
                    dists = dists.OrderBy(x => x.X).ToList();
                    target_tower = (int)dists[0].Y;
                    selector_pos = Towers[target_tower].Position;
                    current_tower = target_tower;
                    selector_velocity = Vector2.Zero;
                }
                else
                    current_tower = -1;
            }
            // The target selector glides inside the hull of all towers and is clamped to the
            // screen. When not steered, it snaps to the nearest tower other than the source; in
            // all-towers mode the source itself can also be chosen. The snap reads dists[0], so at
            // least one candidate tower must exist.
            if (selecting_target)
            {
                Vector2 result_pos = UpdatePointer(ConvexHullAllTowersPts, selector_attack_pos, selector_attack_velocity * (float)game_time.ElapsedGameTime.TotalSeconds);
                if (result_pos != selector_attack_pos)
                    selector_attack_pos = result_pos;
                else
                    selector_attack_velocity = Vector2.Zero;

                if (selector_attack_pos.X < 0)
                    selector_attack_pos.X = 0;
                if (selector_attack_pos.Y < 0)
                    selector_attack_pos.Y = 0;
                if (selector_attack_pos.X > fullscreen.Width)
                    selector_attack_pos.X = fullscreen.Width;
                if (selector_attack_pos.Y > fullscreen.Height)
                    selector_attack_pos.Y = fullscreen.Height;
                
                float breaking = 0.5f;
                selector_attack_velocity *= 1f - breaking * (float)game_time.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                List<Vector2> dists = new List<Vector2>();
                for (int i = 0; i < Count; i++)
                        if (current_tower != i)
                            dists.Add(new Vector2(Vector2.Distance(selector_attack_pos, Towers[i].Position), i));
                        else
                        {
                            if (select_all_towers)
                                dists.Add(new Vector2(Vector2.Distance(selector_attack_pos, Towers[i].Position), i));
                        }
                dists = dists.OrderBy(x => x.X).ToList();
                target_attack_tower = (int)dists[0].Y;
                selector_attack_pos = Towers[target_attack_tower].Position;
                current_attack_tower = target_attack_tower;
                selector_attack_velocity = Vector2.Zero;
            }

            // Tutorial levels 1 and 2 advance when the target lands on a given tower index.
            // Background object 3 must be a Hint on those levels for the cast to succeed.
            if (TutorialInfo != null)
            {
                if (TutorialInfo.Level == 1 && TutorialInfo.CurrentAction == 1 && current_attack_tower == 1)
                { 
                    TutorialInfo.CurrentAction = 2;
                    ((Hint)bkgobj_manager.objects[3]).CompletedAction = 1;
                }
                if (TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 3 && current_attack_tower == 2)
                {
                    ((Hint)bkgobj_manager.objects[3]).CompletedAction = 1;
                    TutorialInfo.CurrentAction = 4;
                }
            }
            // Tower-affecting particle waves grow from the screen centre. A tower whose centre
            // lies within 15 px of the wave radius is set to zero health, exploded, and dropped
            // from the wave's list so it is hit only once. With radius 200, a tower 210 px out is
            // hit, since |210 - 200| = 10. Looping backward keeps removals from skipping entries.
            for (int i = 0; i < particle_manager.ParticleWaves.Count; i++)
            { 
                if (particle_manager.ParticleWaves[i].AffectTowers)
                {
                    for (int j = particle_manager.ParticleWaves[i].Towers.Count - 1; j > -1; j--)
                    {
                        if (Math.Abs(Vector2.Distance(particle_manager.ParticleWaves[i].Towers[j].Center, SettingsManager.ScreenSize / 2f) - particle_manager.ParticleWaves[i].radius) <= 15)
                        {
                            particle_manager.ParticleWaves[i].Towers[j].Health = 0;
                            particle_manager.AddExplosion1(particle_manager.ParticleWaves[i].Towers[j].Position, particle_manager.ParticleWaves[i].Color);
                            particle_manager.ParticleWaves[i].Towers.Remove(particle_manager.ParticleWaves[i].Towers[j]);
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs the three AI phases for every computer team from 2 to MaxTeamNumber, spreading the
        /// work over frames. Each phase is timed by wall clock. If one takes longer than
        /// waite_timer_th (5 ms), the method records the team and the next phase, returns, and
        /// waits 400 ms of game time before resuming there. update_part 0 means all phases run.
        /// </summary>
        public void UpdateAllEnemies(GameTime game_time)
        {
            DateTime start;
            DateTime end;
            // The attacks manager is updated on every call, even while the AI is waiting.
            attacks_manager.Update(game_time);
            int start_index = 2;
            // While waiting, frames return here. When the 400 ms elapse, the loop starts at the
            // saved team instead of team 2.
            if (start_waite_timer > 0)
            {
                waite_timer += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                if (waite_timer > 400)
                {
                    waite_timer = 0;
                    start_waite_timer = 0;
                    start_index = start_i;
                }
                else
                    return;
            }

            for (int i = start_index; i < Utils.MaxTeamNumber + 1; i++)
            {
                // Resuming with update_part 3 starts the saved team over from its first phase.
                // Example: if UpgradeEnemies4 for team 3 takes 8 ms, start_i becomes 3 and
                // update_part 2. After the wait, team 3 resumes at ProtectYourTowers and later
                // teams run in full.
                if (update_part == 3 || update_part == 0)
                {
                    start = System.DateTime.Now;
                    UpdateEnemies4(game_time, i);
                    end = System.DateTime.Now;
                    TimeD = end.Subtract(start);
                    if (TimeD.TotalMilliseconds > waite_timer_th)
                    {
                        start_i = i;
                        update_part = 1;
                        start_waite_timer = 1;
                        return;
                    }
                    else
                    {
                        update_part = 0;
                    }
                }
                if (update_part == 1 || update_part == 0)
                {
                    start = System.DateTime.Now;
                    UpgradeEnemies4(game_time, i);
                    end = System.DateTime.Now;
                    TimeD = end.Subtract(start);
                    if (TimeD.TotalMilliseconds > waite_timer_th)
                    {
                        start_i = i;
                        update_part = 2;
                        start_waite_timer = 1;
                        return;
                    }
                    else
                    {
                        update_part = 0;
                    }
                }
                if (update_part == 2 || update_part == 0)
                {
                    start = System.DateTime.Now;
                    ProtectYourTowers(game_time, i);
                    end = System.DateTime.Now;
                    TimeD = end.Subtract(start);
                    if (TimeD.TotalMilliseconds > waite_timer_th)
                    {
                        start_i = i;
                        update_part = 3;
                        start_waite_timer = 1;
                        return;
                    }
                    else
                    {
                        update_part = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Upgrades every non-infected tower of the given team on each call, with no cost or timing
        /// check here.
        /// </summary>
        public void UpgradeEnemies(int EnemyTeam)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Team == EnemyTeam)
                    if (!Towers[i].IsInfected)
                    {
                        Towers[i].Upgrade();
                    }
            }
        }

        /// <summary>
        /// For each unordered tower pair, tests every black hole or quasar (read through the
        /// BlackHole cast) against the infinite line through the two towers. A hit sets the pair's
        /// per-direction cost to round(15 / shot speed) and counts toward obstacles_number. The
        /// first call fills every pair; later calls only revisit pairs with a nonzero cost.
        /// </summary>
        private void FillAffectedWays()
        {
            bool need_fill = false;
            if (affected_ways1 is null)
            {
                affected_ways1 = new int[Count, Count];
                need_fill = true; 
            }
            obstacles_number = 0;
            
            for (int i = 0; i < Count; i++)
            {
                for (int j = i + 1; j < Count; j++)
                {
                    if (need_fill || affected_ways1[i, j] != 0)
                    { 
                        for (int k = 0; k < bkgobj_manager.Count; k++) {
                            Vector2 fence_pos = new Vector2();
                            Vector2 tmp_pos1 = Towers[i].Position;
                            Vector2 tmp_pos2 = Towers[j].Position;
                            BackgroundObject bkgobj = bkgobj_manager.GetObject(k);
                            if (bkgobj.BkgObjType == BackgroundObjectType.BlackHole | bkgobj.BkgObjType == BackgroundObjectType.Quasar)
                            {
                                fence_pos = ((BlackHole)bkgobj).Position;
                                // Point-to-line distance: |cross product| / segment length. Towers
                                // at (0,0) and (100,0) with the object at (50,30) give |100*(0-30)
                                // - (0-50)*0| / 100 = 30.
                                float distance = (float)(Math.Abs((tmp_pos2.X - tmp_pos1.X) * (tmp_pos1.Y - fence_pos.Y) - (tmp_pos1.X - fence_pos.X) * (tmp_pos2.Y - tmp_pos1.Y))
                                            / Math.Sqrt((tmp_pos2.X - tmp_pos1.X) * (tmp_pos2.X - tmp_pos1.X) + (tmp_pos2.Y - tmp_pos1.Y) * (tmp_pos2.Y - tmp_pos1.Y)));
                                if (distance < ((BlackHole)bkgobj).DamageDistnace)
                                {
                                    affected_ways.Add(new float[4] { i, j, k, distance });
                                    float speed = Weapon.GetWeaponSpeed(Towers[i], Towers[j], Towers[i].Health);
                                    float speed_back = Weapon.GetWeaponSpeed(Towers[j], Towers[i], Towers[j].Health);
                                    affected_ways1[i, j] = (int)Math.Round(15f / speed);
                                    affected_ways1[j, i] = (int)Math.Round(15f / speed_back);

                                    obstacles_number++;
                                }
                            }
                        }
                        // A Defender target adds its level to the one-way cost, on every pass that
                        // revisits the pair.
                        if (Towers[j].Type == TowerType.Defender)
                            affected_ways1[i, j] += Towers[j].Level;
                    }
                }
            }
        }

        /// <summary>
        /// Rescue pass, run at most every 4000 ms per team and skipped while the team's enemy
        /// period is negative. It predicts each own tower's health against incoming enemy shots and
        /// sends help from other own towers to those predicted to fall.
        /// </summary>
        public void ProtectYourTowers(GameTime game_time, int CurrentTeam)
        {
            elapsed_protect_time[CurrentTeam] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_protect_time[CurrentTeam] < 4000 || enemy_manager.GetTime(CurrentTeam) < 0)
                return;
            else
                elapsed_protect_time[CurrentTeam] = 0;

            // These locals shadow the teams_health fields. EnemiesHealth sums other teams' tower
            // health, neutral excluded.
            List<int> team_towers = new List<int>();
            int teams_health = 0;
            int[] EnemiesHealth = new int[Utils.MaxTeamNumberWithNeutral];
            int[] teams_health_with_weapon = new int[Utils.MaxTeamNumberWithNeutral];

            // Two records per own tower. attack_list_teams scores the danger to the tower;
            // attack_list_enemies holds the same towers, scored by what they could give.
            List<AttackTower> attack_list_teams = new List<AttackTower>();
            List<AttackTower> attack_list_enemies = new List<AttackTower>();

            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Team == CurrentTeam)
                {
                    team_towers.Add(i);
                    teams_health += Towers[i].Health;
                    
                    AttackTower attack_tower = new AttackTower(i, Towers[i].Level, -1f, -1, -1, Towers[i].Health, -1);
                    attack_list_teams.Add(attack_tower);
                    attack_tower = new AttackTower(i, Towers[i].Level, -1f, -1, -1, Towers[i].Health, -1);
                    attack_list_enemies.Add(attack_tower);
                }
                else if (Towers[i].Team > 0)
                    EnemiesHealth[Towers[i].Team] += Towers[i].Health;
            }

            float[] weapon_total_health = weapon_manager.WeaponTotalHealth;

            for (int i = 1; i < Utils.MaxTeamNumberWithNeutral; i++)
            {
                if (i != CurrentTeam)
                    teams_health_with_weapon[i] = EnemiesHealth[i] + (int)weapon_total_health[i];
            }

            float[] AttackedByEnemiesTowersHealth = new float[Count];
            float[] AttackedByEnemiesTowersHealth1 = Enumerable.Repeat(float.MaxValue, Count).ToArray();
            float[] AttackedTowersDefHealth = new float[Count];
            float[] UnderAttackTowersHealth = new float[Count];
            List<TimeDamage>[] towers_time_attack = new List<TimeDamage>[Count];
            // Own shots add to the destination's UnderAttackTowersHealth. Every other team's shots
            // add to AttackedByEnemiesTowersHealth and are listed with their remaining time; the
            // earliest arrival per tower is kept in AttackedByEnemiesTowersHealth1.
            for (int i = 0; i < weapon_manager.Count; i++)
            {
                Weapon weapon = weapon_manager.GetWeapon(i);

                if (weapon.Team == CurrentTeam)
                    UnderAttackTowersHealth[weapon.DestinationTower.Index] += weapon.Damage;
                else
                {
                    AttackedByEnemiesTowersHealth[weapon.DestinationTower.Index] += weapon.Damage;
                    if (towers_time_attack[weapon.DestinationTower.Index] is null)
                        towers_time_attack[weapon.DestinationTower.Index] = new List<TimeDamage>();

                    towers_time_attack[weapon.DestinationTower.Index].Add(new TimeDamage { Time = weapon.TimeLeft(), Damage = weapon.Damage });
                    AttackedByEnemiesTowersHealth1[weapon.DestinationTower.Index] = Math.Min(AttackedByEnemiesTowersHealth1[weapon.DestinationTower.Index], weapon.TimeLeft());
                }
            }
            // Replays incoming shots in arrival order. Between arrivals it adds regeneration
            // (elapsed time / WeaponPerSecond, capped at Level*20 minus current Health, never
            // below 0), then subtracts the damage. The first arrival that drives health below 0 is
            // stored. Example: health 10, level 1, WeaponPerSecond 1000, shots of 8 at 2000 and 6
            // at 3000 give 10+2-8 = 4, then 4+1-6 = -1, so 3000 is stored.
            for (int i = 0; i < Count; i++)
            {
                float current_health = Towers[i].Health;

                if (towers_time_attack[i] != null)
                {
                    List<TimeDamage> tail = towers_time_attack[i].OrderBy(x => x.Time).ToList();
                    float prev_time = 0;
                    for (int ii = 0; ii < tail.Count; ii++)
                    {
                        float added_health_by_regeneration = Math.Min((tail[ii].Time - prev_time) / Towers[i].WeaponPerSecond, Math.Max(0, Towers[i].Level * 20 - Towers[i].Health));
                        current_health = current_health + added_health_by_regeneration;
                        current_health -= tail[ii].Damage;
                        if (current_health < 0)
                        {
                            AttackedTowersDefHealth[i] = tail[ii].Time;
                            break;
                        }
                        prev_time = tail[ii].Time;
                    }
                }
                // Towers with no incoming enemy shots get 0 instead of MaxValue.
                if (AttackedByEnemiesTowersHealth1[i] == float.MaxValue)
                    AttackedByEnemiesTowersHealth1[i] = 0;
            }
            
            // Danger score = health + own shots heading to the tower + regeneration until the
            // first enemy arrival - all incoming enemy damage. Giving capacity is the same sum
            // without the enemy damage. A negative danger score means the tower is expected to
            // fall.
            for (int i = 0; i < attack_list_teams.Count; i++)
            {
                int team_tower = attack_list_teams[i].start_ind;
                float added_health_by_regeneration = Math.Min(AttackedByEnemiesTowersHealth1[team_tower] / Towers[team_tower].WeaponPerSecond, Math.Max(0, Towers[team_tower].Level * 20 - Towers[team_tower].Health));
                attack_list_teams[i].time = (int)AttackedTowersDefHealth[team_tower];
                attack_list_teams[i].score = attack_list_teams[i].start_health + UnderAttackTowersHealth[team_tower] + added_health_by_regeneration - AttackedByEnemiesTowersHealth[team_tower];
                attack_list_enemies[i].score = attack_list_teams[i].start_health + UnderAttackTowersHealth[team_tower] + added_health_by_regeneration;
            }

            // Sorted by end_ind descending, then by score ascending, so among equal keys the most
            // threatened tower is handled first.
            List<AttackTower> sorted_list = attack_list_teams.OrderByDescending(x => x.end_ind).ThenBy(x => x.score).ToList();
            
            for (int i = 0; i < sorted_list.Count; i++)
            {
                int to_tower = sorted_list[i].start_ind;

                // The deficit is -score. Donors are tried in five passes of growing cost. Every
                // pass skips the threatened tower itself and requires ComputeHealthFine of 0 or
                // less for the route.
                if (sorted_list[i].score < 0)
                {
                    // list_same_teams runs weakest donor first; list_different_teams runs
                    // strongest first.
                    List<AttackTower> list_different_teams = attack_list_enemies.OrderByDescending(x => x.start_health).ToList();
                    List<AttackTower> list_same_teams = attack_list_enemies.OrderBy(x => x.start_health).ToList();
                    List<AttackTower> attack_group = new List<AttackTower>();
                    float expecting_sent_health = 0;

                    // Pass 1 takes the first weak-first donor that can give half its health while
                    // still covering the enemy damage aimed at itself, and whose half alone covers
                    // the deficit.
                    for (int j = 0; j < list_same_teams.Count; j++)
                    {
                        int from_tower = list_same_teams[j].start_ind;
                        if (to_tower == from_tower)
                            continue;
                        if (list_same_teams[j].score - list_same_teams[j].start_health / 2 >= AttackedByEnemiesTowersHealth[from_tower])
                        {
                            if (list_same_teams[j].start_health / 2 >= - sorted_list[i].score)
                            {
                                if (ComputeHealthFine(from_tower, to_tower, Towers[from_tower].Health, CurrentTeam) <= 0)
                                {
                                    AttackTower attack_tower = new AttackTower(from_tower, to_tower, -1f, -1, -1, Towers[from_tower].Health, 1);
                                    attack_group.Add(attack_tower);
                                    expecting_sent_health += Towers[from_tower].Health / 2f;
                                    break;
                                }
                            }
                        }
                    }
                    // Pass 2 is the same, but the donor's full health must cover both its own
                    // enemy damage and the deficit. The send flag and the credit stay at half.
                    if (expecting_sent_health < -sorted_list[i].score)
                    {
                        for (int j = 0; j < list_same_teams.Count; j++)
                        {
                            int from_tower = list_same_teams[j].start_ind;
                            if (to_tower == from_tower)
                                continue;
                            if (list_same_teams[j].score - list_same_teams[j].start_health >= AttackedByEnemiesTowersHealth[from_tower])
                            {
                                if (list_same_teams[j].start_health >= - sorted_list[i].score)
                                {
                                    if (ComputeHealthFine(from_tower, to_tower, Towers[from_tower].Health, CurrentTeam) <= 0)
                                    {
                                        AttackTower attack_tower = new AttackTower(from_tower, to_tower, -1f, -1, -1, Towers[from_tower].Health, 1);
                                        attack_group.Add(attack_tower);
                                        expecting_sent_health += Towers[from_tower].Health / 2f;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Pass 3 takes strongest-first donors that can spare half, accumulating
                    // half-health credit until it exceeds the deficit.
                    if (expecting_sent_health < -sorted_list[i].score)
                    {
                        for (int j = 0; j < list_different_teams.Count; j++)
                        {
                            int from_tower = list_different_teams[j].start_ind;
                            if (to_tower == from_tower)
                                continue;
                            if (list_different_teams[j].score - list_different_teams[j].start_health / 2 >= AttackedByEnemiesTowersHealth[from_tower])
                            {
                                if (ComputeHealthFine(from_tower, to_tower, Towers[from_tower].Health, CurrentTeam) <= 0)
                                {
                                    AttackTower attack_tower = new AttackTower(from_tower, to_tower, -1f, -1, -1, Towers[from_tower].Health, 1);
                                    attack_group.Add(attack_tower);
                                    expecting_sent_health += Towers[from_tower].Health / 2f;
                                    if (expecting_sent_health > -sorted_list[i].score)
                                        break;
                                }
                            }
                        }
                    }
                    // Pass 4 takes donors that can spare three quarters, each credited only a
                    // quarter of its health.
                    if (expecting_sent_health < -sorted_list[i].score)
                    {
                        
                        for (int j = 0; j < list_different_teams.Count; j++)
                        {
                            int from_tower = list_different_teams[j].start_ind;
                            if (to_tower == from_tower)
                                continue; 
                            if (list_different_teams[j].score - list_different_teams[j].start_health * 0.75 >= AttackedByEnemiesTowersHealth[from_tower])
                            {
                                if (ComputeHealthFine(from_tower, to_tower, Towers[from_tower].Health, CurrentTeam) <= 0) 
                                {
                                    AttackTower attack_tower = new AttackTower(from_tower, to_tower, -1f, -1, -1, Towers[from_tower].Health, 1);
                                    attack_group.Add(attack_tower);
                                    expecting_sent_health += Towers[from_tower].Health * 0.25f;
                                    if (expecting_sent_health > -sorted_list[i].score)
                                        break;
                                }
                            }
                        }
                    }
                    // Pass 5 takes donors that can spare everything. Flag 0 makes AttackCastle
                    // send full health, though the credit is still a quarter.
                    if (expecting_sent_health < -sorted_list[i].score)
                    {
                        for (int j = 0; j < list_different_teams.Count; j++)
                        {
                            int from_tower = list_different_teams[j].start_ind;
                            if (to_tower == from_tower)
                                continue;
                            if (list_different_teams[j].score - list_different_teams[j].start_health >= AttackedByEnemiesTowersHealth[from_tower])
                            {
                                if(ComputeHealthFine(from_tower, to_tower, Towers[from_tower].Health, CurrentTeam) <= 0)
                                {
                                    AttackTower attack_tower = new AttackTower(from_tower, to_tower, -1f, -1, -1, Towers[from_tower].Health, 0);
                                    attack_group.Add(attack_tower);
                                    expecting_sent_health += Towers[from_tower].Health * 0.25f;
                                    if (expecting_sent_health > -sorted_list[i].score)
                                        break;
                                }
                            }
                        }
                    }
                    // Help goes out only if the credit strictly exceeds the deficit; otherwise
                    // nothing is sent. Example: a deficit of 6 and a pass-1 donor with 14 health
                    // give credit 7, which exceeds 6, so half is sent. Each member's end_health is
                    // passed as AttackCastle's half-or-full flag.
                    if (expecting_sent_health > -sorted_list[i].score)
                    {
                        if (attack_group.Count > 0)
                        {
                            for (int j = 0; j < attack_group.Count; j++)
                            {
                                AttackCastle(attack_group[j].start_ind, to_tower, attack_group[j].end_health);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Estimates the health lost by a shot of Health sent from tower1 to tower2. Each Defender
        /// not on CurrentTeam (neutral included) adds its floored loss, doubled; black holes and
        /// quasars add their floored losses. A quasar ray hit (RayCollision returning 1) adds 1000;
        /// otherwise death stars add their losses. Callers treat 0 or less as a free route.
        /// Example: two defenders at 1.7 each add 2 + 2, and a black hole at 2.4 adds 2, for a
        /// total of 6.
        /// </summary>
        public float ComputeHealthFine(int tower1_index, int tower2_index, int Health, int CurrentTeam)
        {
            float speed_multiplier = Weapon.EstimateSpeedMoveMultiplier(Health, Towers[tower1_index]);
            float health_loss_by_def = 0;
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Type == TowerType.Defender && Towers[i].Team != CurrentTeam)
                {
                    health_loss_by_def += (float)Math.Floor(((DefendBase)Towers[i]).HealthLosses(tower1_index, tower2_index, speed_multiplier)) * 2;
                }
            }
            for (int i = 0; i < bkgobj_manager.Count; i++)
            {
                if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.BlackHole || bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.Quasar)
                {
                    BlackHole bkgobj = (BlackHole)bkgobj_manager.objects[i];
                    health_loss_by_def += (float)Math.Floor(bkgobj.HealthLosses(Towers[tower1_index], Towers[tower2_index], speed_multiplier));
                }
            }
            float result = 0;
            for (int i = 0; i < bkgobj_manager.Count; i++)
            {
                if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.Quasar)
                {
                    Quasar bkgobj = (Quasar)bkgobj_manager.objects[i];
                    result = bkgobj.RayCollision(Towers[tower1_index], Towers[tower2_index], speed_multiplier);
                    if (result == 1)
                        break;
                }
            }

            // Death stars are only counted when no quasar blocks; a block already makes the route
            // unusable through the +1000.
            if (result == 0)
            {
                for (int i = 0; i < bkgobj_manager.Count; i++)
                {
                    if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.DeathStar)
                    {
                        DeathStar bkgobj = (DeathStar)bkgobj_manager.objects[i];
                        result = bkgobj.HealthLosses(Towers[tower1_index], Towers[tower2_index], speed_multiplier);
                        health_loss_by_def += result;
                    }
                }
            }
            else
            {
                health_loss_by_def += 1000;
            }
                    
            return health_loss_by_def;
        }

        /// <summary>
        /// Upgrade pass, run once per enemy period for the team; a period of -1 disables it. It
        /// collects the team's towers that are not capturing, ordered by tower type value, sums the
        /// damage other teams have in flight toward each, and lets UpdateTeamTowers decide the
        /// upgrades.
        /// </summary>
        public void UpgradeEnemies4(GameTime game_time, int CurrentTeam)
        {
            elapsed_upgrade_time[CurrentTeam] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_upgrade_time[CurrentTeam] < enemy_manager.GetTime(CurrentTeam) || enemy_manager.GetTime(CurrentTeam) == -1)
                return;
            elapsed_upgrade_time[CurrentTeam] = 0;

            List<Vector2> team_towers = new List<Vector2>();
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Team == CurrentTeam && !Towers[i].CapturingTower)
                {
                    // Vector2(tower index, type) lets one OrderBy on Y sort by type; the index is
                    // read back from X.
                    team_towers.Add(new Vector2(i, (int)Towers[i].Type));
                }
            }
            team_towers = team_towers.OrderBy(x => x.Y).ToList();

            float[] towers_under_attack = new float[Count];
            for (int i = 0; i < weapon_manager.Count; i++)
            {
                Weapon weapon = weapon_manager.GetWeapon(i);

                if (weapon.Team != CurrentTeam)
                    towers_under_attack[weapon.DestinationTower.Index] += weapon.Damage;
            }

            UpdateTeamTowers(team_towers, towers_under_attack, CurrentTeam);

        }

        /// <summary>
        /// Attack planner for one computer team, run once per enemy period. For each reachable
        /// target it estimates, per own tower, the arrival time and the health needed to take the
        /// target with or without an asteroid. It gathers the nearest usable towers into an attack
        /// group, then ranks the groups and launches those that can win, adding asteroid support
        /// and refilling towers left weak.
        /// </summary>
        public void UpdateEnemies4(GameTime game_time, int CurrentTeam)
        {
            elapsed_time[CurrentTeam] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            // The timer is reset only after health totals are gathered, further down where it is
            // set to 0.
            if (elapsed_time[CurrentTeam] < enemy_manager.GetTime(CurrentTeam) || enemy_manager.GetTime(CurrentTeam) == -1)
                return;

            DateTime start = System.DateTime.Now;

            //Get under attack towers health
            Array.Clear(towers_under_attack, 0, towers_under_attack.Length);
            for (int i = 0; i < weapon_manager.Count; i++)
            {
                Weapon weapon = weapon_manager.GetWeapon(i);

                if (weapon.Team != CurrentTeam)
                    towers_under_attack[weapon.DestinationTower.Index] += weapon.Damage;
            }

            // Towers busy capturing still count toward the team's health but cannot be picked as
            // attackers.
            List<Vector2> team_towers = new List<Vector2>();
            int team_towers_health = 0;
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Team == CurrentTeam)
                {
                    if (!Towers[i].CapturingTower)
                        team_towers.Add(new Vector2(i, (int)Towers[i].Type));
                    team_towers_health += Towers[i].Health;
                }
                else if (Towers[i].Team > 0)
                {
                    teams_health[Towers[i].Team] += Towers[i].Health;
                }
            }

            team_towers = team_towers.OrderBy(x => x.Y).ToList();

            float[] weapon_total_health = weapon_manager.WeaponTotalHealth;

            for (int i = 1; i < Utils.MaxTeamNumberWithNeutral; i++)
            {
                if (i != CurrentTeam)
                    teams_health_with_weapon[i] = teams_health[i] + (int)weapon_total_health[i];
            }

            elapsed_time[CurrentTeam] = 0;
            // A team with no tower health left plans nothing; TimeD1 still records the time spent.
            if (team_towers_health == 0)
            {
                DateTime end = System.DateTime.Now;
                TimeD1 = end.Subtract(start);
                return;
            }
            
            // Refreshes the near-black-hole pair costs while the last pass found any.
            if (obstacles_number > 0)
                FillAffectedWays();



            attack_list = new List<AttackTower>();
            attack_list_different_teams = new List<AttackTower>();
            attack_list_same_teams = new List<AttackTower>();
            List<TowerToAttack> result_attack_assignment = new List<TowerToAttack>();
            List<List<AttackTower>> attack_group = new List<List<AttackTower>>();

            int res_assignment_counter = 0;
            distance_to_tower = new List<float>();
            time_to_tower = new List<float>();
            // Candidate targets are neighbours of the team's towers that belong to another team
            // (neutral included) and on which this team has no attack recorded in attacked_list.
            foreach (int index in UniqueTeamNeighbors[CurrentTeam])
            {
                if (Towers[index].Team != CurrentTeam && attacked_list[CurrentTeam, index] <= 0)
                {
                    float WeaponPerSec = Towers[index].WeaponPerSecond;

                    // Availability of fire, ice and virus asteroids for this team, as 0/1 slots.
                    // It is recomputed per target because it reads live money and cooldowns.
                    int[] asteroids_prices = AsteroidAvailability(CurrentTeam);
                    attack_list = new List<AttackTower>();
                    for (int i = 0; i < team_towers.Count; i++)
                    {
                        float speed_multiplier = Weapon.EstimateSpeedMoveMultiplier(Towers[(int)team_towers[i].X].Health, Towers[(int)team_towers[i].X]); 
                        // Arrival-time estimate. Path length inside gravity fields (twice
                        // GravityField.IsWeaponInside's value) is covered at half speed, and 1500
                        // is added to every estimate. Example: length 600 with 100 in fields at
                        // speed 0.5 gives 500/0.5 + 1500 + 100/0.25 = 2900.
                        float real_dist = 0;
                        for (int k = 0;k < bkgobj_manager.Count;k++)
                        { 
                            if (bkgobj_manager.objects[k].BkgObjType == BackgroundObjectType.GravityField)
                            {
                                GravityField grav_object = (GravityField)bkgobj_manager.objects[k];
                                real_dist += grav_object.IsWeaponInside(Towers[index], Towers[(int)team_towers[i].X]) * 2;
                            }
                        }
                        float time = (RealDistanceMatrix[index, (int)team_towers[i].X] - real_dist) / speed_multiplier + 1500;
                        time += real_dist / (speed_multiplier / 2);
                        // Neutral targets do not regenerate in these estimates.
                        float team_tower = 1;
                        if (Towers[index].Team == 0)
                            team_tower = 0;
                        // Route loss is estimated for half the attacker's health, the amount a
                        // normal send carries.
                        float health_fine = 0;
                        health_fine = ComputeHealthFine((int)team_towers[i].X, index, Towers[(int)team_towers[i].X].Health / 2, CurrentTeam);
                        
                        // Health the target is expected to have on arrival, per option: [0] plain
                        // attack, [1] after a fire asteroid, [2] after ice, [3] after virus; -1
                        // marks an unavailable option. Regeneration is travel time / WeaponPerSec,
                        // plus a margin of Level + 1 (Level alone for fire). Example for [0]:
                        // health 12, time 2900, WeaponPerSec 1000, level 2 gives 12 + 2.9 + 3 =
                        // 17.9.
                        float[] expected_tower_health = new float[] { -1, -1, -1, -1 };
                        expected_tower_health[0] = Towers[index].Health + team_tower * time / WeaponPerSec + Towers[index].Level + 1;
                        if (asteroids_prices[0] > 0)
                            expected_tower_health[1] = Math.Max(Towers[index].Health - FireAsteroid.Damage, 0) + team_tower * time / WeaponPerSec + Towers[index].Level;
                        if (asteroids_prices[asteroid_cost_index] > 0 && Towers[index].Team != 0)
                        {
                            // Ice stops regeneration for IceAsteroid.Timer, so only the time
                            // beyond it counts. Neutral targets never get this option.
                            expected_tower_health[2] = Math.Max(Towers[index].Health - IceAsteroid.Damage, 0) + team_tower * Math.Max(time - IceAsteroid.Timer, 0f) / WeaponPerSec + Towers[index].Level + 1;
                            asteroid_cost_index = 2;
                        }
                        if (asteroids_prices[2] > 0)
                        {
                            // Virus subtracts the regeneration of VirusAsteroid.Timer and counts
                            // regeneration only after it.
                            expected_tower_health[3] = Math.Max(Towers[index].Health - VirusAsteroid.Damage, 0) - team_tower * (VirusAsteroid.Timer / WeaponPerSec) + team_tower * Math.Max(time - VirusAsteroid.Timer, 0f) / WeaponPerSec + Towers[index].Level + 1;
                            asteroid_cost_index = 1;
                        }
                        AttackTower attack_tower_tmp = new AttackTower((int)team_towers[i].X, index, 
                            0, CurrentTeam, Towers[index].Team, 
                            Towers[(int)team_towers[i].X].Health, Towers[index].Health, 
                            RealDistanceMatrix[index, (int)team_towers[i].X], (int)time, expected_tower_health, health_fine);


                        attack_list.Add(attack_tower_tmp);
                    }

                    attack_list_same_teams = new List<AttackTower>();
                    // Attackers are considered nearest first.
                    List<AttackTower> attack_list_count = attack_list.OrderBy(x => x.distance).ToList();
                    float current_attack_health = 0;
                    int attack_list_index = 0;
                    bool sufficient_allies = false;
                    for (int i = 0; i < attack_list_count.Count; i++)
                    {
                        // A tower must keep at least Level x 2 health to attack (x3 for money
                        // makers, x4 for defenders); for example, a level-3 defender needs 12.
                        float max_health_relation = 2;
                        if (Towers[attack_list_count[i].start_ind].Type == TowerType.MoneyMaker)
                            max_health_relation = 3;
                        else if(Towers[attack_list_count[i].start_ind].Type == TowerType.Defender)
                            max_health_relation = 4;
                        if (Towers[attack_list_count[i].start_ind].Health < Towers[attack_list_count[i].start_ind].Level * max_health_relation)
                            continue;
                        // Routes losing more than 3 health are refused unless the target is a
                        // Defender.
                        if (attack_list_count[i].health_fine > 3f && Towers[attack_list_count[i].end_ind].Type != TowerType.Defender)
                            continue;
                        // Net health this tower would deliver: half its start health minus the
                        // route loss.
                        int health_from_tower = attack_list_count[i].start_health / 2;
                        float health_fine = attack_list_count[i].health_fine;
                        float sent_health_by_cur_tower = health_from_tower - health_fine;

                        // A quasar ray hit (1) on the route rules this attacker out.
                        float torus_switch = 0;
                        float speed_multiplier_in_torus = Weapon.EstimateSpeedMoveMultiplier(health_from_tower, Towers[attack_list_count[i].start_ind]);
                        for (int k = 0; k < bkgobj_manager.Count; k++)
                        {
                            if (bkgobj_manager.objects[k].BkgObjType == BackgroundObjectType.Quasar)
                            {
                                Quasar bkgobj = (Quasar)bkgobj_manager.objects[k];
                                torus_switch = bkgobj.RayCollision(Towers[attack_list_count[i].start_ind], Towers[attack_list_count[i].end_ind], speed_multiplier_in_torus);
                                torus_switch = bkgobj.RayCollision(Towers[attack_list_count[i].start_ind], Towers[attack_list_count[i].end_ind], speed_multiplier_in_torus);
                                if (torus_switch == 1)
                                    break;
                            }
                        }

                        if (torus_switch != 1)
                            ComputerAsteroidAttack(index, EnemyTeam, false);

                        // An attacker is accepted when its net delivery is positive, the incoming
                        // enemy damage is below half its health, and its half beats 1.3 x the
                        // route loss. That last test is waived for Defender targets or a tower at
                        // full health. Attackers are added until their total delivery exceeds the
                        // plain-attack estimate [0].
                        if (sent_health_by_cur_tower > 0 && torus_switch != 1)
                            if (towers_under_attack[attack_list_count[i].start_ind] < attack_list_count[i].start_health / 2)
                                if (health_from_tower > 1.3 * health_fine || Towers[attack_list_count[i].end_ind].Type == TowerType.Defender || Towers[attack_list_count[i].start_ind].Health >= Towers[attack_list_count[i].start_ind].MaxHealth)
                                {
                                    attack_list_count[i].score = 1;
                                    attack_list_same_teams.Add(attack_list_count[i]);
                                    current_attack_health += sent_health_by_cur_tower;
                                    if (current_attack_health > attack_list_count[i].expecting_health[0])
                                    {
                                        sufficient_allies = true;
                                        break;
                                    }
                                    attack_list_index++;
                                }
                    }
                    // The second pass repeats the same filter on the same list and keeps appending
                    // to attack_list_same_teams. A tower accepted in the first pass is skipped
                    // here.
                    if (!sufficient_allies)
                    {
                        sufficient_allies = false;

                        for (int i = 0; i < attack_list_count.Count; i++)
                        {
                            if (attack_list_same_teams.Contains(attack_list_count[i]))
                                continue;
                            float max_health_relation = 2;
                            if (Towers[attack_list_count[i].start_ind].Type == TowerType.MoneyMaker)
                                max_health_relation = 3;
                            else if (Towers[attack_list_count[i].start_ind].Type == TowerType.Defender)
                                max_health_relation = 4;
                            if (Towers[attack_list_count[i].start_ind].Health < Towers[attack_list_count[i].start_ind].Level * max_health_relation)
                                continue;
                            if (attack_list_count[i].health_fine > 3f && Towers[attack_list_count[i].end_ind].Type != TowerType.Defender)
                                continue;
                            int health_from_tower = attack_list_count[i].start_health / 2;
                            float health_fine = attack_list_count[i].health_fine;
                            float sent_health_by_cur_tower = health_from_tower - health_fine;

                            float torus_switch = 0;
                            float speed_multiplier_in_torus = Weapon.EstimateSpeedMoveMultiplier(health_from_tower, Towers[attack_list_count[i].start_ind]);
                            for (int k = 0; k < bkgobj_manager.Count; k++)
                            {
                                if (bkgobj_manager.objects[k].BkgObjType == BackgroundObjectType.Quasar)
                                {
                                    Quasar bkgobj = (Quasar)bkgobj_manager.objects[k];
                                    torus_switch = bkgobj.RayCollision(Towers[attack_list_count[i].start_ind], Towers[attack_list_count[i].end_ind], speed_multiplier_in_torus);
                                    torus_switch = bkgobj.RayCollision(Towers[attack_list_count[i].start_ind], Towers[attack_list_count[i].end_ind], speed_multiplier_in_torus);
                                    if (torus_switch == 1)
                                        break;
                                }
                            }
                            if (torus_switch != 1 && sent_health_by_cur_tower > 0)
                                if (attack_list_count[i].start_health / 2 > towers_under_attack[attack_list_count[i].start_ind])
                                    if (health_from_tower > 1.3 * health_fine  || Towers[attack_list_count[i].end_ind].Type == TowerType.Defender || Towers[attack_list_count[i].start_ind].Health >= Towers[attack_list_count[i].start_ind].MaxHealth)
                                    {
                                        attack_list_count[i].score = 1;
                                        attack_list_same_teams.Add(attack_list_count[i]);
                                        current_attack_health += sent_health_by_cur_tower;
                                        if (current_attack_health > attack_list_count[i].expecting_health[0])
                                        {
                                            sufficient_allies = true;
                                            break;
                                        }
                                        attack_list_index++;
                                    }
                        }
                    }
                    // A non-empty group becomes one TowerToAttack even when it fell short; the
                    // launch loop below checks sufficiency again.
                    if (attack_list_same_teams.Count != 0)
                    {
                        attack_group.Add(attack_list_same_teams);
                        float score = 0;
                        float efficientcy_score = 0;
                        int max_distance_set = -1;
                        // The member with the greatest distance supplies the group's distance,
                        // time and expected health.
                        for (int i = 0; i < attack_list_same_teams.Count; i++)
                        {
                            if (attack_list_same_teams[i].distance > efficientcy_score)
                            {
                                efficientcy_score = attack_list_same_teams[i].distance;
                                max_distance_set = i;
                            }
                            // The score favours groups of upgradeable attackers, adding for each:
                            // health - upgrade price + 45000 / next weapon rate. Example: health
                            // 30, price 20 and next rate 1500 give 10 + 30 = 40.
                            if (Towers[attack_list_same_teams[i].start_ind].PossibleLevelUpdate)
                                score += Towers[attack_list_same_teams[i].start_ind].Health - Towers[attack_list_same_teams[i].start_ind].UpgradePrice +
                                    45000f / Towers[attack_list_same_teams[i].start_ind].NextWeaponPerSecond(); 
                        }
                        // multy = team health - expected target health + (60000 - arrival time) /
                        // target WeaponPerSecond.
                        float multy = team_towers_health - attack_list_same_teams[max_distance_set].expecting_health[0]
                           + (60000 - attack_list_same_teams[max_distance_set].time) / Towers[index].WeaponPerSecond;
                        result_attack_assignment.Add(new TowerToAttack(index, res_assignment_counter,
                            multy, score, attack_list_same_teams[max_distance_set].distance, attack_list_same_teams[max_distance_set].time, attack_list_same_teams[max_distance_set].expecting_health));
                        res_assignment_counter++;
                    }
                }
            }
            
            if (result_attack_assignment.Count == 0)
            {
                DateTime end = System.DateTime.Now;
                TimeD1 = end.Subtract(start);
                return;
            }

            // Groups are tried in descending TowerToAttack score.
            var result_attack_assignment1 = result_attack_assignment.OrderByDescending(x => x.score).ToList();
            int set_index1 = 0;

            Dictionary<int, int> asteroids_launched = new Dictionary<int, int>();

            for (int i = 0; i < result_attack_assignment1.Count; i++)
            {
                // Recounts what the group delivers: full health minus route loss for members
                // flagged 0, and half minus route loss for members flagged 1. An ice or virus
                // option that is available and already beaten stops the count and marks that
                // asteroid.
                int health_how_much_to_send = 0;
                int[] free_towers = new int[attack_group[result_attack_assignment1[i].attack_group_index].Count];
                bool[] asteroid_usage = new bool[3];

                int[] asteroids_prices = AsteroidAvailability(CurrentTeam);
                for (int j = 0; j < attack_group[result_attack_assignment1[i].attack_group_index].Count; j++)
                {
                    free_towers[j] = 1;
                    if ((int)attack_group[result_attack_assignment1[i].attack_group_index][j].score == 0)
                    {
                        health_how_much_to_send += Towers[attack_group[result_attack_assignment1[i].attack_group_index][j].start_ind].Health - (int)attack_group[result_attack_assignment1[i].attack_group_index][j].health_fine;
                    }
                    else
                    {
                        health_how_much_to_send += Towers[attack_group[result_attack_assignment1[i].attack_group_index][j].start_ind].Health / 2 - (int)attack_group[result_attack_assignment1[i].attack_group_index][j].health_fine;
                    }

                    // A -1 estimate or an unavailable asteroid (slot 0) makes the product
                    // non-positive, so the option is skipped.
                    if (result_attack_assignment1[i].expecting_health[2] * asteroids_prices[1] > 0 && health_how_much_to_send > result_attack_assignment1[i].expecting_health[2])
                    {
                        asteroid_usage[1] = true;
                        break;
                    }
                    if (result_attack_assignment1[i].expecting_health[3] * asteroids_prices[2] > 0 && health_how_much_to_send > result_attack_assignment1[i].expecting_health[3])
                    {
                        asteroid_usage[2] = true;
                        break;
                    }
                }

                // Launches when the plain estimate is beaten or an asteroid will help; every
                // member sends and is marked as used.
                if (health_how_much_to_send > result_attack_assignment1[i].expecting_health[0] | asteroid_usage[1] | asteroid_usage[2])
                {

                    int from_tower = 0;
                    int to_tower = 0;
                    int regular_attack = 0;
                    int[] towers_used = new int[Count];
                    for (int j = 0; j < attack_group[result_attack_assignment1[i].attack_group_index].Count; j++)
                    {
                        if (free_towers[j] == 1)
                        {
                            from_tower = attack_group[result_attack_assignment1[i].attack_group_index][j].start_ind;
                            to_tower = attack_group[result_attack_assignment1[i].attack_group_index][j].end_ind;
                            regular_attack = (int)attack_group[result_attack_assignment1[i].attack_group_index][j].score;
                            AttackCastle(from_tower, to_tower, regular_attack);
                            towers_used_in_attack[from_tower] = 1;
                            towers_used[from_tower] = 1;
                        }
                    }
                    // Each target appears only once among the groups, because UniqueTeamNeighbors
                    // is distinct, so the dictionary Add does not collide.
                    if (asteroid_usage[1])
                    {
                        ComputerIceAsteroidAttack(result_attack_assignment1[i].tower_index, CurrentTeam, true);
                        asteroids_launched.Add(result_attack_assignment1[i].tower_index, 1);
                    }
                    else if (asteroid_usage[2])
                    {
                        ComputerVirusAsteroidAttack(result_attack_assignment1[i].tower_index, CurrentTeam, true);
                        asteroids_launched.Add(result_attack_assignment1[i].tower_index, 2);
                    } 
                    
                    // Members left at or below Level x 6 health get a half-health refill. The
                    // donor is the strongest team tower outside this group that is not under heavy
                    // attack, keeps more than Level x 4, and has a route with exactly zero loss.
                    for (int j = 0; j < attack_group[result_attack_assignment1[i].attack_group_index].Count; j++)
                    {
                        
                        from_tower = attack_group[result_attack_assignment1[i].attack_group_index][j].start_ind;
                        to_tower = attack_group[result_attack_assignment1[i].attack_group_index][j].end_ind;
                        if (Towers[from_tower].Health <= Towers[from_tower].Level * 6)
                        {

                            List<AttackTower> possible_next_victims = new List<AttackTower>();
                            for (int k = 0; k < team_towers.Count; k++)
                            {
                                if (attack_group[result_attack_assignment1[i].attack_group_index][j].start_ind != (int)team_towers[k].X 
                                    && Towers[(int)team_towers[k].X].Health / 2 > towers_under_attack[Towers[(int)team_towers[k].X].Index]
                                    && Towers[(int)team_towers[k].X].Health > Towers[(int)team_towers[k].X].Level * 4  && towers_used[(int)team_towers[k].X] == 0)
                                {                                
                                    AttackTower temp_attack_tower = new AttackTower((int)team_towers[k].X, -1, -1f, -1, -1, Towers[(int)team_towers[k].X].Health, -1);
                                    possible_next_victims.Add(temp_attack_tower);
                                }
                            }
                            
                            if (possible_next_victims.Count > 0)
                            {
                                possible_next_victims = possible_next_victims.OrderByDescending(x => x.start_health).ToList();
                                float health_fine2 = ComputeHealthFine(possible_next_victims[0].start_ind, from_tower, Towers[possible_next_victims[0].start_ind].Health / 2, CurrentTeam);
                                if (health_fine2 == 0)
                                {
                                    AttackCastle(possible_next_victims[0].start_ind, from_tower, 1);
                                }


                            }
                        }
                    }
                    // A fire asteroid tops up an attack whose margin over the plain estimate is
                    // below 3, unless another asteroid already targets that tower in this call.
                    if (result_attack_assignment1[i].expecting_health[1] * asteroids_prices[0] > 0 && health_how_much_to_send - result_attack_assignment1[i].expecting_health[0] < 3)
                    {
                        if (!asteroids_launched.ContainsKey(result_attack_assignment1[i].tower_index))
                            ComputerAsteroidAttack(result_attack_assignment1[i].tower_index, CurrentTeam, true);
                    }
                    distance_to_tower.Add(result_attack_assignment1[i].distance);
                    time_to_tower.Add(result_attack_assignment1[i].time / 1000);
                    set_index1++;
                }
                else
                {
                    // Plan caps are checked only when a group fails. At difficulty 0 the loop
                    // stops at such a failure once exactly five attacks have been launched; at
                    // other levels, once exactly seven have.
                    if ((int)SettingsManager.DifficultyLevel == 0)
                    {
                        if (set_index1 != 5)
                            continue;
                        else
                            break;
                    }
                    if (set_index1 == 7)
                        break;
                }
            }
            DateTime end1 = System.DateTime.Now;
            TimeD1 = end1.Subtract(start);
        }

        /// <summary>
        /// Upgrades a tower when it can level up, its health exceeds 1.2 x the price, what remains
        /// after paying still beats the incoming damage, and no other team has a positive
        /// attacked_list entry for it. Example: health 30, price 20 and incoming 5 pass both tests
        /// (30 &gt; 24 and 10 &gt; 5), so the tower upgrades if unattacked.
        /// </summary>
        private void UpdateTeamTowers(List<Vector2> team_towers, float[] towers_under_attack, int CurrentTeam)
        {
            for (int i = 0; i < team_towers.Count; i++)
            {
                if (Towers[(int)team_towers[i].X].PossibleLevelUpdate
                        && Towers[(int)team_towers[i].X].Health > Towers[(int)team_towers[i].X].UpgradePrice * 1.2
                        && Towers[(int)team_towers[i].X].Health - Towers[(int)team_towers[i].X].UpgradePrice > towers_under_attack[(int)team_towers[i].X])
                {
                    bool under_attack = false;
                    for (int j = 1; j < Utils.MaxTeamNumberWithNeutral; j++)
                    {
                        if (j != CurrentTeam && attacked_list[j, (int)team_towers[i].X] > 0)
                        {
                            under_attack = true;
                            break;
                        }
                    }
                    if(!under_attack)
                        Towers[(int)team_towers[i].X].Upgrade();
                }
            }
        }

        /// <summary>
        /// Sends half of tower i's health when that half (integer division) already matches tower
        /// j's health; otherwise sends everything. Adding 0.01 before Math.Round keeps x.5 from
        /// rounding to even: health 9 gives 4.51, so 5 is sent instead of 4. Nothing is sent from
        /// an empty tower.
        /// </summary>
        public void AttackCastle(int i, int j)
        {
            int health_to_send;
            if (Towers[i].Health / 2 >= Towers[j].Health)
            {
                health_to_send = (int)Math.Round(Towers[i].Health / 2d + 0.01);
            }
            else
                health_to_send = Towers[i].Health;
            if (health_to_send != 0) 
                weapon_manager.Add(Towers[i], Towers[j], health_to_send);
        }

        /// <summary>
        /// Same send, but the caller chooses half or full: 1 sends half, and any other value sends
        /// everything.
        /// </summary>
        public void AttackCastle(int i, int j, int attack_with_half_health)
        {
            int health_to_send;
            if (attack_with_half_health == 1)
            {
                health_to_send = (int)Math.Round(Towers[i].Health / 2d + 0.01);
            }
            else
                health_to_send = Towers[i].Health;
            if (health_to_send != 0)
                weapon_manager.Add(Towers[i], Towers[j], health_to_send);
        }

        /// <summary>
        /// Simple planner. Once per enemy period (a period of 0 disables it), each of the team's
        /// towers picks its cheapest destination and sends part of its health. Unlike AttackCastle,
        /// it subtracts the sent health from the tower itself before handing it to the weapon
        /// manager.
        /// </summary>
        public void UpdateEnemies(GameTime game_time, int team)
        {
            if (enemy_manager.GetTime(team) == 0)
                return;
            int CurrentTeam = team;
            elapsed_time[team] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_time[team] > enemy_manager.GetTime(team))
            {
                elapsed_time[team] = 0;
                double[] a = new double[Count];

                int team_health = 0;
                for (int i = 0; i < Count; ++i)
                    if (Towers[i].Team == CurrentTeam)
                    {
                        team_health += Towers[i].Health;
                    }
                if (team_health == 0)
                    return;

                for (int i = 0; i < Count; ++i)
                {
                    if (Towers[i].Team == CurrentTeam)
                    {
                        // Cost of each destination. Allies cost distance x their health, which
                        // favours nearby weak allies. Other teams, neutral included, cost distance
                        // x 1.1, and the tower itself stays at MaxValue. Example: an ally 100 away
                        // with 5 health costs 500, while an enemy 300 away costs 330, so the enemy
                        // is picked.
                        for (int j = 0; j < Count; ++j)
                        {
                            a[j] = double.MaxValue;
                            if ((Towers[j].Team == CurrentTeam) & (i != j))
                            {
                                a[j] = DistanceMatrix[i, j] * Towers[j].Health;
                            }
                            if (Towers[j].Team != CurrentTeam)
                            {
                                a[j] = DistanceMatrix[i, j] * 1.1;
                            }
                        }

                        double min = double.MaxValue;
                        int min_index = -1;
                        for (int j = 0; j < a.Length; ++j)
                            if (a[j] < min)
                            {
                                min = a[j];
                                min_index = j;
                            }

                        // A best cost of 0 sends nothing from this tower. That happens with an
                        // empty ally or a fence-blocked pair whose DistanceMatrix entry is 0.
                        if ((min_index >=0) & (min > 0))
                        {
                           
                            // Amount: half if half covers the target, everything if the whole
                            // covers it, half if the tower holds at least Level x 10, and
                            // otherwise nothing.
                            int res = 0;
                            if (Towers[i].Health / 2 >= Towers[min_index].Health)
                            {
                                res = (int)Math.Round(Towers[i].Health / 2d + 0.01);
                            }
                            else if (Towers[i].Health >= Towers[min_index].Health)
                            {
                                res = Towers[i].Health;
                            }
                            else if (Towers[i].Health >= Towers[i].Level * 10)
                            {
                                res = (int)Math.Round(Towers[i].Health / 2d + 0.01);
                            }

                            if (res != 0)
                            {
                                Towers[i].Health -= res;
                                weapon_manager.Add(Towers[i], Towers[min_index], res);
                            }
                        }
                    }
                }
            }
        }

        public void ShowUpgrades(bool value)
        {
            for (int i = 0; i < Count; ++i)
                Towers[i].ShowUpgradeOptions = value;
        }

        public void ShowUpgradeButtons(bool value)
        {
            for (int i = 0; i < Count; ++i)
                Towers[i].ShowUpgradeButtons = value;
        }

        public void ShowUpgradeButtons(bool value, int tower_index)
        {

                Towers[tower_index].ShowUpgradeButtons = value;
        }

        /// <summary>
        /// Clears the press flags and WasSelected on every tower. IsSelected is raised if any tower
        /// is still selected, but it is never lowered here.
        /// </summary>
        public void ReleaseUpgradeButtons()
        {
            for (int i = 0; i < Count; ++i)
            {
                Towers[i].UpgradeTowerIsPressed = false;
                Towers[i].UpgradeNormalIsPressed = false;
                Towers[i].UpgradeVirusIsPressed = false;
                Towers[i].UpgradeFreezeIsPressed = false;
                Towers[i].ReleaseInitialTouch();
                Towers[i].WasSelected = false;
                if (Towers[i].IsSelected == true)
                    IsSelected = true;
            }
        }


        /// <summary>
        /// Draws the selection highlight from a 10-frame strip of 150 px cells, picking the cell by
        /// selection_index from the upgrade or plain sprite. Offsetting by selector_size centres
        /// the cell. All-towers mode draws it on every player tower; otherwise it is drawn at the
        /// selector, which may sit between towers while gliding.
        /// </summary>
        public void DrawAdditive1(SpriteBatch spriteBatch)
        {
            if (current_tower > -1)
            {
                Rectangle bas_blank;
                if (show_upgrades)
                    bas_blank = Tower.SpriteSheetAdditive1.SourceRectangle("SelectionUpgrade");
                else
                    bas_blank = Tower.SpriteSheetAdditive1.SourceRectangle("SelectionBlack");
                Rectangle tmp;
                if (select_all_towers | show_all_upgrades)
                {
                    for (int i = 0; i < Count; ++i)
                    {
                        if (Towers[i].Team == Utils.MyTeam)
                        {
                            tmp = bas_blank;
                            tmp.X = tmp.X + selection_index[i] * 150;
                            tmp.Width = 150;
                            tmp.Height = 150;
                            spriteBatch.Draw(Tower.SpriteSheetAdditive1.Texture, Towers[i].Position - selector_size, tmp, Color.White);
                        }
                    }
                }
                else
                {
                    tmp = bas_blank;
                    tmp.X = tmp.X + selection_index[current_tower] * 150;
                    tmp.Width = 150;
                    tmp.Height = 150;
                    spriteBatch.Draw(Tower.SpriteSheetAdditive1.Texture, selector_pos - selector_size, tmp, Color.White);
                }
            }
            for (int i = 0; i < Count; ++i)
            {
                Towers[i].DrawAdditive1(spriteBatch);
            }
        }

        public void DrawNorm1(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < Count; ++i)
            {
                Towers[i].DrawNorm1(spriteBatch);
            }
        }

        public void DrawAdditive2(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < Count; ++i)
            {
                Towers[i].DrawAdditive2(spriteBatch);
            }
            attacks_manager.Draw(spriteBatch);
        }

        /// <summary>
        /// In attack mode, draws an arrow from the source selector to the target selector, plus one
        /// from each player tower in all-towers mode.
        /// </summary>
        public void DrawNorm2(SpriteBatch spriteBatch)
        {

            for (int i = 0; i < Count; ++i)
            {
                Towers[i].DrawNorm2(spriteBatch);
            }
            if (show_attack)
            {
                DrawLine(spriteBatch, Tower.SpriteSheetNormal1.SourceRectangle("Arrow"), Tower.SpriteSheetNormal1.Texture,
                    Tower.SpriteSheetNormal1.SourceRectangle("Arrow").Height, Color.White,
                        selector_pos, selector_attack_pos);

                if (select_all_towers)
                {
                    for (int i = 0; i < Count; ++i)
                    {
                        if (Towers[i].Team == Utils.MyTeam)
                        {
                            DrawLine(spriteBatch, Tower.SpriteSheetNormal1.SourceRectangle("Arrow"), Tower.SpriteSheetNormal1.Texture,
                                Tower.SpriteSheetNormal1.SourceRectangle("Arrow").Height, Color.White,
                                    Towers[i].Position, selector_attack_pos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stretches a sprite between two points. It is rotated by atan2 around its left-middle
        /// origin; the x scale is length / sprite width, and the y scale makes it width pixels
        /// thick. Example: (0,0) to (0,100) gives angle pi/2 and length 100.
        /// </summary>
        private void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank,
                        color, angle, new Vector2(0, (float)blank.Height / 2), new Vector2(length / blank.Width, width / blank.Height),
                        SpriteEffects.None, 0);
        }

        /// <summary>
        /// Toggles the player's selection. If every player tower is selected, all are cleared;
        /// otherwise the unselected ones are selected. With no player towers both counts are 0, so
        /// the clear branch runs.
        /// </summary>
        private void SetSelectState(bool state)
        {
            int count_my_towers = 0;
            List<int> towers_selected = new List<int>();
            List<int> towers_unselected = new List<int>();

            for (int i =0; i < Count; ++i)
            {
                if (Towers[i].Team == MyTeam)
                {
                    count_my_towers++;
                    if (Towers[i].IsSelected)
                        towers_selected.Add(i);
                    else
                        towers_unselected.Add(i);
                }
            }
            if (towers_selected.Count == count_my_towers)
            {
                for (int i = 0; i < towers_selected.Count; ++i)
                    Towers[towers_selected[i]].IsSelected = false;
                IsSelected = false;
            }
            else
            {
                for (int i = 0; i < towers_unselected.Count; ++i)
                    Towers[towers_unselected[i]].IsSelected = true;
                IsSelected = true;
            }
        }

        public bool IsInsideTower(Vector2 curRect)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect))
                {
                    return true;
                }
            }
            return false;
        }

        public void SelectAllTowers(bool select)
        {
            IsAllSelected = select;
            IsSelected = select;
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].Team == MyTeam)
                {
                    
                    Towers[i].IsSelected = select;
                }
            }
        }

        /// <summary>
        /// Sends from every selected tower with health, except the destination itself. Mode 1 sends
        /// full health; any other mode sends half, rounded as in AttackCastle. Every tower ends
        /// deselected and the pending tap attack is cleared. The sent weapons and their towers are
        /// kept for AttackWithAllWeapon1.
        /// </summary>
        private void SendWeapon(int destination_indx, int mode)
        {
            resently_sent_weapon = new List<Weapon>();
            resently_selected_towers = new List<Tower>();
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsSelected & (Towers[i].Health > 0) & (destination_indx != i))
                {
                    int health;
                    if (mode == 1)
                        health = Towers[i].Health;
                    else
                        health = (int)Math.Round(Towers[i].Health / 2d + 0.01);

                    Weapon tmp = weapon_manager.Add(Towers[i], Towers[destination_indx], health);
                    Towers[i].IsSelected = false;
                    resently_sent_weapon.Add(tmp);
                    resently_selected_towers.Add(Towers[i]);
                }
                Towers[i].IsSelected = false;
            }
            TapTimer = -1;
            AttackIndex = -1;
        }

        /// <summary>
        /// A negative index is the all-towers version: it spends one stored charge from
        /// SettingsManager.AsteroidAttack (shown as the button's cost) and hits every tower whose
        /// team number is above MyTeam. Otherwise one paid asteroid hits the tower, refused while
        /// the asteroid attack is locked. Returns true when something was launched.
        /// </summary>
        public bool AsteroidAttack(int index, int cost)
        {
            if (index < 0)
            {
                if (SettingsManager.AsteroidAttack > 0)
                {
                    SettingsManager.AsteroidAttack -= 1;
                    button_manager.ActiveButtonCost = SettingsManager.AsteroidAttack;
                    for (int i = 0; i < Count; ++i)
                    {
                        if (Towers[i].Team > MyTeam)
                        {
                            attacks_manager.AddAsteroidsAttack(Towers[i]);
                            Towers[i].IsAttackSelected = true;
                        }
                    }
                    button_manager.StartWaitTimerForActiveButton();
                    button_manager.SwitchOffAllButtons();
                    return true;
                }
            }
            else
            {
                if (!SettingsManager.AsteroidAttackLocked)
                {
                    attacks_manager.AddAsteroidsAttack(Towers[index]);
                    Towers[index].IsAttackSelected = true;
                    money.SubstructTeamMoney(MyTeam, cost);
                    button_manager.StartWaitTimerForActiveButton();
                    button_manager.SwitchOffAllButtons();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Computer fire asteroid. It needs a valid index, enough money and a finished cooldown.
        /// With attack false it only runs the check; with true it also pays, restarts the cooldown
        /// and launches.
        /// </summary>
        public bool ComputerAsteroidAttack(int index, int team, bool attack)
        { 
            if (index >= 0 && money.GetTeamMoney(team) >= ButtonManager.AsteroidAttackCost && money.CheckTimer(team, BooleanImageGameButtonType.AsteroidAttack) == 0)
            {
                if (attack)
                {
                    money.SubstructTeamMoney(team, ButtonManager.AsteroidAttackCost);
                    money.SetTimeLimit(team, BooleanImageGameButtonType.AsteroidAttack);
                    attacks_manager.AddAsteroidsAttack(Towers[index]);
                    money.SetTimeLimit(team, BooleanImageGameButtonType.AsteroidAttack);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same gate and launch as ComputerAsteroidAttack, for the ice asteroid and its cost and
        /// cooldown.
        /// </summary>
        public bool ComputerIceAsteroidAttack(int index, int team, bool attack)
        {
            if (index >= 0 && money.GetTeamMoney(team) >= ButtonManager.FreezeAttackCost && money.CheckTimer(team, BooleanImageGameButtonType.FreezeAttack) == 0)
            {
                if (attack)
                {
                    money.SubstructTeamMoney(team, ButtonManager.FreezeAttackCost);
                    money.SetTimeLimit(team, BooleanImageGameButtonType.FreezeAttack);
                    attacks_manager.AddIceAsteroidsAttack(Towers[index]);
                    money.SetTimeLimit(team, BooleanImageGameButtonType.FreezeAttack);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same gate and launch as ComputerAsteroidAttack, for the virus attack and its cost and
        /// cooldown.
        /// </summary>
        public bool ComputerVirusAsteroidAttack(int index, int team, bool attack)
        {
            if (index >= 0 && money.GetTeamMoney(team) >= ButtonManager.VirusAttackCost && money.CheckTimer(team, BooleanImageGameButtonType.VirusAttack) == 0)
            {
                if (attack)
                {
                    money.SubstructTeamMoney(team, ButtonManager.VirusAttackCost);
                    money.SetTimeLimit(team, BooleanImageGameButtonType.VirusAttack);
                    attacks_manager.AddVirusAttack(Towers[index]);
                    money.SetTimeLimit(team, BooleanImageGameButtonType.VirusAttack);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Slots [fire, ice, virus] are 1 when the team can pay, the cooldown is done and the
        /// attack is not locked, and 0 otherwise. UpdateEnemies4 multiplies its estimates by these
        /// slots to test each option.
        /// </summary>
        public int[] AsteroidAvailability(int team)
        {
            int[] asteroids_is_available = new int[3];
            if (money.GetTeamMoney(team) >= ButtonManager.AsteroidAttackCost && money.CheckTimer(team, BooleanImageGameButtonType.AsteroidAttack) == 0
                && !SettingsManager.AsteroidAttackLocked)
            {
                asteroids_is_available[0] = 1;
            }
            if (money.GetTeamMoney(team) >= ButtonManager.FreezeAttackCost && money.CheckTimer(team, BooleanImageGameButtonType.FreezeAttack) == 0
                && !SettingsManager.FreezeAttackLocked)
            {
                asteroids_is_available[1] = 1;
            }
            if (money.GetTeamMoney(team) >= ButtonManager.VirusAttackCost && money.CheckTimer(team, BooleanImageGameButtonType.VirusAttack) == 0
                && !SettingsManager.VirusAttackLocked)
            {
                asteroids_is_available[2] = 1;
            }
            return asteroids_is_available;
        }

        /// <summary>
        /// Ice counterpart of AsteroidAttack. A negative index spends a stored
        /// SettingsManager.FreezeAttack charge on every tower of a higher-numbered team; otherwise
        /// one paid ice asteroid hits the tower.
        /// </summary>
        public bool FreezeHealthGeneration(int index, int cost)
        {
            if (index < 0)
            {
                if (SettingsManager.FreezeAttack > 0)
                {
                    SettingsManager.FreezeAttack -= 1;
                    button_manager.ActiveButtonCost = SettingsManager.FreezeAttack;
                    for (int i = 0; i < Count; ++i)
                    {
                        if (Towers[i].Team > MyTeam)
                        {
                            attacks_manager.AddIceAsteroidsAttack(Towers[i]);
                            Towers[i].IsAttackSelected = true;
                            button_manager.StartWaitTimerForActiveButton();
                            button_manager.SwitchOffAllButtons();
                        }
                    }
                    return true;
                }
            }
            else
            {
                if (!SettingsManager.AsteroidAttackLocked)
                {
                    attacks_manager.AddIceAsteroidsAttack(Towers[index]);
                    Towers[index].IsAttackSelected = true;
                    money.SubstructTeamMoney(MyTeam, cost);
                    button_manager.StartWaitTimerForActiveButton();
                    button_manager.SwitchOffAllButtons();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Launches and pays without checking money or cooldown, so callers must check first.
        /// </summary>
        public void ComputerFreezeHealthGeneration(int index, int cost, int team)
        {
            if (index >= 0)
            {
                attacks_manager.AddIceAsteroidsAttack(Towers[index]);
                money.SubstructTeamMoney(team, cost);
                money.SetTimeLimit(team, BooleanImageGameButtonType.FreezeAttack);
            }
        }

        /// <summary>
        /// Virus counterpart of AsteroidAttack, using the stored VirusAttack charges and the virus
        /// lock.
        /// </summary>
        public bool VirusAttack(int index, int cost)
        {
            if (index < 0)
            {
                if (SettingsManager.VirusAttack > 0)
                {
                    SettingsManager.VirusAttack -= 1;
                    button_manager.ActiveButtonCost = SettingsManager.VirusAttack;
                    for (int i = 0; i < Count; ++i)
                    {
                        if (Towers[i].Team > MyTeam)
                        {
                            attacks_manager.AddVirusAttack(Towers[i]);
                            Towers[i].IsAttackSelected = true;
                            button_manager.StartWaitTimerForActiveButton();
                            button_manager.SwitchOffAllButtons();
                        }
                    }
                    return true;
                }
            }
            else
            {
                if (!SettingsManager.VirusAttackLocked)
                {
                    attacks_manager.AddVirusAttack(Towers[index]);
                    Towers[index].IsAttackSelected = true;
                    money.SubstructTeamMoney(MyTeam, cost);
                    button_manager.StartWaitTimerForActiveButton();
                    button_manager.SwitchOffAllButtons();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The cast holds for towers made by Add and Load, which build every Defender as a
        /// DefendBase.
        /// </summary>
        public List<DefendBase> GetDefenceBases()
        {
            List<DefendBase> db = new List<DefendBase>();
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Type == TowerType.Defender)
                    db.Add((DefendBase)Towers[i]);
            }
            return db;
        }

        public int CompleatedGestureAction
        {
            get { return completed_action; }
        }

        /// <summary>
        /// Offers the tap to each player tower in turn; the first one that handles it ends the
        /// search.
        /// </summary>
        public bool HandleUpgradeButtonTap(Vector2 tap_pos)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this.Towers[i].Team == MyTeam)
                {
                    if (this.Towers[i].HandleUpgradeTap(tap_pos))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same as above, limited to the given indices.
        /// </summary>
        public bool HandleUpgradeButtonTap(Vector2 tap_pos, int[] tower_list)
        {
            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (this.Towers[i].Team == MyTeam)
                {
                    if (this.Towers[i].HandleUpgradeTap(tap_pos))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts an upgrade-dial touch. Every player tower under the point opens its options and
        /// stores the touch offset, and the index kept is the last one hit; all other towers close
        /// their options. WasSelected keeps a selection that existed before, so a completed upgrade
        /// only undoes a selection this touch made.
        /// </summary>
        public void HandleUpgradeAreaFirstTouch(Vector2 tap_pos)
        {
            weapon_update_tower_index = -1;
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Team == Utils.MyTeam && Towers[i].IsPointInside(tap_pos))
                {
                    weapon_update_tower_index = i;
                    Towers[i].CalcUpgradeTouchDelta(tap_pos);
                    Towers[i].ShowUpgradeOptions = true;
                    TouchInsideUpdateArea = true;
                    if (Towers[i].IsSelected == true)
                        Towers[i].WasSelected = true;
                    else
                        Towers[i].IsSelected = true;

                }
                else
                {
                    Towers[i].ShowUpgradeOptions = false;
                    Towers[i].ReleaseInitialTouch();
                }
            }
            if (weapon_update_tower_index == -1)
                TouchInsideUpdateArea = false;
        }
        
        /// <summary>
        /// List-limited variant that tests the upgrade indicator's area. A miss leaves
        /// weapon_update_tower_index and TouchInsideUpdateArea as they were.
        /// </summary>
        public void HandleUpgradeAreaFirstTouch(Vector2 tap_pos, int[] tower_list)
        {
            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (Towers[i].Team == Utils.MyTeam && Towers[i].IsPointInsideUpgradeIndicator(tap_pos))
                {
                    weapon_update_tower_index = i;
                    Towers[i].CalcUpgradeTouchDelta(tap_pos);
                    Towers[i].ShowUpgradeOptions = true;
                    TouchInsideUpdateArea = true;
                }
                else
                    Towers[i].ShowUpgradeOptions = false;
            }
        }

        /// <summary>
        /// Returns 1 when dragging the dial completes an upgrade, 2 when the touch began outside a
        /// tower and instead drag-selects towers, and 0 otherwise. TouchInsideUpdateArea true
        /// implies that weapon_update_tower_index was set by the first-touch call.
        /// </summary>
        public int HandleUpgradeAreaTouch(Vector2 curRect)
        {
            if (TouchInsideUpdateArea)
            {
                if (Towers[weapon_update_tower_index].MoveUpgradeCenter(curRect))
                {
                    Towers[weapon_update_tower_index].Upgrade();
                    ShowUpgrades(false);
                    if (Towers[weapon_update_tower_index].IsSelected == true & Towers[weapon_update_tower_index].WasSelected == false)
                        Towers[weapon_update_tower_index].IsSelected = false;
                    ReleaseUpgradeButtons();
                    return 1;
                }
            }
            else
            {
                HandleTowerSelect(curRect);
                return 2;
            }
            return 0;
        }

        public void HandleUpgradeAreaRelease()
        {
            TouchInsideUpdateArea = false;
            ShowUpgrades(false);
            ReleaseUpgradeButtons();
        }

        public void SelectTowers()
        {
            IsAllSelected = !IsAllSelected;
            SetSelectState(IsAllSelected);
        }

        /// <summary>
        /// Full-health send from all selected towers to the first tower under the point. Returns 1
        /// on a hit and 0 otherwise.
        /// </summary>
        public int AttackWithAllWeapon(Vector2 curRect)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect))
                {
                    SendWeapon(i, 1);
                    IsSelected = false;
                    IsAllSelected = false;
                    Towers[i].IsAttackSelected = true;
                    return 1;
                }
            }
            return 0;
        }

        public void AttackWithAllWeapon(Vector2 curRect, int[] tower_list)
        {

            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (Towers[i].IsPointInside(curRect))
                {
                    SendWeapon(i, 1);
                    IsSelected = false;
                    IsAllSelected = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Pours each recent sender's remaining health into its weapon's damage and empties the
        /// tower. It uses the parallel lists from the last SendWeapon, which must have run.
        /// </summary>
        public void AttackWithAllWeapon1()
        {
            for (int i =0; i < resently_selected_towers.Count; i++)
            {
                resently_sent_weapon[i].Damage += resently_selected_towers[i].Health;
                resently_selected_towers[i].Health = 0;
            }
        }

        public void SetUpdatesUnlocked(bool value)
        {
            for (int i = 0; i < Count; i++)
                Towers[i].UpdatesUnlocked = value;
        }

        /// <summary>
        /// Spends a stored charge for an all-towers fire asteroid.
        /// </summary>
        public bool LaunchAllAsteroids()
        {
            return AsteroidAttack(-1, button_manager.ActiveButtonCost);
        }

        /// <summary>
        /// Paid fire asteroid at the first tower under the point. Returns true on a hit even if
        /// AsteroidAttack refused the launch.
        /// </summary>
        public bool LaunchAsteroid(Vector2 curRect)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect))
                {
                    AsteroidAttack(i, button_manager.ActiveButtonCost);
                    AttackCounter += 1;
                    return true;
                }
            }
            return false;
        }
        public void LaunchAsteroid(Vector2 curRect, int[] tower_list)
        {

            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (Towers[i].IsPointInside(curRect))
                {
                    AsteroidAttack(i, button_manager.ActiveButtonCost);
                    AttackCounter += 1;
                    break;
                }
            }
        }

        public bool LaunchAllFreezeAsteroids()
        {
            return FreezeHealthGeneration(-1, button_manager.ActiveButtonCost);
        }

        public void LaunchFreezeAsteroid(Vector2 curRect)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect))
                {
                    FreezeHealthGeneration(i, button_manager.ActiveButtonCost);
                    break;
                }
            }
        }
        public void LaunchFreezeAsteroid(Vector2 curRect, int[] tower_list)
        {

            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (Towers[i].IsPointInside(curRect))
                {
                    FreezeHealthGeneration(i, button_manager.ActiveButtonCost);
                    break;
                }
            }
        }

        public bool LaunchAllVirusAsteroids()
        {
            return VirusAttack(-1, button_manager.ActiveButtonCost);
        }

        public void LaunchVirusAsteroid(Vector2 curRect)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect))
                {
                    VirusAttack(i, button_manager.ActiveButtonCost);
                    break;
                }
            }
        }

        public void LaunchVirusAsteroid(Vector2 curRect, int[] tower_list)
        {

            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (Towers[i].IsPointInside(curRect))
                {
                    VirusAttack(i, button_manager.ActiveButtonCost);
                    break;
                }
            }
        }

        /// <summary>
        /// Aimed at the screen centre; pays the given cost unless the attack is locked.
        /// </summary>
        public void LaunchNuclearAttack(int cost)
        {
            if (!SettingsManager.NuclearAttackLocked)
            {
                attacks_manager.AddNuclearAsteroidsAttack(SettingsManager.ScreenSize / 2f);
                money.SubstructTeamMoney(MyTeam, cost);
                button_manager.StartWaitTimerForActiveButton();
                button_manager.SwitchOffAllButtons();
            }
        }

        /// <summary>
        /// Spends one stored neutron charge; the whole tower list goes to the attacks manager.
        /// </summary>
        public bool LaunchNeutronAttack()
        {
            if (SettingsManager.NeutronAttack > 0)
            {
                SettingsManager.NeutronAttack -= 1;
                button_manager.ActiveButtonCost = SettingsManager.NeutronAttack;
                attacks_manager.AddNeutronAsteroidsAttack(SettingsManager.ScreenSize / 2f, Towers);
                button_manager.StartWaitTimerForActiveButton();
                button_manager.SwitchOffAllButtons();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Places a gravity-field attack for the player at the point and pays GetActionCost(0).
        /// </summary>
        public void LaunchGFAttack(Vector2 curRect)
        { 
            bkgobj_manager.AddGravityAttack(curRect, MyTeam, 5000, 150, 150, 0, 0);
            money.SubstructTeamMoney(MyTeam, button_manager.GetActionCost(0));
            button_manager.StartWaitTimerForActiveButton();
            button_manager.SwitchOffAllButtons();
        }

        public void LaunchBHAttack(Vector2 curRect)
        { 
            bkgobj_manager.AddBlackHoleAttack(curRect, MyTeam, 5000, 0, 0);
            money.SubstructTeamMoney(MyTeam, button_manager.ActiveButtonCost);
            button_manager.StartWaitTimerForActiveButton();
            button_manager.SwitchOffAllButtons();
        }

        /// <summary>
        /// Counts selected towers of any team.
        /// </summary>
        public int SelectedTowersNum()
        {
            int result = 0;
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsSelected == true)
                    result++;
            }
            return result;
        }

        /// <summary>
        /// Handles a touch or gamepad tap. With nothing selected, or exactly one tower selected, an
        /// unfrozen player tower becomes selected and 3 is returned. Any other hit makes the tower
        /// a target and returns 4: gamepad input sends half at once, while touch input starts the
        /// 300 ms countdown read by CheckHomeLives. 0 means no tower was hit.
        /// </summary>
        public int HandleTowerTap(Vector2 curRect)
        {
            int result = 0;
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect))
                {
                    if (IsSelected == false | SelectedTowersNum() == 1)
                    {
                        if (Towers[i].Team == MyTeam && Towers[i].FreezeTimer == 0)
                        {
                            Towers[i].IsSelected = true;
                            Team = Towers[i].Team;
                            IsSelected = true;
                            SelectCounter += 1;
                            return 3;
                        }
                    }
                    if (SettingsManager.GameInput == InputMethod.GamePad)
                    {
                        Towers[i].IsAttackSelected = true;
                        SendWeapon(i, 0);
                        IsSelected = false;
                        IsAllSelected = false;
                        return 4;
                    }
                    else
                    {
                        TapTimer = 0;
                        AttackIndex = i;
                        Towers[i].IsAttackSelected = true;
                        return 4;
                    }
                   
                }
            }
            return result;
        }

        /// <summary>
        /// If a menu is open it is closed first, and 1 is returned when the tap hit one of its
        /// buttons. Otherwise an unfrozen player tower under the tap opens its menu and 1 is
        /// returned; 0 when nothing applies.
        /// </summary>
        public int HandleTowerUpgradeTap(Vector2 curRect)
        {
            int result = 0;

            if (IsUpgradeMenuShown >= 0)
            {
                int del_index = IsUpgradeMenuShown;
                IsUpgradeMenuShown = -1;

                if (Towers[del_index].HandleUpgradeTap(curRect))
                {
                    Towers[del_index].ShowUpgradeButtons = false;
                    return 1;
                }
                else
                { 
                    Towers[del_index].ShowUpgradeButtons = false;
                }
            }

            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect) && Towers[i].Team == MyTeam && Towers[i].FreezeTimer == 0)
                {
                    Towers[i].ShowUpgradeButtons = true;
                    IsUpgradeMenuShown = i;
                    return 1;
                }
            }
            return result;
        }

        /// <summary>
        /// List-limited tap. An open menu is only closed, returning 1 if a button was hit and 0
        /// otherwise. With nothing selected, an unfrozen player tower is selected and 3 is
        /// returned. Any other hit, frozen or not, starts the tap countdown, and the last hit in
        /// the list wins.
        /// </summary>
        public int HandleTowerTap(Vector2 curRect, int[] tower_list)
        {
            int result = 0;

            if (IsUpgradeMenuShown >= 0)
            {
                int del_index = IsUpgradeMenuShown;
                IsUpgradeMenuShown = -1;

                if (Towers[del_index].HandleUpgradeTap(curRect))
                {
                    Towers[del_index].ShowUpgradeButtons = false;
                    return 1;
                }
                else
                {
                    Towers[del_index].ShowUpgradeButtons = false;
                }
            }
            else
            {
                for (int index = 0; index < tower_list.Length; index++)
                {
                    int i = tower_list[index];

                    if (Towers[i].IsPointInside(curRect))
                    {
                            if (IsSelected == false && Towers[i].Team == MyTeam && Towers[i].FreezeTimer == 0)
                            {
                                if (IsSelected == false && Towers[i].Team == MyTeam && Towers[i].FreezeTimer == 0)
                                {
                                    Towers[i].IsSelected = true;
                                    Team = Towers[i].Team;
                                    IsSelected = true;
                                    SelectCounter += 1;
                                    return 3;
                                }
                                return 2;
                            }

                        TapTimer = 0;
                        AttackIndex = i;

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the upgrade menu of the first unfrozen player tower under the point.
        /// </summary>
        public bool ShowUpgradeButtons(Vector2 curRect)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect) && Towers[i].Team == MyTeam && Towers[i].FreezeTimer == 0)
                {
                    Towers[i].ShowUpgradeButtons = true;
                    IsUpgradeMenuShown = i;
                    return true;
                }
            }
            return false;
        }

        public bool ShowUpgradeButtons(Vector2 curRect, int[] tower_list)
        {
            bool result = false;

            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (Towers[i].IsPointInside(curRect) && Towers[i].Team == MyTeam && Towers[i].FreezeTimer == 0)
                {
                    Towers[i].ShowUpgradeButtons = true;
                    IsUpgradeMenuShown = i;
                    return true;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds every unselected player tower under the point to the selection, as a drag passes
        /// over them.
        /// </summary>
        public void HandleTowerSelect(Vector2 curRect)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].IsPointInside(curRect) && Towers[i].IsSelected == false && Towers[i].Team == MyTeam)
                {
                    Towers[i].IsSelected = true;
                    IsSelected = true;
                }
            }
        }
        
        public void HandleTowerSelect(Vector2 curRect, int[] tower_list)
        {
            for (int index = 0; index < tower_list.Length; index++)
            {
                int i = tower_list[index];

                if (Towers[i].IsPointInside(curRect) && Towers[i].IsSelected == false && Towers[i].Team == MyTeam)
                {
                    Towers[i].IsSelected = true;
                    IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Angle-sum inside test over the player's towers. It sums the angles at p between
        /// consecutive points (sorted by Y, not by angle) plus the wrap-around pair, and reports
        /// inside when the sum reaches 270 degrees. Zero or one player tower gives a sum of 0, so
        /// false. A p exactly on a tower's position produces NaN, which fails the &lt; 270 test, so
        /// true is returned.
        /// </summary>
        public bool IsInsideConvexHull(Vector2 p)
        {
            List<Vector2> pts = new List<Vector2>();
            for (int i = 0; i < Count; ++i)
                if (Towers[i].Team == Utils.MyTeam)
                    pts.Add(Towers[i].Position);
            pts = pts.OrderBy(x => x.Y).ToList();
            List<float> angles = new List<float>();

            for (int i = 1; i < pts.Count + 1; i++)
            {
                Vector2 a = pts[i-1] - p;
                Vector2 b;
                if (i == pts.Count)
                    b =  pts[0] - p;
                else
                    b = pts[i] - p;
                // Angle from the dot product over the product of lengths, converted from radians
                // to degrees.
                float angle = (float)(Math.Acos((a.X * b.X + a.Y * b.Y) / (a.Length() * b.Length())) * 180 / Math.PI);

                angles.Add(angle);
            }
            if (angles.Sum() < 270)
                return false;
            else
                return true;
        }
        public List<Vector2> ComputeConvexHull(List<Vector2> pts)
        {
            List<Vector2> hull = new List<Vector2>();
            
            return hull;
        }

        /// <summary>
        /// Gamepad input for one frame. The left stick alone steers the source selector. The left
        /// shoulder enters upgrade mode, for all player towers when the right shoulder is also
        /// held. The right trigger enters attack mode: the left trigger includes every player
        /// tower, the stick steers the target, A sends half, Y sends all and X fires the active
        /// special. CheckHomeLives consumes the flags set here.
        /// </summary>
        public void HandleGamePad(InputState input)
        {
            GamePadState input_state = input.CurrentGamePadStates[0];
            GamePadState last_input_state = input.LastGamePadStates[0];
            selecting_source = false;
            if (Vector2.Distance(input_state.ThumbSticks.Left, Vector2.Zero) > thumbstick_th &&
                    input_state.IsButtonUp(Buttons.RightTrigger) && input_state.IsButtonUp(Buttons.LeftTrigger))
            {
                selecting_source = true;
                thumbstick_left_pos = input_state.ThumbSticks.Left;

                // The stick is shifted 0.25 toward the centre along its direction, and Y is
                // flipped because stick up is positive while screen Y grows downward. A deflection
                // of 0.3 to the right adds (0.05, 0) x 300 = 15 px/s per frame before StretchSpeed
                // scaling.
                Vector2 dir_vect = thumbstick_left_pos;
                dir_vect.Normalize();
                thumbstick_left_pos = thumbstick_left_pos - dir_vect * 0.25f;
                thumbstick_left_pos.Y *= -1;
                selector_velocity += thumbstick_left_pos * velocity_multiplier;
            }

            show_upgrades = false;
            show_all_upgrades = false;
            if (input_state.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                show_upgrades = true;
                if (!show_upgrades_old)
                    MusicManager.PlaySoundEffect("UpgradeMode");
                if (TutorialInfo != null && TutorialInfo.Level == 1 && TutorialInfo.CurrentAction == 3)
                    TutorialInfo.CurrentAction = 4;

                if (input_state.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    show_all_upgrades = true;
                    if (TutorialInfo.Level == 3 && TutorialInfo.CurrentAction == 0)
                        TutorialInfo.CurrentAction = 1;
                }

                if (current_tower > -1)
                {
                    if (show_all_upgrades)
                        ShowUpgradeButtons(true);
                    else
                    {
                        ShowUpgradeButtons(false);
                        ShowUpgradeButtons(true, current_tower);
                    }
                    // The upgrade buttons use IsButtonDown, so they act on every frame the button
                    // is held. Y or D-pad up levels up, B switches to the virus weapon, X to
                    // freeze, and A back to normal when either alternative is unlocked.
                    if (input_state.IsButtonDown(Buttons.Y) | input_state.IsButtonDown(Buttons.DPadUp))
                    {
                        if (show_all_upgrades)
                        {
                            if (TutorialInfo.Level == 3 && TutorialInfo.CurrentAction == 1)
                                TutorialInfo.CurrentAction = -1;
                            for (int i = 0; i < Count; ++i)
                                if (Towers[i].Team == Utils.MyTeam)
                                    Towers[i].Upgrade();
                        }
                        else
                            Towers[current_tower].Upgrade();
                        UpgradeCounter++;
                        if (TutorialInfo.Level == 1 && TutorialInfo.CurrentAction == 4)
                            TutorialInfo.CurrentAction = -1;
                    }
                    else if (input_state.Buttons.B == ButtonState.Pressed && !SettingsManager.VirusWeaponLocked)
                    {
                        if (show_all_upgrades)
                        {
                            for (int i = 0; i < Count; ++i)
                                if (Towers[i].Team == Utils.MyTeam)
                                    Towers[i].UpgradeToVirusWeapon();
                        }
                        else
                            Towers[current_tower].UpgradeToVirusWeapon();
                    }
                    else if (input_state.Buttons.X == ButtonState.Pressed && !SettingsManager.FreezeWeaponLocked)
                    {
                        if (show_all_upgrades)
                        {
                            for (int i = 0; i < Count; ++i)
                                if (Towers[i].Team == Utils.MyTeam)
                                    Towers[i].UpgradeToFreezeWeapon();
                        }
                        else
                            Towers[current_tower].UpgradeToFreezeWeapon();
                    }
                    else if (input_state.Buttons.A == ButtonState.Pressed)
                    {
                        if (!SettingsManager.VirusWeaponLocked || !SettingsManager.FreezeWeaponLocked)
                        {
                            if (show_all_upgrades)
                            {
                                for (int i = 0; i < Count; ++i)
                                    if (Towers[i].Team == Utils.MyTeam)
                                        Towers[i].UpgradeToNormalWeapon();
                            }
                            else
                                Towers[current_tower].UpgradeToNormalWeapon();
                        }
                    }
                }
                show_upgrades_old = show_upgrades;
            }
            else
            {
                show_upgrades_old = false;
                ShowUpgradeButtons(false);
            }

            show_attack = false;
            selecting_target = false;
            select_all_towers = false;
            // Attack mode needs the right trigger past half, the left shoulder released, and a
            // source tower.
            if (input_state.Triggers.Right > 0.5f && input_state.IsButtonUp(Buttons.LeftShoulder) && current_tower > -1)
            {
                show_attack = true;
                if (!show_attack_old)
                    MusicManager.PlaySoundEffect("AttackMode");
                if (input_state.Triggers.Left > 0.5f)
                {
                    select_all_towers = true;
                    if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 2)
                    {
                        ((Hint)bkgobj_manager.objects[3]).CompletedAction = 0;
                        TutorialInfo.CurrentAction = 3;
                    }
                }
                if (TutorialInfo != null)
                { 
                    if (TutorialInfo.Level == 1 && TutorialInfo.CurrentAction == 0)
                    {
                        TutorialInfo.CurrentAction = 1;
                        ((Hint)bkgobj_manager.objects[3]).CompletedAction = 0;
                    }
                    else if (TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 0)
                        TutorialInfo.CurrentAction = 1;
                }
                if (Vector2.Distance(input_state.ThumbSticks.Left, Vector2.Zero) > thumbstick_th)
                {
                    selecting_target = true;
                    thumbstick_left_pos = input_state.ThumbSticks.Left;

                    Vector2 dir_vect = thumbstick_left_pos;
                    dir_vect.Normalize();
                    thumbstick_left_pos = thumbstick_left_pos - dir_vect * 0.25f;
                    thumbstick_left_pos.Y *= -1;
                    selector_attack_velocity += thumbstick_left_pos * velocity_multiplier;   
                    target_attack_tower = -1;
                }
                // X fires the active special. Single-target specials aim at the target tower's
                // position and are skipped when there is no target (pos stays zero). The player's
                // money must strictly exceed the cost.
                if (input_state.IsButtonDown(Buttons.X))
                {
                    Vector2 pos = Vector2.Zero;
                    if (current_attack_tower > -1)
                        pos = Towers[current_attack_tower].Position;
                    if (button_manager.ActiveButtonTypeGamePad != BooleanImageGameButtonType.None && button_manager.ActiveButtonTypeGamePad != BooleanImageGameButtonType.BulletTime)
                    {
                        if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.AsteroidAttack && button_manager.ActiveButtonGamePad.CanUse
                            && this.money.GetTeamMoney(Utils.MyTeam) > ButtonManager.AsteroidAttackCost && pos != Vector2.Zero)
                        {
                            LaunchAsteroid(pos);
                            button_manager.ActiveButtonGamePad.StartWaitTimer();
                            if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                TutorialInfo.CurrentAction = 2;
                        }
                        if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.AsteroidAttackAll && button_manager.ActiveButtonGamePad.CanUse)
                        {
                            if (LaunchAllAsteroids())
                            {
                                button_manager.ActiveButtonGamePad.StartWaitTimer();
                                if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                    TutorialInfo.CurrentAction = 2;
                                button_manager.ActiveButtonGamePad.Cost = SettingsManager.AsteroidAttack;
                                UsedSuperAttacks += 1;
                            }
                        }
                        else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.FreezeAttackAll && button_manager.ActiveButtonGamePad.CanUse)
                        {
                            if (LaunchAllFreezeAsteroids())
                            {
                                button_manager.ActiveButtonGamePad.StartWaitTimer();
                                if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                    TutorialInfo.CurrentAction = 2;
                                button_manager.ActiveButtonGamePad.Cost = SettingsManager.FreezeAttack;
                                UsedSuperAttacks += 1;
                            }
                        }
                        else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.VirusAttackAll && button_manager.ActiveButtonGamePad.CanUse)
                        {
                            if (LaunchAllVirusAsteroids())
                            {
                                button_manager.ActiveButtonGamePad.StartWaitTimer();
                                if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                    TutorialInfo.CurrentAction = 2;
                                button_manager.ActiveButtonGamePad.Cost = SettingsManager.VirusAttack;
                                UsedSuperAttacks += 1;
                            }
                        }
                        else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.NuclearAttack && button_manager.ActiveButtonGamePad.CanUse 
                            && this.money.GetTeamMoney(Utils.MyTeam) > ButtonManager.NuclearAttackCost)
                        {
                            LaunchNuclearAttack(button_manager.ActiveButtonCost);
                            button_manager.ActiveButtonGamePad.StartWaitTimer();
                            if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                TutorialInfo.CurrentAction = 2;
                        }

                        else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.NeutronAttack && button_manager.ActiveButtonGamePad.CanUse)
                        {
                            if (LaunchNeutronAttack())
                            {
                                button_manager.ActiveButtonGamePad.StartWaitTimer();
                                button_manager.ActiveButtonGamePad.Cost = SettingsManager.NeutronAttack;
                                UsedSuperAttacks += 1;
                            }
                            if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                TutorialInfo.CurrentAction = 2;
                        }
                        else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.FreezeAttack && button_manager.ActiveButtonGamePad.CanUse
                            && this.money.GetTeamMoney(Utils.MyTeam) > ButtonManager.FreezeAttackCost)
                        {
                            if (pos != Vector2.Zero)
                            { 
                                LaunchFreezeAsteroid(pos);
                                button_manager.ActiveButtonGamePad.StartWaitTimer();
                                if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                    TutorialInfo.CurrentAction = 2;
                            }
                        }
                        else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.VirusAttack && button_manager.ActiveButtonGamePad.CanUse
                            && this.money.GetTeamMoney(Utils.MyTeam) > ButtonManager.VirusAttackCost)
                        {
                            if (pos != Vector2.Zero)
                            { 
                                LaunchVirusAsteroid(pos);
                                button_manager.ActiveButtonGamePad.StartWaitTimer();
                                if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                                    TutorialInfo.CurrentAction = 2;
                            }
                        }
                    }
                }
                else if (input_state.IsButtonDown(Buttons.A) && last_input_state.IsButtonUp(Buttons.A)
                    && current_attack_tower > -1)
                {
                    // A and Y act only on the press edge. The source, or every player tower in
                    // all-towers mode, is selected just for the send and deselected afterward. A
                    // single source aimed at itself is not selected.
                    if (target_attack_tower > -1)
                    { 
                        if (select_all_towers)
                        {
                            for (int i = 0; i < Count; i++)
                                if (Towers[i].Team == Utils.MyTeam)
                                    Towers[i].IsSelected = true;
                        }
                        else
                        {
                            if (current_attack_tower != current_tower)
                                Towers[current_tower].IsSelected = true;
                        }
                        SendWeapon(target_attack_tower, 0);
                        if (select_all_towers)
                        {
                            for (int i = 0; i < Count; i++)
                                if (Towers[i].Team == Utils.MyTeam)
                                    Towers[i].IsSelected = false;
                        }
                        else
                            Towers[current_tower].IsSelected = false;
                        if (TutorialInfo != null && TutorialInfo.Level == 1 && TutorialInfo.CurrentAction == 2)
                            TutorialInfo.CurrentAction++;
                    }
                }
                else if (input_state.IsButtonDown(Buttons.Y) 
                    && last_input_state.IsButtonUp(Buttons.Y) 
                    && current_attack_tower > -1
                    && target_attack_tower > -1)
                {
                    if (select_all_towers)
                    {
                        for (int i = 0; i < Count; i++)
                            if (Towers[i].Team == Utils.MyTeam)
                                Towers[i].IsSelected = true;
                    }
                    else
                    {
                        if (current_attack_tower != current_tower)
                            Towers[current_tower].IsSelected = true;
                    }
                    SendWeapon(target_attack_tower, 1);
                    if (select_all_towers)
                    {
                        for (int i = 0; i < Count; i++)
                            if (Towers[i].Team == Utils.MyTeam)
                                Towers[i].IsSelected = false;
                    }
                    else
                        Towers[current_tower].IsSelected = false;
                    if(TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 4)
                        TutorialInfo.CurrentAction = -1;
                }
                show_attack_old = show_attack;
            }
            else
            {
                show_attack_old = false;
            }
            // X also fires the all-towers and neutron specials outside attack mode.
            if (input_state.IsButtonDown(Buttons.X))
            {
                
                if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.AsteroidAttackAll && button_manager.ActiveButtonGamePad.CanUse)
                {
                    if (LaunchAllAsteroids())
                    {
                        button_manager.ActiveButtonGamePad.StartWaitTimer();
                        if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                            TutorialInfo.CurrentAction = 2;
                        button_manager.ActiveButtonGamePad.Cost = SettingsManager.AsteroidAttack;
                        UsedSuperAttacks += 1;
                    }
                }
                else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.FreezeAttackAll && button_manager.ActiveButtonGamePad.CanUse)
                {
                    if (LaunchAllFreezeAsteroids())
                    {
                        button_manager.ActiveButtonGamePad.StartWaitTimer();
                        if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                            TutorialInfo.CurrentAction = 2;
                        button_manager.ActiveButtonGamePad.Cost = SettingsManager.FreezeAttack;
                        UsedSuperAttacks += 1;
                    }
                }
                else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.VirusAttackAll && button_manager.ActiveButtonGamePad.CanUse)
                {
                    if (LaunchAllVirusAsteroids())
                    {
                        button_manager.ActiveButtonGamePad.StartWaitTimer();
                        if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                            TutorialInfo.CurrentAction = 2;
                        button_manager.ActiveButtonGamePad.Cost = SettingsManager.VirusAttack;
                        UsedSuperAttacks += 1;
                    }
                }

                else if (button_manager.ActiveButtonTypeGamePad == BooleanImageGameButtonType.NeutronAttack && button_manager.ActiveButtonGamePad.CanUse)
                {
                    if (LaunchNeutronAttack())
                    {
                        button_manager.ActiveButtonGamePad.StartWaitTimer();
                        button_manager.ActiveButtonGamePad.Cost = SettingsManager.NeutronAttack;
                        UsedSuperAttacks += 1;
                    }
                    if (TutorialInfo != null && TutorialInfo.Level == 2 && TutorialInfo.CurrentAction == 1)
                        TutorialInfo.CurrentAction = 2;
                }
            }
        }

        /// <summary>
        /// Passes each tap gesture to the upgrade buttons; other gestures are ignored.
        /// </summary>
        public void HandleUpgradeTap(InputState input)
        {
            foreach (GestureSample gesture in input.Gestures)
            {
                switch (gesture.GestureType)
                {
                    case GestureType.Tap:
                        {
                            HandleUpgradeButtonTap(gesture.Position);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        public float Distance(int i, int j)
        {
            return Distance(Towers[i].Position, Towers[j].Position);
        }

        /// <summary>
        /// Euclidean distance; for example, (0,0) to (3,4) gives 5.
        /// </summary>
        public static float Distance(Vector2 v1, Vector2 v2)
        {
            return (float)Math.Sqrt((v1.X - v2.X) * (v1.X - v2.X) + (v1.Y - v2.Y) * (v1.Y - v2.Y));
        }

        /// <summary>
        /// Builds all level geometry once the towers and background objects exist. Order matters:
        /// ComputeDistanceMatrix creates the matrices, then ComputePathMatrix overwrites
        /// fence-blocked entries and fills ShortPathes1, which ComputeNeighborsParams needs for the
        /// danger tables.
        /// </summary>
        public void ComputeLevelParams()
        {
            ComputeDistanceMatrix();
            ComputePathMatrix();
            ComputeNeighborsParams();

            MyTowersPos = new List<Vector2>();
            AllTowersPos = new List<Vector2>();
            for (int i = 0; i < Count; ++i)
            {
                if (Towers[i].Team == Utils.MyTeam)
                    MyTowersPos.Add(Towers[i].Position);
                AllTowersPos.Add(Towers[i].Position);
            }
            ConvexHullPts = ConvexHull.CreateConvexHull(MyTowersPos);
            ConvexHullAllTowersPts = ConvexHull.CreateConvexHull(AllTowersPos);

            // Per-tower and per-team arrays, sized to the current tower count.
            elapsed_selection_time = new int[Count];
            selection_index = new int[Count];
            towers_under_attack = new float[Count];
            teams_health = new int[Utils.MaxTeamNumberWithNeutral];
            teams_health_with_weapon = new int[Utils.MaxTeamNumberWithNeutral];
            towers_used_in_attack = new int[Count];
        }

        public void FindMyTowers()
        {   
            MyTowersPos = new List<Vector2>();
            for (int i = 0; i < Count; ++i)
                if (Towers[i].Team == Utils.MyTeam)
                    MyTowersPos.Add(Towers[i].Position);
        }

        /// <summary>
        /// Each call subscribes TeamChangedEvent again on every tower, so repeat calls deliver the
        /// event more than once.
        /// </summary>
        public void ComputeNeighborsParams()
        {
            FindNeighbors();
            ComputeTeamNeighbors();
            SetTeamChangedFunc(); 
            ComputeDengerousPath();
        }

        /// <summary>
        /// Precomputes, for every ordered tower pair, how much of its ShortPathes1 route lies
        /// inside each hazard. Hazards are five elliptic zones per Defender, black holes and
        /// quasars, quasar ray crossings, gravity fields and death stars. Results are stored on
        /// each tower or object, and every hit is also appended to Lines.
        /// </summary>
        public void ComputeDengerousPath()
        {
            Lines = new List<Vector2[]>();
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Type == TowerType.Defender)
                {
                    // Zones 1 to 5 use semi-axes DefendBase.A(a+1) and DefendBase.B(a+1). Each
                    // zone's dictionary is appended to DangerousPath in zone order.
                    for (int a = 0; a < 5; a++)
                    {
                        ConstantDengerousPath = new Dictionary<Point, float>();
                        for (int t1 = 0; t1 < Count; t1++)
                        {
                            for (int t2 = 0; t2 < Count; t2++)
                            {
                                if (t1 != t2)
                                {
                                    List<Vector2> path = ShortPathes1[new Vector2(t1, t2)];
                                    for (int m = 0; m < path.Count - 1; m++)
                                    {
                                        Vector2 point1 = path[m];
                                        Vector2 point2 = path[m + 1];
                                        if (point1 == point2)
                                            continue;
                                        float x1, x2, y1, y2;
                                        if (point2.X != point1.X)
                                        { 
                                            // Substituting y = k2*x + b2 into (x-x0)^2/a^2 +
                                            // (y-y0)^2/b^2 = 1 and multiplying by a^2*b^2 gives
                                            // k*x^2 + c*x + bb = 0. A negative discriminant means
                                            // the segment's line misses the ellipse.
                                            float k2 = (point2.Y - point1.Y) / (point2.X - point1.X);
                                            float b2 = point1.Y - k2 * point1.X;
                                            float x0 = Towers[i].Position.X;
                                            float y0 = Towers[i].Position.Y;
                                            float A = DefendBase.A(a + 1) * DefendBase.A(a + 1);
                                            float B = DefendBase.B(a + 1) * DefendBase.B(a + 1);
                                            float k = B + k2 * k2 * A;
                                            float c = 2 * k2 * (b2 - y0) * A - 2 * x0 * B;
                                            float bb = x0 * x0 * B + (b2 - y0) * (b2 - y0) * A - A * B;
                                            if (c * c - 4 * k * bb < 0)
                                                continue;
                                            x1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                            x2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                            if (x1 != x2)
                                            {
                                                y1 = k2 * x1 + b2;
                                                y2 = k2 * x2 + b2;
                                            }
                                            else
                                            {
                                                y1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                                y2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                            }

                                        }
                                        else
                                        {
                                            // For a vertical segment, x is fixed, so the ellipse
                                            // equation is solved for y instead, using this tower's
                                            // own a and b. Lines outside x0 ± a miss.
                                            float x0 = Towers[i].Position.X;
                                            float y0 = Towers[i].Position.Y;
                                            float A = ((DefendBase)Towers[i]).a * ((DefendBase)Towers[i]).a;
                                            float B = ((DefendBase)Towers[i]).b * ((DefendBase)Towers[i]).b;
                                            if (x0 + ((DefendBase)Towers[i]).a < point1.X || x0 - ((DefendBase)Towers[i]).a > point1.X)
                                                continue;
                                            x1 = point1.X;
                                            x2 = point1.X;

                                            float aa = 1;
                                            float b = -2 * y0;
                                            float c = y0 * y0 - B + (x1 - x0) * (x1 - x0) / A * B;
                                            if (b * b - 4 * aa * c < 0)
                                                continue;
                                            y1 = (-b + (float)Math.Sqrt(b * b - 4 * aa * c)) / (2 * aa);
                                            y2 = (-b - (float)Math.Sqrt(b * b - 4 * aa * c)) / (2 * aa);
                                        }
                                        Vector2 p1 = new Vector2(x1, y1);
                                        Vector2 p2 = new Vector2(x2, y2);
                                        // Counts a hit when either intersection point lies inside
                                        // the segment's bounding box. The full chord length is
                                        // added, halved when the Defender is one end of the route.
                                        if (Math.Max(point1.X, point2.X) >= x1 && Math.Min(point1.X, point2.X) <= x1 &&
                                                Math.Max(point1.Y, point2.Y) >= y1 && Math.Min(point1.Y, point2.Y) <= y1 
                                                || Math.Max(point1.X, point2.X) >= x2 && Math.Min(point1.X, point2.X) <= x2 &&
                                                Math.Max(point1.Y, point2.Y) >= y2 && Math.Min(point1.Y, point2.Y) <= y2)
                                        {
                                            float add_path = Vector2.Distance(p1, p2);
                                            if (t1 == i || t2 == i)
                                                add_path = add_path / 2;

                                            if (ConstantDengerousPath.ContainsKey(new Point(t1, t2)))
                                                ConstantDengerousPath[new Point(t1, t2)] = ConstantDengerousPath[new Point(t1, t2)] + add_path;
                                            else
                                                ConstantDengerousPath.Add(new Point(t1, t2), add_path);
                                            Vector2[] line = new Vector2[2];
                                            line[0] = new Vector2(x1, y1);
                                            line[1] = new Vector2(x2, y2);
                                            Lines.Add(line);
                                        }
                                    }
                                }
                            }
                        }
                        ((DefendBase)Towers[i]).DangerousPath.Add(ConstantDengerousPath);
                    }
                }
            }

            // Black holes and quasars, read through the BlackHole cast, get the same chord sums in
            // DengerousPath plus a per-pair length table in DengerousPathLength.
            for (int i = 0; i < bkgobj_manager.Count; i++)
            {
                if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.BlackHole || bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.Quasar)
                {
                    BlackHole bkgobj = (BlackHole)bkgobj_manager.objects[i];
                    ConstantDengerousPath = new Dictionary<Point, float>();
                    ConstantDengerousPathLength = new float[Count, Count];
                    for (int t1 = 0; t1 < Count; ++t1)
                    {
                        for (int t2 = 0; t2 < Count; ++t2)
                        {
                            if (t1 != t2)
                            {
                                float add_path_length = 0;
                                List<Vector2> path = ShortPathes1[new Vector2(t1, t2)];
                                for (int m = 0; m < path.Count - 1; m++)
                                {
                                    Vector2 point1 = path[m];
                                    Vector2 point2 = path[m + 1];
                                    if (point1 == point2)
                                        continue;

                                    float k2 = (point2.Y - point1.Y) / (point2.X - point1.X);
                                    float b2 = point1.Y - k2 * point1.X;
                                    float x0 = bkgobj_manager.objects[i].Position.X;
                                    float y0 = bkgobj_manager.objects[i].Position.Y;
                                    float A = bkgobj.a * bkgobj.a;
                                    float B = bkgobj.b * bkgobj.b;
                                    float k = B + k2 * k2 * A;
                                    float c = 2 * k2 * (b2 - y0) * A - 2 * x0 * B;
                                    float bb = x0 * x0 * B + (b2 - y0) * (b2 - y0) * A - A * B;
                                    if (c * c - 4 * k * bb < 0)
                                        continue;
                                    float x1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    float x2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    float y1, y2;
                                    if (x1 != x2)
                                    {
                                        y1 = k2 * x1 + b2;
                                        y2 = k2 * x2 + b2;
                                    }
                                    else
                                    {
                                        y1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                        y2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    }

                                    Vector2 p1 = new Vector2(x1, y1);
                                    Vector2 p2 = new Vector2(x2, y2);
                                    if (Math.Max(point1.X, point2.X) >= x1 && Math.Min(point1.X, point2.X) <= x1 &&
                                            Math.Max(point1.Y, point2.Y) >= y1 && Math.Min(point1.Y, point2.Y) <= y1
                                            || Math.Max(point1.X, point2.X) >= x2 && Math.Min(point1.X, point2.X) <= x2 &&
                                            Math.Max(point1.Y, point2.Y) >= y2 && Math.Min(point1.Y, point2.Y) <= y2)
                                    {
                                        add_path_length += Vector2.Distance(point1, point2);
                                        float add_path = Vector2.Distance(p1, p2);
                                        if (t1 == i || t2 == i)
                                            add_path = add_path / 2;
                                        if (ConstantDengerousPath.ContainsKey(new Point(t1, t2)))
                                            ConstantDengerousPath[new Point(t1, t2)] = ConstantDengerousPath[new Point(t1, t2)] + add_path;
                                        else
                                            ConstantDengerousPath.Add(new Point(t1, t2), add_path);
                                        Vector2[] line = new Vector2[2];
                                        line[0] = point1;
                                        line[1] = point2;
                                        Lines.Add(line);
                                        add_path_length += Vector2.Distance(point1, p2);
                                        ConstantDengerousPathLength[t1, t2] = add_path_length;
                                    }
                                }
                            }
                        }
                    }
                    bkgobj.DengerousPath = ConstantDengerousPath;
                    bkgobj.DengerousPathLength = ConstantDengerousPathLength;
                }
            }

            // Quasar rays are tested as lines across the level from coordinate 0 to 10000.
            float level_edge_length = 10000f;
            for (int i = 0; i < bkgobj_manager.Count; i++)
            {
                if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.Quasar)
                {
                    Quasar bkgobj = (Quasar)bkgobj_manager.objects[i]; 
                    float[,] ConstantDengerousPathH = new float[Count, Count];
                    float[,] ConstantDengerousPathV = new float[Count, Count];
                    // Walks the route until its first crossing with the ray line and stores the
                    // path length up to that crossing. Example: for route (0,0) to (100,0) to
                    // (100,200) and a horizontal ray at y = 50, the first segment misses and adds
                    // 100, and the second crosses at (100,50), so 150 is stored. With both rays, a
                    // segment crossing both adds the horizontal partial before the vertical one.
                    for (int t1 = 0; t1 < Count; ++t1)
                    {
                        for (int t2 = 0; t2 < Count; ++t2)
                        {
                            if (t1 != t2)
                            {
                                List<Vector2> path1 = ShortPathes1[new Vector2(t1, t2)];
                                float path_len = 0;
                                for (int m = 0; m < path1.Count - 1; m++)
                                {
                                    Vector2 p1 = path1[m];
                                    Vector2 p2 = path1[m + 1];
                                    if (p1 == p2)
                                        continue;
                                    if (bkgobj.RayType == QuasarRayType.Horizontal)
                                    {
                                        Vector2 p0;
                                        bool t = MathUtils.IsIntersect(p1, p2, new Vector2(0, bkgobj.Position.Y), new Vector2(level_edge_length, bkgobj.Position.Y), out p0);
                                        if (t)
                                        {
                                            path_len += Vector2.Distance(p1, p0);
                                            ConstantDengerousPathH[t1, t2] += path_len;
                                            break;
                                        }
                                    }
                                    else if (bkgobj.RayType == QuasarRayType.Vertical)
                                    {
                                        Vector2 p0;
                                        bool t = MathUtils.IsIntersect(p1, p2, new Vector2(bkgobj.Position.X, 0), new Vector2(bkgobj.Position.X, level_edge_length), out p0);
                                        if (t)
                                        {
                                            path_len += Vector2.Distance(p1, p0);
                                            ConstantDengerousPathV[t1, t2] += path_len;
                                            break;
                                        }
                                    }
                                    else if (bkgobj.RayType == QuasarRayType.VerticalHorizontal)
                                    {
                                        bool switch_state = false;
                                        Vector2 p0;
                                        bool t = MathUtils.IsIntersect(p1, p2, new Vector2(0, bkgobj.Position.Y), new Vector2(level_edge_length, bkgobj.Position.Y), out p0);
                                        if (t)
                                        {
                                            path_len += Vector2.Distance(p1, p0);
                                            ConstantDengerousPathH[t1, t2] += path_len;
                                            switch_state = true;
                                        }
                                        t = MathUtils.IsIntersect(p1, p2, new Vector2(bkgobj.Position.X, 0), new Vector2(bkgobj.Position.X, level_edge_length), out p0);
                                        if (t)
                                        {
                                            path_len += Vector2.Distance(p1, p0);
                                            ConstantDengerousPathV[t1, t2] += path_len;
                                            switch_state = true;
                                        }
                                        if (switch_state)
                                            break;
                                    }
                                    path_len += Vector2.Distance(p1, p2);
                                }
                            }
                        }
                    }
                    bkgobj.DengerousPathH = ConstantDengerousPathH;
                    bkgobj.DengerousPathV = ConstantDengerousPathV;
                }
            }
            // Gravity fields store only the per-pair length table, DangerousPathLength.
            for (int i = 0; i < bkgobj_manager.Count; i++)
            {
                if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.GravityField)
                {
                    GravityField bkgobj = (GravityField)bkgobj_manager.objects[i];
                    ConstantDengerousPathLength = new float[Count, Count];
                    for (int t1 = 0; t1 < Count; ++t1)
                    {
                        for (int t2 = 0; t2 < Count; ++t2)
                        {
                            if (t1 != t2)
                            {
                                float add_path_length = 0;
                                List<Vector2> path = ShortPathes1[new Vector2(t1, t2)];
                                for (int m = 0; m < path.Count - 1; m++)
                                {
                                    Vector2 point1 = path[m];
                                    Vector2 point2 = path[m + 1];
                                    if (point1 == point2)
                                        continue;
                                    float k2 = (point2.Y - point1.Y) / (point2.X - point1.X);
                                    float b2 = point1.Y - k2 * point1.X;
                                    float x0 = bkgobj_manager.objects[i].Position.X;
                                    float y0 = bkgobj_manager.objects[i].Position.Y;
                                    float A = bkgobj.a * bkgobj.a;
                                    float B = bkgobj.b * bkgobj.b;
                                    float k = B + k2 * k2 * A;
                                    float c = 2 * k2 * (b2 - y0) * A - 2 * x0 * B;
                                    float bb = x0 * x0 * B + (b2 - y0) * (b2 - y0) * A - A * B;
                                    if (c * c - 4 * k * bb < 0)
                                        continue;
                                    float x1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    float x2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    float y1, y2;
                                    if (x1 != x2)
                                    {
                                        y1 = k2 * x1 + b2;
                                        y2 = k2 * x2 + b2;
                                    }
                                    else
                                    {
                                        y1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                        y2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    }

                                    if (Math.Max(point1.X, point2.X) >= x1 && Math.Min(point1.X, point2.X) <= x1 &&
                                            Math.Max(point1.Y, point2.Y) >= y1 && Math.Min(point1.Y, point2.Y) <= y1
                                            || Math.Max(point1.X, point2.X) >= x2 && Math.Min(point1.X, point2.X) <= x2 &&
                                            Math.Max(point1.Y, point2.Y) >= y2 && Math.Min(point1.Y, point2.Y) <= y2)
                                    {
                                        add_path_length += Vector2.Distance(point1, point2);
                                        Vector2 p1_p2 = new Vector2(x2, y2);
                                        add_path_length += Vector2.Distance(point1, p1_p2);
                                        ConstantDengerousPathLength[t1, t2] = add_path_length;
                                    }
                                }
                            }
                        }
                    }
                    bkgobj.DangerousPathLength = ConstantDengerousPathLength;
                }
            }


            // Death stars are circles, so both semi-axes are the radius.
            for (int i = 0; i < bkgobj_manager.Count; i++)
            {
                if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.DeathStar)
                {
                    DeathStar bkgobj = (DeathStar)bkgobj_manager.objects[i];
                    ConstantDengerousPath = new Dictionary<Point, float>();
                    ConstantDengerousPathLength = new float[Count, Count];
                    for (int t1 = 0; t1 < Count; ++t1)
                    {
                        for (int t2 = 0; t2 < Count; ++t2)
                        {
                            if (t1 != t2)
                            {
                                float add_path_length = 0;
                                List<Vector2> path = ShortPathes1[new Vector2(t1, t2)];

                                for (int m = 0; m < path.Count - 1; m++)
                                {
                                    Vector2 point1 = path[m];
                                    Vector2 point2 = path[m + 1];
                                    if (point1 == point2)
                                        continue;
                                    float k2 = (point2.Y - point1.Y) / (point2.X - point1.X);
                                    float b2 = point1.Y - k2 * point1.X;
                                    float x0 = bkgobj_manager.objects[i].Position.X;
                                    float y0 = bkgobj_manager.objects[i].Position.Y;
                                    float A = bkgobj.Radius * bkgobj.Radius;
                                    float B = bkgobj.Radius * bkgobj.Radius;
                                    float k = B + k2 * k2 * A;
                                    float c = 2 * k2 * (b2 - y0) * A - 2 * x0 * B;
                                    float bb = x0 * x0 * B + (b2 - y0) * (b2 - y0) * A - A * B;
                                    if (c * c - 4 * k * bb < 0)
                                        continue;
                                    float x1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    float x2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    float y1, y2;
                                    if (x1 != x2)
                                    {
                                        y1 = k2 * x1 + b2;
                                        y2 = k2 * x2 + b2;
                                    }
                                    else
                                    {
                                        y1 = (-c + (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                        y2 = (-c - (float)Math.Sqrt(c * c - 4 * k * bb)) / (2 * k);
                                    }

                                    Vector2 p1 = new Vector2(x1, y1);
                                    Vector2 p2 = new Vector2(x2, y2);
                                    if (Math.Max(point1.X, point2.X) >= x1 && Math.Min(point1.X, point2.X) <= x1 &&
                                            Math.Max(point1.Y, point2.Y) >= y1 && Math.Min(point1.Y, point2.Y) <= y1
                                            || Math.Max(point1.X, point2.X) >= x2 && Math.Min(point1.X, point2.X) <= x2 &&
                                            Math.Max(point1.Y, point2.Y) >= y2 && Math.Min(point1.Y, point2.Y) <= y2)
                                    {
                                        add_path_length += Vector2.Distance(point1, point2);
                                        float add_path = Vector2.Distance(p1, p2);
                                        if (ConstantDengerousPath.ContainsKey(new Point(t1, t2)))
                                            ConstantDengerousPath[new Point(t1, t2)] = ConstantDengerousPath[new Point(t1, t2)] + add_path;
                                        else
                                            ConstantDengerousPath.Add(new Point(t1, t2), add_path);
                                        Vector2[] line = new Vector2[2];
                                        line[0] = point1;
                                        line[1] = point2;
                                        Lines.Add(line);
                                        ConstantDengerousPathLength[t1, t2] = add_path_length;
                                    }
                                }
                            }
                        }
                    }
                    bkgobj.DengerousPath = ConstantDengerousPath;
                    bkgobj.DengerousPathLength = ConstantDengerousPathLength;
                }
            }
        }

        /// <summary>
        /// Symmetric straight distances with a zero diagonal. The real-distance copy starts equal,
        /// and ComputePathMatrix replaces blocked pairs. attacked_list is created here and handed
        /// to the weapon manager, so the weapon manager's writes are what the planners read.
        /// </summary>
        public void ComputeDistanceMatrix()
        {
            DistanceMatrix = new float[Count, Count];
            RealDistanceMatrix = new float[Count, Count];
            for (int i = 0; i < Count; ++i)
            {
                for (int j = 0; j < Count; ++j)
                {
                    DistanceMatrix[i, j] = Distance(i, j);
                    RealDistanceMatrix[i, j] = DistanceMatrix[i, j];
                }
            }
            attacked_list = new int[Utils.MaxTeamNumberWithNeutral, Count];
            weapon_manager.SetAttackedList(ref attacked_list);
        }

        /// <summary>
        /// Two towers are neighbours when the segment between their positions crosses no edge of
        /// any third tower's bounding box. Each third box is checked edge by edge: top, right,
        /// bottom, left. Cost grows with the cube of the tower count.
        /// </summary>
        public void FindNeighbors()
        {
            TowersNeighbors = new List<List<int>>();
            for (int i = 0; i < Count; i++)
            {
                Vector2 pos = Towers[i].Position;
                List<int> my_neighbors = new List<int>();
                for (int j = 0; j < Count; j++)
                {
                    if (j != i)
                    {
                        Vector2 pos_j = Towers[j].Position;
                        bool res_final = true;
                        for (int k = 0; k < Count; k++)
                        {
                            if (k != i && k != j)
                            {
                                Rectangle position = Towers[k].BoundingBox;
                                Vector2 p1 = new Vector2(position.X, position.Y);
                                Vector2 p2 = new Vector2(position.X + position.Width, position.Y);
                                bool res = MathUtils.IsIntersect(pos, pos_j, p1, p2);
                                if (res)
                                {
                                    res_final = false;
                                    break;
                                }
                                p1 = new Vector2(position.X + position.Width, position.Y);
                                p2 = new Vector2(position.X + position.Width, position.Y + position.Height);
                                res = MathUtils.IsIntersect(pos, pos_j, p1, p2);
                                if (res)
                                {
                                    res_final = false;
                                    break;
                                }
                                p1 = new Vector2(position.X, position.Y + position.Height);
                                p2 = new Vector2(position.X + position.Width, position.Y + position.Height);
                                res = MathUtils.IsIntersect(pos, pos_j, p1, p2);
                                if (res)
                                {
                                    res_final = false;
                                    break;
                                }
                                p1 = new Vector2(position.X, position.Y);
                                p2 = new Vector2(position.X, position.Y + position.Height);
                                res = MathUtils.IsIntersect(pos, pos_j, p1, p2);
                                if (res)
                                {
                                    res_final = false;
                                    break;
                                }
                            }
                        }
                        if (res_final)
                        {
                            my_neighbors.Add(j);
                        }
                    }
                }
                TowersNeighbors.Add(my_neighbors);
            }
        }

        /// <summary>
        /// Finds towers of the given team visible from an arbitrary point. Towers within 1 px of
        /// the point are ignored both as targets and as blockers, and only that team's towers can
        /// block.
        /// </summary>
        public List<int> FindNeighbors(Vector2 pos, int team)
        {
            List<int> my_neighbors = new List<int>();
            Vector2 pos_i = pos;
            for (int j = 0; j < Count; j++)
            {
                Vector2 pos_j = Towers[j].Center;
                if (Vector2.Distance(pos_j, pos_i) < 1)
                    continue;
                if (Towers[j].Team != team)
                    continue;
                bool res_final = true;
                for (int k = 0; k < Count; k++)
                {
                    if (Vector2.Distance(pos_i, Towers[k].Center) < 1)
                        continue;
                    if (k != j && Towers[k].Team == team)
                    {
                        Rectangle position = Towers[k].BoundingBox;
                        Vector2 p1 = new Vector2(position.X, position.Y);
                        Vector2 p2 = new Vector2(position.X + position.Width, position.Y);
                        bool res = MathUtils.IsIntersect(pos_i, pos_j, p1, p2);
                        if (res)
                        {
                            res_final = false;
                            break;
                        }
                        p1 = new Vector2(position.X + position.Width, position.Y);
                        p2 = new Vector2(position.X + position.Width, position.Y + position.Height);
                        res = MathUtils.IsIntersect(pos_i, pos_j, p1, p2);
                        if (res)
                        {
                            res_final = false;
                            break;
                        }
                        p1 = new Vector2(position.X, position.Y + position.Height);
                        p2 = new Vector2(position.X + position.Width, position.Y + position.Height);
                        res = MathUtils.IsIntersect(pos_i, pos_j, p1, p2);
                        if (res)
                        {
                            res_final = false;
                            break;
                        }
                        p1 = new Vector2(position.X, position.Y);
                        p2 = new Vector2(position.X, position.Y + position.Height);
                        res = MathUtils.IsIntersect(pos_i, pos_j, p1, p2);
                        if (res)
                        {
                            res_final = false;
                            break;
                        }
                    }
                }

                if (res_final)
                {
                    my_neighbors.Add(j);
                }
            }
            return my_neighbors;
        }

        /// <summary>
        /// Concatenates each team's tower neighbour lists; the planners walk the distinct copies.
        /// </summary>
        public void ComputeTeamNeighbors()
        {
            TeamNeighbors = new List<int>[Utils.MaxTeamNumberWithNeutral];
            for (int t = 1; t < Utils.MaxTeamNumberWithNeutral; t++)
            {
                TeamNeighbors[t] = new List<int>();
                for (int i = 0; i < Count; i++)
                {
                    if(Towers[i].Team == t)
                        TeamNeighbors[t].AddRange(TowersNeighbors[i]);
                }
            }

            UniqueTeamNeighbors = new List<int>[Utils.MaxTeamNumberWithNeutral];
            for (int t = 1; t < Utils.MaxTeamNumberWithNeutral; t++)
                UniqueTeamNeighbors[t] = TeamNeighbors[t].Distinct().ToList();
        }

        public void SetTeamChangedFunc()
        {
            for (int i = 0; i < Count; ++i)
                Towers[i].TeamChanged += new EventHandler<EventArgs>(TeamChangedEvent);
        }

        /// <summary>
        /// Keeps neighbour lists current after a capture. The old team's list is rebuilt from its
        /// remaining towers, the new team's list gets the captured tower's neighbours appended, and
        /// the player's hull is recomputed. Team 0 is skipped because its slot is unused.
        /// </summary>
        private void TeamChangedEvent(object sender, EventArgs e)
        {
            if (((Tower)sender).TeamOld > 0)
            {
                TeamNeighbors[((Tower)sender).TeamOld] = new List<int>();
                for (int i = 0; i < Count; ++i)
                {
                    if (Towers[i].Team == ((Tower)sender).TeamOld)
                        TeamNeighbors[((Tower)sender).TeamOld].AddRange(TowersNeighbors[i]);
                }
                UniqueTeamNeighbors[((Tower)sender).TeamOld] = TeamNeighbors[((Tower)sender).TeamOld].Distinct().ToList();
            }
            if (((Tower)sender).Team > 0)
            {
                TeamNeighbors[((Tower)sender).Team].AddRange(TowersNeighbors[((Tower)sender).Index]);
                UniqueTeamNeighbors[((Tower)sender).Team] = TeamNeighbors[((Tower)sender).Team].Distinct().ToList();
            }
            FindMyTowers();
            ConvexHullPts = ConvexHull.CreateConvexHull(MyTowersPos);
        }

        /// <summary>
        /// Tries to save a tower. Team-mates are ranked by spare = health - incoming damage -
        /// (Level - 1) x 3, least spare first, and those whose half beats their incoming damage and
        /// who hold more than Level x 4 are taken. Once their halves plus the tower's health exceed
        /// its incoming damage, all are sent at half and true is returned; otherwise nothing is
        /// sent. Example: health 5 and incoming 20 with helpers giving 10 and 8: 15 is not enough,
        /// 23 is.
        /// </summary>
        public bool SendHelpToTower(int IndexToSend, float[] towers_under_attack)
        {
            int team = Towers[IndexToSend].Team;
            List<int> team_towers_close = new List<int>();
            List<AttackTower> sorted_attack = new List<AttackTower>();
            
            for (int i = 0; i < Count; i++)
            {
                if (Towers[i].Team == team && i != IndexToSend)
                {
                    team_towers_close.Add(i);
                    AttackTower attack_honey = new AttackTower(i, -1, -1f, -1, -1, Towers[i].Health, -1);
                    sorted_attack.Add(attack_honey);
                }
            }
            
            for (int i = 0; i < sorted_attack.Count; i++)
            {
                sorted_attack[i].score = sorted_attack[i].start_health - towers_under_attack[sorted_attack[i].start_ind] - (Towers[sorted_attack[i].start_ind].Level - 1) * 3;
            }
            
            List<AttackTower> sent_towers_close = new List<AttackTower>();

            List<AttackTower> answer = sorted_attack.OrderBy(x => x.score).ToList();

            int expected_new_health = 0;
            bool continue_attacking = true;

            for (int i = 0; i < answer.Count; i++)
            {
                int way_for_tower = answer[i].start_ind;
                if (Towers[way_for_tower].Health / 2 > towers_under_attack[way_for_tower] && Towers[way_for_tower].Health > Towers[way_for_tower].Level * 4)
                {
                    expected_new_health += Towers[way_for_tower].Health / 2;
                    AttackTower helper_tower = new AttackTower(way_for_tower, IndexToSend, -1f, -1, -1, Towers[way_for_tower].Health, -1);
                    sent_towers_close.Add(helper_tower);
                    if (expected_new_health + Towers[IndexToSend].Health > towers_under_attack[IndexToSend])
                    {
                        continue_attacking = false;
                        break;
                    }
                }
            }
            if (!continue_attacking)
            {
                for (int i = 0; i < sent_towers_close.Count; i++)
                {
                    AttackCastle(sent_towers_close[i].start_ind, sent_towers_close[i].end_ind, 1);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the segment crosses any listed fence.
        /// </summary>
        private bool FindIntersectionWithFence(List<int> fences_ind, Vector2 p1, Vector2 p2)
        {
            bool function_result = false;

            for (int i = 0; i < fences_ind.Count; i++)
            {
                if (((Fence)bkgobj_manager.objects[fences_ind[i]]).IsIntersect(p1, p2))
                {
                    function_result = true;
                    break;
                }
            }
            return function_result;
        }

        /// <summary>
        /// Builds a visibility graph over towers and fence end points. An edge exists only when its
        /// segment crosses no fence, and fence points within 30 px of the screen edge are unusable.
        /// Each ordered tower pair then gets a straight route or a shortest-path detour, stored in
        /// ShortPathes, ShortPathes1 and RealDistanceMatrix.
        /// </summary>
        public void ComputePathMatrix()
        {
            int fence_number = 0;
            List<int> fences_ind = new List<int>();
            for (int i = 0; i < bkgobj_manager.Count; i++)
            {
                if (bkgobj_manager.objects[i].BkgObjType == BackgroundObjectType.Fence)
                {
                    fence_number++;
                    fences_ind.Add(i);
                }
            }
            PathMatrix = new float[Count + fence_number * 2, Count + fence_number * 2];
            for (int i = 0; i < Count + fence_number * 2; i++)
            {
                for (int j = 0; j < Count + fence_number * 2; j++)
                {
                    PathMatrix[i, j] = float.MaxValue;
                }
            }
            ShortPathes = new Dictionary<Vector2, List<int>>();
            ShortPathes1 = new Dictionary<Vector2, List<Vector2>>();
            Vector2 min_dist = Vector2.One * 30;
            {
                Vector2 q1;
                Vector2 q2;
                float distance;
                for (int k1 = 0; k1 < fences_ind.Count; ++k1)
                {
                    for (int k2 = k1 + 1; k2 < fences_ind.Count; ++k2)
                    {
                        q1 = ((Fence)bkgobj_manager.objects[fences_ind[k1]]).Spoint1;
                        q2 = ((Fence)bkgobj_manager.objects[fences_ind[k2]]).Spoint1;

                        // Four end-point combinations per fence pair (start-start, start-end,
                        // end-start, end-end); the matrix is filled symmetrically.
                        if (!FindIntersectionWithFence(fences_ind, q1, q2))
                        {
                            distance = Distance(q1, q2);
                            if (CloseToScreenBorder(q1, min_dist) | CloseToScreenBorder(q2, min_dist))
                                distance = float.MaxValue;
                            PathMatrix[Count + k1 * 2, Count + k2 * 2] = distance;
                            PathMatrix[Count + k2 * 2, Count + k1 * 2] = PathMatrix[Count + k1 * 2, Count + k2 * 2];
                        }
                        q1 = ((Fence)bkgobj_manager.objects[fences_ind[k1]]).Spoint1;
                        q2 = ((Fence)bkgobj_manager.objects[fences_ind[k2]]).Epoint1;
                        if (!FindIntersectionWithFence(fences_ind, q1, q2))
                        {
                            distance = Distance(q1, q2);
                            if (CloseToScreenBorder(q1, min_dist) | CloseToScreenBorder(q2, min_dist))
                                distance = float.MaxValue;
                            PathMatrix[Count + k1 * 2, Count + k2 * 2 + 1] = distance;
                            PathMatrix[Count + k2 * 2 + 1, Count + k1 * 2] = PathMatrix[Count + k1 * 2, Count + k2 * 2 + 1];
                        }
                        q1 = ((Fence)bkgobj_manager.objects[fences_ind[k1]]).Epoint1;
                        q2 = ((Fence)bkgobj_manager.objects[fences_ind[k2]]).Spoint1;
                        if (!FindIntersectionWithFence(fences_ind, q1, q2))
                        {
                            distance = Distance(q1, q2);
                            if (CloseToScreenBorder(q1, min_dist) | CloseToScreenBorder(q2, min_dist))
                                distance = float.MaxValue;
                            PathMatrix[Count + k1 * 2 + 1, Count + k2 * 2] = distance;
                            PathMatrix[Count + k2 * 2, Count + k1 * 2 + 1] = PathMatrix[Count + k1 * 2 + 1, Count + k2 * 2];
                        }
                        q1 = ((Fence)bkgobj_manager.objects[fences_ind[k1]]).Epoint1;
                        q2 = ((Fence)bkgobj_manager.objects[fences_ind[k2]]).Epoint1;
                        if (!FindIntersectionWithFence(fences_ind, q1, q2))
                        {
                            distance = Distance(q1, q2);
                            if (CloseToScreenBorder(q1, min_dist) | CloseToScreenBorder(q2, min_dist))
                                distance = float.MaxValue;
                            PathMatrix[Count + k1 * 2 + 1, Count + k2 * 2 + 1] = distance;
                            PathMatrix[Count + k2 * 2 + 1, Count + k1 * 2 + 1] = PathMatrix[Count + k1 * 2 + 1, Count + k2 * 2 + 1];
                        }
                    }
                    // Fence-end-to-tower edges; only the fence end's distance to the screen border
                    // matters here.
                    for (int i = 0; i < Count; i++)
                    {
                        q1 = ((Fence)bkgobj_manager.objects[fences_ind[k1]]).Spoint1;
                        q2 = Towers[i].Position;
                        if (!FindIntersectionWithFence(fences_ind, q1, q2))
                        {
                            distance = Distance(q1, q2);
                            if (CloseToScreenBorder(q1, min_dist))
                                distance = float.MaxValue;
                            PathMatrix[Count + k1 * 2, i] = distance;
                            PathMatrix[i, Count + k1 * 2] = PathMatrix[Count + k1 * 2, i];
                        }
                        q1 = ((Fence)bkgobj_manager.objects[fences_ind[k1]]).Epoint1;
                        q2 = Towers[i].Position;
                        if (!FindIntersectionWithFence(fences_ind, q1, q2))
                        {
                            distance = Distance(q1, q2);
                            if (CloseToScreenBorder(q1, min_dist))
                                distance = float.MaxValue;
                            PathMatrix[Count + k1 * 2 + 1, i] = distance;
                            PathMatrix[i, Count + k1 * 2 + 1] = PathMatrix[Count + k1 * 2 + 1, i];
                        }
                    }
                }
            }

            for (int i = 0; i < Count; i++)
            {
                for (int j = 0; j < Count; j++)
                {
                    if (i != j)
                    {
                        // The direct route runs from the top of tower i to tower j's position.
                        // ShortPathes1 gets [i top, i top, j, j], with each end doubled to reach
                        // four points.
                        Vector2 q1 = Towers[i].PositionTop;
                        Vector2 q2 = Towers[j].Position;
                        if (!FindIntersectionWithFence(fences_ind, q1, q2))
                        {
                            PathMatrix[i, j] = Distance(q1, q2);
                            PathMatrix[j, i] = PathMatrix[i, j];
                            List<Vector2> sorted_path1 = new List<Vector2>();
                            sorted_path1.Add(Towers[j].Position);
                            sorted_path1.Add(Towers[j].Position);
                            sorted_path1.Add(Towers[i].PositionTop);
                            sorted_path1.Add(Towers[i].PositionTop);
                            List<Vector2> reverse_path1 = new List<Vector2>(sorted_path1);
                            reverse_path1.Reverse();
                            ShortPathes1.Add(new Vector2(i, j), reverse_path1);
                        }
                        else
                        {
                            // Blocked pair: a shortest-path search from i over fence nodes. Other
                            // towers start as visited, so routes pass only through fence points.
                            // Each step moves to the unvisited node nearest the current node along
                            // one edge, or to any unvisited node if none is reachable, then
                            // relaxes distances from it.
                            int matrix_length = fences_ind.Count * 2 + Count;
                            int[] visited = new int[matrix_length];
                            float[] prevDist = new float[matrix_length];
                            int[] path = new int[matrix_length];
                            for (int k = 0; k < matrix_length; k++)
                            {
                                if ((k != i) && (k != j) && (k < Count))
                                {
                                    visited[k] = 1;
                                }
                            }
                            for (int k = 0; k < matrix_length; k++)
                            {
                                path[k] = (int)i;
                            }
                            for (int k = 0; k < matrix_length; k++)
                            {
                                float dsitance = PathMatrix[i, k];
                                prevDist[k] = dsitance;
                            }
                            int index = i;
                            visited[index] = 1;
                            path[index] = 0;
                            prevDist[index] = 0;
                            while (visited.Sum() != (fences_ind.Count * 2 + Count))
                            {
                                float min_dist_tmp = float.MaxValue;
                                int min_dist_ind = -1;
                                for (int i_1 = 0; i_1 < matrix_length; i_1++)
                                {
                                    float distance = PathMatrix[index, i_1];
                                    if ((visited[i_1] == 0) && distance < min_dist_tmp)
                                    {
                                        min_dist_tmp = distance;
                                        min_dist_ind = i_1;
                                    }
                                }
                                index = min_dist_ind;
                                if (index == -1)
                                {
                                    for (int i_1 = 0; i_1 < matrix_length; i_1++)
                                    {
                                        if (visited[i_1] == 0)
                                        {
                                            index = i_1;
                                            break;
                                        }
                                    }
                                }
                                if (index != -1)
                                {
                                    visited[index] = 1;
                                    for (int i_1 = 0; i_1 < matrix_length; i_1++)
                                    {
                                        float distance = PathMatrix[index, i_1];
                                        if ((prevDist[i_1] > (prevDist[index] + distance)))
                                        {
                                            prevDist[i_1] = (prevDist[index] + distance);
                                            path[i_1] = (int)index;
                                        }
                                    }
                                }
                            }
                            // Walks predecessors back from j. Fence node n maps to fence (n -
                            // Count) / 2, using its sp_p point when even and ep_p when odd.
                            // Example with Count 2: route 0 -> 2 -> 1 gives [tower 1, fence 0
                            // sp_p, tower 0], padded to end with tower 0 twice and reversed to
                            // [tower 0, tower 0, sp_p, tower 1].
                            List<int> sortestPath = new List<int>();
                            List<Vector2> above_fences_path = new List<Vector2>();
                            int path_tmp = (int)j;
                            sortestPath.Add(path_tmp);
                            Vector2 tmp1 = Towers[j].Position;
                            above_fences_path.Add(tmp1);
                            while (path_tmp != (int)i)
                            {
                                sortestPath.Add(path[path_tmp]);
                                if (path[path_tmp] != (int)i && path_tmp != (int)i)
                                {
                                    int temp_vec = path[path_tmp] - Count;
                                    if (temp_vec % 2 == 0)
                                        above_fences_path.Add(((Fence)bkgobj_manager.objects[fences_ind[temp_vec / 2]]).sp_p);
                                    else
                                        above_fences_path.Add(((Fence)bkgobj_manager.objects[fences_ind[temp_vec / 2]]).ep_p);

                                }
                                path_tmp = path[path_tmp];
                            }
                            sortestPath[sortestPath.Count - 1] = ((int)i);
                            sortestPath.Reverse();
                            ShortPathes.Add(new Vector2(i, j), sortestPath);
                            // A 0 in DistanceMatrix marks the pair as fence-blocked; the true
                            // length goes to RealDistanceMatrix.
                            DistanceMatrix[i, j] = 0;
                            RealDistanceMatrix[i, j] = prevDist[j];

                            tmp1 = Towers[i].Position;
                            above_fences_path.Add(tmp1);
                            // Padding keeps every route at four or more points: two points get
                            // both ends doubled, and three get the last one doubled.
                            if (above_fences_path.Count == 2)
                            {
                                above_fences_path.Insert(0, above_fences_path[0]);
                                above_fences_path.Add(above_fences_path[2]);
                            }
                            else if (above_fences_path.Count == 3)
                            {
                                above_fences_path.Add(above_fences_path[2]);
                            }
                            List<Vector2> reverse_path = new List<Vector2>(above_fences_path);
                            reverse_path.Reverse();
                            ShortPathes1.Add(new Vector2(i, j), reverse_path);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// True within min_dist of any screen edge, inclusive. With 30 px, x = 25 or x = width - 30
        /// counts as too close.
        /// </summary>
        private bool CloseToScreenBorder(Vector2 point, Vector2 min_dist)
        {
            if (point.X <= min_dist.X || current_screen_size.X - point.X <= min_dist.X)
                return true;
            if (point.Y <= min_dist.Y || current_screen_size.Y - point.Y <= min_dist.Y)
                return true;
            return false;
        }

        /// <summary>
        /// Each tower writes its own element.
        /// </summary>
        public void Save(System.Xml.XmlWriter writer)
        {
            if (Towers.Count == 0) return;
            for (int i = 0; i < Towers.Count; ++i)
            {
                Towers[i].Save(writer);
            }
        }

        /// <summary>
        /// Reads one tower element. Type is required and parsed case-insensitively, so an unknown
        /// value throws before anything is added. A missing or unparsable WType falls back to
        /// Normal.
        /// </summary>
        public void Load(System.Xml.XmlReader reader, Vector2 level_screen_size)
        {

            TowerType house_type = (TowerType)Enum.Parse(typeof(TowerType), reader["Type"], true);
            WeaponType weapon_type = WeaponType.Normal;
            try
            {
                weapon_type = (WeaponType)Enum.Parse(typeof(WeaponType), reader["WType"], true);
            }
            catch { }
            int level = int.Parse(reader["Level"]);
            int team = int.Parse(reader["Team"]);
            int health = int.Parse(reader["Health"]);
            Vector2 position;
            position.X = int.Parse(reader["X"]);
            position.Y = int.Parse(reader["Y"]);
            // Rescales a position from the level's authoring size. The offset from the level
            // centre is scaled by the smaller of the two size ratios, keeping proportions, and
            // re-centred on the screen. Example: a level of 800x480 on a 1600x900 screen uses
            // 1.875, so (500,240) becomes (987.5,450), rounded to (988,450). A NaN ratio becomes
            // 0.
            if (level_screen_size != current_screen_size)
            {
                Vector2 dif = position - level_screen_size / 2f;
                Vector2 stretch = new Vector2((float)Math.Min(current_screen_size.X / level_screen_size.X, current_screen_size.Y / level_screen_size.Y));
                if (float.IsNaN(stretch.X))
                    stretch.X = 0;
                if (float.IsNaN(stretch.Y))
                    stretch.Y = 0;
                Vector2 new_dif = dif * stretch;
                position = new Vector2(current_screen_size.X / 2, current_screen_size.Y / 2) + new_dif;

            }
            position.X = (float)Math.Round(position.X);
            position.Y = (float)Math.Round(position.Y);
            // Random start delay of 0, 200, 400, 600 or 800.
            int times = generator.Next(0, 5) * 200;
            if (house_type == TowerType.Normal)
            {
                MainBase tmp = new MainBase(weapon_type, level, team, health);
                tmp.Initialise(position);
                Towers.Add(tmp);
            }
            if (house_type == TowerType.FastShooter)
            {
                FastBase tmp = new FastBase(weapon_type, level, team, health);
                tmp.Initialise(position);
                Towers.Add(tmp);
            }
            if (house_type == TowerType.MoneyMaker)
            {
                MoneyBase tmp = new MoneyBase(weapon_type, level, team, health);
                tmp.Initialise(position);
                Towers.Add(tmp);
            }
            if (house_type == TowerType.Defender)
            {
                DefendBase tmp = new DefendBase(weapon_type, level, team, health);
                tmp.Initialise(position);
               Towers.Add(tmp);
            }
            // Index is set to the list position that the matrices and neighbour lists use.
            Towers[Towers.Count - 1].Index = Towers.Count - 1;
            Towers[Towers.Count - 1].StartDelay = times;
        }
    }
}
