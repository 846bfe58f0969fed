/*
 * Holds the state of one particle and advances it in Update by fixed amounts per call, not per
 * second, so its speed, spin, growth and fade follow the frame rate. Draw renders the particle
 * centred on Position, rotated by Angle and scaled by Size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Main
{
    /// <summary>
    /// One particle of a ParticleController trace. It is stepped once per Update call; the
    /// controller drops it when Size, TTL or Color.W reaches 0.
    /// </summary>
    class TraceParticle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Angle;
        public float AngularVelocity;
        public Vector4 Color;
        public float Size;
        /// <summary>
        /// Counted in Update calls, not in time.
        /// </summary>
        public int TTL;
        public float SizeVel;
        /// <summary>
        /// Subtracted from the alpha each step, so a positive value fades the particle out.
        /// </summary>
        public float AlphaVel;

        public TraceParticle(Vector2 position, Vector2 velocity, float angle, float angularVelocity, Vector4 color, float size, int ttl, float sizeVel, float alphaVel)
        {
            Position = position;
            Velocity = velocity;
            Angle = angle;
            AngularVelocity = angularVelocity;
            Color = color;
            Size = size;
            TTL = ttl;
            SizeVel = sizeVel;
            AlphaVel = alphaVel;
        }

        public void Update()
        {
            TTL--;
            Position += Velocity;
            Angle += AngularVelocity;
            Size += SizeVel;
            Color.W -= AlphaVel;
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle source)
        {
            // The origin is the centre of the source rectangle, so Position marks the sprite's
            // centre and Angle spins it about that point; a 16x8 source gives origin (8, 4).
            Vector2 origin = new Vector2(source.Width / 2f, source.Height / 2f);
            // Size is a uniform scale on the source rectangle, not a size in pixels.
            spriteBatch.Draw(texture, Position, source, new Color(Color), Angle, origin, Size, SpriteEffects.None, 0);
        }
    }
}
