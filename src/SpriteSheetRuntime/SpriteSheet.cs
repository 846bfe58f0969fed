using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// One texture holding many sprites. Each sprite is a named sub-rectangle of the texture;
    /// its index is its place in the sheet's list, so frames listed one after another can be
    /// addressed by index.
    /// </summary>
    public class SpriteSheet
    {
        string name;
        Texture2D texture;
        List<Rectangle> spriteRectangles;
        Dictionary<string, int> spriteNames;

        public SpriteSheet(string name, Texture2D texture, List<Rectangle> spriteRectangles, Dictionary<string, int> spriteNames)
        {
            this.name = name;
            this.texture = texture;
            this.spriteRectangles = spriteRectangles;
            this.spriteNames = spriteNames;
        }

        /// <summary>
        /// The texture every rectangle of this sheet is cut from.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture; }
        }

        /// <summary>
        /// Rectangle of the sprite at the given index of the list.
        /// </summary>
        public Rectangle SourceRectangle(int spriteIndex)
        {
            return spriteRectangles[spriteIndex];
        }

        /// <summary>
        /// Rectangle of the named sprite.
        /// </summary>
        public Rectangle SourceRectangle(string spriteName)
        {
            return spriteRectangles[GetIndex(spriteName)];
        }

        /// <summary>
        /// Index of the named sprite. Every name the game asks for must be in the sheet's list,
        /// so an unknown name is a content fault and throws, naming the sprite and the sheet.
        /// </summary>
        public int GetIndex(string spriteName)
        {
            int index;
            if (!spriteNames.TryGetValue(spriteName, out index))
                throw new KeyNotFoundException("Sprite sheet " + name + " has no sprite named \"" + spriteName + "\".");
            return index;
        }
    }
}
