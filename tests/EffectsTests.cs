/*
 * Tests for the particle and asteroid effects, run against sprite sheets that the constructor
 * loads before every test. Each test drives one effect frame by frame with the same fixed frame
 * time, under a step cap, and then checks its end state: the neutron wave ring widening until no
 * tower is left, sparks fading while their effect stays active, and a fire asteroid landing on its
 * tower and dealing damage.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Main.Attacks;
using Main.Managers;
using Main.Towers;
using Particles;
using SpriteSheetRuntime;
using Xunit;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class EffectsTests
	{
		/// <summary>
		/// Zero total time and a 1/60 s step, so each Update call advances exactly one 60 Hz frame;
		/// 90 calls are 1.5 s.
		/// </summary>
		static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

		// The sheets bound as Level.Load binds them for towers, particles and asteroids.
		public EffectsTests(GameFixture game)
		{
			ContentManagerSpriteSheet sheets = new ContentManagerSpriteSheet(game.Game.Services);
			SpriteSheet add1 = sheets.Load<SpriteSheet>("Content/TextureListAdditive1");
			SpriteSheet add2 = sheets.Load<SpriteSheet>("Content/TextureListAdditive2");
			SpriteSheet norm1 = sheets.Load<SpriteSheet>("Content/TextureListNormal1");
			ContentManager content = new ContentManager(game.Game.Services, "Content");
			// LoadContent is called on the types themselves, so every test instance reloads this
			// content into static state that the tests share.
			Tower.LoadContent(content, add1, norm1, add2, norm1);
			ParticleSystem.LoadContent(content, add2, norm1);
			Effects.AsteroidParticle.LoadContent(add2);
		}

		static Tower NewTower(Vector2 position)
		{
			// The asteroid test expects this tower's Health to start at 50.
			Tower tower = new MainBase(WeaponType.Normal, 1, 2, 50);
			tower.Initialise(position);
			return tower;
		}

		[Fact]
		public void NeutronWaveRingGrowsHitsEveryTowerItPassesAndRetires()
		{
			ParticleManager particles = new ParticleManager();
			Vector2 center = SettingsManager.ScreenSize / 2f;
			// One tower sits 60 px from the blast centre and the other near the bottom-right
			// corner, so the ring has to grow across most of the screen to reach both.
			List<Tower> towers = new List<Tower> { NewTower(center + new Vector2(60, 0)), NewTower(SettingsManager.ScreenSize - new Vector2(30, 30)) };
			new AttacksManager(particles).AddNeutronAsteroidsAttack(center, towers);
			// The wave is held outside the list so its radius, towers and Active flag can still be
			// read after it leaves ParticleWaves.
			ParticleWave wave = particles.ParticleWaves[0];

			int frames = 0;
			// The 1000-frame cap ends the loop if the wave never retires, so the asserts below
			// fail instead of the test hanging.
			while (particles.ParticleWaves.Count > 0 && frames++ < 1000)
			{
				float radius = wave.radius;
				particles.Update(Frame);
				Assert.True(wave.radius > radius);
				// HomeManager.CheckHomeLives: a tower within 15 px of the ring is hit and dropped.
				wave.Towers.RemoveAll(t => Math.Abs(Vector2.Distance(t.Center, center) - wave.radius) <= 15);
			}
			// This holds only if the ring lands within 15 px of each tower on some frame, so it
			// must grow by no more than 30 px per frame.
			Assert.Empty(wave.Towers);
			Assert.Empty(particles.ParticleWaves);
			Assert.False(wave.Active);
		}

		[Fact]
		public void SparksBurstOnceAndAreAllGoneWellBeforeTheirLifetimeEnds()
		{
			// The result is discarded; only the pool it fills is needed.
			new ParticleManager();	// fills the particle pool
			SparkEffect sparks = new SparkEffect(new Vector2(400, 300), Color.White, 1);
			// The burst happens in the constructor, before any Update.
			Assert.True(sparks.ActiveParticlesNum > 0);

			// Every spark has faded after 1.25 s, and nothing is emitted after the burst.
			for (int i = 0; i < 90; i++)
				sparks.Update(Frame);
			// The 90 frames (1.5 s) outlast the fade, yet the effect itself is still active.
			Assert.True(sparks.Active);
			Assert.Equal(0, sparks.ActiveParticlesNum);
		}

		[Fact]
		public void FireAsteroidFallsOntoItsTowerAndGoesInactive()
		{
			Tower tower = NewTower(new Vector2(400, 300));
			FireAsteroid asteroid = new FireAsteroid(20, tower, null);

			// As AttacksManager.Update drives it.
			int frames = 0;
			// The same 1000-frame cap guards against an asteroid that never lands.
			while (asteroid.Active && frames++ < 1000)
			{
				Vector2 last = asteroid.targetPos;
				asteroid.Update(Frame);
				// Screen Y grows downward, so a Y that never shrinks means the asteroid only
				// falls.
				Assert.True(asteroid.targetPos.Y >= last.Y);
			}
			Assert.False(asteroid.Active);
			Assert.Equal(tower.Position, asteroid.targetPos);
			// Damage is applied exactly once, on landing.
			Assert.Equal(50 - FireAsteroid.Damage, tower.Health);
		}
	}
}
