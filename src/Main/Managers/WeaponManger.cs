/*
 * Keeps every projectile in flight and runs its life cycle: Add takes a pooled Weapon, gives it
 * the precomputed path between two towers, charges its damage to the launching tower and records
 * the launch. Each Update then drops destroyed shots, totals damage per team, moves the shots, and
 * resolves shot-shot, shot-tower, defence-base, background-object and particle-wave contacts in
 * that order. Remove undoes a launch's bookkeeping: it decrements the shared attack matrix and
 * returns the shot to the free queue. The attack matrix, defence bases, background objects,
 * EffectsManager and ShortPathes come from outside, through the setters or public fields, and must
 * be in place before Add or Update run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Main.BackgroundObjects;
using Main.Towers;
using Particles;

namespace Main.Managers
{
	class WeaponManger
	{
		/// <summary>
		/// Only the size of the initial pool; Add creates a new Weapon when the queue is empty, so
		/// this is not a hard cap.
		/// </summary>
		private const int ProjectileNumber = 200; // Количество снарядов
		/// <summary>
		/// Live shots in launch order; the removal loops walk it from the end so RemoveAt does not
		/// shift indices still to be visited.
		/// </summary>
		public List<Weapon> Projectiles; // Задействованные снаряды
		/// <summary>
		/// Recycled Weapon objects; Remove puts shots back here and Add takes them out again.
		/// </summary>
		Queue<Weapon> FreeProjectiles; // Свободные снаряды
		List<DefendBase> DefenceBases;
		List<BackgroundObject> BackgroundObjs;

        public event EventHandler<EventArgs> WeaponLaunched;

		public EffectsManager EffectsManager;
		public ParticleManager particle_manager;

		// Счетчик максимального числа снарядов                         
		public int MaxProjectileNumber;
		// Счетчик количества снарядов за определенное время (например для обучения нейросети игре)
		int[] ProjectileCounter;

		// Количество энергии в снарядах пропорционально их урону сумарный по командам
		public float[] WeaponTotalHealth;

		// Множество кратчайших путей между любыми башнями DefenceTower     
        public Dictionary<Vector2, List<Vector2>> ShortPathes;

		/// <summary>
		/// Rolling per-frame timings in milliseconds times ten; Update fills TimeDL1 to TimeDL3
		/// with the general update, shot-shot and shot-tower phases.
		/// </summary>
		public List<float> TimeDL1 = new List<float>();
		public List<float> TimeDL2 = new List<float>();
		public List<float> TimeDL3 = new List<float>();
		public List<float> TimeDL4 = new List<float>();
		private Stopwatch FrametimeStopwatch = new Stopwatch();
		private Stopwatch FrametimeStopwatch1 = new Stopwatch();
		/// <summary>
		/// A list is trimmed only when it already holds more than this, so each list settles at 201
		/// entries.
		/// </summary>
		private int frames2save = 200;

		// Размер ячейки сетки
		private float ProjectileDiameter;

		// Размер сетки в ячейках
		int ProjectileGridWidth; //количество ячеек сетки по вертикали
		int ProjectileGridHeight; //количество ячеек сетки по горизонтали
		int ProjectileGridSize; // Общее число ставок в сетке (Width*Height) с учетом максимальных размеров ячейки

		// Максимальное число снарядов в одной ячейке сетки при параллельной проверке
		private static int MaxCellSize = 5;
		int[] ProjectileCellSize;

		// Матрица, показывающая скольоко снарядов летит в башню другой команды. 
		// Первое измерение - номер атакован (включительно)
		// Второе измерение - номер башни, которую атакуют
		int[,] atacked_list;

		// Числа в каждой ячейке сетки указывают на индекс в массиве ProjectileGridData
		int[] ProjectileGrid;

        /// <summary>
        /// Returns null for any index outside 0..Count-1 instead of throwing.
        /// </summary>
        public Weapon GetWeapon(int index)
        {
            if (index > -1 && index < Count)
                return Projectiles[index];
            else
                return null;
        }
		/// <summary>
		/// Stores the caller's array itself, so the increments and decrements made by Add and
		/// Remove are visible to the caller; both index it by the shot's team and the target tower
		/// index.
		/// </summary>
		public void SetAttackedList(ref int[,] attacked_list)
		{
			this.atacked_list = attacked_list;
		}
		/// <summary>
		/// Swaps in an empty live list and zeroed launch counters; the free queue is left as it is.
		/// </summary>
		public void Clear()
		{
			// Создать список всех снарядов
			Projectiles = new List<Weapon>();
			ProjectileCounter = new int[5];
		}
		/// <summary>
		/// Sums truncated damage per team into slot Team - 1, so team 1 lands in slot 0; shots of
		/// 2.7 and 3.2 for team 1 give 2 + 3 = 5.
		/// </summary>
		public int[] WeaponPerTeam()
		{
			int[] temp_arr = new int[Utils.MaxTeamNumber];
			for (int i = 0; i < Count; i++)
				temp_arr[Projectiles[i].Team - 1] += (int)Projectiles[i].Damage;
			return temp_arr;
		}
		#region Initialization

		/// <summary>
		/// Fills the free queue with ProjectileNumber fresh shots so that early launches reuse
		/// objects.
		/// </summary>
		public WeaponManger(ParticleManager particle_manager)
		{
			this.particle_manager = particle_manager;

			// Создать список подсчета снарядов
			ProjectileCounter = new int[5];

			// Indexed directly by Team, with no offset, so the neutral team has a slot of its own.
			WeaponTotalHealth = new float[Utils.MaxTeamNumberWithNeutral];

			// Создать список всех снарядов
			Projectiles = new List<Weapon>();

			// Создать список свободных снарядов
			FreeProjectiles = new Queue<Weapon>();

			// Наполнить его снарядами
			for (int i = 0; i < ProjectileNumber; i++)
				FreeProjectiles.Enqueue(new Weapon());
		}
		/// <summary>
		/// Returns the live array rather than a copy, so the caller sees later launches and the
		/// effect of ZeroBalloonsCounter, up to the next Clear.
		/// </summary>
		public int[] GetBalloonsCounter()
		{
			return ProjectileCounter;
		}
		public void ZeroBalloonsCounter()
		{
			for (int i = 0; i < ProjectileCounter.Length; i++)
				ProjectileCounter[i] = 0;
		}
		public void SetDefenceBases(List<DefendBase> DefenceBases)
		{
			this.DefenceBases = DefenceBases;
		}
		public void SetBackgroundObjects(List<BackgroundObject> bkg_objs)
		{
		    this.BackgroundObjs = bkg_objs;
		}
        #endregion

		#region Add/Remove/Fuse/Conut weapons
		// Добавление нового снаряда
		public Weapon Add(Tower start_home, Tower destination_home, int damage)
		{
			// Reuses a pooled shot when one is available, otherwise allocates a new one.
			Weapon w;
			if (FreeProjectiles.Count > 0)
				w = FreeProjectiles.Dequeue();
			else
				w = new Weapon();

			// The path is looked up by (start index, destination index); the dictionary indexer
			// throws if ShortPathes has no such pair.
			w.Initialize(start_home, destination_home, ShortPathes[new Vector2(start_home.Index, destination_home.Index)]);
			w.Damage = damage;

			Projectiles.Add(w);
			
			// Launch tallies are kept per team of the launching tower, which must stay below the
			// counter's length of 5.
			ProjectileCounter[start_home.Team]++;
			// The shot's damage is paid for out of the launching tower's health.
			start_home.Health -= damage;
            atacked_list[start_home.Team, destination_home.Index] += 1;

			// Raised only after the shot is in the live list and all counters are updated.
			if (WeaponLaunched != null)
				WeaponLaunched(this, EventArgs.Empty);

			return w;
		}
        /// <summary>
        /// Слияение снарядов в одной точке и одну башню
        /// </summary>
        public void FuseWeapons()
        {
            // Shots fuse only when they share a target tower and have exactly equal positions,
            // since Vector2 equality compares the components exactly.
            for (int j = Count - 1; j > -1; j--)
            {
                for (int i = Count - 1; i > -1; i--)
                {
                    if (j != i &&
                        Projectiles[j].DestinationTower == Projectiles[i].DestinationTower &&
                        Projectiles[j].Position == Projectiles[i].Position)
                    {
                        // When j is the higher index, j is folded into i and deleted; the break
                        // matters because index j no longer refers to this shot, and the outer
                        // loop carries on with j - 1, which is still valid.
                        if (j > i)
                        {
                            Projectiles[i].Damage += Projectiles[j].Damage;
                            // Remove takes the shot off atacked_list and returns it to the pool.
                            Remove(j);
                            break;
                        }
                        else
                        {
                            // Here i is above j, so removing i does not shift j and the inner scan
                            // can keep going. Fused shots are taken off atacked_list and returned
                            // to the pool.
                            Projectiles[j].Damage += Projectiles[i].Damage;
                            Remove(i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Spawns a collision burst for each live shot and empties the list from the end.
        /// </summary>
        public void ExplodeAllWeapons()
        {
            for (int j = Count - 1; j > -1; j--)
            {
                particle_manager.AddProhectileProhectileCollision1(Projectiles[j]);
                Projectiles.RemoveAt(j);
            }
        }
        /// <summary>
        /// Element 0 counts shots of MyTeam, element 1 counts shots of every other team above 0, so
        /// team 0 shots are counted in neither.
        /// </summary>
        public int[] CountTeamsMembers(int MyTeam)
        {
            int[] counters = new int[2];
            for (int i = 0; i < Count; i++)
                if (Projectiles[i].Team == MyTeam) counters[0]++;
                else if (Projectiles[i].Team != MyTeam && Projectiles[i].Team > 0) counters[1]++;
            return counters;
        }
        #endregion

		#region Update/Remove WP Manager
		/// <summary>
		/// Обновление всех снарядов
		/// </summary>
		public void Update(GameTime gameTime)
		{
			// The timed block removes shots flagged ReadyToBeDestroyed before anything else, so no
			// later phase sees them.
			FrametimeStopwatch.Reset(); FrametimeStopwatch.Start();

			// Обновление общего состояния снарядов
			// Также удаление уничтоженных снарядов

			// Удаление уничтоженных снарядов
			for (int i = Projectiles.Count - 1; i >= 0; i--)
				if (Projectiles[i].State == WeaponStates.ReadyToBeDestroyed)
					Remove(i);

			// Обновление счетчика максимального количества снарядов
			if (Projectiles.Count > MaxProjectileNumber)
				MaxProjectileNumber = Projectiles.Count;

			// Per-team damage totals are rebuilt from zero each frame, from the damage each shot
			// holds just before its own Update.
			Array.Clear(WeaponTotalHealth, 0, WeaponTotalHealth.Length);
			for (int i = Projectiles.Count - 1; i >= 0; i--)
			{
				WeaponTotalHealth[Projectiles[i].Team] += Projectiles[i].Damage;
				Projectiles[i].Update(gameTime);
			}

			FrametimeStopwatch.Stop();
			if (TimeDL1.Count > frames2save) TimeDL1.RemoveAt(0);
			TimeDL1.Add((float)FrametimeStopwatch.Elapsed.TotalMilliseconds * 10f);

			FrametimeStopwatch.Reset(); FrametimeStopwatch.Start();
			// Обработка коллизий снаряд-снаряд
			UpdateProjectileProjectileCollision(gameTime);
			FrametimeStopwatch.Stop();
			if (TimeDL2.Count > frames2save) TimeDL2.RemoveAt(0);
			TimeDL2.Add((float)FrametimeStopwatch.Elapsed.TotalMilliseconds * 10f);

			FrametimeStopwatch.Reset(); FrametimeStopwatch.Start();
			// Обработка коллизий снаряд-вражеская башня
			UpdateProjectileTowerCollision();
			FrametimeStopwatch.Stop();
			if (TimeDL3.Count > frames2save) TimeDL3.RemoveAt(0);
			TimeDL3.Add((float)FrametimeStopwatch.Elapsed.TotalMilliseconds * 10f);

			UpdateDefence();

			// Обработка коллизий снаряд-Объекты фона
            WeaponBackgroundObjectsCollision();
            // A shot is removed when its distance from the screen centre is within its own radius
            // of a wave's ring radius; for a wave radius of 300, a shot at 310 with radius 12
            // gives |10| <= 12 and is removed.
            for (int i = 0; i < particle_manager.ParticleWaves.Count; i++)
                for (int j = Count - 1; j > -1; j--)
                    if (Math.Abs(Vector2.Distance(Projectiles[j].Position, SettingsManager.ScreenSize / 2f) - particle_manager.ParticleWaves[i].radius) <= Projectiles[j].Radius)
                    {
                        this.particle_manager.AddProhectileProhectileCollision1(Projectiles[j]);
                        this.Remove(j);
                    }
		}
		/// <summary>
		/// The shot must be read for the attack-matrix decrement and re-queued before RemoveAt,
		/// because afterwards ind refers to a different shot.
		/// </summary>
		private void Remove(int ind)
		{
            atacked_list[Projectiles[ind].Team, Projectiles[ind].DestinationTowerIndex] -= 1;
            FreeProjectiles.Enqueue(Projectiles[ind]);
			Projectiles.RemoveAt(ind);
		}
		#endregion

		#region Update Projectile/Tower/Projectiles
		/// <summary>
		/// Обработка коллизий столкновения двух снарядов
		/// </summary>
		private void UpdateProjectileProjectileCollision(GameTime gameTime)
		{
			// Each unordered pair with i < j is tested once; state is read again for every pair,
			// so a shot changed by an earlier pair in this pass is checked against its new state.
			for (int i = 0; i < Projectiles.Count; i++)
                if (Projectiles[i].State == WeaponStates.Normal)
				    for (int j = i + 1; j < Projectiles.Count; j++)
                        if (Projectiles[j].State == WeaponStates.Normal)
						    ProjectilesCollision(i, j);
		}
		private bool ProjectilesCollision(int i, int j)
		{
			bool delj = false;
			// Overlap means the centre distance is below the sum of the radii.
			if (i != j &&
                Projectiles[i].State == WeaponStates.Normal &&
                Projectiles[j].State == WeaponStates.Normal &&
				Vector2.Distance(Projectiles[i].Position, Projectiles[j].Position) < Projectiles[i].Radius + Projectiles[j].Radius)
			{
                // Same-team shots merge only when target and type match and both are more than 70
                // units from their destination; any other same-team contact is ignored.
                if (Projectiles[i].Team == Projectiles[j].Team &&
                    Projectiles[i].DestinationTower == Projectiles[j].DestinationTower &&
					Projectiles[i].Type == Projectiles[j].Type &&
					Vector2.Distance(Projectiles[i].Position, Projectiles[i].DestinationPosition) > 70 &&
					Vector2.Distance(Projectiles[j].Position, Projectiles[j].DestinationPosition) > 70)
				{
					MusicManager.PlaySoundEffect("WeaponMergeSameTeam");
					// The strictly larger shot absorbs the smaller one; on equal damage j absorbs
					// i. For 6 and 4, i ends with 10 and j is set to follow i.
					if (Projectiles[i].Damage > Projectiles[j].Damage)
					{
						Projectiles[i].Damage += Projectiles[j].Damage;

						Projectiles[j].InitTargetToFollow(Projectiles[i]);
						delj = true;
					}
					else
					{
						Projectiles[j].Damage += Projectiles[i].Damage;
						Projectiles[i].InitTargetToFollow(Projectiles[j]);
					}
				}
                else if (Projectiles[i].Team != Projectiles[j].Team)
				{
					// Enemy shots of equal damage both start destruction and both leave a burst.
					if (Projectiles[i].Damage == Projectiles[j].Damage)
					{
						MusicManager.PlaySoundEffect("WeaponCollision");
						Projectiles[i].InitDestruction();
						Projectiles[j].InitDestruction();

						this.particle_manager.AddProhectileProhectileCollision1(Projectiles[i]);
						this.particle_manager.AddProhectileProhectileCollision1(Projectiles[j]);

						delj = true;
					}
                    else if (Projectiles[i].Damage > Projectiles[j].Damage)	{
						MusicManager.PlaySoundEffect("WeaponMerge");
						Projectiles[i].Damage -= Projectiles[j].Damage;
                        this.particle_manager.AddProhectileProhectileCollision1(Projectiles[j]);
						Projectiles[j].InitDestruction();
						delj = true;
					}
					else {
						MusicManager.PlaySoundEffect("WeaponMerge");
						Projectiles[j].Damage -= Projectiles[i].Damage;
						this.particle_manager.AddProhectileProhectileCollision1(Projectiles[i]);
						Projectiles[i].InitDestruction();
					}
				}
			}
			// True when shot j was the one absorbed or destroyed.
			return delj;
		}
		#endregion
		#region Proj-Tower collision
		/// <summary>
		/// Обработка коллизий снаряд-башня
		/// </summary>
		private void UpdateProjectileTowerCollision()
		{
            // Only Normal shots that touch their destination tower are handled here; the state
            // change at the end keeps a shot from hitting twice.
            for (int i = Projectiles.Count - 1; i >= 0; i--)
                if (Projectiles[i].State == WeaponStates.Normal && Projectiles[i].IsTouchTheHouse())
                {
                    if (Projectiles[i].DestinationTower.Team == Projectiles[i].Team)
                    {
                        MusicManager.PlaySoundEffect("WeaponTowerCollisionSameTeam");
                        // A friendly tower gains the full damage when its WType matches the shot
                        // type and half otherwise, truncated: damage 7 of the other type adds 3.
                        if (Projectiles[i].DestinationTower.WType == Projectiles[i].Type)
                            Projectiles[i].DestinationTower.Health += (int)Projectiles[i].Damage;
                        else
                            Projectiles[i].DestinationTower.Health += (int)(Projectiles[i].Damage / 2);

                    }
                    else
                    {
                        MusicManager.PlaySoundEffect("WeaponTowerCollision");

                        // Взрыв снаряда при касании домика
                        this.particle_manager.AddProhectileProhectileCollision1(Projectiles[i]);

                        if (Projectiles[i].Type == WeaponType.Normal)
                        {
                            Projectiles[i].DestinationTower.Health -= (int)Projectiles[i].Damage;

                            // Only a strictly negative result captures the tower: health 5 hit for
                            // 8 becomes -3, the team flips and health becomes 3, while exactly 0
                            // keeps the owner.
                            if (Projectiles[i].DestinationTower.Health < 0)
                            {
                                FrametimeStopwatch1.Reset(); FrametimeStopwatch1.Start();
                                Projectiles[i].DestinationTower.Team = Projectiles[i].Team;
                                FrametimeStopwatch1.Stop();
                                Projectiles[i].DestinationTower.Health *= -1;
                            }
                        }
                        else if (Projectiles[i].Type == WeaponType.Freeze) Projectiles[i].DestinationTower.StartFreezeTimer((int)(Projectiles[i].Damage * 1000));
						else if (Projectiles[i].Type == WeaponType.Virus) Projectiles[i].DestinationTower.StartVirusTimer((int)(Projectiles[i].Damage * 1000));
                    }
                    // The shot is not removed here; it stays in the list in the HeatingTower
                    // state.
                    Projectiles[i].State = WeaponStates.HeatingTower;
                }
		}
		#endregion
        /// <summary>
        /// Each defence base that still has DefendWeapon left strikes at most one shot per frame,
        /// the nearest enemy Normal shot inside its area.
        /// </summary>
        public void UpdateDefence()
        {
            for (int dfb = 0; dfb < DefenceBases.Count; dfb++)
            {
                // Rebuilt for every base so that stored indices reflect removals made by earlier
                // bases in this call.
                List<Vector2> list = new List<Vector2>();
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (Projectiles[i].State == WeaponStates.Normal &&
                        DefenceBases[dfb].Team != Projectiles[i].Team && DefenceBases[dfb].DefendWeapon > 0 &&
                        DefenceBases[dfb].isInsideDefenceArea(Projectiles[i].Position))
                    {
                        // Packs the distance into X and the list index into Y so that sorting by X
                        // gives the nearest shot.
                        list.Add(new Vector2(Vector2.Distance(DefenceBases[dfb].Position, Projectiles[i].Position), i));
                    }
                }
                if (list.Count > 0)
                {
                    List<Vector2> sorted_list = list.OrderBy(v => v.X).ToList<Vector2>();
                    int projectile_index = (int)sorted_list[0].Y;
                    MusicManager.PlaySoundEffect("DTowerShock");
                    // EffectsManager must have been assigned before the first Update.
                    EffectsManager.AddLightning(DefenceBases[dfb].LightningPos, Projectiles[projectile_index].Position, Projectiles[projectile_index], DefenceBases[dfb]);
                    DefenceBases[dfb].SubstructDefendWeapon(Projectiles[projectile_index]);
                    // The shot is removed once the strike leaves it with less than 1 damage.
                    if (Projectiles[projectile_index].Damage < 1f)
                    {
                        this.particle_manager.AddTowerProhectileCollision1(Projectiles[projectile_index]);
                        Remove(projectile_index);
                    }
                }
            }
        }
		#region Проверка коллизий - снаряды - объекты фона
		/// <summary>
		/// Обработка коллизий столкновения снаряда с пустотой и чёрной дырой
		/// </summary>
		public void WeaponBackgroundObjectsCollision()
		{
			// Если нет объектов - нет коллизий
			if (BackgroundObjs.Count == 0)
				return;

			// Set when the shot has been removed, so the slow-down handling below does not touch
			// an index that now holds a different shot or lies past the end.
			bool DelelteWeapon; 
            for (int i = Count - 1; i >= 0; i--)
            {
                if (Projectiles[i].State == WeaponStates.Normal)
                {
                    bool IsInside = false;
                    DelelteWeapon = false;
                    for (int j = 0; j < BackgroundObjs.Count; j++)
                    {
                        // Non-gravity objects may drain the shot's damage through UpdateWeapon;
                        // gravity fields only mark whether the shot is inside one.
                        if (BackgroundObjs[j].BkgObjType != BackgroundObjectType.GravityField &&
                            Count > 0)
                        {
                            int damage_reducion_status = BackgroundObjs[j].UpdateWeapon(Projectiles[i], j);
                            if (Projectiles[i].Damage <= 0)
                            {
                                // A burst is shown only for these three object types, and only
                                // when UpdateWeapon returned status 2; the shot is removed either
                                // way.
                                if (BackgroundObjs[j].BkgObjType == BackgroundObjectType.Quasar || BackgroundObjs[j].BkgObjType == BackgroundObjectType.Nuclear ||
                                BackgroundObjs[j].BkgObjType == BackgroundObjectType.DeathStar)
                                    if (damage_reducion_status == 2)
                                        this.particle_manager.AddProhectileProhectileCollision1(Projectiles[i]);
                                Remove(i);
                                DelelteWeapon = true;
                                break;
                            }
                        }
                        else if (BackgroundObjs[j].BkgObjType == BackgroundObjectType.GravityField && 
                            ((GravityField)BackgroundObjs[j]).IsInsideField(Projectiles[i]))
                            IsInside = true;
                    }
                    if (!DelelteWeapon)
                    {
                        if (IsInside)
                        {
                            // MoveSpeedOld of 0 means the shot is not slowed; the first frame
                            // inside a field saves the multiplier and divides it by 4, so 1
                            // becomes 0.25.
                            if (Projectiles[i].MoveSpeedOld == 0)
                            {
                                Projectiles[i].MoveSpeedOld = Projectiles[i].TimeMultiplier;
                                Projectiles[i].TimeMultiplier /= 4; // Затормаживание в 4 раза от нормы
                            }
                        }
                        else if (Projectiles[i].MoveSpeedOld > 0)
                        {
                            // On leaving every field the saved multiplier is restored and the
                            // marker is reset to 0.
                            Projectiles[i].TimeMultiplier = Projectiles[i].MoveSpeedOld;
                            Projectiles[i].MoveSpeedOld = 0;
                        }
                    }
                }
			}
		}
		#endregion

		#region Draw
		/// <summary>
		/// Отрисовка всех снарядов
		/// </summary>
		public void DrawAdditive1(GraphicsDevice graphicsDevice, SpriteBatch sprite_batch, Texture2D texture)
		{
            // Shots are drawn in list order, so later launches are drawn over earlier ones.
            for (int i = 0; i < Count; i++)
                Projectiles[i].DrawAdditive1(sprite_batch);
		}
		public void DrawNorm1(GraphicsDevice graphicsDevice, SpriteBatch sprite_batch, Texture2D texture)
		{
            for (int i = 0; i < Count; i++)
                Projectiles[i].DrawNorm1(sprite_batch);
		}
		public void DrawAdditive2(GraphicsDevice graphicsDevice, SpriteBatch sprite_batch)
		{
            for (int i = 0; i < Count; i++)
            {
                Projectiles[i].DrawAdditive2(sprite_batch);
            }
		}
		public void DrawNorm2(GraphicsDevice graphicsDevice, SpriteBatch sprite_batch)
		{
            // Each shot is given its list index along with the sprite batch.
            for (int i = 0; i < Count; i++)
                Projectiles[i].DrawNorm2(sprite_batch, i);
		}
		#endregion
		/// <summary>
		/// Количество снарядов в полёте
		/// </summary>
		public int Count
		{
			// Live shots only; pooled shots in the free queue are not counted.
			get { return Projectiles.Count; }
		}
	}
}
