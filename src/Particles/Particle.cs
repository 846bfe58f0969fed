/*
 * Holds one particle's motion, spin, size and fade state and advances it by a time step. Velocity
 * is updated before position, so each step moves the particle with the new velocity. A particle
 * counts as active only while its opacity is above 0.05 and its scale is above zero. Lifetime and
 * TimeSinceStart are stored and counted but play no part in that test.
 */
using Microsoft.Xna.Framework;

namespace Particles
{
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        float lifetime;
        float timeSinceStart;

        float scale;
        float scaleSpeed;

        float rotation;
        float rotationSpeed;

        float opacity;
        float opasitySpeed;

        public float Lifetime
        {
            get { return lifetime;}
            set { lifetime = value; }
        }

        public float TimeSinceStart
        {
            get { return timeSinceStart; }
            set { timeSinceStart = value; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public float ScaleSpeed
        {
            get { return scaleSpeed; }
            set { scaleSpeed = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public float RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }

        public float Opacity
        {
            get { return opacity; }
            set {opacity = value;}
        }

        public float OpasitySpeed
        {
            get { return opasitySpeed; }
            set { opasitySpeed = value; }
        }

        public bool Active
        {
            // Opacity 0.8 falling by 0.5 per second fails this test after 1.5 s ((0.8 - 0.05) /
            // 0.5).
            get { return (Opacity > 0.05) && (Scale > 0); }
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,  float lifetime, 
            float scale, float scale_speed, float rotation, float rotationSpeed, float opacity, float opacity_speed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;

            Lifetime = lifetime;

            Scale = scale;
            ScaleSpeed = scale_speed;

            RotationSpeed = rotationSpeed;

            Opacity = opacity;
            OpasitySpeed = opacity_speed;

            TimeSinceStart = 0;

            Rotation = rotation;
        }

        public void Update(float dt)
        {
            Velocity += Acceleration * dt;
            Position += Velocity * dt;

            Rotation += RotationSpeed * dt;
            Scale += ScaleSpeed * dt;

            // Scale is floored at zero and opacity is clamped to 0..1. A shrinking particle
            // therefore stops at scale 0 and turns inactive, and an opacity set above 1 at
            // initialisation is pulled back to at most 1 on the first step.
            if (Scale < 0)
                Scale = 0;

	        Opacity = MathHelper.Clamp(Opacity + OpasitySpeed * dt, 0.0f, 1.0f);

            TimeSinceStart += dt;
        }
    }
}
