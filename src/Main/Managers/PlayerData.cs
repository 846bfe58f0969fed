/*
 * Holds one player's name, score and date and draws them as a single row of text with a rank
 * number in front.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Main.Managers
{
    class PlayerData
    {
        public static int GUIDLength = 36;

        public string Name = "", UniqueUserName;

        public string GetUserName { get { return Name;} }

        public int Score;
        public string Date;

        public void Draw(SpriteBatch sprite_batch, SpriteFont font, 
            Vector2 position, Color color, Vector2 score_shift, 
            Vector2 date_shift, int order)
        {
            sprite_batch.DrawString(font, order + ".", position, color);
            sprite_batch.DrawString(font, GetUserName, position + new Vector2(40, 0), color);
            Vector2 tmp_shift = date_shift;
            // Right-aligns the score so it ends 20 pixels left of the date column. Example: a
            // date_shift.X of 300 and a score width of 45 place the score at 235.
            tmp_shift.X -= (20 + font.MeasureString(Score.ToString()).X);
            sprite_batch.DrawString(font, Score.ToString(), position + tmp_shift, color);
            // Only the first ten characters of Date are shown, so Date must be non-null and at
            // least ten characters long or Substring throws.
            sprite_batch.DrawString(font, Date.Substring(0, 10), position + date_shift, color);
        }
    }
}
