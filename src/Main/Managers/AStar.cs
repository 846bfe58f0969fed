using Microsoft.Xna.Framework;
#if RELEASEDEBUG || MEASUREDEBUG
    using Main;
#endif

#if MEASUREDEBUG
#endif

namespace Main.Managers
{
    public class TimeDamage
    {
        public float Time;
        public float Damage;

        public TimeDamage()
        {
        }
    }

    public class AttackTower
    {
        public int start_ind;
        public int end_ind;
        public float score;
        public int start_team;
        public int end_team;
        public int start_health;
        public int end_health;
        public float distance;
        public int time;
        public float[] expecting_health;
        public float health_fine;

        public AttackTower(int _start_ind, int _end_ind, float _score, int _start_team, int _end_team, int _start_health, int _end_health, float _distance, int _time, float _expecting_health, float _health_fine)
        {
            start_ind = _start_ind;
            end_ind = _end_ind;
            score = _score;
            start_team = _start_team;
            end_team = _end_team;
            start_health = _start_health;
            end_health = _end_health;
            distance = _distance;
            time = _time;
            expecting_health = new float[4];
            expecting_health[0] = _expecting_health;
            health_fine = _health_fine;

        }

        public AttackTower(int _start_ind, int _end_ind, float _score, int _start_team, int _end_team, int _start_health, int _end_health, float _distance, int _time, float[] _expecting_health, float _health_fine)
        {
            start_ind = _start_ind;
            end_ind = _end_ind;
            score = _score;
            start_team = _start_team;
            end_team = _end_team;
            start_health = _start_health;
            end_health = _end_health;
            distance = _distance;
            time = _time;
            expecting_health = _expecting_health;
            health_fine = _health_fine;

        }

        public AttackTower(int _start_ind, int _end_ind, float _score, int _start_team, int _end_team, int _start_health, int _end_health)
        {
            start_ind = _start_ind;
            end_ind = _end_ind;
            score = _score;
            start_team = _start_team;
            end_team = _end_team;
            start_health = _start_health;
            end_health = _end_health;
            distance = 0;
        }
    }

    public class TowerToAttack
    {
        public int tower_index;
        public float score;
        public float upgrade_score;
        public float distance;
        public int time;
        public float[] expecting_health;
        public int attack_group_index;

        public TowerToAttack(int _tower_index, int _attack_group_index, float _score, float _upgrade_score, float _distance, int _time, float _expecting_health)
        {
            tower_index = _tower_index;
            score = _score;
            upgrade_score = _upgrade_score;
            distance = _distance;
            time = _time;
            expecting_health = new float[4];
            expecting_health[0] = _expecting_health;
            attack_group_index = _attack_group_index;
        }

        public TowerToAttack(int _tower_index, int _attack_group_index, float _score, float _upgrade_score, float _distance, int _time, float[] _expecting_health)
        {
            tower_index = _tower_index;
            score = _score;
            upgrade_score = _upgrade_score;
            distance = _distance;
            time = _time;
            expecting_health = _expecting_health;
            attack_group_index = _attack_group_index;
        }
    }
}
