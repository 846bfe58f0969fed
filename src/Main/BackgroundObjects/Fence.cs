/*
 * Models a straight fence between two points as a gate sprite at each end, with a pulsing ray
 * stretched between them. Initialise orders the endpoints so the start has the smaller Y, then
 * derives the helper points. Those are a rectangle 30 units either side of the endpoints, points
 * 30 units past each end, and a row of stone positions. Moving the object through Position shifts
 * both endpoints by the change and recomputes everything. The rectangle is used for hit testing
 * and the debug outline, and the endpoints round-trip through XML via Save and Load.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace Main.BackgroundObjects
{
	class Fence : BackgroundObject
	{
		protected int[] Teams;
		/// <summary>
		/// Endpoints after Initialise's swap: Spoint.Y is never greater than Epoint.Y.
		/// </summary>
		public Vector2 Spoint, Epoint; //Effictive start and end points
		
		Color color;
		
		//+Line points
		public Vector2 sp_p1, sp_p2, sp_p; //StartPoint;
		public Vector2 ep_p1, ep_p2, ep_p;

		//Line Points
		public Vector2 Spoint1
		{
			get { return sp_p; }
		}
		public Vector2 Epoint1
		{
			get { return ep_p; }
		}

		Rectangle pixel, Stone, Ray, Gate1, Gate2;
		Vector2 gate_size;
		Vector2 ray1_shift, ray2_shift;

		private List<Vector2> stones_poses;
		private List<int> stones_borders_ind;

		/// <summary>
		/// UpdateGraphicPos translates by position - old_position, so the setter must record the
		/// old value before the base assignment.
		/// </summary>
		protected Vector2 old_position; //Used to compute translations
		public override Vector2 Position
		{
			get
			{
				return base.Position; 
			}
			set 
			{
				old_position = position;
				base.Position = value;
			}
		}

		public Fence()
		{
			//Sources
			pixel = SpriteSheetAdditive1.SourceRectangle("pixel");
			Stone = SpriteSheetNormal1.SourceRectangle("FenceStone2");
			Ray = SpriteSheetNormal1.SourceRectangle("FenceRay");
			Gate1 = SpriteSheetNormal1.SourceRectangle("Gate_1");
			Gate2 = SpriteSheetNormal1.SourceRectangle("Gate_2");

			gate_size = new Vector2(Gate1.Width, Gate1.Height);
			ray1_shift = new Vector2(0);
			ray2_shift = new Vector2(0);

			BkgObjType = BackgroundObjectType.Fence;

			position = Vector2.Zero;
			old_position = Vector2.Zero;
		}

		public void Initialise(Vector2 spoint, Vector2 epoint, int[] teams)
		{
			// Swapping puts the lower-Y point first. The vertical branch of ComputeLineParams
			// relies on this to push sp_p upward and ep_p downward.
			if (spoint.Y > epoint.Y)
			{
				Vector2 temp = spoint;
				spoint = epoint;
				epoint = temp;
			}

			Spoint = spoint;
			Epoint = epoint;
			Teams = teams;
			color = Color.FromNonPremultiplied(255, 255, 255, 100);
			Width = 1;
			ComputeLineParams();
		}

		/// <summary>
		/// Uses k as the fence slope and k1 = -1/k as the perpendicular slope. For Spoint (0,0) and
		/// Epoint (10,10): k=1, k1=-1, and the offset is 30/√2≈21.2, so sp_p1≈(21.2,-21.2) and
		/// sp_p2≈(-21.2,21.2). Equal endpoints fall into the horizontal branch, which avoids
		/// dividing by zero.
		/// </summary>
		void ComputeLineParams()
		{
			float xs = Spoint.X, ys = Spoint.Y, xe = Epoint.X, ye = Epoint.Y;
			float x, y;
			float r = 30;
			if ((xe != xs) && (ye != ys))
			{
				float k = (ye - ys) / (xe - xs);
				float b = ys - k * xs;
				float k1 = -1 / k;
				float b1 = ys - k1 * xs;
				float b2 = ye - k1 * xe;

				x = xs + r / (float)Math.Sqrt(1 + k1 * k1);
				sp_p1 = new Vector2(x, x * k1 + b1);
				x = xs - r / (float)Math.Sqrt(1 + k1 * k1);
				sp_p2 = new Vector2(x, x * k1 + b1);

				x = xe + r / (float)Math.Sqrt(1 + k1 * k1);
				ep_p1 = new Vector2(x, x * k1 + b2);
				x = xe - r / (float)Math.Sqrt(1 + k1 * k1);
				ep_p2 = new Vector2(x, x * k1 + b2);

				x = xs + r / (float)Math.Sqrt(1 + k * k);
				sp_p = new Vector2(x, x * k + b);
				// Of the two points 30 units from the start along the line, the one nearer the end
				// lies inside the segment. In that case the opposite one is taken so sp_p sits
				// outside. The ep_p test below does the same from the other end.
				if (Vector2.Distance(sp_p, Epoint) < Vector2.Distance(Spoint, Epoint))
				{
					x = xs - r / (float)Math.Sqrt(1 + k * k);
					sp_p = new Vector2(x, x * k + b);
				}
				
				x = xe + r / (float)Math.Sqrt(1 + k * k);
				ep_p = new Vector2(x, x * k + b);
				if (Vector2.Distance(ep_p, Spoint) < Vector2.Distance(Spoint, Epoint))
				{
					x = xe - r / (float)Math.Sqrt(1 + k * k);
					ep_p = new Vector2(x, x * k + b);
				}
			}
			else if (ys == ye)
			{
				sp_p = Spoint + new Vector2(-r, 0);
				ep_p = Epoint + new Vector2(r, 0);
				sp_p1 = Spoint + new Vector2(0, -r);
				sp_p2 = Spoint + new Vector2(0, r);
				ep_p1 = Epoint + new Vector2(0, -r);
				ep_p2 = Epoint + new Vector2(0, r);
			}
			else
			{
				sp_p = Spoint + new Vector2(0, -r);
				ep_p = Epoint + new Vector2(0, r);
				sp_p1 = Spoint + new Vector2(-r, 0);
				sp_p2 = Spoint + new Vector2(r, 0);
				ep_p1 = Epoint + new Vector2(-r, 0);
				ep_p2 = Epoint + new Vector2(r, 0);
			}
			ComputeStonesPoses();
		}

		/// <summary>
		/// Places ceil(length/10) stones every 10 units starting at Spoint, each shifted by half
		/// the stone size so it is centred on the line. A length of 25 gives 3 stones at fractions
		/// 0, 0.4 and 0.8. Each stone gets a random index of 0, 1 or 2.
		/// </summary>
		void ComputeStonesPoses()
		{
			float DistEndPoints = Vector2.Distance(Spoint, Epoint);
			float r = 10;
			stones_poses = new List<Vector2>();
			stones_borders_ind = new List<int>(); //0, 1, 2
			Random rand = new Random();
			for (int i = 0; i < Math.Ceiling(DistEndPoints / r); i++)
			{
				Vector2 point = new Vector2();
				float zx = i * r / DistEndPoints;
				point.X = (1 - zx) * Spoint.X + zx * Epoint.X - Stone.Width / 2;
				point.Y = (1 - zx) * Spoint.Y + zx * Epoint.Y - Stone.Height / 2;
				stones_poses.Add(point);
				stones_borders_ind.Add(rand.Next(0, 3));
			}
		}

		/// <summary>
		/// True when the point lies strictly between the endpoints in X or in Y. A point matching
		/// only one axis still counts.
		/// </summary>
		bool IsPointInsideInterval(Vector2 point)
		{
			if ((((point.X > Math.Min(Spoint.X, Epoint.X)) && (point.X < Math.Max(Spoint.X, Epoint.X))) ||
				((point.Y > Math.Min(Spoint.Y, Epoint.Y)) && (point.Y < Math.Max(Spoint.Y, Epoint.Y)))))
				return true;
			return false;
		}

		//Bad code
		public bool IsIntersect(Vector2 spoint, Vector2 epoint)
		{
			if ((Epoint1 == epoint) || (Epoint1 == spoint) || (Spoint1 == epoint) || (Spoint1 == spoint))
				return false;

			Vector2 pos = Epoint1 - Spoint1;
			Vector2 temp_pos = epoint - spoint;

			float a1 = -pos.Y;
			float b1 = +pos.X;
			float d1 = -(a1 * Spoint1.X + b1 * Spoint1.Y);

			float a2 = -temp_pos.Y;
			float b2 = +temp_pos.X;
			float d2 = -(a2 * spoint.X + b2 * spoint.Y);

			// Подставляем концы отрезка
			// в уравнение прямой,
			// для проверки на пересечение

			float sec_line1 = a2 * Spoint1.X + b2 * Spoint1.Y + d2;
			float sec_line2 = a2 * Epoint1.X + b2 * Epoint1.Y + d2;
			float first_line1 = a1 * spoint.X + b1 * spoint.Y + d1;
			float first_line2 = a1 * epoint.X + b1 * epoint.Y + d1;

			if (sec_line1 * sec_line2 >= 0 || first_line1 * first_line2 >= 0)
				return false;

			return true;
		}

		public override void Update(GameTime game_time, int completed_action)
		{
			base.Update(game_time, completed_action);

			float black_level = 0.3f;
			float white_level = 0.8f;
			// The sine term maps to 0..1 and is scaled by 0.3 and offset by 0.8, so the ray
			// brightness swings between 0.8 and 1.1. At t=0 it is 0.95.
			float rate = (float)(Math.Sin(game_time.TotalGameTime.TotalSeconds) * 0.5 + 0.5) * black_level + white_level;
			ray_color = Color.White * rate;
		}
		Color ray_color;

		public override void DrawAdditive1(SpriteBatch spriteBatch)
		{
		}

		public override void DrawNorm1(SpriteBatch sprite_batch)
		{ 
			// Gate2 is centred on the start point. Gate1 is drawn centred on the end point in
			// DrawNorm2.
			sprite_batch.Draw(SpriteSheetNormal1.Texture, Spoint - gate_size / 2, Gate2, Color.White);
			
		}
		public override void DrawAdditive2(SpriteBatch sprite_batch)
		{
			base.DrawAdditive2(sprite_batch);
			//Ray
			DrawLine(sprite_batch, Ray, SpriteSheetNormal1.Texture, Ray.Height, ray_color, Spoint, Epoint);
		}
		public override void DrawNorm2(SpriteBatch sprite_batch)
		{
			base.DrawNorm2(sprite_batch);
			//Gate1
			sprite_batch.Draw(SpriteSheetNormal1.Texture, Epoint - gate_size / 2, Gate1, Color.White);
		}

		/// <summary>
		/// Outlines the hit rectangle: both end caps, then the two long sides joining matching
		/// corners.
		/// </summary>
		public void DrawBoundingRectangle(SpriteBatch spriteBatch, Texture2D pixel, int Width, Color color)
		{
			DrawLine(spriteBatch, pixel, Width, color, sp_p1, sp_p2);
			DrawLine(spriteBatch, pixel, Width, color, ep_p1, ep_p2);
			DrawLine(spriteBatch, pixel, Width, color, sp_p2, ep_p2);
			DrawLine(spriteBatch, pixel, Width, color, ep_p1, sp_p1);
		}

		/// <summary>
		/// Draws the source rectangle from its left-middle origin, rotated toward point2 and scaled
		/// so it spans the distance with the given thickness. A 200-unit span with a 20-wide sprite
		/// gives an X scale of 10.
		/// </summary>
		void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
		{
			float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
			float length = Vector2.Distance(point1, point2);

			batch.Draw(texture, point1, blank, color, angle, new Vector2(0, blank.Height / 2f), new Vector2(length / blank.Width, width / blank.Height),
				SpriteEffects.None, 0);
		}
		/// <summary>
		/// Expects a one-pixel texture, stretched by (length, width) from its top-left corner.
		/// </summary>
		void DrawLine(SpriteBatch batch, Texture2D blank, float width, Color color, Vector2 point1, Vector2 point2)
		{
			float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
			float length = Vector2.Distance(point1, point2);

			batch.Draw(blank, point1, null, color,
					   angle, Vector2.Zero, new Vector2(length, width),
					   SpriteEffects.None, 0);
		}

		protected override void UpdateGraphicPos()
		{ 
			// Both endpoints move by the same delta, so the fence keeps its length and angle. Its
			// derived points are then rebuilt.
			Spoint += (position - old_position);
			Epoint += (position - old_position);
			ComputeLineParams();
		}

		public override bool IsPointInside(Vector2 pos)
		{
			// For each edge of the rectangle sp_p1→sp_p2→ep_p2→ep_p1, computes the sign of the
			// point against the edge's line. The point is inside when all non-zero signs agree, so
			// |sum| equals the non-zero count. A point lying on an edge line contributes 0 and
			// does not break the test.
			int[] params_ = new int[4];
			//Parametrs
			float xs, ys, xe, ye, A, B, C, param;
			//Line 1

			B = sp_p1.X; ys = sp_p1.Y;
			xe = sp_p2.X; ye = sp_p2.Y;
			A = -(ye - ys); C = xe - B;
			param = -(A * B + C * ys);
			xe = pos.X; ye = pos.Y;
			param = A * xe + C * ye + param;
			params_[0] = Math.Sign(param);
			//Line 2
			xs = sp_p2.X; ys = sp_p2.Y;
			xe = ep_p2.X; ye = ep_p2.Y;
			A = -(ye - ys); C = xe - xs;
			param = -(A * xs + C * ys);
			xe = pos.X; ye = pos.Y;
			param = A * xe + C * ye + param;
			params_[1] = Math.Sign(param);
			//Line 2
			xs = sp_p2.X; ys = sp_p2.Y;
			xe = ep_p2.X; ye = ep_p2.Y;
			A = -(ye - ys); C = xe - xs;
			param = -(A * xs + C * ys);
			xe = pos.X; ye = pos.Y;
			param = A * xe + C * ye + param;
			params_[1] = Math.Sign(param);


			//Line 3
			xs = ep_p2.X; ys = ep_p2.Y;
			xe = ep_p1.X; ye = ep_p1.Y;
			A = -(ye - ys); C = xe - xs;
			param = -(A * xs + C * ys);
			xe = pos.X; ye = pos.Y;
			param = A * xe + C * ye + param;
			params_[2] = Math.Sign(param);


			//Line 4
			xs = ep_p1.X; ys = ep_p1.Y;
			xe = sp_p1.X; ye = sp_p1.Y;
			A = -(ye - ys); C = xe - xs;
			param = -(A * xs + C * ys);
			xe = pos.X; ye = pos.Y;
			param = A * xe + C * ye + param;
			params_[3] = Math.Sign(param);
			//Check result
			int vals_num = 0;//Number of not-zero elements
			int s = 0;
			for (int i = 0; i < params_.Length; i++)
			{
				s += params_[i];
				if (params_[i] != 0)
					vals_num++;
			}
			if (Math.Abs(s) == vals_num)
				return true;
			return false;
		}

		#region Save/Load
		public override void Save(XmlWriter writer)
		{
			// Stores the endpoints as already swapped by Initialise, plus one TeamN attribute per
			// team.
			writer.WriteStartElement("BackgroundObject");	
				writer.WriteAttributeString("Type", "Fence");
				writer.WriteAttributeString("TeamsNumber", Teams.Length.ToString());
				for (int i = 0; i < Teams.Length; i++)
					writer.WriteAttributeString("Team" + i, Teams[i].ToString());
				//Initial point
				writer.WriteAttributeString("SX", Spoint.X.ToString());
				writer.WriteAttributeString("SY", Spoint.Y.ToString());
				//Final point
				writer.WriteAttributeString("EX", Epoint.X.ToString());
				writer.WriteAttributeString("EY", Epoint.Y.ToString());
			writer.WriteEndElement();
		} 
		public override void Load(XmlReader reader, Vector2 level_screen_size)
		{
			Vector2 spoint, epoint;
			int[] teams;
			int size;
			// TeamsNumber fixes how many TeamN attributes are read.
			size = int.Parse(reader["TeamsNumber"]);
			teams = new int[size];
			for (int i = 0; i < size; i++)
				teams[i] = int.Parse(reader["Team" + i]);
			//Initial point
			spoint.X = float.Parse(reader["SX"]);
			spoint.Y = float.Parse(reader["SY"]);
			//Final point
			epoint.X = float.Parse(reader["EX"]);
			epoint.Y = float.Parse(reader["EY"]);

			// Points are rescaled to the level screen size before Initialise derives the geometry
			// from them.
			spoint = StretchPosUnequal(spoint, level_screen_size);
			epoint = StretchPosUnequal(epoint, level_screen_size);

			Initialise(spoint, epoint, teams);
		}
		#endregion
	}
}
