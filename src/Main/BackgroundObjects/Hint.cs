/*
 * Shows a hint box: a frame built from nine sprite-sheet pieces (corners, edges and centre), an
 * optional corner arrow, a title and word-wrapped text, which fades in, can pulse, and fades out.
 * The static LoadContent must run first, because every Hint reads the shared sprite sheet and
 * fonts it stores. Initialise or Load then sets the size and text, fetches the piece rectangles
 * and calls UpdateGraphicPos to lay them out around position. Each frame, Update moves a state
 * value through waiting, fading in, shown, fading out and finished, depending on whether the
 * passed completed_action matches CompletedAction. The resulting alpha tints everything DrawNorm1
 * draws, and Save and Load write and read the hint as attributes of one XML element.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpriteSheetRuntime;
using System.Xml;

namespace Main.BackgroundObjects
{
    class Hint : BackgroundObject
    {
        #region GRAPHIC
        Rectangle Graphic;
        Rectangle GraphicDest;
        Rectangle but_rt;
        Rectangle but_rb;
        Rectangle but_lt;
        Rectangle but_lb;
        Rectangle but_m;
        Rectangle but_mt;
        Rectangle but_mb;
        Rectangle but_ml;
        Rectangle but_mr;
        Rectangle but_dest_rt;
        Rectangle but_dest_rb;
        Rectangle but_dest_lt;
        Rectangle but_dest_lb;
        Rectangle but_dest_m;
        Rectangle but_dest_mt;
        Rectangle but_dest_mb;
        Rectangle but_dest_ml;
        Rectangle but_dest_mr;
        Rectangle arrow;
        Rectangle TextBox;
        #endregion

        #region TEXT
        string title;
        string text;
        static SpriteFont title_font;
        static SpriteFont text_font;
        Color title_color;
        Color text_color;
        /// <summary>
        /// Subtracted from width to get the width of the centre column, so the right column also
        /// sits 5 pixels further left than width alone would put it.
        /// </summary>
        int right_offset = 5;
        #endregion

        #region GENERALE
        int rectangle_type;
        /// <summary>
        /// Current opacity, from 0 to 255; it drives the border, title and text alpha, and at 0
        /// DrawNorm1 draws nothing.
        /// </summary>
        int border_alpha;
        /// <summary>
        /// Milliseconds accumulated while blinking; it is never reset, so once it passes 100, every
        /// later Update call steps the alpha.
        /// </summary>
        int elapsed_time;
        /// <summary>
        /// Alpha change per Update call while fading in or out; from 0, a fade-in reaches 255 after
        /// 26 calls (260, clamped).
        /// </summary>
        int color_step1 = 10;
        /// <summary>
        /// Alpha change per blink step; its sign flips at 255 and at 100, so the pulse stays
        /// between those bounds.
        /// </summary>
        int color_step = 5;

        Vector2 title_pos;
        Vector2 text_pos;
        Vector2 arrow_pos;

        Color border_color;

        public bool IsBlinking;

        /// <summary>
        /// Set to 1 together with PosReference by SetRelativePos; neither field is read anywhere in
        /// this class.
        /// </summary>
        public int RelativePos;
        public Vector2 PosReference;
        /// <summary>
        /// Reference point stored by Initialise and written as REFX/REFY; (-1,-1) marks that there
        /// is none.
        /// </summary>
        Vector2 ReferencePos;

        public string Title
        { 
            get { return title; }
            set { title = value; }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public int RectangleType //1 alt 2 art 3 arb 4 alb
        {
            get { return rectangle_type; }
        }

        public void SetRelativePos(Vector2 pos)
        {
            RelativePos = 1;
            PosReference = pos;
        }

        /// <summary>
        /// Shared by all hints and set only through LoadContent; every method that builds or draws
        /// the frame reads it.
        /// </summary>
        static SpriteSheet SpriteSheetNormal;
        static ContentManager Content;
        #endregion
        #region INIT CONTENT
        /// <summary>
        /// Must run before any hint is initialised, loaded or drawn. The content manager is stored
        /// before the sprite sheet is checked, so a null sprite sheet throws after Content has
        /// already been replaced and before the fonts are loaded.
        /// </summary>
        public static void LoadContent(ContentManager content, SpriteSheet sprite_sheet)
        {
            if (content == null)
            {
                throw new ArgumentNullException("Content Manager");
            }
            Content = content;

            if (sprite_sheet == null)
            {
                throw new ArgumentNullException("SpriteSheet");
            }
            SpriteSheetNormal = sprite_sheet;

            title_font = Content.Load<SpriteFont>("Fonts/hint_title");
            text_font = Content.Load<SpriteFont>("Fonts/hint_text");
        }
        #endregion

        #region INIT
        /// <summary>
        /// Sets only the object type; Initialise or Load must follow before the hint can be laid
        /// out or drawn.
        /// </summary>
        public Hint()
        {
            BkgObjType = BackgroundObjectType.Hint;
        }
        /// <summary>
        /// Changes the arrow corner at runtime: reloads the arrow and the nine frame pieces, then
        /// recomputes their layout. A value outside 1 to 4 is still stored but keeps the previous
        /// arrow rectangle, and DrawNorm1 draws an arrow for any value above 0.
        /// </summary>
        public void UpdateGraphic(int rectangle_type)
        {
            this.rectangle_type = rectangle_type;
            switch (rectangle_type)
            {
                case 1: arrow = SpriteSheetNormal.SourceRectangle("alt"); break;
                case 2: arrow = SpriteSheetNormal.SourceRectangle("art"); break;
                case 3: arrow = SpriteSheetNormal.SourceRectangle("arb"); break;
                case 4: arrow = SpriteSheetNormal.SourceRectangle("alb"); break;
            }

            but_lt = SpriteSheetNormal.SourceRectangle("lt");
            but_lb = SpriteSheetNormal.SourceRectangle("lb");

            but_rt = SpriteSheetNormal.SourceRectangle("rt");
            but_rb = SpriteSheetNormal.SourceRectangle("rb");

            but_mt = SpriteSheetNormal.SourceRectangle("mt");
            but_mb = SpriteSheetNormal.SourceRectangle("mb");

            but_m = SpriteSheetNormal.SourceRectangle("m");

            but_ml = SpriteSheetNormal.SourceRectangle("ml");
            but_mr = SpriteSheetNormal.SourceRectangle("mr");

            UpdateGraphicPos();
        }
        /// <summary>
        /// Lighter setup that takes explicit colours and uses a whole plate sprite named after the
        /// rectangle type. It sets neither width, height, the arrow nor the frame pieces; these
        /// stay unset until UpdateGraphic loads them.
        /// </summary>
        public void Initialise(Vector2 position, Vector2 refposition, string title, string text, int rectangle_type, Color title_color, Color text_color)
        {
            this.position = position;
            ReferencePos = refposition;
            this.title = title;
            this.text = text;
            this.title_color = title_color;
            this.text_color = text_color;
            this.rectangle_type = rectangle_type;

            Graphic = SpriteSheetNormal.SourceRectangle("Plate_" + rectangle_type);
            GraphicDest = new Rectangle((int)position.X, (int)position.Y, Graphic.Width + 100, Graphic.Height + 50);

            TextBox = Graphic;
            title_pos = position + new Vector2(10, 12);
            text_pos = position + new Vector2(10, 20);
        }
        /// <summary>
        /// Full setup used by Load. It fixes the colours and the white border, wraps the text to
        /// the given width, derives the height when it is 0, fetches the arrow for the corner type
        /// and the nine pieces, and lays them out.
        /// </summary>
        public void Initialise(Vector2 position, Vector2 refposition, int width, int height, string title, string text, int rectangle_type, int completed_action, bool is_blinking)
        {
            this.width = width;
            this.height = height;
            this.position = position;
            ReferencePos = refposition;
            this.title = title;
            title_color = Color.Yellow;
            text_color = Color.White;
            this.rectangle_type = rectangle_type;
            this.CompletedAction = completed_action;
            this.IsBlinking = is_blinking;

            border_color = Color.White;

            // Width must already be set here, because ParseText breaks lines against width + 5.
            this.text = ParseText(text_font, text);

            // A height of 0 means "size from the text". This takes the measured height of the
            // wrapped text, sentence breaks included, plus 21. For example, three 20-pixel
            // lines give a height of 3 × 20 + 21 = 81.
            if (this.height == 0)
            {
                this.height = (int)Math.Ceiling(text_font.MeasureString(this.text).Y + 21);
            }

            switch (rectangle_type)
            {
                case 1: arrow = SpriteSheetNormal.SourceRectangle("alt"); break;
                case 2: arrow = SpriteSheetNormal.SourceRectangle("art"); break;
                case 3: arrow = SpriteSheetNormal.SourceRectangle("arb"); break;
                case 4: arrow = SpriteSheetNormal.SourceRectangle("alb"); break;
            }

            but_lt = SpriteSheetNormal.SourceRectangle("lt");
            but_lb = SpriteSheetNormal.SourceRectangle("lb");

            but_rt = SpriteSheetNormal.SourceRectangle("rt");
            but_rb = SpriteSheetNormal.SourceRectangle("rb");

            but_mt = SpriteSheetNormal.SourceRectangle("mt");
            but_mb = SpriteSheetNormal.SourceRectangle("mb");

            but_m = SpriteSheetNormal.SourceRectangle("m");

            but_ml = SpriteSheetNormal.SourceRectangle("ml");
            but_mr = SpriteSheetNormal.SourceRectangle("mr");

            UpdateGraphicPos();
        }

        /// <summary>
        /// Places the nine pieces as a grid at position. The outer columns take their corner
        /// widths, the centre column is width - right_offset wide, and the middle row is height
        /// tall. For position (0,0), 10×10 corners, width 100 and height 81, top-middle starts at x
        /// 10 and is 95 wide, the right column starts at x 105, and the bottom row starts at y 91.
        /// </summary>
        protected override void UpdateGraphicPos()
        {
            GraphicDest = new Rectangle((int)position.X, (int)position.Y, Graphic.Width, Graphic.Height + 50);

            but_dest_lt = new Rectangle((int)position.X, (int)position.Y, but_lt.Width, but_lt.Height);
            but_dest_mt = new Rectangle((int)position.X + but_lt.Width, (int)position.Y, width - right_offset, but_mt.Height);
            but_dest_rt = new Rectangle((int)position.X + but_lt.Width + width - right_offset, (int)position.Y, but_rt.Width, but_rt.Height);
            but_dest_ml = new Rectangle((int)position.X, (int)position.Y + but_lt.Height, but_ml.Width, height);
            but_dest_m = new Rectangle((int)position.X + but_lt.Width, (int)position.Y + but_lt.Height, width - right_offset, height);
            but_dest_mr = new Rectangle((int)position.X + but_lt.Width + width - right_offset, (int)position.Y + but_rt.Height, but_ml.Width, height);
            but_dest_lb = new Rectangle((int)position.X, (int)position.Y + but_lt.Height + height, but_lb.Width, but_lb.Height);
            but_dest_mb = new Rectangle((int)position.X + but_lb.Width, (int)position.Y + but_lt.Height + height, width - right_offset, but_mb.Height);
            but_dest_rb = new Rectangle((int)position.X + but_lb.Width + width - right_offset, (int)position.Y + but_lt.Height + height, but_rb.Width, but_rb.Height);

            // The arrow sits in the frame corner the type selects: 1 top-left, 2 top-right, 3
            // bottom-right, 4 bottom-left. Where needed, its right or bottom edge is aligned to
            // the frame's outer edge.
            switch (rectangle_type)
            {
                case 1: this.arrow_pos = new Vector2(but_dest_lt.X, but_dest_lt.Y); break;
                case 2: this.arrow_pos = new Vector2(but_dest_rt.X + but_dest_rt.Width - arrow.Width, but_dest_rt.Y); break;
                case 3: this.arrow_pos = new Vector2(but_dest_rb.X + but_dest_rb.Width - arrow.Width, but_dest_rb.Y + but_dest_rb.Height - arrow.Height); break;
                case 4: this.arrow_pos = new Vector2(but_dest_lb.X, but_dest_lb.Y + but_dest_lb.Height - arrow.Height); break;
            }
            TextBox = Graphic;
            TextBox.Width -= 20;

            // Grows the plate destination so that it is at least as tall as the measured text
            // height plus 40 pixels.
            if (GraphicDest.Height < (int)(text_font.MeasureString(text)).Y + 40)
            {
                GraphicDest.Height += (int)(text_font.MeasureString(text)).Y + 40 - GraphicDest.Height;
            }

            // These offsets replace the ones set by the first Initialise overload.
            title_pos = position + new Vector2(50, 20);
            text_pos = position + new Vector2(28, 45);

            // Re-wrapping already wrapped text yields the same lines at the same width, because
            // ParseText splits on the newlines it inserted as well as on spaces.
            text = ParseText(text_font, text);
        }
        #endregion

        #region UPDATE
        /// <summary>
        /// Drives the life cycle through state: -1 waits, 0 fades in, 1 is shown, 2 fades out and 3
        /// is finished for good. A waiting hint starts fading in when completed_action equals
        /// CompletedAction, and a shown hint starts fading out as soon as it differs. A hint that
        /// is still fading in finishes the fade-in first.
        /// </summary>
        public override void Update(GameTime game_time, int completed_action)
        {
            if (state == 3)
            {
                return;
            }
            if (CompletedAction == completed_action
                && state == -1)
            {
                state = 0;
            }
            if (CompletedAction != completed_action
                    && state == 1)
            {
                state = 2;
            }
            if (state == -1)
            {
                return;
            }
            if (state == 0)
            {
                // Each call adds 10; the clamp to 255 also ends the fade, so the next call runs
                // the shown branch.
                border_alpha += color_step1;
                if (border_alpha >= 255)
                {
                    border_alpha = 255;
                    state = 1;
                }
                border_color = Color.FromNonPremultiplied(255, 255, 255, border_alpha);

                // Only the alpha byte changes, so the colours chosen at setup keep their RGB
                // values.
                text_color.A = (byte)border_alpha;
                title_color.A = (byte)border_alpha;

                return;
            }
            if (state == 2)
            {
                // Mirrors the fade-in; reaching 0 moves to the terminal state, after which
                // DrawNorm1 draws nothing.
                border_alpha -= color_step1;
                if (border_alpha <= (0))
                {
                    border_alpha = (0);
                    state = 3;
                }
                border_color = Color.FromNonPremultiplied(255, 255, 255, border_alpha);

                text_color.A = (byte)border_alpha;
                title_color.A = (byte)border_alpha;
                return;
            }
            if (state == 1)
            {
                // Title and text take the alpha left by the previous call, so while blinking they
                // lag the border by one frame.
                border_color = Color.FromNonPremultiplied(255, 255, 255, border_alpha);
                text_color.A = (byte)border_alpha;
                title_color.A = (byte)border_alpha;

                if (IsBlinking)
                {
                    elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;

                    // Pulse example: the first step after fade-in reaches 260, is clamped to 255
                    // and flips the step to -5. The alpha then goes 250, 245 and so on until 95,
                    // which is raised to 100 and flips the step back to +5.
                    if (elapsed_time > 100)
                    {
                        border_alpha += color_step;
                        if (border_alpha >= 255)
                        {
                            color_step *= -1;
                            border_alpha = 255;
                        }
                        else
                            if (border_alpha < 100)
                            {
                                border_alpha = 100;
                                color_step *= -1;
                            }

                        border_color = Color.FromNonPremultiplied(255, 255, 255, border_alpha);
                    }
                }
            }
        }
        #endregion
        #region DRAW
        /// <summary>
        /// The nine pieces and both strings are drawn only when the title or text is non-empty, all
        /// tinted by the faded border colour. The arrow is drawn whenever the type is above 0, even
        /// with no text.
        /// </summary>
        public override void DrawNorm1(SpriteBatch spriteBatch)
        {
            if (border_alpha == 0)
            {
                return;
            }

            if (title != "" || text != "")
            {
                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_lt, but_lt, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);
                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_mt, but_mt, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);
                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_rt, but_rt, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);

                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_ml, but_ml, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);
                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_m, but_m, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);
                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_mr, but_mr, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);

                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_lb, but_lb, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);
                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_mb, but_mb, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);
                spriteBatch.Draw(SpriteSheetNormal.Texture, but_dest_rb, but_rb, border_color, 0f, Vector2.Zero, SpriteEffects.None, 1f);

                spriteBatch.DrawString(title_font, title, title_pos, title_color);
                spriteBatch.DrawString(text_font, text, text_pos, text_color);
            }
            if (rectangle_type > 0)
            {
                spriteBatch.Draw(SpriteSheetNormal.Texture, arrow_pos, arrow, border_color);
            }
        }
        #endregion

        public override bool IsPointInside(Vector2 pos)
        {
            // The hit area starts 20 pixels right of and below Position and spans width + 15 by
            // height + 15, so clicks on the outer 20 pixels at the top and left miss.
            Rectangle has_area = new Rectangle((int)Position.X + 20, (int)Position.Y + 20, width + 15, height + 15);
            if (has_area.Contains((int)pos.X, (int)pos.Y))
            {
                return true;
            }
            return false;
        }

        #region TEXT PARSE
        /// <summary>
        /// Wraps text to width. Words are split on spaces and newlines, and empty tokens are
        /// dropped. A line is broken before any word that would make it measure more than width +
        /// 5, and any word ending in '.' ends its line. For example, "Go left. Jump" gives "Go
        /// left.\nJump ", assuming "Go left." fits.
        /// </summary>
        private string ParseText(SpriteFont font, string text)
        {
            string nextline = string.Empty;
            string returnstring = string.Empty;

            // Iterate through all of the words found by splitting the passed in
            // text.  A word is delineated by spaces so those are what we split on.
            foreach (string i in text.Split((char[])" \n".ToCharArray()))
            {
                if (i == "")
                {
                    continue;
                }
                // First add the word to the end of the nextline string so we can see
                // how big it is.
                if (nextline.Length > 0)
                {
                    // The measured candidate already includes nextline's trailing space. A word
                    // wider than the limit still lands on a line of its own, because this check
                    // only runs when nextline is non-empty.
                    if (font.MeasureString(nextline + i).Length() > width + 5)
                    {
                        returnstring += nextline + "\n";
                        nextline = string.Empty;
                    }
                }

                nextline += i;

                if (nextline.Length > 0 && nextline[nextline.Length - 1] == '.')
                {
                    returnstring += nextline + "\n";
                    nextline = string.Empty;
                }
                else
                {
                    nextline += ' ';
                }
            }

            // Remember to add the last nextline + whitespace
            return returnstring + nextline;
        }
        #endregion

        #region SAVE/LOAD
        /// <summary>
        /// Writes one BackgroundObject element. After the full Initialise, Text holds the line
        /// breaks ParseText inserted, and Height holds the derived value, so a hint sized from its
        /// text reloads with that fixed height.
        /// </summary>
        public override void Save(XmlWriter writer)
        {
            writer.WriteStartElement("BackgroundObject", "");

            writer.WriteAttributeString(null, "Type", null, "Hint");

            writer.WriteAttributeString(null, "Title", null, title);
            writer.WriteAttributeString(null, "Text", null, text);
            writer.WriteAttributeString(null, "X", null, Position.X.ToString());
            writer.WriteAttributeString(null, "Y", null, Position.Y.ToString());
            writer.WriteAttributeString(null, "REFX", null, ReferencePos.X.ToString());
            writer.WriteAttributeString(null, "REFY", null, ReferencePos.Y.ToString());

            writer.WriteAttributeString(null, "Width", null, width.ToString());
            writer.WriteAttributeString(null, "Height", null, height.ToString());
            writer.WriteAttributeString(null, "RectangleType", null, rectangle_type.ToString());
            writer.WriteAttributeString(null, "CompletedAction", null, CompletedAction.ToString());
            writer.WriteAttributeString(null, "IsBlinking", null, IsBlinking.ToString());

            writer.WriteEndElement();
        }
        //pozitii absolute 
        public override void Load(XmlReader reader, Vector2 level_screen_size)
        {
            // Stays (-1,-1) when REFX is missing or unparsable, because the exception is
            // swallowed. If only REFY fails, the X value is kept, and the point then counts as a
            // reference.
            Vector2 pos = new Vector2();
            Vector2 refpos = new Vector2(-1);

            string title = reader["Title"];
            string text = reader["Text"];
            pos.X = float.Parse(reader["X"]);
            pos.Y = float.Parse(reader["Y"]);
            try
            {
                refpos.X = float.Parse(reader["REFX"]);
                refpos.Y = float.Parse(reader["REFY"]);
            }
            catch { }

            // With a reference, only the reference point goes through StretchPosUnequal, and the
            // hint keeps its original offset from it. For pos (100,50) and refpos (200,80), the
            // offset is (100,30); if the stretched reference is (400,160), the hint lands at
            // (300,130).
            if (refpos != new Vector2(-1))
            {
                Vector2 relative_pos = refpos - pos; //vector de la un ref la o    AB= B-A;
                refpos = StretchPosUnequal(refpos, level_screen_size);
                pos = refpos - relative_pos; //A = B-AB
            }
            else
            {
                // Without a reference, the hint's own position goes through StretchPosUnequal.
                pos = StretchPosUnequal(pos, level_screen_size);
            }


            // These parses throw if their attribute is missing, unlike the reference coordinates
            // above.
            int width = int.Parse(reader["Width"]);
            int height = int.Parse(reader["Height"]);
            rectangle_type = int.Parse(reader["RectangleType"]);
            int completed_action = int.Parse(reader["CompletedAction"]);
            bool is_blinking = bool.Parse(reader["IsBlinking"]);

            // refpos is stored as ReferencePos in its stretched form (or as the marker), so a
            // later Save writes the stretched reference.
            Initialise(pos, refpos, width, height, title, text, rectangle_type, completed_action, is_blinking);
        }
        #endregion
    }
    /// <summary>
    /// Declares no members and is not used by Hint.
    /// </summary>
    class HintActive
    {
    }
}
