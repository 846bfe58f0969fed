/*
 * Base type for objects placed on a level's background. Static members hold state shared by all
 * instances: the sprite sheets and font set by LoadContent, and the view size set by
 * SetScreenSize. Both must be called before subclasses draw or remap positions. The Position,
 * Width and Height setters call the UpdateGraphicPos hook so subclasses can keep their graphics
 * aligned. The virtual update, draw, weapon, save, load and hit-test methods do nothing or return
 * defaults until overridden. StretchPos and StretchPosUnequal remap a position saved for one
 * screen size onto the current view.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.Xml;
using Particles;
using SpriteSheetRuntime;
namespace Main.BackgroundObjects
{
    class BackgroundObject
    {
        public override string ToString()
        {
            String result = Position.ToString() + "W:" + Width + "H:" + Height;
            return result;
        }

        /// <summary>
        /// Shared by every background object; null until LoadContent runs.
        /// </summary>
        protected static SpriteSheet SpriteSheetAdditive1;
        protected static SpriteSheet SpriteSheetNormal1;
        protected int width; //ширина
        protected int height; //высота
        protected Vector2 position;
        /// <summary>
        /// Current view size in whole pixels, zero until SetScreenSize is called.
        /// </summary>
        protected static int view_width;
        protected static int view_height;
        /// <summary>
        /// Subclasses give this their own meaning; BlackHole treats it as the team switch interval
        /// in milliseconds.
        /// </summary>
        protected int time;
        public int Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }
        protected int state = -1;
        public int StartDelayTime = 0;
        int completed_action; //-1 - undefined, 0 - player's action is necessary
        /// <summary>
        /// Setting 0 also resets state to -1; other values only store the number.
        /// </summary>
        public int CompletedAction
        {
            get
            {
                return completed_action;
            }
            set
            {
                completed_action = value;
                if (completed_action == 0)
                {
                    state = -1;
                }
            }
        }
        public int Team;
        public BackgroundObjectType BkgObjType;
        public bool Active = true;
        /// <summary>
        /// Writing the protected fields directly skips UpdateGraphicPos, so only the property
        /// setters move subclass graphics.
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                UpdateGraphicPos();
            }
        }
        public int Width
        {
            get
            { return width; }
            set 
            {
                width = value;
                UpdateGraphicPos();
            }
        }
        public int Height 
        {
            get
            { return height; }
            set
            {
                height = value;
                UpdateGraphicPos();
            }
        }
        public static SpriteFont font;

        protected virtual void UpdateGraphicPos()
        { }
        /// <summary>
        /// Each sheet is checked just before it is stored, so a null normal sheet throws after the
        /// additive sheet has already been replaced; the font is stored without a check.
        /// </summary>
        public static void LoadContent(SpriteSheet sprite_sheet_additive, SpriteSheet sprite_sheet_normal, SpriteFont _font)
        {
            if (sprite_sheet_additive == null)
                throw new ArgumentNullException("SpriteSheet");
            SpriteSheetAdditive1 = sprite_sheet_additive;

            if (sprite_sheet_normal == null)
                throw new ArgumentNullException("SpriteSheet");
            SpriteSheetNormal1 = sprite_sheet_normal;

            font = _font;
        }

        /// <summary>
        /// The fractional part of each dimension is dropped.
        /// </summary>
        public static void SetScreenSize(Vector2 screen_size)
        {
            view_width = (int)screen_size.X;
            view_height = (int)screen_size.Y;
        }

        
        public virtual void Initialize()
        { }

        public virtual void Update(GameTime gameTime, int completed_action)
        { }

        public virtual void DrawAdditive1(SpriteBatch sprite_batch)
        { }

        public virtual void DrawNorm1(SpriteBatch sprite_batch)
        { }
        public virtual void DrawAdditive2(SpriteBatch sprite_batch)
        { }

        public virtual void DrawNorm2(SpriteBatch sprite_batch)
        { }

        //updates state of weapons and towers(harm and other affects) and return 0 -continue calculation, 1 - restart calculation
        public virtual int UpdateWeapon(Main.Weapon balloon, int gf_index)
        {
            // Default for objects that do not act on weapons.
            return 0;
        }

        public virtual void Load(XmlReader reader, Vector2 level_screen_size)
        { } //чтение загрузки из файла, необходимо для сохранения состояний игроков. Каждый класс реализует сам.

        /// <summary>
        /// When the level size differs, the offset from the level centre is scaled by one factor
        /// and added to the view centre, so proportions are kept. That factor is the smaller of the
        /// width and height ratios. Example: a level of 800x480 on a 1600x1200 view gives ratios 2
        /// and 2.5, so 2 is used. Point (500,240) has offset (100,0) and maps to
        /// (800,600)+(200,0)=(1000,600).
        /// </summary>
        public Vector2 StretchPos(Vector2 object_pos, Vector2 level_screen_size)//равномерное отображение фоновых объектов на экран. Генерация позиций для фоновых объектов, загружаемых из файла
        {
            Vector2 current_screen_size = new Vector2(view_width, view_height);
            if (level_screen_size != current_screen_size)
            {
                Vector2 tmp = object_pos - level_screen_size / 2;
                Vector2 ratio1 = tmp;
                Vector2 ratio2 = tmp;
                ratio1.X = ratio1.X / (level_screen_size.X / 2);
                ratio1.Y = ratio1.Y / (level_screen_size.Y / 2);
                ratio2.X = ratio2.X / (view_width / 2);
                ratio2.Y = ratio2.Y / (view_height / 2);
                // The single-argument Vector2 constructor puts the same factor in X and Y.
                Vector2 stretch_ratio = new Vector2(Math.Min(view_width / level_screen_size.X, view_height / level_screen_size.Y));
                //просчет недопустимых ситуаций
                if (float.IsNaN(stretch_ratio.X))
                    stretch_ratio.X = 0;
                // A NaN factor arises when a view and a level dimension are both zero; it is
                // replaced by 0, which puts the object on the view centre.
                if (float.IsNaN(stretch_ratio.Y))
                    stretch_ratio.Y = 0;
                var position = tmp * stretch_ratio;
                // The view centre uses integer division, so an odd view size centres half a pixel
                // to the left or up.
                object_pos = new Vector2(view_width / 2, view_height / 2) + position;
                //округление до целого для устранения ошибок генерации объектов
                object_pos.X = (float)Math.Round(object_pos.X);
                object_pos.Y = (float)Math.Round(object_pos.Y);
            }
            return object_pos;
        }

        /// <summary>
        /// Like StretchPos, but each axis is scaled on its own: ratio1 / ratio2 reduces to the view
        /// size over the level size for that axis, so proportions are not kept. Example: a level of
        /// 800x480 on a 1600x480 view maps (600,100), offset (200,-140), to (800+400, 240-140) =
        /// (1200,100).
        /// </summary>
        public Vector2 StretchPosUnequal(Vector2 object_pos, Vector2 level_screen_size)
        {
            Vector2 current_screen_size = new Vector2(view_width, view_height);
            if (level_screen_size != current_screen_size)
            {
                Vector2 tmp = object_pos - level_screen_size / 2;
                Vector2 ratio1 = tmp;
                Vector2 ratio2 = tmp;
                ratio1.X = ratio1.X / (level_screen_size.X / 2);
                ratio1.Y = ratio1.Y / (level_screen_size.Y / 2);
                ratio2.X = ratio2.X / (view_width / 2);
                ratio2.Y = ratio2.Y / (view_height / 2);
                
                Vector2 stretch_ratio = ratio1 / ratio2;
                // A zero offset on an axis gives 0/0 there, so that factor is set to 0; the
                // product is zero either way.
                if (ratio2.X == 0)
                    stretch_ratio.X = 0;
                if (ratio2.Y == 0)
                    stretch_ratio.Y = 0;
                var position = tmp * stretch_ratio;
                object_pos = new Vector2(view_width / 2, view_height / 2) + position;

                object_pos.X = (float)Math.Round(object_pos.X);
                object_pos.Y = (float)Math.Round(object_pos.Y);
            }
            return object_pos;
        }

        /// <summary>
        /// Writes nothing by default, so objects that do not override it add nothing to the writer.
        /// </summary>
        public virtual void Save(XmlWriter writer)
        {
            
        }

        /// <summary>
        /// Default treats every point as inside.
        /// </summary>
        public virtual bool IsPointInside(Vector2 pos)
        {
            return true;
        }
    }
}
