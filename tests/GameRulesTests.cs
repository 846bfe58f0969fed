/*
 * Tests for settings persistence and the geometry helpers. The settings test saves the shared
 * static settings, changes them, builds a new SettingsManager so they are read back from
 * settings.ti, and restores the old values in a finally block so later tests in the collection see
 * them unchanged. The other tests pass small point sets to ConvexHull and MathUtils, including
 * degenerate ones, and check exact results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Main;
using Main.Managers;
using Xunit;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class GameRulesTests
	{
		readonly GameFixture game;

		public GameRulesTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Reads the arguments as x,y pairs; an odd count throws IndexOutOfRangeException when
		/// reading the last pair's y.
		/// </summary>
		static List<Vector2> Pts(params float[] xy)
		{
			List<Vector2> list = new List<Vector2>();
			for (int i = 0; i < xy.Length; i += 2)
				list.Add(new Vector2(xy[i], xy[i + 1]));
			return list;
		}

		[Fact]
		public void SettingsAreReadBackOnASecondStart()
		{
			// Snapshot of the static settings, taken before anything changes, for the finally
			// block to restore.
			int coins = SettingsManager.Coins, max_level = SettingsManager.MaxLevel;
			string name = SettingsManager.Name, guid = SettingsManager.GUID;
			bool pack = SettingsManager.LevelPackLocked;
			InputMethod input = SettingsManager.GameInput;
			Language language = SettingsManager.GameLanguage;
			try
			{
				// The next SettingsManager reloads these from settings.ti, so the test only passes
				// if these writes reach that file.
				SettingsManager.Coins = 123;
				SettingsManager.MaxLevel = 7;
				SettingsManager.Name = "rules";
				SettingsManager.LevelPackLocked = false;
				SettingsManager.GameInput = InputMethod.Touch;
				SettingsManager.GameLanguage = Language.Ru;

				new SettingsManager(game.Game); // starts from fresh data and loads settings.ti

				Assert.False(SettingsManager.FirstTime);
				Assert.Equal(1, SettingsManager.Version);
				Assert.Equal(123, SettingsManager.Coins);
				Assert.Equal(7, SettingsManager.MaxLevel);
				Assert.Equal("rules", SettingsManager.Name);
				Assert.False(SettingsManager.LevelPackLocked);
				Assert.Equal(InputMethod.Touch, SettingsManager.GameInput);
				// GUID is never assigned here, so it must come back unchanged from the reload.
				Assert.Equal(guid, SettingsManager.GUID);
				Assert.Equal(SettingsManager.GUIDLength, guid.Length);
				Assert.Equal(41, SettingsManager.TotalLevelsNumber);
				// There is at least one demo level, and always fewer demo levels than levels in
				// total.
				Assert.InRange(SettingsManager.TotalDemoLevelsNumber, 1, SettingsManager.TotalLevelsNumber - 1);
				Assert.Equal(Language.Ru, SettingsManager.GameLanguage);

				// A file saved before the language was written still loads, with the default language.
				using (Stream s = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("settings.ti", FileMode.Open))
					s.SetLength(s.Length - 4);
				// Cutting the last 4 bytes removes only the language, which is the last field
				// written, so the coins still read back while the language falls back to En.
				new SettingsManager(game.Game);
				Assert.Equal(123, SettingsManager.Coins);
				Assert.Equal(Language.En, SettingsManager.GameLanguage);
			}
			finally
			{
				// Runs even after a failed assert; GUID needs no restoring because it was never
				// changed.
				SettingsManager.Coins = coins;
				SettingsManager.MaxLevel = max_level;
				SettingsManager.Name = name;
				SettingsManager.LevelPackLocked = pack;
				SettingsManager.GameInput = input;
				SettingsManager.GameLanguage = language;
			}
		}

		[Fact]
		public void HullIsThePolygonOfTheOuterPoints()
		{
			// A square with an inner point, a duplicate corner and a point on an edge.
			List<Vector2> hull = ConvexHull.CreateConvexHull(Pts(0, 0, 100, 0, 50, 50, 100, 100, 0, 100, 100, 0, 50, 0));

			// The inner point (50,50), the second copy of (100,0) and the edge point (50,0) are
			// all dropped, leaving the 4 corners.
			Assert.Equal(4, hull.Count);
			// Comparing as sets ignores the order of the hull and the corner it starts from.
			Assert.Equal(new HashSet<Vector2>(Pts(0, 0, 100, 0, 100, 100, 0, 100)), new HashSet<Vector2>(hull));
			// Neighbours in the list are joined by hull edges, never by a diagonal.
			for (int i = 0; i < hull.Count; i++)
				Assert.True(hull[i].X == hull[(i + 1) % 4].X || hull[i].Y == hull[(i + 1) % 4].Y);
			Assert.True(ConvexHull.IsPointInside(hull, new Vector2(10, 90)));
			// The point lies 1 px beyond the right edge x = 100.
			Assert.False(ConvexHull.IsPointInside(hull, new Vector2(101, 50)));
		}

		[Fact]
		public void HullOfDegenerateInputs()
		{
			Assert.Empty(ConvexHull.CreateConvexHull(new List<Vector2>()));
			// Duplicate points collapse to a single point.
			Assert.Equal(Pts(5, 5), ConvexHull.CreateConvexHull(Pts(5, 5, 5, 5)));
			Assert.Equal(2, ConvexHull.CreateConvexHull(Pts(0, 0, 30, 40)).Count);
			// Collinear points given out of order reduce to the two ends of the line, (0,0) and
			// (30,30).
			List<Vector2> line = ConvexHull.CreateConvexHull(Pts(20, 20, 0, 0, 10, 10, 30, 30));
			Assert.Equal(new HashSet<Vector2>(Pts(0, 0, 30, 30)), new HashSet<Vector2>(line));
			// A segment has no inside, not even on its own line.
			Assert.False(ConvexHull.IsPointInside(line, new Vector2(10, 10)));
		}

		[Fact]
		public void SegmentRules()
		{
			Vector2 point;
			// The two diagonals of the 10x10 square cross at their midpoint.
			Assert.True(MathUtils.IsIntersect(new Vector2(0, 0), new Vector2(10, 10), new Vector2(0, 10), new Vector2(10, 0), out point));
			Assert.Equal(new Vector2(5, 5), point);
			// Meeting only at the shared end point (10,0) counts as an intersection.
			Assert.True(MathUtils.IsIntersect(new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 0), new Vector2(10, 5)));
			Assert.False(MathUtils.IsIntersect(new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 1), new Vector2(10, 1)));
			// The segments lie on the same line but are 1 px apart, from x = 10 to x = 11.
			Assert.False(MathUtils.IsIntersect(new Vector2(0, 0), new Vector2(10, 0), new Vector2(11, 0), new Vector2(20, 0)));
			// The second segment runs along x + y = 10 but stops at (4,6), before reaching the
			// crossing at (5,5).
			Assert.False(MathUtils.IsIntersect(new Vector2(0, 0), new Vector2(10, 10), new Vector2(0, 10), new Vector2(4, 6)));

			// The pointer projected onto an edge, as HomeManager.UpdatePointer computes it.
			float a = 13.7f, b = 401.3f, c = 977.1f, d = 58.9f, m = 500.3f, n = 333.3f;
			// lambda scales the normal (d - b, -(c - a)) so that stepping back from (m,n) along it
			// lands on the line through (a,b) and (c,d); the non-round inputs leave float rounding
			// error in the foot point, which IsOnLineSegment must still accept.
			float lambda = ((d - b) * (m - a) - (c - a) * (n - b)) / ((d - b) * (d - b) + (c - a) * (c - a));
			Vector2 foot = new Vector2(m - lambda * (d - b), n + lambda * (c - a));
			Assert.True(MathUtils.IsOnLineSegment(new Vector2(a, b), new Vector2(c, d), foot));
			Assert.False(MathUtils.IsOnLineSegment(new Vector2(0, 0), new Vector2(10, 0), new Vector2(11, 0)));
			// (13,4) lies past the end (10,0), so the distance is measured to that end point:
			// sqrt(3² + 4²) = 5, not the perpendicular 4.
			Assert.Equal(5f, MathUtils.DistToSegment(new Vector2(0, 0), new Vector2(10, 0), new Vector2(13, 4)), 4);

			Assert.Equal(MathHelper.PiOver2, MathUtils.AngleBetweenVectors(new Vector2(3, 0), new Vector2(0, -5)), 4);
			// Opposite directions give Pi, whatever the lengths of the vectors.
			Assert.Equal(MathHelper.Pi, MathUtils.AngleBetweenVectors(new Vector2(2, 2), new Vector2(-7, -7)), 4);
		}
	}
}
