using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Main
{
    /// <summary>
    /// Instruction lines of the in-level tutorials on levels 1 to 3, one line per step, in the
    /// order TutorialInfo shows them.
    /// </summary>
    static class StaticText
    {
        static readonly string[] level1 = new string[]
        {
            "hold R2 to enter attack mode",
            "move the left stick to choose a target",
            "press O to attack with half of the tower energy",
            "hold L1 to enter upgrade mode",
            "press Y to upgrade active tower"
        };

        static readonly string[] level2 = new string[]
        {
            "hold R2 to enter attack mode",
            "press left or right on the d-pad to choose a super attack",
            "press U to use super attack",
            "hold L2 (with R2) to use all your towers in attack",
            "move the left stick to choose a target",
            "press Y to attack with all the tower energy"
        };

        static readonly string[] level3 = new string[]
        {
            "hold R1 and L1 to switch to global upgrade mode",
            "press Y to upgrade all your towers"
        };

        public static string[] Level1()
        {
            return level1;
        }

        public static string[] Level2()
        {
            return level2;
        }

        public static string[] Level3()
        {
            return level3;
        }

        /// <summary>
        /// Width of the widest line and height of the tallest one in the given font.
        /// </summary>
        public static Vector2 MaxLineSize(SpriteFont font, string[] lines)
        {
            Vector2 max = Vector2.Zero;
            foreach (string line in lines)
            {
                Vector2 size = font.MeasureString(line);
                max.X = Math.Max(max.X, size.X);
                max.Y = Math.Max(max.Y, size.Y);
            }
            return max;
        }
    }
}
