using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using GameStateManagementSample;

namespace MyScreens
{
	/// <summary>
	/// Level-select button. It starts locked and then shows only the locked image; once unlocked
	/// it shows the level number and the level's best score, once the level has one (ScoreManager
	/// gives -1 for a level not yet won).
	/// </summary>
	class LevelButton : ImageButton
	{
		public int LevelIndex;
		public int score;
		public bool LevelLocked = true;

		Rectangle textureLocked;
		SpriteFont scoreFont;

		public LevelButton(int levelIndex, string text, Rectangle texture, Rectangle texturePressed, Rectangle textureLocked, SpriteFont scoreFont, ScreenManager screenManager)
			: base(screenManager, text, texture, texturePressed)
		{
			LevelIndex = levelIndex;
			this.textureLocked = textureLocked;
			this.scoreFont = scoreFont;
			DrawText = true;
		}

		/// <summary>
		/// Drawn inside the screen's open sprite batch, from the menu sprite sheet like the other
		/// image buttons. The score sits centred along the bottom edge.
		/// </summary>
		public override void Draw(GameScreen screen)
		{
			SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

			if (LevelLocked)
			{
				spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, rectangle, textureLocked, FillColor * Alpha);
				return;
			}

			base.Draw(screen);
			if (score < 0)
				return;

			string score_text = score.ToString();
			Vector2 score_size = scoreFont.MeasureString(score_text);
			Vector2 score_pos = new Vector2((int)(rectangle.Center.X - score_size.X / 2), (int)(rectangle.Bottom - score_size.Y));
			spriteBatch.DrawString(scoreFont, score_text, score_pos, TextColor * Alpha);
		}
	}
}
