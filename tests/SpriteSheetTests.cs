/*
 * Checks sprite sheets loaded through ContentManagerSpriteSheet against the XML lists beside them.
 * For each listed sheet, every elem's rectangle must match what the sheet returns by its Key and
 * by its Value, and it must lie within the texture. A second test requires an unknown sprite name
 * to throw KeyNotFoundException whose message contains that name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Xunit;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class SpriteSheetTests
	{
		readonly GameFixture game;

		public SpriteSheetTests(GameFixture game)
		{
			this.game = game;
		}

		// Every sheet the game loads gives, by name and by index, the rectangle its list holds,
		// inside its texture; the tutorial pointer's next frame is the one listed after it.
		[Fact]
		public void SheetsGiveTheRectanglesTheirListsName()
		{
			// Disposing the content manager at the end releases the sheets it loaded.
			using (ContentManagerSpriteSheet content = new ContentManagerSpriteSheet(game.Game.Services))
			{
				foreach (string name in new[] { "Menus", "Menus1", "Intro", "OUYAGAMEPAD", "Normal1", "Additive1", "Additive2" })
				{
					SpriteSheet sheet = content.Load<SpriteSheet>("Content/TextureList" + name);
					string list = Path.Combine(AppContext.BaseDirectory, "Content", "TextureList" + name + ".xml");
					foreach (XElement e in XDocument.Load(list).Descendants("elem"))
					{
						Rectangle r = new Rectangle((int)e.Attribute("X"), (int)e.Attribute("Y"), (int)e.Attribute("Width"), (int)e.Attribute("Height"));
						Assert.Equal(r, sheet.SourceRectangle((string)e.Attribute("Key")));
						Assert.Equal(r, sheet.SourceRectangle((int)e.Attribute("Value")));
						// The message names the sheet and key, so a failure points at the faulty
						// element.
						Assert.True(sheet.Texture.Bounds.Contains(r), name + ": " + (string)e.Attribute("Key"));
					}
				}
				SpriteSheet pad = content.Load<SpriteSheet>("Content/TextureListOUYAGAMEPAD");
				Assert.Equal(pad.SourceRectangle("Cursor12"), pad.SourceRectangle(pad.GetIndex("Cursor11") + 1));
			}
		}

		[Fact]
		public void UnknownSpriteNameFailsNamingIt()
		{
			KeyNotFoundException e = Assert.Throws<KeyNotFoundException>(() => game.Screens.MenuTexure.SourceRectangle("NoSuchSprite"));
			Assert.Contains("NoSuchSprite", e.Message);
		}
	}
}
