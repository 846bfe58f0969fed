/*
 * Keeps each team's money balance and, per team, six independent timers, one for each special
 * attack kind selected by BooleanImageGameButtonType. SetTimeLimit starts a timer, Update advances
 * it once per frame, and CheckTimer reads it, returning a nonzero value while it is still running.
 * Balances and timers live in parallel lists indexed by team, all sized to TeamsNumber in the
 * constructor, so every team argument must lie between 0 and TeamsNumber - 1 or the list indexer
 * throws. Clean resets balances only, and running timers keep going.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Main.Managers
{
    public class MoneyManager
    {
        /// <summary>
        /// Balances are floats so fractional income adds up across calls, and GetTeamMoney rounds
        /// down only when the balance is read.
        /// </summary>
        private List<float> TeamsMoney;
        private int TeamsNumber;
        /// <summary>
        /// Copied into a timer's limit whenever SetTimeLimit starts it, and compared against
        /// accumulated milliseconds, so it is a duration in milliseconds shared by all six attack
        /// kinds and all teams.
        /// </summary>
        private int TimeLimit;

        /// <summary>
        /// Milliseconds accumulated since the matching timer started, advanced only while its limit
        /// is above zero.
        /// </summary>
        private List<int> elapsed_fireball_time;
        private List<int> elapsed_freeze_time;
        private List<int> elapsed_toxic_time;
        private List<int> elapsed_gravity_time;
        private List<int> elapsed_blackhole_time;
        private List<int> elapsed_quasar_time;

        /// <summary>
        /// A limit above zero marks the timer as running and zero marks it idle; Update sets it
        /// back to zero once the elapsed time passes it.
        /// </summary>
        private List<int> elapsed_fireball_time_limit;
        private List<int> elapsed_freeze_time_limit;
        private List<int> elapsed_toxic_time_limit;
        private List<int> elapsed_gravity_time_limit;
        private List<int> elapsed_blackhole_time_limit;
        private List<int> elapsed_quasar_time_limit;

        public MoneyManager(int TeamsNumber, int TimeLimit)
        {
            this.TeamsNumber = TeamsNumber;
            this.TimeLimit = TimeLimit;
            // The argument sets capacity only, so the loop below adds the zero entries that
            // indexing by team needs.
            TeamsMoney = new List<float>(TeamsNumber);
            for (int i = 0; i < TeamsNumber; i++)
                TeamsMoney.Add(0.0f);
            elapsed_fireball_time = new List<int>(TeamsNumber);
            elapsed_freeze_time = new List<int>(TeamsNumber);
            elapsed_toxic_time = new List<int>(TeamsNumber);
            elapsed_gravity_time = new List<int>(TeamsNumber);
            elapsed_blackhole_time = new List<int>(TeamsNumber);
            elapsed_quasar_time = new List<int>(TeamsNumber);
            elapsed_fireball_time_limit = new List<int>(TeamsNumber);
            elapsed_freeze_time_limit = new List<int>(TeamsNumber);
            elapsed_toxic_time_limit = new List<int>(TeamsNumber);
            elapsed_gravity_time_limit = new List<int>(TeamsNumber);
            elapsed_blackhole_time_limit = new List<int>(TeamsNumber);
            elapsed_quasar_time_limit = new List<int>(TeamsNumber);
            for (int i = 0; i < TeamsNumber; i++)
            {
                elapsed_fireball_time.Add(0);
                elapsed_freeze_time.Add(0);
                elapsed_toxic_time.Add(0);
                elapsed_gravity_time.Add(0);
                elapsed_blackhole_time.Add(0);
                elapsed_quasar_time.Add(0);
                elapsed_fireball_time_limit.Add(0);
                elapsed_freeze_time_limit.Add(0);
                elapsed_toxic_time_limit.Add(0);
                elapsed_gravity_time_limit.Add(0);
                elapsed_blackhole_time_limit.Add(0);
                elapsed_quasar_time_limit.Add(0);
            }
        }

        /// <summary>
        /// Each running timer gains the frame's elapsed milliseconds truncated to int. Example:
        /// with TimeLimit 5000 and 16.67 ms frames, each frame adds 16; after 312 frames elapsed is
        /// 4992, after 313 it is 5008, which exceeds 5000, so both values go back to zero. Because
        /// of the truncation, timers run a little longer than real time.
        /// </summary>
        public void Update(GameTime game_time) 
        {
            for (int i = 0; i < TeamsNumber; i++)
            {
                if (elapsed_fireball_time_limit[i] > 0)
                {
                    elapsed_fireball_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    // The test is strict, so a timer whose elapsed time equals its limit stays
                    // running for one more frame.
                    if (elapsed_fireball_time[i] > elapsed_fireball_time_limit[i])
                    {
                        // Zeroing the limit as well is what stops further accumulation and makes
                        // CheckTimer report zero.
                        elapsed_fireball_time[i] = 0;
                        elapsed_fireball_time_limit[i] = 0;
                    }
                }
                if (elapsed_freeze_time_limit[i] > 0)
                {
                    elapsed_freeze_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    if (elapsed_freeze_time[i] > elapsed_freeze_time_limit[i])
                    {
                        elapsed_freeze_time[i] = 0;
                        elapsed_freeze_time_limit[i] = 0;
                    }
                }
                if (elapsed_toxic_time_limit[i] > 0)
                {
                    elapsed_toxic_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    if (elapsed_toxic_time[i] > elapsed_toxic_time_limit[i])
                    {
                        elapsed_toxic_time[i] = 0;
                        elapsed_toxic_time_limit[i] = 0;
                    }
                }
                if (elapsed_gravity_time_limit[i] > 0)
                {
                    elapsed_gravity_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    if (elapsed_gravity_time[i] > elapsed_gravity_time_limit[i])
                    {
                        elapsed_gravity_time[i] = 0;
                        elapsed_gravity_time_limit[i] = 0;
                    }
                }
                if (elapsed_blackhole_time_limit[i] > 0)
                {
                    elapsed_blackhole_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    if (elapsed_blackhole_time[i] > elapsed_blackhole_time_limit[i])
                    {
                        elapsed_blackhole_time[i] = 0;
                        elapsed_blackhole_time_limit[i] = 0;
                    }
                }
                if (elapsed_quasar_time_limit[i] > 0)
                {
                    elapsed_quasar_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                    if (elapsed_quasar_time[i] > elapsed_quasar_time_limit[i])
                    {
                        elapsed_quasar_time[i] = 0;
                        elapsed_quasar_time_limit[i] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the configured limit, not the time left: TimeLimit while the timer runs, zero
        /// when idle. Button types other than the six attack kinds also give zero.
        /// </summary>
        public int CheckTimer(int team, BooleanImageGameButtonType attack_type) 
        {
            switch (attack_type)
            {
                case BooleanImageGameButtonType.AsteroidAttack:
                    return elapsed_fireball_time_limit[team];
                case BooleanImageGameButtonType.FreezeAttack:
                    return elapsed_freeze_time_limit[team];
                case BooleanImageGameButtonType.VirusAttack:
                    return elapsed_toxic_time_limit[team];
                case BooleanImageGameButtonType.GravityField:
                    return elapsed_gravity_time_limit[team];
                case BooleanImageGameButtonType.BlackHoleAttack:
                    return elapsed_blackhole_time_limit[team];
                case BooleanImageGameButtonType.QuasarAttack:
                    return elapsed_quasar_time_limit[team];
            }
            return 0;
        }

        /// <summary>
        /// Starts a timer by setting its limit without touching its elapsed time, so calling this
        /// again while it runs keeps the time already accumulated instead of restarting. If
        /// TimeLimit is zero or less, the timer never counts as running, and other button types are
        /// ignored.
        /// </summary>
        public void SetTimeLimit(int team, BooleanImageGameButtonType attack_type)
        {
            switch (attack_type)
            {
                case BooleanImageGameButtonType.AsteroidAttack:
                    elapsed_fireball_time_limit[team] = TimeLimit;
                    break;
                case BooleanImageGameButtonType.FreezeAttack:
                    elapsed_freeze_time_limit[team] = TimeLimit;
                    break;
                case BooleanImageGameButtonType.VirusAttack:
                    elapsed_toxic_time_limit[team] = TimeLimit;
                    break;
                case BooleanImageGameButtonType.GravityField:
                    elapsed_gravity_time_limit[team] = TimeLimit;
                    break;
                case BooleanImageGameButtonType.BlackHoleAttack:
                    elapsed_blackhole_time_limit[team] = TimeLimit;
                    break;
                case BooleanImageGameButtonType.QuasarAttack:
                    elapsed_quasar_time_limit[team] = TimeLimit;
                    break;
            }
        }

        /// <summary>
        /// Zeroes every balance but leaves the attack timers as they are.
        /// </summary>
        public void Clean()
        {
            for (int i = 0; i < TeamsMoney.Count; i++)
                TeamsMoney[i] = 0.0f;
        }

        /// <summary>
        /// Math.Floor rounds toward negative infinity: 12.7 gives 12, and -2.3 gives -3.
        /// </summary>
        public int GetTeamMoney(int team)
        {
            return (int)Math.Floor(TeamsMoney[team]);
        }

        public void AddTeamMoney(int team, float amount)
        {
            TeamsMoney[team] += amount;
        }

        /// <summary>
        /// Subtracts exactly the given amount with no lower bound, so the stored balance can go
        /// below zero.
        /// </summary>
        public void SubstructTeamMoney(int team, int amount)
        {
            TeamsMoney[team] -= amount;
        }
    }
}
