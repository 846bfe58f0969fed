/*
 * Quasar is a BlackHole that periodically opens a team-coloured ray across the screen, vertically,
 * horizontally, or alternating between the two, and destroys enemy weapons that cross it. Update
 * drives a timed cycle: after the start delay it waits RayChangeTime, grows the core sprite in
 * five steps, holds the ray for five seconds, shrinks it, then resets and waits again.
 * DrawAdditive1 and UpdateWeapon read the Vertical, Horizontal, scale and vertical_is_on state
 * that Update sets. RayCollision uses the same timers and the DengerousPath tables to predict
 * whether a shot between two towers would meet the ray. Save and Load write and read the same XML
 * attribute names, and Load finishes by calling Initialise.
 */
using Main.Towers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Xml;

namespace Main.BackgroundObjects
{
	class Quasar : BlackHole
	{
		/// <summary>
		/// Each growing or shrinking Update moves scale by this amount, so opening or closing takes
		/// five updates: 0.2, 0.4, 0.6, 0.8, 1.0.
		/// </summary>
		private static float scale_step = 0.2f;

		/// <summary>
		/// Per-tower-pair tables indexed by Tower.Index. RayCollision divides a positive entry by
		/// the weapon speed to get a travel time, and treats zero or less as a path the ray does
		/// not touch.
		/// </summary>
		public float[,] DengerousPathH;
		public float[,] DengerousPathV;
		public bool Vertical;
		public bool Horizontal;

		/// <summary>
		/// Size of the core sprite after scaling. It is recomputed on each growing or shrinking
		/// step and is used to centre the sprite on Position.
		/// </summary>
		private int current_width;
		private int current_height;
		/// <summary>
		/// Ranges from 0 to 1. It sets the core sprite size and how far the rays reach toward the
		/// screen edges, and 0 marks the start of an opening.
		/// </summary>
		private float scale;

		private int elapsed_ray_time;
		private int elapsed_pause_time;

		public QuasarRayType RayType;

		/// <summary>
		/// How long, in milliseconds, the ray stays at full size before it starts shrinking.
		/// </summary>
		private int ray_time_limit = 5000;
		/// <summary>
		/// Used as a phase flag. A positive value means the waiting and opening phase, and 0 means
		/// the ray phase. RayCollision reads it too.
		/// </summary>
		private int pause_time_limit = 5000;

		/// <summary>
		/// Records which direction opened last. VerticalHorizontal quasars flip it at each opening,
		/// and UpdateWeapon uses it to decide which axis destroys weapons.
		/// </summary>
		private bool vertical_is_on;

		private Rectangle horizontal_graphic;
		private Rectangle vertical_graphic;
		private Rectangle horizontal_ray_graphic;
		private Rectangle vertical_ray_graphic;

		public int RayDurationTime;
		public int RayChangeTime;

		/// <summary>
		/// A value of 1 makes the vertical ray open first. Any other value makes the horizontal ray
		/// open first.
		/// </summary>
		public int VerticalRayIsFrist;

		public Quasar()
		{
			BkgObjType = BackgroundObjectType.Quasar;
			RayType = QuasarRayType.Vertical;
		}

		/// <summary>
		/// Runs the base Initialise and then sets the ray settings, sprite rectangles and timers so
		/// that the first Update starts in the waiting phase with the ray closed.
		/// </summary>
		public void Initialise(Vector2 position, int[] teams,
								int time, 
								QuasarRayType ray_type,
								int ray_duration,
								int ray_change,
								int vertical_ray_first,
								int start_delay_time, int change_team_randomly)
		{
			Initialise(position, teams, time, start_delay_time, change_team_randomly);
			RayDurationTime = ray_duration;
			RayChangeTime = ray_change;
			VerticalRayIsFrist = vertical_ray_first;
			RayType = ray_type;

			// This is set to the opposite of the wanted first direction because the first opening
			// flips it. For example, a value of 1 stores false here, and the first alternation
			// then turns Vertical on.
			if (VerticalRayIsFrist == 1)
			{
				vertical_is_on = false;
			}
			else
			{
				vertical_is_on = true;
			}

			horizontal_graphic = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("Quasar_X");
			vertical_graphic = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("Quasar_Y");
			horizontal_ray_graphic = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("Quasar_X_ray");
			vertical_ray_graphic = BackgroundObject.SpriteSheetAdditive1.SourceRectangle("Quasar_Y_ray");
			elapsed_ray_time = 0;
			elapsed_pause_time = 0;
			// Copying RayDurationTime makes pause_time_limit positive whenever RayDurationTime is,
			// which puts the next Update in the waiting branch.
			pause_time_limit = RayDurationTime;
			scale = 0.0f;
			Vertical = false;
			Horizontal = false;
		}

		/// <summary>
		/// Each call advances the waiting, opening, ray and closing stages by one step, using the
		/// frame's elapsed milliseconds. Callers must call it once per frame for the timings to
		/// hold.
		/// </summary>
		public override void Update(GameTime game_time, int completed_action)
		{
			base.Update(game_time, completed_action);

			// Nothing happens until the base class's start-delay counter reaches StartDelayTime.
			if (elapsed_start_delay_time < StartDelayTime) return;

			// Waiting and opening phase.
			if (pause_time_limit > 0)
			{
				// draw grafic action
				elapsed_pause_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
				// The core starts growing only after RayChangeTime milliseconds of waiting. It
				// then grows by one scale step per Update, regardless of frame length.
				if (elapsed_pause_time > RayChangeTime)
				{
					// For single-direction types both flags are set. Drawing and UpdateWeapon then
					// filter by RayType, so only the matching axis has any effect.
					if (scale == 0) // only once call when the loop start
					{
						if (RayType == QuasarRayType.Vertical || RayType == QuasarRayType.Horizontal)
						{
							Vertical = true;
							Horizontal = true;
						}
						else // alternate the ray direction
						{
							// Alternates the direction. An opening after a vertical one is
							// horizontal, and the next is vertical again.
							if (vertical_is_on == false)
							{
								Vertical = true;
								Horizontal = false;
								vertical_is_on = true;
							}
							else
							{
								Vertical = false;
								Horizontal = true;
								vertical_is_on = false;
							}
						}
					}

					// Math.Min clamps float drift so that scale lands exactly on 1.0. The
					// following Update then takes the else branch and switches to the ray phase.
					if (scale < 1.0f)
					{
						scale = Math.Min(scale + scale_step, 1.0f);

						if (Vertical)
						{
							if (RayType == QuasarRayType.VerticalHorizontal || RayType == QuasarRayType.Vertical)
							{
								current_width = (int)((float)vertical_graphic.Width * scale);
								current_height = (int)((float)vertical_graphic.Height * scale);
							}
							else
							{
								current_width = (int)((float)horizontal_graphic.Width * scale);
								current_height = (int)((float)horizontal_graphic.Height * scale);
							}
						}
						else
						{
							current_width = (int)((float)horizontal_graphic.Width * scale);
							current_height = (int)((float)horizontal_graphic.Height * scale);
						}
					}
					else
					{
						// drawing ray
						pause_time_limit = 0;
						// With pause_time_limit now 0, later Updates take the ray branch and start
						// timing ray_time_limit from zero.
						elapsed_ray_time = 0;
						scale = 1.0f;
					}
				}
			}
			else
			{
				// The ray stays at full size until more than ray_time_limit milliseconds have
				// built up. After that each Update shrinks it by one step.
				elapsed_ray_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
				if (elapsed_ray_time > ray_time_limit)
				{
					// finish action
					if (scale > 0.0f)
					{
						// Math.Max stops scale at exactly 0. The next Update then runs the reset
						// below instead of shrinking again.
						scale = Math.Max(scale - scale_step, 0.0f);
						if (Vertical)
						{
							current_width = (int)((float)vertical_graphic.Width * scale);
							current_height = (int)((float)vertical_graphic.Height * scale);
						}
						else if (Horizontal)
						{
							current_width = (int)((float)horizontal_graphic.Width * scale);
							current_height = (int)((float)horizontal_graphic.Height * scale);
						}
					}
					else
					{
						// Clearing the flags ends drawing and weapon destruction. Restoring
						// pause_time_limit returns the cycle to the waiting phase, and
						// vertical_is_on is kept so the next alternation continues from it.
						Vertical = false;
						Horizontal = false;
						elapsed_ray_time = 0;
						elapsed_pause_time = 0;
						pause_time_limit = RayDurationTime;
						scale = 0.0f;
					}
				}
			}
		}

		/// <summary>
		/// Returns 1 or 0 as a float. It returns 1 when a weapon fired from tower1 to tower2 is
		/// judged likely to meet the ray. It returns 0 when no table entry is positive, when
		/// IsTeamDifferentOverTime reports 0, or when the arrival falls in a clear window.
		/// </summary>
		public float RayCollision(Tower tower1, Tower tower2, float weapon_speed)
		{
			// The cycle length is padded by 200 ms on each stage, and diff_min and diff widen or
			// narrow the danger windows. For example, RayChangeTime 3000 gives ray_time 3200 and
			// time_limit 5200, so the cycle is 8400.
			int ray_time = RayChangeTime + 200;
			int time_limit = ray_time_limit + 200;
			int diff_min = 1300;
			int diff = 500;

			// A null horizontal table returns 0 before the vertical table is checked.
			if (DengerousPathH == null) return 0;

			// The horizontal table is consulted first. The vertical branch below runs only when
			// this entry is zero or less.
			if (DengerousPathH[tower1.Index, tower2.Index] > 0)
			{
				// Turns the table value into an arrival time by dividing by weapon_speed.
				float time = DengerousPathH[tower1.Index, tower2.Index] / weapon_speed;
				int is_team = IsTeamDifferentOverTime(tower1.Team, time);
				if (is_team == 0) return 0;

				// Folds the arrival time into one cycle. For example, with a cycle of 8400, a time
				// of 10000 gives mod 1 and mod_time 1600.
				float mod = (float)Math.Floor(time / (float)(ray_time + time_limit));
				float mod_time = time - ((float)(ray_time + time_limit) * (float)mod);

				// wait stage
				if (pause_time_limit > 0)
				{
					// Compares the arrival with the time left before the ray opens. With ray_time
					// 3200, elapsed_pause_time 1000 and mod_time 1600, min is 1600 + 1300 − 2200 =
					// 700. That is below time_limit, so the result is 1.
					float min = mod_time + (float)diff_min - ((float)ray_time - (float)elapsed_pause_time);
					if (min < 0)
					{
						if (min < -diff_min) return 0;
						return 1;
					}
					else if (min < time_limit)
					{
						return 1;
					}
					else if (min > time_limit + diff_min)
					{
						return 0;
					}
					else
					{
						return 1;
					}
				}
				// ray is drawing
				else
				{
					// In the ray phase, 0 is returned only when max falls strictly between diff
					// and ray_time − diff, which is the middle of the next waiting window. Every
					// other value counts as dangerous.
					float max = mod_time + (float)diff_min - ((float)time_limit - (float)elapsed_ray_time);
					if (max < 0)
					{
						return 1;
					}
					else if (max < ray_time)
					{
						if (max > diff && max < ray_time - diff)
						{
							return 0;
						}
						else
						{
							return 1;
						}
					}
					else
					{
						return 1;
					}
				}
			}
			else if (DengerousPathV != null && DengerousPathV[tower1.Index, tower2.Index] > 0)
			{
				// This mirrors the horizontal computation exactly, using the vertical table's
				// entry.
				float time = DengerousPathV[tower1.Index, tower2.Index] / weapon_speed;
				int is_team = IsTeamDifferentOverTime(tower1.Team, time);
				if (is_team == 0) return 0;

				float mod = (float)Math.Floor(time / (float)(ray_time + time_limit));
				float mod_time = time - ((float)(ray_time + time_limit) * (float)mod);

				// wait stage
				if (pause_time_limit > 0)
				{
					float min = mod_time + (float)diff_min - ((float)ray_time - (float)elapsed_pause_time);
					if (min < 0)
					{
						if (min < -diff_min) return 0;
						return 1;
					}
					else if (min < time_limit)
					{
						return 1;
					}
					else if (min > time_limit + diff_min)
					{
						return 0;
					}
					else
					{
						return 1;
					}
				}
				// ray is drawing
				else
				{
					float max = mod_time + (float)diff_min - ((float)time_limit - (float)elapsed_ray_time);
					if (max < 0)
					{
						return 1;
					}
					else if (max < ray_time)
					{
						if (max > diff && max < ray_time - diff)
						{
							return 0;
						}
						else
						{
							return 1;
						}
					}
					else
					{
						return 1;
					}
				}
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Drawing order: the lower vertical ray, then the right and left horizontal rays, then the
		/// scaled core sprite, then the upper vertical ray. Each part is drawn only when its flag
		/// is set and RayType includes that axis.
		/// </summary>
		public override void DrawAdditive1(SpriteBatch spriteBatch)
		{
			base.DrawAdditive1(spriteBatch);

			if (Vertical)
			{
				if (RayType == QuasarRayType.VerticalHorizontal || RayType == QuasarRayType.Vertical)
				{
					Vector2 point1 = Position;
					// The lower ray starts at Position and reaches (view_height − Position.Y) ×
					// scale. At scale 1 it ends at the bottom edge.
					Vector2 point2 = new Vector2(Position.X, (view_height - Position.Y) * scale);
					DrawVerticalRay(spriteBatch, vertical_ray_graphic, BackgroundObject.SpriteSheetAdditive1.Texture, TeamColors.GetObjectColors(Team), point1, (int)point2.Y);
				}
			}

			if (Horizontal)
			{
				if (RayType == QuasarRayType.Horizontal || RayType == QuasarRayType.VerticalHorizontal)
				{
					Vector2 point1 = Position;
					// The right ray runs from Position for (view_width − Position.X) × scale
					// pixels.
					Vector2 point2 = new Vector2((view_width - Position.X) * scale, Position.Y);
					DrawHorizontalRay(spriteBatch, horizontal_ray_graphic, BackgroundObject.SpriteSheetAdditive1.Texture, TeamColors.GetObjectColors(Team), point1, (int)point2.X);

					point2 = Position;
					// The left ray ends at Position and is Position.X × scale wide. For example,
					// with X 400 and scale 0.5 it starts at 200 and is 200 wide.
					point1 = new Vector2(Position.X - (Position.X * scale), Position.Y);
					DrawHorizontalRay(spriteBatch, horizontal_ray_graphic, BackgroundObject.SpriteSheetAdditive1.Texture, TeamColors.GetObjectColors(Team), point1, (int)(point2.X - point1.X));
				}
			}
			
			if (Vertical)
			{
				if (RayType == QuasarRayType.VerticalHorizontal || RayType == QuasarRayType.Vertical)
				{
					// Centres the scaled core sprite on Position using current_width and
					// current_height from Update.
					Vector2 point1 = Position - new Vector2(current_width / 2, current_height / 2);
					spriteBatch.Draw(BackgroundObject.SpriteSheetAdditive1.Texture,
									new Rectangle((int)point1.X, (int)point1.Y, current_width, current_height),
									vertical_graphic, TeamColors.GetObjectColors(Team));
				}
			}

			if (Horizontal)
			{
				if (RayType == QuasarRayType.Horizontal || RayType == QuasarRayType.VerticalHorizontal)
				{
					Vector2 point1 = Position - new Vector2(current_width / 2, current_height / 2);
					spriteBatch.Draw(BackgroundObject.SpriteSheetAdditive1.Texture,
									new Rectangle((int)point1.X, (int)point1.Y, current_width, current_height),
									horizontal_graphic, TeamColors.GetObjectColors(Team));
				}
			}

			if (Vertical)
			{
				if (RayType == QuasarRayType.VerticalHorizontal || RayType == QuasarRayType.Vertical)
				{
					Vector2 point2 = Position;
					// The upper ray ends at Position and is Position.Y × scale tall, so at scale 1
					// it starts at the top edge.
					Vector2 point1 = new Vector2(Position.X, Position.Y - (Position.Y * scale));
					DrawVerticalRay(spriteBatch, vertical_ray_graphic, BackgroundObject.SpriteSheetAdditive1.Texture, TeamColors.GetObjectColors(Team), point1, (int)(point2.Y - point1.Y));
				}
			}
		}

		/// <summary>
		/// Rotates the source rectangle to point from point1 toward point2. The scale vector
		/// stretches it by the distance along that direction and by width across it.
		/// </summary>
		private void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
		{
			float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
			float length = Vector2.Distance(point1, point2);

			batch.Draw(texture, point1, blank, color, angle, Vector2.Zero,
						new Vector2(length, width), SpriteEffects.None, 0);
		}

		/// <summary>
		/// Works like DrawLine, but the cross-direction scale is fixed at 5 and the given width is
		/// not used.
		/// </summary>
		private void DrawRay(SpriteBatch batch, Rectangle texture_source, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
		{
			float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
			float length = Vector2.Distance(point1, point2);

			batch.Draw(texture, point1, texture_source, color, angle, Vector2.Zero,
						new Vector2(length, 5), SpriteEffects.None, 0);
		}

		/// <summary>
		/// Draws the source rectangle at its own width, centred on point1.X, from point1.Y downward
		/// for height pixels.
		/// </summary>
		private void DrawVerticalRay(SpriteBatch batch, Rectangle texture_source, Texture2D texture, Color color, Vector2 point1, int height)
		{
			Rectangle rec = new Rectangle((int)(point1.X - (texture_source.Width / 2)), 
										(int)point1.Y, 
										texture_source.Width, height);

			batch.Draw(texture, rec, texture_source, color); 
		}

		/// <summary>
		/// Draws the source rectangle at its own height, centred on point1.Y, from point1.X
		/// rightward for width pixels.
		/// </summary>
		private void DrawHorizontalRay(SpriteBatch batch, Rectangle texture_source, Texture2D texture, Color color, Vector2 point1, int width)
		{
			Rectangle rec = new Rectangle((int)point1.X,
										(int)(point1.Y - (texture_source.Height / 2)), 
										width, texture_source.Height);

			batch.Draw(texture, rec, texture_source, color);
		}

		/// <summary>
		/// Only weapons from other teams are affected. One whose centre is within its Radius of the
		/// active ray's line loses its damage, and 2 is returned. The line spans the whole screen.
		/// Otherwise the call defers to the BlackHole handling.
		/// </summary>
		public override int UpdateWeapon(Weapon balloon, int gf_index)
		{
			if (Vertical && Team != balloon.Team)
			{
				// VerticalHorizontal checks the vertical line only while vertical_is_on is true,
				// which matches the direction the last alternation opened.
				if ((RayType == QuasarRayType.VerticalHorizontal && vertical_is_on) || RayType == QuasarRayType.Vertical)
				{
					// Compares only the X distance, so the position along the vertical ray does
					// not matter.
					if (Math.Abs(balloon.Position.X - Position.X) < balloon.Radius)
					{
						balloon.Damage = 0;
						return 2; // balloon is destroyed
					}
				}
			}

			if (Horizontal && Team != balloon.Team)
			{
				if ((RayType == QuasarRayType.VerticalHorizontal && !vertical_is_on) || RayType == QuasarRayType.Horizontal)
				{
					if (Math.Abs(balloon.Position.Y - Position.Y) < balloon.Radius)
					{
						balloon.Damage = 0;
						return 2; // balloon is destroyed
					}
				}
			}
			return base.UpdateWeapon(balloon, gf_index);
		}

		/// <summary>
		/// Writes one BackgroundObject element with Type "Quasar". The attribute names match what
		/// Load reads, and Teams is written as a count followed by Team0, Team1 and so on.
		/// </summary>
		public override void Save(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("BackgroundObject", "");
			writer.WriteAttributeString("", "Type", "", "Quasar");

			writer.WriteAttributeString("", "TeamsNumber", "", Teams.Length.ToString());

			for (int i = 0; i < Teams.Length; i++) writer.WriteAttributeString("", "Team" + i, "", Teams[i].ToString());

			writer.WriteAttributeString("", "Time", "", Time.ToString());
			writer.WriteAttributeString("", "StartDelayTime", "", StartDelayTime.ToString());
			writer.WriteAttributeString("", "ChangeTeamRandomly", "", ChangeTeamRandomly.ToString());
			writer.WriteAttributeString("", "RayType", "", RayType.ToString());
			writer.WriteAttributeString("", "RayDurationTime", "", RayDurationTime.ToString());
			writer.WriteAttributeString("", "RayChangeTime", "", RayChangeTime.ToString());
			writer.WriteAttributeString("", "VerticalRayIsFrist", "", VerticalRayIsFrist.ToString());

			writer.WriteAttributeString("", "X", "", Position.X.ToString());
			writer.WriteAttributeString("", "Y", "", Position.Y.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the attributes that Save writes. Each int.Parse or Enum.Parse throws if its
		/// attribute is missing or malformed.
		/// </summary>
		public override void Load(XmlReader reader, Vector2 level_screen_size)
		{
			Vector2 pos = new Vector2();
			int teams_number = int.Parse(reader["TeamsNumber"]);
			int[] teams = new int[teams_number];
			for (int i = 0; i < teams_number; i++) teams[i] = int.Parse(reader["Team" + i]);

			int time = int.Parse(reader["Time"]);

			// The final true argument makes the RayType name case-insensitive.
			QuasarRayType ray_type = (QuasarRayType)Enum.Parse(typeof(QuasarRayType), reader["RayType"], true);
			int ray_duration = int.Parse(reader["RayDurationTime"]);
			int ray_change = int.Parse(reader["RayChangeTime"]);
			int start_delay_time = int.Parse(reader["StartDelayTime"]);
			int change_team_randomly = int.Parse(reader["ChangeTeamRandomly"]); 

			int vertical_ray_first = int.Parse(reader["VerticalRayIsFrist"]);
			
			// Coordinates are parsed as float, so fractional positions written by Save are read back.
			pos.X = float.Parse(reader["X"]);
			pos.Y = float.Parse(reader["Y"]);

			// The position is passed through StretchPos with the level screen size before
			// Initialise uses it.
			pos = StretchPos(pos, level_screen_size);

			Initialise(pos, teams, time, ray_type, ray_duration, ray_change, vertical_ray_first, start_delay_time, change_team_randomly);
		}
	}
}
