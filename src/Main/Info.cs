/*
 * Info shows a notification plate with an icon and text at the top centre of the screen.
 * LoadContent must run first because the constructor uses the static font, sprite sheet and screen
 * size. Update moves TransitionAlpha from 0 to 1 over 500 ms, holds it for 30 seconds, ramps it
 * back to 0, and then clears Active. Draw slides the plate down from above the screen in
 * proportion to TransitionAlpha. StartFadeOut jumps straight to the fade-out and speeds it up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;


namespace Main
{
	class Info
	{
		private static SpriteFont 	Font;
		private static SpriteSheet  SpriteSheet;

		private static Rectangle pixel;
		private static Rectangle bkg_l;
		private static Rectangle bkg_m;
		private static Rectangle bkg_r;

		private Vector2 BkgPosition;
		private Vector2 IconPosition;
		private Vector2 TextPosition;

		private string icon_name;
		private string text;

		private int elapsed_time;
		private int icon_text_space = 5;
		/// <summary>
		/// These are in milliseconds. fade_time is the length of the slide in and of the slide out,
		/// and main_time is how long the plate stays fully shown.
		/// </summary>
		private float fade_time = 500;
		private float main_time = 30000;

		private Rectangle icon_src;
		public bool Active; 
		private int width;
		private int height;

		private float TransitionAlpha;

		/// <summary>
		/// Scales elapsed time. It is 1 normally and 10 after StartFadeOut.
		/// </summary>
		private int time_multiplier = 1;

		private static Vector2 ScreenSize;

		/// <summary>
		/// Must run before any Info is built. It loads the font and caches the plate's piece
		/// rectangles.
		/// </summary>
		public static void LoadContent(ContentManager content, SpriteSheet sprite_sheet, Vector2 screen_size)
		{
			Font = content.Load<SpriteFont>("Fonts/ShopTitle");
			SpriteSheet = sprite_sheet;
			ScreenSize = screen_size;

			pixel = SpriteSheet.SourceRectangle("pixel");
			bkg_l = SpriteSheet.SourceRectangle("UnlockPlateL");
			bkg_m = SpriteSheet.SourceRectangle("UnlockPlateM");
			bkg_r = SpriteSheet.SourceRectangle("UnlockPlateR");
		}

		/// <summary>
		/// msg[0] names the icon's sprite-sheet entry, and msg[1] is the text. The plate's width is
		/// the icon width plus the text width plus the gap between them.
		/// </summary>
		public Info(string[] msg)
		{
			icon_name = msg[0];
			text = msg[1];

			icon_src = SpriteSheet.SourceRectangle(icon_name);
			width = icon_src.Width + (int)Font.MeasureString(text).X + icon_text_space;
			height = Math.Max(bkg_l.Height, (int)Font.MeasureString(text).Y);

			// Y holds the plate height, and Draw uses it as the slide distance. X centres the
			// content width on the screen.
			BkgPosition = new Vector2((ScreenSize.X - width) / 2, height);

			IconPosition = new Vector2(0, (height - icon_src.Height) / 2);
			Vector2 text_size = Font.MeasureString(text);
			TextPosition = new Vector2(icon_src.Width + icon_text_space, (height - text_size.Y) / 2);

			Active = true;

			elapsed_time = 0;
		}

		public void Update(GameTime game_time)
		{
			if (Active == false) return;

			// The total run is main_time + 2 × fade_time = 31000 ms, after which Active becomes
			// false.
			elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds * time_multiplier;

			// Fade in. For example, 250 ms gives an alpha of 0.5.
			if (elapsed_time <= fade_time)
			{
				TransitionAlpha = (float)elapsed_time / fade_time;
			}
			else if (elapsed_time > fade_time && elapsed_time < main_time + fade_time)
			{
				TransitionAlpha = 1;
			}
			else
			{
				// Fade out. For example, 250 ms past 30500 gives an alpha of 0.5.
				TransitionAlpha = 1 - ((float)(elapsed_time - (main_time + fade_time)) / fade_time);
			}

			if (elapsed_time > main_time + 2 * fade_time)
			{
				Active = false;
			}
		}

		/// <summary>
		/// Jumps to the start of the fade-out. Together with the multiplier of 10, this makes the
		/// 500 ms fade finish in about 50 ms of game time.
		/// </summary>
		public void StartFadeOut()
		{
			elapsed_time = (int)(main_time + fade_time);
			time_multiplier = 10;
		}

		public void Draw(SpriteBatch sprite_batch)
		{
			if (Active == false) return;

			// With a height of 40, an alpha of 0 places the plate at −40 (off screen), 0.5 at −20,
			// and 1 at 0.
			Vector2 pos = new Vector2(BkgPosition.X, (BkgPosition.Y * TransitionAlpha) - BkgPosition.Y);
			sprite_batch.Draw(SpriteSheet.Texture, pos + new Vector2(-bkg_l.Width, 0), bkg_l, Color.White);
			// The middle piece is stretched to width + 10. The left cap sits just before it and
			// the right cap just after it.
			sprite_batch.Draw(SpriteSheet.Texture, new Rectangle((int)pos.X, (int)pos.Y, width + 10, height), bkg_m, Color.White);
			sprite_batch.Draw(SpriteSheet.Texture, pos + new Vector2(width + 10, 0), bkg_r, Color.White);

			Vector2 item_pos = pos + new Vector2(IconPosition.X, IconPosition.Y);
			sprite_batch.Draw(SpriteSheet.Texture, item_pos, icon_src, Color.White);

			item_pos = pos + new Vector2(TextPosition.X, TextPosition.Y);
			sprite_batch.DrawString(Font, text, item_pos, Color.White);
		}
	}
}
