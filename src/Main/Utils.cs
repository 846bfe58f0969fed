using Microsoft.Xna.Framework;

using Main.Managers;

namespace Main
{
    /// <summary>
    /// Values and helpers shared by the level, its towers, weapons and attacks.
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// Team 0 is neutral (gray), teams 1 to 4 play.
        /// </summary>
        public const int MaxTeamNumberWithNeutral = 5;
        public const int MaxTeamNumber = 4;

        /// <summary>
        /// Normal, Freeze and Virus.
        /// </summary>
        public const int WeaponTypes = 3;

        /// <summary>
        /// Life time of the super attacks in milliseconds.
        /// </summary>
        public const int BlackHoleAttackActiveTime = 5000;
        public const int GravityAttackActiveTime = 5000;

        /// <summary>
        /// Names match TeamColors.GetColorStr index by index.
        /// </summary>
        public static readonly string[] TeamColorsStr = new string[] { "Gray", "Red", "Green", "Blue", "Yellow" };

        /// <summary>
        /// The player's team, as kept in the settings.
        /// </summary>
        public static int MyTeam
        {
            get { return SettingsManager.MyTeam; }
        }

        /// <summary>
        /// Blends from one colour to the other, ratio 0 gives from and 1 gives to.
        /// </summary>
        public static Color ColorInterpolation(Color from, Color to, float ratio)
        {
            return Color.Lerp(from, to, ratio);
        }

        public static bool CheckInternet()
        {
            // The score server counts as reachable when a TCP connection to it opens within a second.
            try
            {
                System.Uri server = new System.Uri(ScoreManager.ServerAddress);
                using (var client = new System.Net.Sockets.TcpClient())
                    return client.ConnectAsync(server.Host, server.Port).Wait(1000) && client.Connected;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
