/*
 * Owns the live particle systems. Its Add methods each build an effect and register it for update
 * and drawing, and ParticleWave instances are also kept in a separate ParticleWaves list. The
 * constructor rebuilds the shared static pool of 3000 particles, so it must run before any effect
 * that takes particles from the pool is created. Each Update advances every system, sums their
 * active particle counts and removes systems whose Active flag has turned false after returning
 * their particles to the pool. Drawing is split into two passes, and each system answers only the
 * pass matching its blend state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Main;
using Main.Towers;

namespace Particles
{
    class ParticleManager
    {
        /// <summary>
        /// Only raised, never reset: the largest sum of ActiveParticlesNum seen in one Update.
        /// </summary>
        public int MaxParticlesNum;

        List<ParticleSystem> particle_system;
        List<ParticleWave> particle_waves;
        public List<ParticleWave> ParticleWaves
        {
            get { return particle_waves; }
        }

        public ParticleManager()
        {
            particle_system = new List<ParticleSystem>();
            particle_waves = new List<ParticleWave>();

            // The pool size caps all systems together, because each burst is clamped to the
            // particles still left in the queue.
            ParticleSystem.CreateParticles(3000);
        }

        public void AddBlastEffect(Vector2 position, int delay, Color color)
        {
            BlastEffect new_particle = new BlastEffect(position, delay, color, 1);
            particle_system.Add(new_particle);
        }

        public SmokeEffect AddSmoke(Vector2 position)
        {
            SmokeEffect new_particle = new SmokeEffect(position, 1);
            particle_system.Add(new_particle);

            return new_particle;
        }

        public void AddExplosion(Vector2 position, Color color)
        {
            ExplosionEffect new_particle = new ExplosionEffect(position,color, 1);
            particle_system.Add(new_particle);

            // The shockwave sits 5 units below the explosion's point and uses the same tint.
            ShockwaveEffect shockwave_particle = new ShockwaveEffect(position + new Vector2(0, 5), color, 1);
            particle_system.Add(shockwave_particle);
        }

        public void AddExplosion1(Vector2 position, Color color)
        {
            ExplosionEffect new_particle = new ExplosionEffect(position, color, 1);
            particle_system.Add(new_particle);
        }

        public  void AddSparks(Vector2 position, Color color)
        {
            SparkEffect spark_effect = new SparkEffect(position,color, 1);
            particle_system.Add(spark_effect);
        }

        public  void AddTowerProhectileCollision(Vector2 position, Color color)
        {
            SparkEffect spark_effect = new SparkEffect(position, color, 1);
            particle_system.Add(spark_effect);
        }

        public  void AddTowerProhectileCollision1(Weapon w)
        {
            SparkEffect1 spark_effect = new SparkEffect1(w, 1);
            particle_system.Add(spark_effect);
        }

        public  void AddProhectileProhectileCollision1(Weapon w)
        {
            SparkEffect1 spark_effect = new SparkEffect1(w, 1,2);
            particle_system.Add(spark_effect);
        }

        public void AddNuclearBombExplosion(Vector2 position, Vector2 screen_size)
        {
            Color color = new Color(250, 84, 84);

            // A wave is registered in both lists, and Update removes it from both once it goes
            // inactive.
            ParticleWave particle_wave = new ParticleWave(position, screen_size,color, 1);
            particle_system.Add(particle_wave);
            particle_waves.Add(particle_wave);
        }

        public void AddNeutronBombExplosion(Vector2 position, Vector2 screen_size, List<Tower> Towers)
        {
            Color color = new Color(20, 95, 255);

            ParticleWave particle_wave = new ParticleWave(position, screen_size, color, 1);

            particle_wave.AffectTowers = true;
            // The tower list is copied into a new list, so adding or removing towers in the
            // caller's list afterwards does not change which towers this wave holds.
            particle_wave.Towers = new List<Tower>();
            particle_wave.Towers.AddRange(Towers);

            particle_system.Add(particle_wave);
            particle_waves.Add(particle_wave);
        }

        public void Update(GameTime game_time)
        {
            int particles_number = 0;
            // Walking backwards lets RemoveAt drop the current system without skipping the next
            // one.
            for (int i = particle_system.Count - 1; i >= 0; i--)
            {
                particle_system[i].Update(game_time);
                // This count is taken before the inactive check, so a system removed this frame
                // still counts toward MaxParticlesNum.
                particles_number += particle_system[i].ActiveParticlesNum;
                if (particle_system[i].Active == false)
                {
                    particle_system[i].ReleaseAllParticles();
                    // The exact type comparison matches ParticleWave itself only, not subclasses
                    // of it.
                    if (particle_system[i].GetType() == typeof(ParticleWave))
                    {
                        particle_waves.Remove((ParticleWave)particle_system[i]);
                    }
                    particle_system.RemoveAt(i);
                }
            }

            if (particles_number > MaxParticlesNum)
            {
                MaxParticlesNum = particles_number;
            }
        }

        public void DrawNormal(SpriteBatch sprite_batch)
        {
            foreach (ParticleSystem ps in particle_system)
            {
                ps.DrawNormal(sprite_batch);
            }
        }

        public void DrawAdditive(SpriteBatch sprite_batch)
        {
            foreach (ParticleSystem ps in particle_system)
            {
                ps.DrawAdditive(sprite_batch);
            }
        }
    }
}
