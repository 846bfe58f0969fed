/*
 * Plays a frame animation whose frames span several source rectangles, one per row, read left to
 * right and then row by row. Initialize stores the rows and shows the first frame of row 0. Update
 * advances by elapsed milliseconds and moves to the next row once a row's width is used up. Draw
 * renders the current frame centred on Position, but only while Active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Main
{
	public class AnimationMultiRow
	{
		/// <summary>
		/// Each entry is one row; its Width sets how many frames of FrameWidth it holds.
		/// </summary>
		Rectangle[] sprite_strip_source;
		public Rectangle destination_rect = new Rectangle( );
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

		public float Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;

			}
		}

		public void Initialize( Rectangle[] texture_source, Vector2 position, int frameWidth, int frameHeight, int frameCount, int frametime, Color color, float scale, bool looping )
		{


			this.color = color;
			this.FrameWidth = frameWidth;
			this.FrameHeight = frameHeight;



			this.frame_count = frameCount;
			frame_time = frametime;

			this.scale = scale;

			this.Looping = looping;

			Position = position;

			sprite_strip_source = texture_source;

			sprite_center = new Vector2( (float)( FrameWidth / 2 ), (float)( FrameHeight / 2 ) );

			elapsed_time = 0;
			elapsed_time1 = 0;
			current_frame = 0;
			Active = true;
			// texture_source needs at least one entry, since row 0 is read right below.
			current_row = 0;
			current_row_frame = 0;
			// The first frame is taken from the first row, so a reused instance starts over.
			source_rect = new Rectangle( sprite_strip_source[current_row].X + ( current_row_frame * FrameWidth ), sprite_strip_source[current_row].Y, FrameWidth, FrameHeight );
		}


		Rectangle source_rect = new Rectangle( );
		float angle = 0f;

		public bool rotation = false;

		private Vector2 sprite_center;

		int current_row = 0;
		int current_row_frame = 0;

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

				// Same timing rule as Animation: the counter must pass frame_time strictly, and
				// any remainder is dropped.
				if (elapsed_time > frame_time)
				{

					current_frame++;

					current_row_frame++;

					// A row 256 wide with FrameWidth 64 holds 4 frames, so the row index moves on
					// after the 4th. Passing the last row wraps to row 0 and stops a non-looping
					// run.
					if (current_row_frame * FrameWidth >= sprite_strip_source[current_row].Width)
					{
						++current_row;
						current_row_frame = 0;
						if (current_row >= sprite_strip_source.Length)
						{
							current_row = 0;
							if (Looping == false)
							{
								Active = false;
							}
						}
					}


					// frame_count caps the total frames across all rows, separately from the row
					// ends. Reaching it restarts at row 0, frame 0 and stops a non-looping run,
					// whichever limit comes first.
					if (current_frame == frame_count)
					{
						current_frame = 0;

						current_row = 0;
						current_row_frame = 0;

						if (Looping == false)
						{
							Active = false;
						}

					}
					// source_rect changes only on a frame step, so it keeps the Initialize frame
					// throughout first_delay.
					source_rect = new Rectangle( sprite_strip_source[current_row].X + ( current_row_frame * FrameWidth ), sprite_strip_source[current_row].Y, FrameWidth, FrameHeight );

					elapsed_time = 0;
				}

				//Play da texturenin x,yshdan ba nullanads heryerdne oynyoabbitmek icinnn
				destination_rect = new Rectangle( (int)Position.X, (int)Position.Y, (int)( FrameWidth * scale ), (int)( FrameHeight * scale ) );


			}
		}


		public void Draw( SpriteBatch spriteBatch, Texture2D texture )
		{
			// Unlike Animation, nothing is drawn once stopped, not even the last frame.
			if (Active)
			{
				if (UseRectangle)
				{
					spriteBatch.Draw( texture, destination_rect, source_rect, color, angle, sprite_center, SpriteEffects.None, 0 );

				}
				else
				{
					spriteBatch.Draw( texture, Position, source_rect, color, angle, sprite_center, scale, SpriteEffects.None, 0 );
				}

			}
		}

		/// <summary>
		///  pos : Input'tan gelen touch points gibi şeyler için
		/// </summary>
		internal bool IsPointIndide( Vector2 pos )
		{
			// Position is taken as the sprite centre; the half-frame shift follows scale.
			Rectangle rect = new Rectangle( (int)Position.X, (int)Position.Y, (int)( FrameWidth * scale ), (int)( FrameHeight * scale ) );
			//Vectoru rectangle'n korli sistemine aktarmak icin
			rect.X -= (int)( FrameWidth * scale / 2 );
			// Scale is applied before halving here, so a 65-pixel frame at scale 2 shifts by 65
			// rather than 64.
			rect.Y -= (int)( FrameHeight * scale / 2 );

			return rect.Contains( (int)pos.X, (int)pos.Y );
		}

		public bool UseRectangle = false;
	}
}
