/*
 * Serves as the base for every particle effect. A subclass fills in the tuning ranges, and the
 * base owns a slot array per system plus one static queue of free Particle objects shared by all
 * systems. The constructor calls InitializeConstants and then InitializeContent, so
 * textureFilename must be set in the former, and LoadContent must already have supplied the sprite
 * sheets. Particles enter either as a whole burst through AddParticles, which replaces the array,
 * or one by one through GenerateParticles, which fills free slots at releaseRate. Update steps
 * active particles and returns those that turn inactive to the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MyMath;
using SpriteSheetRuntime;

namespace Particles
{
    public abstract class ParticleSystem
    {
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;

        public int Count { get { return particles.Length; } }
        public int FreeParticleCount { get { return freeParticles.Count; } }

        public Color Color = Color.White;

        public int ParticleCount { get { return particles.Length; } }

        static ContentManager Content;

        /// <summary>
        /// These are shared by every system and are set through LoadContent before any system is
        /// constructed.
        /// </summary>
        static SpriteSheet SpriteSheetNormal;
        static SpriteSheet SpriteSheetAdditive;

        /// <summary>
        /// Source rectangles of this system's sprite in the normal and additive sheets, looked up
        /// by textureFilename.
        /// </summary>
        Rectangle TextureNormal;
        Rectangle TextureAdditive;

        /// <summary>
        /// The draw origin is the centre of the normal-sheet rectangle, and it is used for the
        /// additive sheet too.
        /// </summary>
        Vector2 origin;

        int howManyEffects;

        /// <summary>
        /// Slots for this system's particles. A slot may be null or may hold a particle that has
        /// turned inactive, and every loop over the array checks for both.
        /// </summary>
        protected Particle[] particles;

        /// <summary>
        /// Kept up to date by hand: set on a burst, raised by GenerateParticles, lowered when
        /// Update sees a particle turn inactive, and zeroed by ReleaseAllParticles.
        /// </summary>
        public int ActiveParticlesNum;

        //static queue to hold all free Particle instances
        protected static Queue<Particle> freeParticles;

        //position of emitter
        public Vector2 Position;

        public bool Active;

        protected int minNumParticles;
        protected int maxNumParticles;

        protected string textureFilename;

        protected float minInitialSpeed;
        protected float maxInitialSpeed;

        protected float minAcceleration;
        protected float maxAcceleration;

        protected float minRotation;
        /// <summary>
        /// maxRotation and maxDirectionAngle default to a full turn (2π), so subclasses that leave
        /// them alone get a random initial rotation and a random direction.
        /// </summary>
        protected float maxRotation = MathHelper.TwoPi;

        protected float minRotationSpeed;
        protected float maxRotationSpeed;

        protected float minLifetime;
        protected float maxLifetime;

        protected float minScale;
        protected float maxScale;

        protected float minScaleSpeed;
        protected float maxScaleSpeed;

        protected float minOpacity;
        protected float maxOpacity;

        protected float minOpacitySpeed;
        protected float maxOpacitySpeed;

        protected BlendState blendState;

        protected float minPosX;
        protected float maxPosX;

        protected float minPosY;
        protected float maxPosY;

        protected float minDirectionAngle;
        protected float maxDirectionAngle = MathHelper.TwoPi;

        /// <summary>
        /// Seconds between emissions in GenerateParticles. The default of 1/64 gives 64 particles
        /// per second when slots and the pool allow.
        /// </summary>
        protected float releaseRate = 1f / 64.0f;
        private float releaseTimer;

        protected abstract void InitializeConstants();

        protected ParticleSystem(int howManyEffects)
        {
            this.howManyEffects = howManyEffects;

            // InitializeConstants is a virtual call made before the subclass constructor body
            // runs, so it cannot see that body's arguments. Values such as Position or Color are
            // set afterwards.
            InitializeConstants();
            InitializeContent();
            Active = true;
        }

        protected ParticleSystem(int howManyEffects, int particles_num)
        {
            this.howManyEffects = howManyEffects;
            // The count is set before InitializeConstants, so a subclass that also sets
            // minNumParticles or maxNumParticles there overrides it.
            minNumParticles = particles_num;
            maxNumParticles = particles_num;

            InitializeConstants();
            InitializeContent();
            Active = true;
        }

        public static void LoadContent(ContentManager content, SpriteSheet sprite_sheet_additive, SpriteSheet sprite_sheet_normal)
        {
            Content = content;
            SpriteSheetNormal = sprite_sheet_normal;
            SpriteSheetAdditive = sprite_sheet_additive;
        }

        /// <summary>
        /// To increase performance...
        /// </summary>
        public static void CreateParticles(int particles_num)
        {
            // Replaces the shared pool with particles_num fresh particles. Every system dequeues
            // from and returns to this one queue.
            freeParticles = new Queue<Particle>(particles_num);
            for (int i = 0; i < particles_num; i++)
            {
                Particle p = new Particle();
                freeParticles.Enqueue(p);
            }
        }

        /// <summary>
        /// Loads sprites from a SpriteSheet.
        /// </summary>
        public void InitializeContent()
        {
            TextureNormal = SpriteSheetNormal.SourceRectangle(textureFilename);
            TextureAdditive = SpriteSheetAdditive.SourceRectangle(textureFilename);

            // This uses integer division, so a 33-pixel-wide region gives an origin X of 16.
            origin.X = TextureNormal.Width / 2;
            origin.Y = TextureNormal.Height / 2;
        }

        /// <summary>
        /// Starts a new burst at where. It draws a count between minNumParticles and
        /// maxNumParticles, caps it at the particles left in the pool, and fills a fresh array with
        /// that many pooled particles.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            //determine how many particles to create
             int numParticles = (int)MathHelper.Min(freeParticles.Count, RandomMath.Random.Next(minNumParticles, maxNumParticles));

            // Replaces this system's array. Particles still active in an earlier array go back to
            // the pool first.
            if (particles != null)
            {
                ReleaseAllParticles();
            }
            // The cap was computed before the release above, so particles returned there are not
            // counted toward it.
            particles = new Particle[numParticles];

            //particlesnumber
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                //grab a particle from the freeParticles queue
                Particle particle = freeParticles.Dequeue();
                InitializeParticle(particle, where);

                particles[i] = particle;
            }

            ActiveParticlesNum = numParticles;
        }
        /// <summary>
        /// Sizes the slot array like a burst but takes nothing from the pool. GenerateParticles
        /// then fills the slots one by one.
        /// </summary>
        public void InitParticles(Vector2 where)
        {
            //determine how many particles to create
            int numParticles = (int)MathHelper.Min(freeParticles.Count, RandomMath.Random.Next(minNumParticles, maxNumParticles));

            particles = new Particle[numParticles];
            ActiveParticlesNum = 0;
        }

        /// <summary>
        /// Places one particle at center plus each offset in the list, up to the pool size. Offsets
        /// beyond that count are ignored.
        /// </summary>
        public void AddParticles(Vector2 center, List<Vector2> particles_poses)
        {
            int numParticles = (int)MathHelper.Min(freeParticles.Count, particles_poses.Count);

            if (particles != null)
            {
                ReleaseAllParticles();
            }
            particles = new Particle[numParticles];

            //particlesnumber
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                //grab a particle from the freeParticles queue
                Particle particle = freeParticles.Dequeue();
                InitializeParticle(particle, center + particles_poses[i]);

                particles[i] = particle;
            }

            ActiveParticlesNum = numParticles;
        }

        /// <summary>
        /// Places particles_number particles, capped by the pool, cycling through the offsets. With
        /// 3 offsets and 7 particles, the offsets used are 0, 1, 2, 0, 1, 2, 0, so particles_poses
        /// needs at least one entry.
        /// </summary>
        public void AddParticles(Vector2 center, Vector2[] particles_poses, int particles_number)
        {
            int numParticles = (int)MathHelper.Min(freeParticles.Count, particles_number);

            int IndexPositions = 0;

            if (particles != null)
            {
                ReleaseAllParticles();
            }
            particles = new Particle[numParticles];

            //particlesnumber
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                //grab a particle from the freeParticles queue
                Particle particle = freeParticles.Dequeue();
                InitializeParticle(particle, center + particles_poses[IndexPositions]);

                particles[i] = particle;
                IndexPositions++;
                if (IndexPositions >= particles_poses.Length)
                {
                    IndexPositions = 0;
                }
            }

            ActiveParticlesNum = numParticles;
        }

        /// <summary>
        /// Draws every property from its min/max range. Speed and acceleration are scalars applied
        /// along one shared direction, so a negative acceleration slows the particle along its
        /// path. The position offset is added to where independently of that direction.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            Vector2 direction = PickRandomDirection(minDirectionAngle, maxDirectionAngle);

            Vector2 offset = new Vector2(RandomMath.RandomBetween(minPosX, maxPosX), RandomMath.RandomBetween(minPosY, maxPosY));

            float speed = RandomMath.RandomBetween(minInitialSpeed, maxInitialSpeed);

            float acceleration = RandomMath.RandomBetween(minAcceleration, maxAcceleration);

            float lifeTime = RandomMath.RandomBetween(minLifetime, maxLifetime);

            float scale = RandomMath.RandomBetween(minScale, maxScale);

            float scaleSpeed = RandomMath.RandomBetween(minScaleSpeed, maxScaleSpeed);

            RandomMath.RandomBetween(minRotation, maxRotation);
            float rotation = RandomMath.RandomBetween(minRotation, maxRotation);

            float rotationSpeed = RandomMath.RandomBetween(minRotationSpeed, maxRotationSpeed);

            float opacity = RandomMath.RandomBetween(minOpacity, maxOpacity);

            float opacitySpeed = RandomMath.RandomBetween(minOpacitySpeed, maxOpacitySpeed);

            p.Initialize(where + offset, (speed * direction), (acceleration * direction), lifeTime, scale, scaleSpeed, rotation, rotationSpeed, opacity, opacitySpeed);
        }

        //returns a normalized vector pointing in a random direction
        protected virtual Vector2 PickRandomDirection()
        {
            float angle = RandomMath.RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Returns a unit vector for an angle drawn from the range. On a y-down screen, angles
        /// between π and 2π point upward; for example, 3π/2 gives (0, -1).
        /// </summary>
        protected virtual Vector2 PickRandomDirection(float min_val, float max_val)
        {
            float angle = RandomMath.RandomBetween(min_val, max_val);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Emits new particles first, then steps every active particle. A particle that turns
        /// inactive during its step goes straight back to the pool, but its reference stays in the
        /// slot until the slot is reused or cleared.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            float elapsed_time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            GenerateParticles(elapsed_time);

            foreach (Particle p in particles)
            {
                if (p != null && p.Active)
                {
                    p.Update(elapsed_time);

                    if (!p.Active)
                    {
                        freeParticles.Enqueue(p);
                        ActiveParticlesNum--;
                    }
                }
            }
        }

        /// <summary>
        /// Queues only particles that are still active, because Update already queued the ones it
        /// saw turn inactive. It then empties every slot.
        /// </summary>
        public void ReleaseAllParticles()
        {
            foreach (Particle p in particles)
            {
                if (p != null && p.Active)
                {
                    freeParticles.Enqueue(p);
                }
            }
            Array.Clear(particles, 0, particles.Length);
            ActiveParticlesNum = 0;
        }

        /// <summary>
        /// Emits one particle at Position for each full releaseRate of accumulated time. At 1/64 s
        /// and a 1/60 s frame, one particle comes out per frame and about 0.001 s carries over.
        /// When no slot or pooled particle is available, the loop stops without spending the timer,
        /// so the backlog comes out once room appears.
        /// </summary>
        public virtual void GenerateParticles(float elapsedTime)
        {
            if (!Active) return;

            releaseTimer += elapsedTime;
            // Particles made here go into a free slot of the particles array, so Update,
            // ReleaseAllParticles and the draw methods reach them.
            while (releaseTimer >= releaseRate)
            {
                int slot = FindFreeSlot();
                if (slot < 0)
                {
                    return;
                }

                Particle p = GetNextParticle();
                if (p == null)
                {
                    return;
                }

                InitializeParticle(p, Position);
                particles[slot] = p;
                ActiveParticlesNum++;
                releaseTimer -= releaseRate;
            }
        }

        /// <summary>
        /// Returns the first slot that is empty or holds an inactive particle, or -1 when every
        /// slot is busy or no array exists yet.
        /// </summary>
        private int FindFreeSlot()
        {
            if (particles == null)
            {
                return -1;
            }
            for (int i = 0; i < particles.Length; i++)
            {
                if (particles[i] == null || !particles[i].Active)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Clearing Active stops emission, and ParticleManager then releases this system's
        /// particles and drops it at the end of its next Update.
        /// </summary>
        public void Stop()
        {
            Active = false;
        }

        public Particle GetNextParticle()
        {

            // Returns nothing when the pool is empty or this system already has maxNumParticles
            // active; this is what limits GenerateParticles.
            if (freeParticles.Count > 0 && ActiveParticlesNum < maxNumParticles)
            {
                return freeParticles.Dequeue();
            }
            return null;
        }

        public void DrawNormal(SpriteBatch sprite_batch)
        {
            // Each system draws in exactly one pass: this one for any blend state other than
            // additive, and DrawAdditive for additive.
            if (blendState == BlendState.Additive)
            {
                return;
            }

            foreach (Particle p in particles)
            {
                if (p != null && p.Active)
                {
                    float age = p.TimeSinceStart / p.Lifetime;
                    Color color = Color;
                    // Only alpha comes from the particle, and RGB is the system's Color. For
                    // example, opacity 0.5 gives alpha 127.
                    color.A = (byte)(p.Opacity * 255);

                    sprite_batch.Draw(SpriteSheetNormal.Texture, p.Position, TextureNormal, color, p.Rotation, origin, p.Scale, SpriteEffects.None, 0);
                }
            }
        }

        public void DrawAdditive(SpriteBatch sprite_batch)
        {
            if (blendState != BlendState.Additive)
            {
                return;
            }

            foreach (Particle p in particles)
            {
                if (p != null && p.Active)
                {
                    float age = p.TimeSinceStart / p.Lifetime;
                    Color color = Color;
                    color.A = (byte)(p.Opacity * 255);

                    sprite_batch.Draw(SpriteSheetAdditive.Texture, p.Position, TextureAdditive, color, p.Rotation, origin, p.Scale, SpriteEffects.None, 0);
                }
            }
        }
    }
}
