/*
 * Owns the falling asteroids and hands the finished ones to the particle system as explosions.
 * Fire, ice and virus attacks each add one asteroid aimed at a tower. Nuclear and neutron attacks
 * skip the list and go straight to the ParticleManager. Update advances the live asteroids, turns
 * the finished ones into explosions and removes them.
 */
using System.Collections.Generic;
using Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Main.Towers;
using System;

namespace Main.Attacks
{

    class AttacksManager
    {
        static Random rnd = new Random();

        static int ParticlesNumber = 20;

        ParticleManager particle_manager;

        List<Asteroid> asteroids = new List<Asteroid>();

        public AttacksManager(ParticleManager particle_manager)
        {
            this.particle_manager = particle_manager;
        }

        public void AddAsteroidsAttack(Tower tower)
        {
            // Each asteroid gets 20 particles and no smoke effect.
            FireAsteroid asteroid = new FireAsteroid(ParticlesNumber, tower, null);
            asteroids.Add(asteroid);
        }

        public void AddNuclearAsteroidsAttack(Vector2 screen_center)
        {
            // Passes screen_center * 2 alongside the centre, which gives the full screen size when
            // the argument really is the centre.
            particle_manager.AddNuclearBombExplosion(screen_center, screen_center * 2);
        }

        public void AddNeutronAsteroidsAttack(Vector2 screen_center, List<Tower> Towers)
        {
            particle_manager.AddNeutronBombExplosion(screen_center, screen_center * 2, Towers);
        }

        public void AddIceAsteroidsAttack(Tower tower)
        {
            IceAsteroid asteroid = new IceAsteroid(ParticlesNumber, tower, null);
            asteroids.Add(asteroid);
        }

        public void AddVirusAttack(Tower tower)
        {
            VirusAsteroid asteroid = new VirusAsteroid(ParticlesNumber, tower, null);
            asteroids.Add(asteroid);
        }

        public void Update(GameTime game_time)
        {
            // Walks backwards so RemoveAt does not shift an unvisited element into the index just
            // checked.
            for (int i = asteroids.Count - 1; i >= 0; i--)
            {
                if (asteroids[i].Active)
                {
                    asteroids[i].Update(game_time);
                }
                else
                {
                    // An asteroid that goes inactive in its own Update is only exploded and
                    // removed on the next call here. Draw therefore still draws it for one frame.
                    particle_manager.AddExplosion(asteroids[i].DestinationPos, asteroids[i].ExplosionColor);
                    asteroids.RemoveAt(i);
                }

            }

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < asteroids.Count; i++)
                asteroids[i].Draw(spriteBatch);
        }


    }
}
