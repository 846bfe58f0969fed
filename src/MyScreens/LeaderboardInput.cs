using System;
using Main.Managers;

namespace MyScreens
{
    /// <summary>
    /// Name entry pop-up the leaderboard opens before a score is submitted. Select stores the
    /// name in the settings and submits the score, back just closes.
    /// </summary>
    class LeaderboardInput : TextInputScreen
    {
        HiScoreScreen owner;

        public LeaderboardInput(HiScoreScreen owner)
            : base("enter your name", SettingsManager.Name)
        {
            this.owner = owner;
        }

        protected override void Submit(string text)
        {
            SettingsManager.Name = text;
            owner.SubmiteScore();
            ExitScreen();
        }
    }
}
