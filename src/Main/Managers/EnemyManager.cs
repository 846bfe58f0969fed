/*
 * Keeps one parameter record per enemy team: a team number, a delay (saved as "Delay"), and ten
 * float weights whose last slot holds an algorithm number. AddTeam and Load insert a record or
 * replace the one with the same team number. The getters search the list in order and return -1 or
 * null when no record has that team. Save and Load round-trip the records as CompTeamParams XML
 * attributes in invariant culture. GenerateWeights draws random weights within fixed ranges for
 * each slot, while AddTeam starts from the fixed standard set instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
namespace Main.Managers
{
    class EnemyTeamControlParams
    {
        public int Team;
        public int Time;
        /// <summary>
        /// Ten slots; index 9 carries the algorithm number that GetAlg truncates to int.
        /// </summary>
        public float[] Weights=new float[10];
        Random generator = new Random();
        /// <summary>
        /// Fills each slot from GenerateWeight with the same index, so every value falls inside
        /// that slot's range.
        /// </summary>
        public float[] GenerateWeights()
        {
            float[] weight = new float[10];
            weight[0] = GenerateWeight(0);
            weight[1] = GenerateWeight(1);
            weight[2] = GenerateWeight(2);
            weight[3] = GenerateWeight(3);
            weight[4] = GenerateWeight(4);
            weight[5] = GenerateWeight(5);
            weight[6] = GenerateWeight(6);
            weight[7] = GenerateWeight(7);
            weight[8] = GenerateWeight(8);
            weight[9] = GenerateWeight(9);
            return weight;
        }
        public float[] GenerateStandardWeights()
        {
            return new float[]{
            1f,0.05f,0.5f,20,0.01f,5f,30,10,15,0f
            };
        
        }
        /// <summary>
        /// Random.Next excludes its upper bound, so case 0 gives 1..99 divided by 10, i.e. 0.1 to
        /// 9.9, and case 1 gives 0.001 to 0.019; indexes outside 0..9 give 0.
        /// </summary>
        public float GenerateWeight(int weight_index)
        {
            switch (weight_index)
            {
                case 0:return generator.Next(1, 100) / 10f;
                case 1: return generator.Next(1, 20) / 1000f;
                case 2: return generator.Next(1,10) / 100f;
                case 3: return generator.Next(1, 100);
                case 4: return generator.Next(1, 100) / 1000f;
                case 5: return generator.Next(15, 50);
                case 6: return generator.Next(20, 50);
                case 7: return generator.Next(1, 20);
                case 8: return generator.Next(1, 20);
                case 9: return generator.Next(0, 1);
                default: return 0;
            }
        }
    }
    class EnemyManager
    {
        List<EnemyTeamControlParams> TeamParams;

        public int Count { get { return TeamParams.Count; } }
        public int GetAlg(int team)
        {
            for (int i = 0; i < TeamParams.Count; ++i)
                if (TeamParams[i].Team == team)
                    return (int)TeamParams[i].Weights[9];
            return -1;
        }
        public EnemyManager()
        {
            TeamParams = new List<EnemyTeamControlParams>();
        }
        /// <summary>
        /// Returns an array indexed by team number, with zero for teams that have no record; a team
        /// outside 0..Utils.MaxTeamNumber throws IndexOutOfRangeException.
        /// </summary>
        public int[] GetAttackTime()
        {
            int[] attacktimes = new int[Utils.MaxTeamNumber+1];
            for (int i = 0; i < Count; ++i)
            {
                attacktimes[TeamParams[i].Team] = TeamParams[i].Time;
            }
            return attacktimes;
        }
        public float[] GetWeights(int team)
        {
            for (int i = 0; i < TeamParams.Count; i++)
            {
               if(TeamParams[i].Team==team)
                   return TeamParams[i].Weights;
            }
            return null;
        }
        /// <summary>
        /// Always returns six zeros; Count only sets the initial capacity.
        /// </summary>
        public List<int> InitElapsedTime()
        {
            List<int> list = new List<int>(Count);
            for (int i = 0; i < 6; ++i)
                list.Add(0);
            return list;
        }
        void Clean()
        {
            TeamParams.Clear();
        }
        public int GetTime(int team)
        {
            for (int i = 0; i < TeamParams.Count; ++i)
                if (TeamParams[i].Team == team)
                    return TeamParams[i].Time;
            return -1;
        }
        /// <summary>
        /// Replaces every entry with the same team, not only the first, and appends only when none
        /// matched.
        /// </summary>
        public void AddTeam(int team,int time,int alg)
        {
            bool flag = false;
            EnemyTeamControlParams teamParams = new EnemyTeamControlParams();
            teamParams.Team = team;
            teamParams.Time = time;
            
            // Replaces the all-zero field array with the standard set, then stores alg in slot 9.
            teamParams.Weights = teamParams.GenerateStandardWeights();
            teamParams.Weights[9] = alg;
            for (int i = 0; i < TeamParams.Count;i++ )
            {
                if(TeamParams[i].Team==team)
                {
                    TeamParams[i] = teamParams;
                    flag = true;
                }
            }
            if (!flag)
            TeamParams.Add(teamParams);
        }
        /// <summary>
        /// Writes one element per team with attributes Team, Delay, Num and w1..wN, the same names
        /// Load reads back.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            for (int i = 0; i < TeamParams.Count;i++ )
            {
                writer.WriteStartElement("CompTeamParams", "");
                writer.WriteAttributeString(null, "Team", null, TeamParams[i].Team.ToString());
                writer.WriteAttributeString(null, "Delay", null, TeamParams[i].Time.ToString());
                writer.WriteAttributeString(null, "Num", null, TeamParams[i].Weights.Length.ToString());
                for (int j = 0; j < TeamParams[i].Weights.Length;j++ )
                {
                    writer.WriteAttributeString(null, "w" + (j + 1).ToString(), null, TeamParams[i].Weights[j].ToString(CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Reads attributes of the reader's current element, so the reader must sit on a
        /// CompTeamParams element; a missing or malformed number makes Parse throw.
        /// </summary>
        public void Load(XmlReader reader)
        {
            EnemyTeamControlParams param = new EnemyTeamControlParams();
            int val;

            val=int.Parse(reader["Team"]);param.Team = val;
            val = int.Parse(reader["Delay"]); param.Time = val;
            val = int.Parse(reader["Num"]);
            // Slots beyond Num keep zero from the ten-slot field array; a Num above ten throws on
            // the array index.
            for (int i = 1; i <= val;++i )
            {
                float val2 = float.Parse(reader["w" + i], CultureInfo.InvariantCulture);
                param.Weights[i - 1] = val2;
            }
            // Unlike AddTeam, stops at the first matching team.
            bool flag = false;
            for (int i = 0; i < TeamParams.Count; i++)
            {
                if (TeamParams[i].Team == param.Team)
                {
                    TeamParams[i] = param;
                    flag = true;
                    break;
                }
            }
            if (!flag)
                TeamParams.Add(param);
        }

    }
}
