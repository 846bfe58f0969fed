/*
 * Plays a frame-by-frame animation cut from one horizontal strip of a shared texture. Update
 * advances it by elapsed milliseconds, and Draw renders the current frame centred on Position.
 * Initialize sets the strip, frame size, timing and loop mode, then activates it. Update steps
 * frames, counts loops, raises LoopAction on wraps and switches Active off when the run ends. The
 * Active setter resets counters on stop and the fade on start. With SlowDim, a stopped animation
 * keeps updating and drawing while its alpha falls to zero over DimTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Main
{
	public class Animation
	{
		Rectangle sprite_strip_source = new Rectangle( );

		public Rectangle destination_rect = new Rectangle( );
		float scale;

		/// <summary>
		/// Tanımlanması kaç milisaniye sürer
		/// </summary>
		public float DimTime
		{
			get { return dim_time; }
			set
			{ dim_time = value;
				// Putting the fade counter at the full dim time makes a stopped SlowDim animation
				// compute alpha 0 on its next Update, so it counts as fully faded; Active = true
				// sets the counter back to zero.
				elapsed_dim_time = (int)dim_time;

			}
		}

		/// <summary>
		/// Starts equal to dim_time, so an instance stopped before any activation is already at the
		/// end of its fade.
		/// </summary>
		int elapsed_dim_time = 1000;

		int elapsed_time;
		int elapsed_time1;
		public int frame_time;
		int frame_count;
		int current_frame;
		public Color color;
		public int FrameWidth;
		public int FrameHeight;

		public bool SlowDim = false;
		public float dim_transition_alpha = 1.0f;

		float dim_time = 1000.0f;

		public event EventHandler<EventArgs> LoopAction;

		public void PlayLoopAction( )
		{

			if (LoopAction != null)
			{
				LoopAction(this, EventArgs.Empty);

			}

		}

		private bool active = false;
		public bool Looping

		= false;
		/// <summary>
		/// Bu looplasa dahi olsa sonra active false olacak
		/// </summary>
		public int LoopsNum = 0;
		private int current_loop;

		public bool Active
		{
			get
			{
				return active;
			}
			set
			{

				// Only a real change acts, so setting Active = true on a running animation, as
				// Initialize does, leaves dim_transition_alpha as it is.
				if (active != value)
				{

					active = value;
					if (active == false)
					{
						current_loop = 0;
						// Stopping also zeroes LoopsNum, so a loop-count run must be given its
						// count again before it is replayed.
						LoopsNum = 0;
						elapsed_time = 0;
						elapsed_time1 = 0;
						current_frame = 0;


					}
					else
					{
						dim_transition_alpha = 1.0f;
						// The counter is not advanced while active, so the fade after the next
						// stop begins at full alpha.
						elapsed_dim_time = 0;
					}
				}
			}
		}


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


		public Vector2 Position;



		public int first_delay = 0;//frame lerin ilkinden önce belli bir süre bekle geç sonra frame geçişi yapsın

		/// <summary>
		/// Animesyon tamamlandıktan sonra tekrar başa dön
		/// </summary>
		public  void Initialize( Rectangle texture_source, Vector2 position, int frameWidth, int frameHeight, int frameCount, int frametime, Color color, float scale, bool looping )
		{


			this.color = color;
			this.FrameWidth = frameWidth;
			this.FrameHeight = frameHeight;



			frame_count = frameCount;
			frame_time = frametime;

			this.scale = scale;


			this.Looping = looping;
			current_loop = 0;
			Position = position;
			sprite_strip_source = texture_source;

			// Integer halves: a 65-pixel frame gets origin 32.
			sprite_center = new Vector2( (float)( FrameWidth / 2 ), (float)( FrameHeight / 2 ) );


			elapsed_time = 0;
			elapsed_time1 = 0;
			current_frame = 0;
			Active = true;

		}
		/// <summary>
		/// Works like the bool overload but sets LoopsNum and leaves Looping at its previous value;
		/// with Looping false and loop_number 3, the animation plays three passes and stops.
		/// </summary>
		public void Initialize( Rectangle texture_source, Vector2 position, int frameWidth, int frameHeight, int frameCount, int frametime, Color color, float scale, int loop_number )
		{


			this.color = color;
			this.FrameWidth = frameWidth;
			this.FrameHeight = frameHeight;



			frame_count = frameCount;
			frame_time = frametime;

			this.scale = scale;


			this.LoopsNum = loop_number;
			current_loop = 0;
			Position = position;
			sprite_strip_source = texture_source;

			sprite_center = new Vector2( (float)( FrameWidth / 2 ), (float)( FrameHeight / 2 ) );


			elapsed_time = 0;
			elapsed_time1 = 0;
			current_frame = 0;
			Active = true;

		}

		Rectangle source_rect = new Rectangle( );
		float angle = 0f;

		public bool rotation = false;

		private Vector2 sprite_center;


		//any sprite here their texture lenth must be equal.
		public void Update( GameTime gameTime )
		{

			if (Active == false)
			{
				if (SlowDim)
				{
					// While stopped with SlowDim, the fade counter grows by the frame time;
					// DimTime 1000 with 250 ms accumulated gives alpha 0.75. Frames keep advancing
					// below until alpha reaches 0.
					elapsed_dim_time += (int)( gameTime.ElapsedGameTime.TotalMilliseconds );

					dim_transition_alpha = 1.0f - MathHelper.Clamp( elapsed_dim_time / DimTime, 0.0f, 1.0f );

					if (dim_transition_alpha == 0)
					{
						return;
					}

				}
				else
				{
					return;

				}
			}
			if (rotation)
			{
				angle = (float)gameTime.TotalGameTime.TotalSeconds * 10.0f;
			}
			elapsed_time1 += (int)( gameTime.ElapsedGameTime.TotalMilliseconds );


			// elapsed_time1 is only reset by Initialize or by stopping, so first_delay holds back
			// the first frame change once per run.
			if (elapsed_time1 > first_delay)
			{
				elapsed_time += (int)( gameTime.ElapsedGameTime.TotalMilliseconds );

				// The test is strictly greater, and the counter is zeroed rather than reduced.
				// With frame_time 100 and 16 ms ticks, a frame change comes on the 7th tick (112
				// ms) and the 12 ms over is dropped.
				if (elapsed_time > frame_time)
				{
					current_frame++;

				
					if (current_frame == frame_count)
					{
						current_frame = 0;
						current_loop++;

						if (Looping == false )
						{
							if (LoopsNum == 0 )
							{
								Active = false;
								current_loop = 0;
							}
						
						}
						// This runs on every wrap. Reaching the loop count stops the run without
						// firing LoopAction; otherwise LoopAction fires, also on a wrap where a
						// non-looping run with LoopsNum 0 was just stopped above.
						if (  LoopsNum!=0 &&current_loop >= LoopsNum)
						{
							Active = false;
							current_loop = 0;
						}
						else
						{
							PlayLoopAction();
						}



					}

					elapsed_time = 0;
				}

				//Play da texturenin x,ysh nullanads heryerdne oynyoabbitmek icinnn
				source_rect = new Rectangle( sprite_strip_source.X + ( current_frame * FrameWidth ), sprite_strip_source.Y, FrameWidth, FrameHeight );
				// Both rectangles are rebuilt on each update after first_delay. The source moves
				// along the strip, so strip X 0, FrameWidth 64 and frame 3 give source X 192. The
				// destination is FrameWidth*scale by FrameHeight*scale, cornered at Position.
				destination_rect = new Rectangle( (int)Position.X, (int)Position.Y, (int)( FrameWidth * scale ), (int)( FrameHeight * scale ) );


			}
		}

		public void Draw( SpriteBatch spriteBatch, Texture2D texture )
		{
			if (Active == false)
			{
				// A stopped animation is drawn only while a SlowDim fade still has alpha above
				// zero.
				if (SlowDim == false || dim_transition_alpha == 0)
				{
					return;
				}
			}

			if (UseRectangle)
			{
				// sprite_center is the origin in both branches, so Position or the rectangle
				// corner marks the frame centre. Multiplying the colour by dim_transition_alpha
				// scales every channel for the fade.
				spriteBatch.Draw( texture, destination_rect, source_rect, color * dim_transition_alpha, angle, sprite_center, SpriteEffects.None, 0 );
			}
			else
			{
				spriteBatch.Draw( texture, Position, source_rect, color * dim_transition_alpha, angle, sprite_center, scale, SpriteEffects.None, 0 );
			}

		}

		/// <summary>
		///  pos : Input'tan gelen touch points gibi şeyler için
		/// </summary>
		internal bool IsPointIndide( Vector2 pos )
		{
			// Position is taken as the sprite centre, so the box is moved back by half a frame;
			// the shift follows scale.
			Rectangle rect = new Rectangle( (int)Position.X, (int)Position.Y, (int)( FrameWidth * scale ), (int)( FrameHeight * scale ) );
			//Vectoru rectangle'n korli sistemine aktarmak icin
			rect.X -= (int)( ( FrameWidth / 2 ) * scale );
			rect.Y -= (int)( ( FrameHeight / 2 ) * scale );

			// Position (100,100) with a 64-pixel frame at scale 2 gives a box covering X 36..163.
			// Contains counts the left and top edges but not the right and bottom.
			return rect.Contains( (int)pos.X, (int)pos.Y );
		}

		public bool UseRectangle = false;
	}
}
