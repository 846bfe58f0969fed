/*
 * Plays a team-coloured blast animation as a standalone attack. The instance stays Active only
 * while its animation is Active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Main.Attacks
{
    class AsteroidExplosion : Attack
    {
        Animation Graphic;

        /// <summary>
        /// Graphic is only created in Initialise, so Active, Position, Update and Draw all need
        /// Initialise called first.
        /// </summary>
        public override bool Active { get { return Graphic.Active; } }

        public double DamageDistnace = 30;

        public AsteroidExplosion()
        {
            DamageDistnace = 30;
        }

        public Vector2 Position { get { return Graphic.Position; } }

        public void Initialise(Vector2 position, Color color, int Team)
        {
            Graphic = new Animation();
            // Chooses the sprite-sheet region by appending the team's colour name, so Team must be
            // a valid index into Utils.TeamColorsStr.
            Graphic.Initialize(SpriteSheet.SourceRectangle("BlastSlides" + Utils.TeamColorsStr[Team]), position, 160, 
                160, 8, 45, Color.White, 1f, false);
        }

        public override void Update(GameTime game_time)
        {
            Graphic.Update(game_time);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Graphic.Draw(spriteBatch, SpriteSheet.Texture);
        }


    }
}
