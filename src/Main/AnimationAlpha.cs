using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Main
{
	/// <summary>
	/// Draws a whole texture and steps its colour alpha each frame from start to end alpha over frame_count frames.
	/// </summary>
	class AnimationAlpha
	{

		Texture2D sprite_strip;
		Rectangle destination_rect = new Rectangle( );
		float scale;

		int elapsed_time;
		int elapsed_time1;
		int frame_time;
		int frame_count;
		int current_frame;
		public Color color;
		public int FrameWidth;
		public int FrameHeight;
		public bool Active;
		public bool Looping;
		public Vector2 Position;



		public int first_delay = 0;//frame lerin ilkinden önce belli bir süre bekle geç sonra frame geçişi yapsın

		float step;
		int start_alpha;
		public void Initialize( Texture2D texture, Vector2 position, int start_alpha, int end_alpha, int frame_count, int frametime, Color color, float scale, bool looping )
		{
			this.start_alpha = start_alpha;


			this.color = color;
			sprite_strip = texture;
			this.FrameWidth = texture.Width;
			this.FrameHeight = texture.Height;



			this.frame_count = frame_count;
			frame_time = frametime;

			this.scale = scale;



			// Per-frame change in alpha: start 0, end 255 over 5 frames gives 51.
			step = (float)(end_alpha - start_alpha) / (float)frame_count;
			Looping = looping;

			Position = position;

			sprite_center = new Vector2( (float)( FrameWidth / 2 ), (float)( FrameHeight / 2 ) );




			elapsed_time = 0;
			elapsed_time1 = 0;
			current_frame = 0;
			Active = true;

		}


		float angle = 0f;
		public bool rotation = false;
		private Vector2 sprite_center;


		//any sprite here their texture lenth must be equal.
		public void Update( GameTime gameTime )
		{

			if (Active == false)
			{
				return;
			}
			if (rotation)
			{
				angle = (float)gameTime.TotalGameTime.TotalSeconds * 10.0f;
			}
			elapsed_time1 += (int)( gameTime.ElapsedGameTime.TotalMilliseconds );


			if (elapsed_time1 > first_delay)
			{
				elapsed_time += (int)( gameTime.ElapsedGameTime.TotalMilliseconds );

				if (elapsed_time > frame_time)
				{
					if (current_frame < frame_count)
					{
						current_frame++;
						// Alpha is computed from the start value, so the last frame lands exactly on end alpha.
						color.A = (byte)( start_alpha + (int)Math.Round( step * current_frame ) );

						// When not looping, the end alpha is held and the overlay keeps drawing.
						if (current_frame == frame_count && Looping)
						{
							current_frame = 0;
						}

					}

					elapsed_time = 0;
				}



				destination_rect = new Rectangle( (int)Position.X, (int)Position.Y, (int)( FrameWidth * scale ), (int)( FrameHeight * scale ) );


			}
		}

		public void Draw( SpriteBatch spriteBatch )
		{
			if (Active)
			{

				// The whole texture is drawn to destination_rect, so rotation, angle and
				// sprite_center have no effect here.
				spriteBatch.Draw( sprite_strip, destination_rect, color );
			}


		}




	}
}
