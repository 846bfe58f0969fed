/*
 * Base for attacks that share one static sprite sheet.
 */
using Main.Towers;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Main.Attacks
{
    class Attack
    {
        /// <summary>
        /// Must run before any subclass looks up regions or draws, because SpriteSheet stays null
        /// until then.
        /// </summary>
        public static void LoadContent(SpriteSheet sprite_sheet)
        {
            SpriteSheet = sprite_sheet;
        }

        public virtual bool Active { get { return true; } }

        public virtual void Update(GameTime game_time) { }

        public virtual void Draw(SpriteBatch spriteBatch) { }

        protected static SpriteSheet SpriteSheet;

    }
}
