/*
 * Plain data bundle of a tower's type, weapon type, level, team, health and position.
 */
using Microsoft.Xna.Framework;

namespace Main.Towers
{
    public class BaseParams
    {
        public TowerType type;
        public WeaponType wtype;
        public int level;
        public int myteam;
        public int health;
        public Vector2 pos = Vector2.Zero;
    }
}
