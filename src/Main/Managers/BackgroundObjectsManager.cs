/*
 * Keeps a level's background objects and attacks in one list, filled either by the Add methods or
 * by reading XML in Load, and pairs each object with a draw-order flag in a parallel list at the
 * same index. Update advances each active object and drops the inactive ones together with their
 * flags. Each Draw method makes two passes, first over objects flagged 0 and then over those
 * flagged 1, so flagged objects are drawn after the others in the same sprite batch. Save hands
 * the writer to every object in list order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;

using System;
using System.Xml;

using Main.BackgroundObjects;
using Main.Attacks;

namespace Main.Managers
{
	//============================================================================
	//============================================================================
	class BackgroundObjectsManager
	{
		/// <summary>
		/// Public, so code outside the class can add or remove entries without touching draw_func,
		/// which must stay index-aligned with this list.
		/// </summary>
		public List<BackgroundObject>	objects;
		/// <summary>
		/// One entry per object at the same index: 0 means drawn in the first pass, 1 means drawn
		/// in the second pass. The Draw methods read draw_func[i] for every i below objects.Count,
		/// so this list must never be shorter than objects.
		/// </summary>
		List<int>						draw_func;
		
		//--------------------------------------
		//--------------------------------------
		public BackgroundObjectsManager()
		{
			objects = new List<BackgroundObject>();
			draw_func = new List<int>();
		}
		
		//--------------------------------------
		//--------------------------------------
		public int Count
		{
			get { return objects.Count; }
		}
		
		//--------------------------------------
		//--------------------------------------
		public BackgroundObject	GetObject(int indx)
		{
			// Any index outside 0 to Count-1 yields null instead of throwing, so callers must
			// check the result.
			if (indx < Count && indx > -1)
				return objects[indx];
			else
				return null;
		}
		
		//--------------------------------------
		//--------------------------------------
		public 	List<int> InitVisibilityList()
		{
			// Builds a fresh list holding one 1 per current object, for example three objects give
			// [1, 1, 1]. Later adds or removals are not reflected in it.
			List<int>	all_vis = new List<int>();
			for (int i=0;i<Count;i++)
				all_vis.Add(1);
			return all_vis;
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddFence(Vector2 p1, Vector2 p2, int[] teams)
		{
			Fence	obj = new Fence();
			obj.Initialise(p1, p2, teams);
			objects.Add(obj);
			// Fences added here get the first-pass flag, whereas a Fence read in Load gets 1.
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddBlackHole(Vector2 position, int[] teams, int time, int start_delay_time, int change_team_randomly)
		{
			BlackHole	obj = new BlackHole();
			obj.Initialise(position, teams, time, start_delay_time, change_team_randomly);
			objects.Add(obj);
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddDeathStar(Vector2 position, int[] teams, int time, int start_delay_time, int wait_time, int change_team_randomly, int max_radius, int converge)
		{
			DeathStar	obj = new DeathStar();
			obj.Initialise(position, teams, time, start_delay_time, wait_time, change_team_randomly, max_radius, converge);
			objects.Add(obj);
			// DeathStars added here get the first-pass flag, whereas Load gives a loaded DeathStar
			// 1.
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddQuasar(Vector2 position, int[] teams, int time, QuasarRayType ray, int ray_duration, int ray_change, int vertical_ray_first, int start_delay_time, int change_team_randomly)
		{
			Quasar	obj = new Quasar();
			obj.Initialise(position, teams, time, ray, ray_duration, ray_change, vertical_ray_first, start_delay_time, change_team_randomly);
			objects.Add(obj);
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddGravityField(Vector2 position, int[] teams, int time, int width, int height, int start_delay_time, int change_team_randomly)
		{
			GravityField	obj = new GravityField();
			obj.Initialise(position, teams, time, width, height, start_delay_time, change_team_randomly);
			objects.Add(obj);
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddGravityAttack(Vector2 position, int team, int active_time, int width, int height, int start_delay_time, int change_team_randomly)
		{
			Main.Attacks.GravityAttack	obj = new Main.Attacks.GravityAttack();
			// The attack's Initialise takes active_time before team, the reverse of this method's
			// parameter order.
			obj.Initialise(position, active_time, team, width, height, start_delay_time, change_team_randomly);
			objects.Add(obj);
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddBlackHoleAttack(Vector2 position, int team, int active_time, int start_delay_time, int change_team_randomly)
		{
			Main.Attacks.BlackHoleAttack	obj = new Main.Attacks.BlackHoleAttack();
			obj.Initialise(position, active_time, team, start_delay_time, change_team_randomly);
			objects.Add(obj);
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddNuclearAttack()
		{
			NuclearAttack	obj = new NuclearAttack();
			obj.Initialise();
			objects.Add(obj);
			draw_func.Add(0);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void AddHint(Vector2 position, int width, int height, string title, string text, int rectangle_type, int completed_action, bool is_blinking)
		{
			Hint	obj = new Hint();
			obj.Initialise(position, new Vector2(-1, -1), width, height, title, text, rectangle_type, completed_action, is_blinking);
			objects.Add(obj);
			// Hints are flagged 1, so they are drawn after all first-pass objects and end up on
			// top of them.
			draw_func.Add(1);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void Clear()
		{
			// Both lists are cleared together to keep their indices aligned.
			objects.Clear();
			draw_func.Clear();
		}
		
		//--------------------------------------
		//--------------------------------------
		public List<BackgroundObject> GetObjects()
		{
			// Returns the manager's own list rather than a copy, so changes made through it bypass
			// draw_func.
			return objects;
		}
		
		//--------------------------------------
		//--------------------------------------
		public void Update(GameTime gameTime, int completed_action)
		{
			// Walks backwards so that RemoveAt(i) only shifts elements that have already been
			// visited. For example, with objects [A, B, C] where B is inactive, removing B moves C
			// to index 1, but C was handled at i = 2 first.
			for (int i=objects.Count-1;i>=0;i--)
			{
				if (!(objects[i].Active))
				{
					objects.RemoveAt(i);
					// The bound check avoids an exception when draw_func is shorter than objects.
					// In that case only the object is removed.
					if (i < draw_func.Count)
						draw_func.RemoveAt(i);
				}
				else
					objects[i].Update(gameTime, completed_action);
			}
		}
		
		//--------------------------------------
		//--------------------------------------
		public void DrawAdditive1(SpriteBatch sprite_batch)
		{
			// The first pass draws flag-0 objects and the second pass draws flag-1 objects. Within
			// each pass, list order is kept. An object with any other flag value is never drawn.
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 0)
					objects[i].DrawAdditive1(sprite_batch);
			}
			
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 1)
					objects[i].DrawAdditive1(sprite_batch);
			}
		}
		
		//--------------------------------------
		//--------------------------------------
		public void DrawNorm1(SpriteBatch sprite_batch)
		{
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 0)
					objects[i].DrawNorm1(sprite_batch);
			}
			
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 1)
					objects[i].DrawNorm1(sprite_batch);
			}
		}
		
		//--------------------------------------
		//--------------------------------------
		public void DrawAdditive2(SpriteBatch sprite_batch)
		{
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 0)
					objects[i].DrawAdditive2(sprite_batch);
			}
			
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 1)
					objects[i].DrawAdditive2(sprite_batch);
			}
		}
		
		//--------------------------------------
		//--------------------------------------
		public void DrawNorm2(SpriteBatch sprite_batch)
		{
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 0)
					objects[i].DrawNorm2(sprite_batch);
			}
			
			for (int i=0;i<objects.Count;i++)
			{
				if (draw_func[i] == 1)
					objects[i].DrawNorm2(sprite_batch);
			}
		}
		
		//--------------------------------------
		//--------------------------------------
		public void Save(XmlWriter writer)
		{
			// This early return writes nothing, which is also what the loop below would do for an
			// empty list.
			if (objects.Count == 0)
				return;
			
			for (int i=0;i<objects.Count;i++)
				objects[i].Save(writer);
		}
		
		//--------------------------------------
		//--------------------------------------
		public void Load(XmlReader reader, Vector2 level_screen_size)
		{
			// Reads the Type attribute of the current element. A missing or unrecognised type
			// matches no case, so nothing is added and the reader is not advanced by this method.
			string type = reader["Type"];
			switch(type)
			{
			// Each case creates the object, lets it read its own fields and the level screen size,
			// then appends it with its draw flag. Objects therefore stay in the order their
			// elements are read.
			case "GravityField":
				Main.BackgroundObjects.GravityField		gravfield = new Main.BackgroundObjects.GravityField();
				gravfield.Load(reader, level_screen_size);
				objects.Add(gravfield);
				draw_func.Add(0);
				break ;
			case "BlackHole":
				Main.BackgroundObjects.BlackHole	black = new Main.BackgroundObjects.BlackHole();
				black.Load(reader, level_screen_size);
				objects.Add(black);
				draw_func.Add(0);
				break ;
			case "Quasar":
				Main.BackgroundObjects.Quasar		quasar = new Main.BackgroundObjects.Quasar();
				quasar.Load(reader, level_screen_size);
				objects.Add(quasar);
				draw_func.Add(0);
				break ;
			case "Hint":
				Main.BackgroundObjects.Hint	hint = new Main.BackgroundObjects.Hint();
				hint.Load(reader, level_screen_size);
				objects.Add(hint);
				// A loaded Hint gets flag 1, the same as one added by AddHint.
				draw_func.Add(1);
				break ;
			case "DeathStar":
				Main.BackgroundObjects.DeathStar	deathstar = new Main.BackgroundObjects.DeathStar();
				deathstar.Load(reader, level_screen_size);
				objects.Add(deathstar);
				// A loaded DeathStar is drawn in the second pass, unlike one made by AddDeathStar.
				draw_func.Add(1);
				break ;
			// A loaded Fence is likewise flagged 1 and drawn after the first-pass objects.
			case "Fence":
				Main.BackgroundObjects.Fence	fence = new Main.BackgroundObjects.Fence();
				fence.Load(reader, level_screen_size);
				objects.Add(fence);
				draw_func.Add(1);
				break ;
			}
		}
	}
}
