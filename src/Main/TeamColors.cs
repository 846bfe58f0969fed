/*
 * Maps a team index to a display color, a color name and a lighter object tint, and supplies fixed
 * colors for three asteroid kinds; indices 1 to 4 are distinct teams and every other value,
 * including negatives, falls back to gray.
 */
using Microsoft.Xna.Framework;

namespace Main
{
    class TeamColors
    {
        /// <summary>
        /// Public and not readonly, so code can replace these; GetColors and the default branch of
        /// GetObjectColors pick up such changes, while GetColorStr keeps returning its fixed names.
        /// </summary>
        public static Color Team0 = Color.Gray;
        public static Color Team1 = Color.Red;
        public static Color Team2 = Color.Green;
        public static Color Team3 = Color.Blue;
        public static Color Team4 = Color.Yellow;

        public static Color GetColors(int TeamIndex)
        {
            switch (TeamIndex)
            {
                case 1: return Team1;
                case 2: return Team2;
                case 3: return Team3;
                case 4: return Team4;
                default: return Team0;
            }
        }

        public static string GetColorStr(int TeamIndex)
        {
            switch (TeamIndex)
            {
                case 1: return "Red";
                case 2: return "Green";
                case 3: return "Blue";
                case 4: return "Yellow";
                default: return "Gray";
            }
        }

        public static Color GetObjectColors(int TeamIndex)
        {
            switch (TeamIndex)
            {
                case 0: return Color.Gray;
                // With alpha 255, FromNonPremultiplied returns these RGB values unchanged.
                case 1: return Color.FromNonPremultiplied(255, 68, 68, 255);
                case 2: return Color.FromNonPremultiplied(68, 255, 68, 255);
                case 3: return Color.FromNonPremultiplied(68, 255, 255, 255);
                case 4: return Color.FromNonPremultiplied(255, 244, 68, 255);
                default: return Team0;
            }
        }


        /// <summary>
        /// Builds a new opaque Color each time it is read.
        /// </summary>
        public static Color FireAsteroid { get { return new Color(214, 165, 0, 255); } }
        public static Color IceAsteroid { get { return new Color(0, 172, 216, 255); } }
        public static Color ToxicAsteroid { get { return new Color(14, 214, 0, 255); } }

    }
}
