/*
 * Keeps lists of short-lived visual effects (frame-animated explosions, particle explosions,
 * electric flows and lightning bolts) plus line segments kept for a few draws. Add methods build
 * an effect from regions of one sprite sheet and append it. Update advances every effect and drops
 * the ones that report inactive, and DrawAdditive draws what remains. AddLightning pairs a
 * Lightning bolt that follows the weapon's position with an electric flow whose nodes are spaced
 * along the line between two points. Lightning takes its frames from a fixed table in rotation,
 * and its static LoadContent must run before any bolt is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Main.Managers
{
    internal class EffectsManager
    {
        SpriteSheet sprite_sheet;
        /// <summary>
        /// One ElectricPoint region per team, indexed by team number; AddLightning picks from it by
        /// tower.Team.
        /// </summary>
        List<Rectangle> electricPointTextures = new List<Rectangle>();
        List<Animation> Explosions;
        /// <summary>
        /// Each entry is a two-point segment, and LightingBulbCounter holds its draw count at the
        /// same index, so both lists must be added to and removed from together.
        /// </summary>
        List<Vector2[]> LightingBulb = new List<Vector2[]>();
        List<int> LightingBulbCounter = new List<int>();
        List<Effects.Explosion> PartcileExplosions;
        List<Lightning> lt = new List<Lightning>();
        List<PelroVio.ElectricEffect> electricEffect;

        Rectangle particle_texture_source;


        /// <summary>
        /// The life span given to every electric flow that AddLightning creates.
        /// </summary>
        TimeSpan LifeSpan = TimeSpan.FromSeconds(10.2f);

        /// <summary>
        /// The explosion strip is split into this many frames of equal width.
        /// </summary>
        int frames_number = 8;
        protected Rectangle ExplosionGraphic;

        public EffectsManager(SpriteSheet sprite_sheet)
        {
            this.sprite_sheet = sprite_sheet;
            Explosions = new List<Animation>();
            electricEffect = new List<PelroVio.ElectricEffect>();

            Explosions = new List<Animation>();
            PartcileExplosions = new List<Effects.Explosion>();
            electricEffect = new List<PelroVio.ElectricEffect>();
            particle_texture_source = sprite_sheet.SourceRectangle("pixel");
            // Region names are built from each team's colour string, so the sheet needs one region
            // for every team, including neutral.
            for (int i = 0; i < Utils.MaxTeamNumberWithNeutral; i++)
            {
                var s = sprite_sheet.SourceRectangle("ElectricPoint" + TeamColors.GetColorStr(i));
                electricPointTextures.Add(s);
            }

            ExplosionGraphic = sprite_sheet.SourceRectangle("BlastSlidesGray");
        }
        public void Update(GameTime game_time)
        {
            // Walks from the end so that RemoveAt never shifts an element that has not been
            // visited yet; the other loops below follow the same pattern.
            for (int i = Explosions.Count; i > 0; i--)
            {
                Explosions[i - 1].Update(game_time);
                if (!Explosions[i - 1].Active)
                {
                    Explosions.RemoveAt(i - 1);
                }

            }

            for (int i = PartcileExplosions.Count; i > 0; i--)
            {
                PartcileExplosions[i - 1].Update();
                if (!PartcileExplosions[i - 1].Active)
                {
                    PartcileExplosions.RemoveAt(i - 1);
                }
            }

            for (int i = electricEffect.Count; i > 0; i--)
            {
                electricEffect[i - 1].Update(game_time);
                if (!electricEffect[i - 1].Active)
                {
                    electricEffect.RemoveAt(i - 1);
                }

            }

            for (int i = lt.Count; i > 0; i--)
            {
                lt[i - 1].Update(game_time);
                if (!lt[i - 1].Active)
                {
                    lt.RemoveAt(i - 1);
                }
            }
        }

        public void AddParticleExplosion(Vector2 position, Color color)
        {
            Effects.Explosion explosion = new Effects.Explosion(position, 100, particle_texture_source, color);
            PartcileExplosions.Add(explosion);
        }

        public void AddExplosion(Vector2 position, Color color)
        {
            Animation explosion = new Animation();
            // Each frame is one eighth of the strip's width; e.g. a 512-pixel strip gives 64-pixel
            // frames.
            explosion.Initialize(this.ExplosionGraphic, position,
                ExplosionGraphic.Width / frames_number,
                ExplosionGraphic.Height, frames_number, 45, color, 1f, false);
            Explosions.Add(explosion);
        }

        public void DrawAdditive(GraphicsDevice graphic, SpriteBatch sprite_batch)
        {
            for (int i = 0; i < Explosions.Count; i++)
            {
                Explosions[i].Draw(sprite_batch, sprite_sheet.Texture);

            }

            for (int i = 0; i < PartcileExplosions.Count; i++)
            {
                PartcileExplosions[i].Draw(sprite_batch, sprite_sheet.Texture);
            }

            for (int i = 0; i < electricEffect.Count; i++)
            {
                electricEffect[i].Draw(graphic, sprite_batch, sprite_sheet.Texture);
            }

            for (int i = 0; i < Explosions.Count; i++)
            {
                Explosions[i].Draw(sprite_batch, sprite_sheet.Texture);
            }

            // Segments expire by draw count, not by time: each one is removed on the draw that
            // takes its counter past 2.
            for (int i = LightingBulb.Count - 1; i >= 0; i--)
            {
                DrawLine(sprite_batch,particle_texture_source, sprite_sheet.Texture, 2, Color.CornflowerBlue, LightingBulb[i][0], LightingBulb[i][1]);
                LightingBulbCounter[i]++;
                if (LightingBulbCounter[i] > 2)
                {
                    LightingBulb.RemoveAt(i);
                    LightingBulbCounter.RemoveAt(i);
                }
            }

            for (int i = lt.Count - 1; i >= 0; i--)
            {
                lt[i].Draw(sprite_batch);
            }

            
        }

        /// <summary>
        /// Create Lightning from start point to end point.
        /// </summary>
        /// <param name="start_point"></param>
        /// <param name="end_point"></param>
        /// <param name="tower"></param>
        public void AddLightning(Vector2 start_point, Vector2 end_point, Weapon weapon, Towers.Tower tower)
        {
            
            // The bolt's end is read from weapon.Position and keeps following it in
            // Lightning.Update; end_point is used only for the flow below.
            Lightning l = new Lightning(start_point,weapon,TeamColors.GetObjectColors(tower.Team));
            lt.Add(l);

            var effect = new PelroVio.ElectricEffect(electricPointTextures[tower.Team], tower.Level);
            effect.Density = 10;
            effect.EffectType = PelroVio.ElectricEffectType.CatmullRom;

            // Create an electric flow.
            int number_of_nodes_for_flow = (int)(Math.Max((int)Vector2.Distance(start_point, end_point) / 40,1));
            float delta_t = 1.0f / number_of_nodes_for_flow;
            float t_in = 0;
            // Builds a single flow.
            for (int i = 0; i < 1; i++)
            {
                var flow = effect.AddFlow(LifeSpan);
                flow.weapon = weapon;

                var position = start_point;
                // The loop is inclusive, so 5 nodes give 6 points at t of 0, 0.2 and so on up to
                // about 1.0, running from start_point to end_point.
                for (int h = 0; h <= number_of_nodes_for_flow; h++)
                {
                    // alpha rises by 30 per step toward the middle index (n-1)/2 and falls after
                    // it; with n of 5, h from 0 to 5 gives 0, 30, 60, 30, 0, -30.
                    var a1 =(float)Math.Abs(h - (number_of_nodes_for_flow - 1) / 2.0f);
                    var k = (number_of_nodes_for_flow - 1) / 2.0f - a1;
                    float alpha = k * 30;

                    position.X = (1 - t_in) * start_point.X + t_in * end_point.X;
                    position.Y = (1 - t_in) * start_point.Y + t_in * end_point.Y;
                    float speed = 1f;
                    flow.AddNode(position, alpha, speed);
                    t_in += delta_t;
                }
            }
        }

        /// <summary>
        /// Stretches the source region by a scale of length by width from a top-left origin, so a
        /// one-pixel region becomes a bar width pixels thick lying to one side of the line.
        /// </summary>
        void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width,Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank,
                       color,
                       angle,
                       Vector2.Zero,
                       new Vector2(length, width),
                       SpriteEffects.None,
                       0);
        
        }

        /// <summary>
        /// Adds the second colour's red, green and blue bytes to the first colour's and keeps the
        /// first colour's alpha.
        /// </summary>
        public static Color TeamColorMixture(Color cl1, Color cl2)
        {
            Color cl = cl1;
            cl.R += cl2.R;
            cl.G += cl2.G;
            cl.B += cl2.B;
            return cl;
        }
    }

    class Lightning
    {
        static Rectangle[] sprites;
        static SpriteSheet sprite_sheet;

        /// <summary>
        /// Loads regions lt1 to lt10 into slots 0 to 9; because sprites and sprite_sheet are
        /// static, this must run before any Lightning is drawn.
        /// </summary>
        public static void LoadContent(SpriteSheet ss_aditive1)
        {
            sprite_sheet = ss_aditive1;
            sprites = new Rectangle[10];
            for (int i = 0; i < 10; i++)
            {
                sprites[i] = sprite_sheet.SourceRectangle("lt" + (i + 1).ToString());
            }
        }

        Vector2 spoint;
        Vector2 epoint;
        int frame_time;
        int current_frame;
        int elapsed_time;

        int frames = 6;

        Weapon wp;

        public bool Active = true;
        

        public Lightning(Vector2 sp, Weapon wp, Color cl)
        {
            this.wp = wp;
            spoint = sp;
            epoint = wp.Position;
         
            color = cl;
            // Bolts take rows of sprite_order in rotation, with the static last_index cycling from
            // 0 to 9 across all instances.
            sprite_order_index = last_index;
            last_index++;
            if (last_index >= 10)
            {
                last_index = 0;
            }
        }


        /// <summary>
        /// Ten rows, one per rotation slot, of six columns, one per frame; each entry is a 1-based
        /// index into sprites.
        /// </summary>
        static int[,] sprite_order = new int[,]{
            { 7, 1,10, 8, 9, 2},
            { 3, 3, 1, 9, 5, 9},
            { 7,10, 5, 9,10, 6},
            { 7, 2, 2, 1, 2, 6},
            { 8, 9,10, 4, 3, 2},
            { 5, 6, 1, 3, 2, 9},
            { 7, 2,10, 2, 2, 4},
            { 4, 2, 5, 8,10, 9},
            { 6, 3, 5, 4,10, 1},
            { 5, 5, 4, 3, 6, 1}
        };

        public void Update(GameTime game_time)
        {
            if (!Active)
            {
                return;
            }
            // Re-reads the weapon's position on every update so the bolt tracks a moving target.
            if (wp != null)
            {
                epoint = wp.Position;
            }
            elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            // Each time the elapsed time passes frame_time the frame advances. After the sixth
            // advance current_frame equals frames and the bolt deactivates, so Draw, which returns
            // early when inactive, never reads column 6.
            if (elapsed_time > frame_time)
            {
                elapsed_time = 0;
                current_frame++;
                if (current_frame == frames)
                {
                    Active = false;
                }
            }
        }

        static int last_index = 0;
        int sprite_order_index;
        public void Draw(SpriteBatch sprite_batch)
        {
            if (!Active)
            {
                return;
            }

            float k = 1;
            // Bolts shorter than 100 pixels are drawn at half thickness.
            if (Vector2.Distance(spoint, epoint) < 100)
            {
                k = 0.5f;
            }
            int current_sprite_ind = sprite_order[sprite_order_index,current_frame] - 1;
            // The bolt is drawn twice along the same line, once in the team colour and again in
            // white.
            DrawLine(sprite_batch, sprites[current_sprite_ind], sprite_sheet.Texture, sprites[current_sprite_ind].Height * k, color, spoint, epoint);
            DrawLine(sprite_batch, sprites[current_sprite_ind], sprite_sheet.Texture, sprites[current_sprite_ind].Height * k, Color.White, spoint, epoint);
        }

        void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            // The origin at the region's left middle centres the bolt on the line. The scale
            // stretches the region to exactly the line's length and to width pixels tall; with k
            // of 1 the height stays the region's own.
            batch.Draw(texture, point1, blank,
                       color,
                       angle,
                       new Vector2(0,blank.Height / 2),
                       new Vector2(length / blank.Width, width / blank.Height),
                       SpriteEffects.None,
                       0);

        }

        Color color;
    }
}
