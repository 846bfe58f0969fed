using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// Content manager that also loads sprite sheets. A sheet named "Content/TextureListX" is the
    /// texture built from Content/TextureListX.png plus the raw list Content/TextureListX.xml
    /// beside it, one elem per sprite: &lt;elem X Y Width Height Key Value/&gt; in index order.
    /// The root directory is empty, because the sheet names carry their own "Content/".
    /// </summary>
    public class ContentManagerSpriteSheet : ContentManager
    {
        public ContentManagerSpriteSheet(IServiceProvider services)
            : base(services)
        {
        }

        public override T Load<T>(string assetName)
        {
            if (typeof(T) != typeof(SpriteSheet))
                return base.Load<T>(assetName);

            Texture2D texture = base.Load<Texture2D>(assetName);
            List<Rectangle> rectangles = new List<Rectangle>();
            Dictionary<string, int> names = new Dictionary<string, int>();

            using (Stream stream = TitleContainer.OpenStream(assetName + ".xml"))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.Name != "elem")
                        continue;
                    rectangles.Add(new Rectangle(Int32.Parse(reader["X"]), Int32.Parse(reader["Y"]),
                        Int32.Parse(reader["Width"]), Int32.Parse(reader["Height"])));
                    names.Add(reader["Key"], Int32.Parse(reader["Value"]));
                }
            }

            return (T)(object)new SpriteSheet(assetName, texture, rectangles, names);
        }
    }
}
