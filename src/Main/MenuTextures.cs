/*
 * Loads the menu, shop and screen textures into fixed-order lists that callers read by index, then
 * loads one sheet texture and reads a layout of rectangles and names from an XML file. The
 * constructor only creates the empty lists. LoadMenuTextures must then run once with a
 * ContentManager before any list or sprite table is read. The lists are appended to and never
 * cleared, so a texture's index is its position in the Add order. SpriteRectangles and SpriteNames
 * are filled from the same XML elements in document order, so the n-th rectangle comes from the
 * n-th elem.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml;

using SpriteSheetRuntime;

using Content = Microsoft.Xna.Framework.Content;

namespace Main
{
    public class MenuTextures
    {
        /// <summary>
        /// Each list below has no labels: what an index means depends only on the order of the Add
        /// calls in LoadMenuTextures.
        /// </summary>
        public List<Texture2D> MainMenu;     // MainMenu
        public List<Texture2D> SettingsMenu; // SettingsMenu
        public List<Texture2D> LeaderboardMenu; // LeaderboardMenu
        public List<Texture2D> AboutMenu;   // AboutMenu
        public List<Texture2D> LevelMenu;   // LevelMenu
        public List<Texture2D> PauseMenu; // PauseMenu
        public List<Texture2D> WinMenu; //Win
        public List<Texture2D> LooseMenu; //Loose
        public List<Texture2D> Background;
        public List<Texture2D> Keyboard;
        public List<Texture2D> FinalScreen;
        public List<Texture2D> Controls;
        public List<Texture2D> ShopMenu;
        public List<Texture2D> ShopMenuBkg;

        /// <summary>
        /// Loaded from the asset texture_list, which has the same base name as the XML file read
        /// into SpriteRectangles and SpriteNames.
        /// </summary>
        public Texture2D MainTexture;

        /// <summary>
        /// Maps each elem's Key attribute to its parsed Value attribute. It stays null until
        /// LoadMenuTextures runs.
        /// </summary>
        public Dictionary<string, int> SpriteNames;
        /// <summary>
        /// Rectangles in elem order, built from the X, Y, Width and Height attributes. It stays
        /// null until LoadMenuTextures runs.
        /// </summary>
        public List<Rectangle> SpriteRectangles;
        
        public MenuTextures()
        {
            MainMenu = new List<Texture2D>(); // MainMenu
            SettingsMenu = new List<Texture2D>(); // SettingsMenu
            LeaderboardMenu = new List<Texture2D>(); // LeaderboardMenu
            AboutMenu = new List<Texture2D>(); // AboutMenu
            LevelMenu = new List<Texture2D>();
            PauseMenu = new List<Texture2D>();
            WinMenu = new List<Texture2D>();
            LooseMenu = new List<Texture2D>();
            Background = new List<Texture2D>();
            Keyboard = new List<Texture2D>();
            FinalScreen = new List<Texture2D>();
            Controls = new List<Texture2D>();
            ShopMenu = new List<Texture2D>();
            ShopMenuBkg = new List<Texture2D>();
        }


        /// <summary>
        /// Each Load goes through the ContentManager, so a missing asset throws and the lists after
        /// it stay unfilled. Calling this a second time appends a second copy to every list, which
        /// shifts nothing but doubles the counts.
        /// </summary>
        public void LoadMenuTextures(ContentManager content)
        {
            // AboutMenu takes eleven pieces from the SettingsMenu folder: the nine background
            // pieces (middle, left and right sides with their corners, top, bottom) at indices
            // 0–8, then the button base at 9.
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_middle")); // AboutMenu
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_left")); // AboutMenu
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_left_top")); // AboutMenu 
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_left_bottom")); // AboutMenu 
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_right")); // AboutMenu 
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_right_top")); // AboutMenu 
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_right_bottom")); // AboutMenu 
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_top")); // AboutMenu 
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_background_bottom")); // AboutMenu 
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_button_base")); // AboutMenu 
            // The title base lands at index 10.
            AboutMenu.Add(content.Load<Texture2D>("Menu/SettingsMenu/set_title_base")); 

            // LevelMenu holds indices 0–7. Index 3 is the same asset as Background[0], and indices
            // 6–7 match Background[1–2]. The ContentManager returns its cached texture when an
            // asset name is loaded again.
            LevelMenu.Add(content.Load<Texture2D>("Level/LevelActive"));
            LevelMenu.Add(content.Load<Texture2D>("Level/LevelActivePressed"));
            LevelMenu.Add(content.Load<Texture2D>("Level/LevelLocked"));
            LevelMenu.Add(content.Load<Texture2D>("Backgrounds/MainBackground"));
            LevelMenu.Add(content.Load<Texture2D>("Level/ScreenNotActive"));
            LevelMenu.Add(content.Load<Texture2D>("Level/ScreenActive"));
            LevelMenu.Add(content.Load<Texture2D>("Menu/menu_strip_top"));
            LevelMenu.Add(content.Load<Texture2D>("Menu/menu_strip_bot"));

            // The music and sound images come as on/off pairs at 0–1 and 2–3, so the off image is
            // the on index + 1.
            PauseMenu.Add(content.Load<Texture2D>("Buttons/Pause/Pause_Music_on"));
            PauseMenu.Add(content.Load<Texture2D>("Buttons/Pause/Pause_Music_off"));
            PauseMenu.Add(content.Load<Texture2D>("Buttons/Pause/Pause_Sound_on"));
            PauseMenu.Add(content.Load<Texture2D>("Buttons/Pause/Pause_Sound_off"));
            // Index 4 is the sound image and index 5 is its pressed version.
            PauseMenu.Add(content.Load<Texture2D>("Menu/PauseMenu/sound"));
            PauseMenu.Add(content.Load<Texture2D>("Menu/PauseMenu/sound_pressed")); 

            // Index 0 is the normal mission-complete image and index 1 is the highlighted one.
            WinMenu.Add(content.Load<Texture2D>("Menu/WinMenu/MissionComplete"));
            WinMenu.Add(content.Load<Texture2D>("Menu/WinMenu/MissionCompleteHighlighted"));
            WinMenu.Add(content.Load<Texture2D>("Panel/Time")); //2
            // This is the same Shop/Coins asset as ShopMenu[1].
            WinMenu.Add(content.Load<Texture2D>("Shop/Coins")); //3

            // Like WinMenu, index 0 is normal and index 1 is highlighted.
            LooseMenu.Add(content.Load<Texture2D>("Menu/LooseMenu/MissionFailed"));
            LooseMenu.Add(content.Load<Texture2D>("Menu/LooseMenu/MissionFailedHighlighted"));

            // Background order: main background 0, top and bottom strips 1–2, top and bottom
            // borders 3–4, stripe 5.
            Background.Add(content.Load<Texture2D>("Backgrounds/MainBackground"));
            Background.Add(content.Load<Texture2D>("Menu/menu_strip_top"));
            Background.Add(content.Load<Texture2D>("Menu/menu_strip_bot"));
            Background.Add(content.Load<Texture2D>("Menu/Borders_top"));
            Background.Add(content.Load<Texture2D>("Menu/Borders_bottom"));
            Background.Add(content.Load<Texture2D>("Menu/Stripe"));
            

            // Each image is followed by its _p variant, so the variant is the base index + 1.
            Keyboard.Add(content.Load<Texture2D>("Menu/Keyboard/b"));
            Keyboard.Add(content.Load<Texture2D>("Menu/Keyboard/b_p"));
            Keyboard.Add(content.Load<Texture2D>("Menu/Keyboard/d"));
            Keyboard.Add(content.Load<Texture2D>("Menu/Keyboard/d_p"));
            

            // The first nine FinalScreen entries, at indices 0–8, are loaded in the same order as
            // the AboutMenu background pieces.
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/m"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/ml"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/lt"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/lb"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/rm"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/rt"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/rb"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/mt"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/mb"));
            // The two titles sit at indices 9 and 10.
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/title1"));
            FinalScreen.Add(content.Load<Texture2D>("Menu/FinalScreen/title2"));
            // Three ElectricPoint images fill indices 11–13.
            FinalScreen.Add(content.Load<Texture2D>("Weapons/ElectricPoint1"));
            FinalScreen.Add(content.Load<Texture2D>("Weapons/ElectricPoint2"));
            FinalScreen.Add(content.Load<Texture2D>("Weapons/ElectricPoint3"));


            // Index 0 is the back image and index 1 is its pressed version.
            Controls.Add(content.Load<Texture2D>("Different/Back"));
            Controls.Add(content.Load<Texture2D>("Different/BackPr"));

            #region ShopMenu

            // The numbered comments give each index. Inserting or removing a line shifts every
            // index after it, so each caller's constants must change to match.
            ShopMenu.Add(content.Load<Texture2D>("Different/pixel")); // 0
            ShopMenu.Add(content.Load<Texture2D>("Shop/Coins")); // 1
            ShopMenu.Add(content.Load<Texture2D>("Shop/BuyCoins")); // 2 
            ShopMenu.Add(content.Load<Texture2D>("Shop/BuyMoney")); // 3
            ShopMenu.Add(content.Load<Texture2D>("Shop/AOButton")); // 4
            ShopMenu.Add(content.Load<Texture2D>("Shop/FOButton")); // 5
            ShopMenu.Add(content.Load<Texture2D>("Shop/VOButton")); // 6
            ShopMenu.Add(content.Load<Texture2D>("Shop/GFButton")); // 7
            ShopMenu.Add(content.Load<Texture2D>("Shop/BHButton")); // 8
            ShopMenu.Add(content.Load<Texture2D>("Shop/AAButton")); // 9
            ShopMenu.Add(content.Load<Texture2D>("Shop/FAButton")); // 10
            ShopMenu.Add(content.Load<Texture2D>("Shop/VAButton")); // 11
            ShopMenu.Add(content.Load<Texture2D>("Shop/NBButton")); // 12
            ShopMenu.Add(content.Load<Texture2D>("Shop/FWeapon")); // 13
            ShopMenu.Add(content.Load<Texture2D>("Shop/VWeapon")); // 14
            ShopMenu.Add(content.Load<Texture2D>("Shop/Armory")); // 15 
            ShopMenu.Add(content.Load<Texture2D>("Shop/ScrollBar")); // 16 
            ShopMenu.Add(content.Load<Texture2D>("Shop/ScrollBarB")); // 17 
            ShopMenu.Add(content.Load<Texture2D>("Shop/ScrollBarT")); // 18 
            ShopMenu.Add(content.Load<Texture2D>("Shop/ScrollBarBkg")); // 19
            // Indices 20–30 are the Ld versions of indices 4–14, in the same order, so the Ld
            // version of index i is i + 16 (for example AOButton 4 → AOButtonLd 20).
            ShopMenu.Add(content.Load<Texture2D>("Shop/AOButtonLd"));  // 20
            ShopMenu.Add(content.Load<Texture2D>("Shop/FOButtonLd")); // 21
            ShopMenu.Add(content.Load<Texture2D>("Shop/VOButtonLd")); // 22
            ShopMenu.Add(content.Load<Texture2D>("Shop/GFButtonLd")); // 23
            ShopMenu.Add(content.Load<Texture2D>("Shop/BHButtonLd")); // 24 
            ShopMenu.Add(content.Load<Texture2D>("Shop/AAButtonLd")); // 25
            ShopMenu.Add(content.Load<Texture2D>("Shop/FAButtonLd")); // 26 
            ShopMenu.Add(content.Load<Texture2D>("Shop/VAButtonLd")); // 27 
            ShopMenu.Add(content.Load<Texture2D>("Shop/NBButtonLd")); // 28 
            ShopMenu.Add(content.Load<Texture2D>("Shop/FWeaponLd")); // 29 
            ShopMenu.Add(content.Load<Texture2D>("Shop/VWeaponLd")); // 30 

            #endregion

            #region ShopMenuBkg

            // The first set of twelve is at indices 0–11: nine frame pieces, then middle_m,
            // middle_t and middle_b.
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_left"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_left_top"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_left_bottom"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_right"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_right_top"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_right_bottom"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_top"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_bottom"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle_m"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle_t"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle_b"));

            // The second set repeats the same twelve names with the suffix 1, so its piece for
            // index i is at i + 12.
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_left1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_left_top1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_left_bottom1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_right1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_right_top1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_right_bottom1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_top1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_bottom1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle_m1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle_t1"));
            ShopMenuBkg.Add(content.Load<Texture2D>("Shop/background_middle_b1"));
            #endregion

            MainTexture = content.Load<Texture2D>("texture_list");

            // These two tables are created here rather than in the constructor, so they are null
            // until this method has run.
            SpriteRectangles = new List<Rectangle>();
            SpriteNames = new Dictionary<string, int>();

            System.IO.Stream stream = null;
            System.Xml.XmlReader reader = null;
            // TitleContainer.OpenStream reads the file from the title's install location. The path
            // includes the Content folder because this read bypasses the ContentManager.
            stream = TitleContainer.OpenStream("Content/texture_list.xml");
            reader = XmlReader.Create(stream);

            // Read visits every node in document order. Only nodes named elem are used and all
            // other nodes are skipped.
            while (reader.Read())
            {
                switch (reader.Name)
                {
                    case "elem":
                        {
                            Rectangle tileToAdd = new Rectangle();
                            // Every elem must carry X, Y, Width, Height, Key and Value. A missing
                            // attribute gives null and a non-numeric one fails, and in both cases
                            // Parse throws.
                            tileToAdd.X = Int32.Parse(reader["X"]);
                            tileToAdd.Y = Int32.Parse(reader["Y"]);
                            tileToAdd.Width = Int32.Parse(reader["Width"]);
                            tileToAdd.Height = Int32.Parse(reader["Height"]);
                            // The rectangle is added before the key, so if the key turns out to be
                            // a duplicate, SpriteRectangles already has one more entry than
                            // SpriteNames.
                            SpriteRectangles.Add(tileToAdd);

                            string key = reader["Key"];
                            int val = int.Parse(reader["Value"]);
                            // Dictionary.Add throws on a repeated Key. The Value is stored as
                            // given and is never checked against SpriteRectangles.
                            SpriteNames.Add(key, val);

                            break;
                        }
                }
            }
            // The reader and the stream are closed only when the loop ends normally.
            reader.Close();
            stream.Close();
        }
    }
}
