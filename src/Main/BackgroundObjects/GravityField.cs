/*
 * Models an elliptical field owned by one or more teams, and offers static helpers for drawing
 * lines and rectangles. Initialise, called directly or through Load, sets the team list, stretched
 * size and colour, and must run before Update reads that list. With several teams, Update waits
 * out the start delay, then hands ownership to another team every Time milliseconds, either at
 * random or in list order, and fades the colour over about 30 updates. IsPointInside tests the
 * ellipse, and Save and Load round-trip the field as XML. IsWeaponInside needs DangerousPathLength
 * assigned before it is called.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpriteSheetRuntime;


using System.Xml;
using Main.Towers;
using Main.Attacks;


namespace Main.BackgroundObjects
{
    class GravityField : BackgroundObject
    {
        /// <summary>
        /// Lists every team the field can belong to. The first entry is the starting owner, and the
        /// order sets the sequence used when switching is not random.
        /// </summary>
        private int[] Teams;
        public double DamageDistnace = 30;

        /// <summary>
        /// Destination rectangle for the animation, with its top-left corner at the position.
        /// UpdateGraphicPos moves it and Update refreshes its size.
        /// </summary>
        Rectangle AreaDest;
        /// <summary>
        /// Same size as AreaDest but centred on the position; Update refreshes only its size.
        /// </summary>
        Rectangle AreaDest1;
        Rectangle AreaSource;

        Animation Graphic;

        /// <summary>
        /// The colour drawn now; during a fade it lies between old_color and new_color.
        /// </summary>
        Color color;
        Color old_color;
        Color new_color;

        /// <summary>
        /// A value of 1 picks the next owner at random; any other value walks the team list in
        /// order.
        /// </summary>
        public int ChangeTeamRandomly;

        /// <summary>
        /// Fade progress from old_color to new_color. A value of 1 means no fade is running, and
        /// each update adds ratio_step, which is 1/30.
        /// </summary>
        float ratio;
        float ratio_step;

        /// <summary>
        /// Milliseconds since the last team switch, counted only after the start delay has passed.
        /// </summary>
        int elapsed_time;
        int elapsed_start_delay_time;

        Random generator = new Random();

        /// <summary>
        /// Indexed by two tower Index values and returned by IsWeaponInside.
        /// </summary>
        public float[,] DangerousPathLength;


        public GravityField()
        {
            DamageDistnace = 30;
            ratio_step = 1.0f / 30.0f;
            BkgObjType = BackgroundObjectType.GravityField;
            AreaSource = SpriteSheetAdditive1.SourceRectangle("blank");
            Graphic = new Animation();

            int alpha = 180;
            // color is still unset here, but Update copies the current colour into the animation
            // every frame, so this tint lasts only until the first update.
            Graphic.Initialize(SpriteSheetAdditive1.SourceRectangle("GFGray"), position, 136, 136, 12, 100, Color.FromNonPremultiplied(color.R, color.G, color.B, alpha), 1.0f, true);
            Graphic.UseRectangle = true;

        }

        public int[] GetTeams()
        {
            return Teams;
        }

        public void Initialise(Vector2 position, int[] teams, int time, int width, int height, int start_delay_time, int change_team_randomly)
        {
            this.position = position;
            Teams = teams;
            // An empty array throws here, so callers must pass at least one team.
            Team = Teams[0];
            this.time = time;
            
            // Size is stretched here and divided back in Save: a width of 200 with a stretch of
            // 1.5 becomes 300, and Save writes round(300 / 1.5) = 200.
            Width = (int)(width * Towers.Tower.StretchSpeed());
            Height = (int)(height * Towers.Tower.StretchSpeed());

            StartDelayTime = start_delay_time;
            ChangeTeamRandomly = change_team_randomly;

            elapsed_time = 0;
            elapsed_start_delay_time = 0;

            ratio = 1;

            color = TeamColors.GetColors(Team);
            color.A = ((byte)180);

            AreaDest = new Rectangle((int)position.X, (int)position.Y, Width, Height);

            AreaDest1 = new Rectangle((int)position.X - Width / 2, (int)position.Y - Height / 2, Width, Height);

        }

        public override void Update(GameTime game_time, int completed_action)
        {
            elapsed_start_delay_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;

            // Single-team fields skip this block entirely, so they never switch owner or fade,
            // although the delay counter still runs for them.
            if ((Teams.Length > 1) && (elapsed_start_delay_time > StartDelayTime))
            {
                // Advances a running fade by 1/30 per update, and snaps to exactly 1 and new_color
                // once the next step would reach or pass 1.
                if (ratio != 1)
                {
                    if (ratio + ratio_step < 1)
                    {
                        ratio += ratio_step;
                        color = Utils.ColorInterpolation(old_color, new_color, ratio);
                    }
                    else
                    {
                        ratio = 1;
                        color = new_color;
                    }
                }
              
                elapsed_time += (int)game_time.ElapsedGameTime.TotalMilliseconds;
                // Time is compared with milliseconds, so it is the switch interval in
                // milliseconds.
                if (elapsed_time > Time)
                {
                    //Switch Team

                    if (ChangeTeamRandomly == 1)
                    {
                        // Draws again until the index lands on a team other than the current
                        // owner, so a switch always changes owner. With teams {1, 2, 3} and owner
                        // 2, it keeps drawing until it gets index 0 or 2.
                        int index = generator.Next(Teams.Length);
                        while (Teams[index] == Team)
                        {
                            index = generator.Next(Teams.Length);
                        }

                        Team = Teams[index];
                    }
                    else
                    {
                        // Finds the current owner's first entry and moves to the next one,
                        // wrapping to Teams[0] after the last: with {1, 2, 3}, owner 3 becomes 1.
                        for (int i = 0; i < Teams.Length; i++)
                        {
                            if (Teams[i] == Team)
                            {
                                if (i != Teams.Length - 1)
                                {
                                    Team = Teams[i + 1];
                                    break;
                                }
                                else
                                {
                                    Team = Teams[0];
                                    break;
                                }
                            }
                        }
                    }

                    
                    elapsed_time = 0;

                    // Starts a new fade from whatever colour is showing, even in the middle of a
                    // fade, toward the new team's colour. Setting ratio to one step makes this
                    // frame already 1/30 of the way there.
                    old_color = color;
                    color = TeamColors.GetColors(Team);
                    new_color = color;
                    ratio = ratio_step;
                    color = Utils.ColorInterpolation(old_color, new_color, ratio);
                
                
                }
            }
            // Sizes are copied every frame so that changes to Width and Height show up; positions
            // are left to UpdateGraphicPos.
            AreaDest.Width = Width;
            AreaDest.Height = Height;

            AreaDest1.Width = Width;
            AreaDest1.Height = Height;

            Graphic.color = color;
            Graphic.Update(game_time);
            Graphic.destination_rect = AreaDest;
        }


        public override void DrawAdditive1(SpriteBatch spriteBatch)
        {
            Graphic.Draw(spriteBatch, SpriteSheetAdditive1.Texture);
        }

        public static void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            // Rotates the source rectangle about point1 toward point2 and scales it by length
            // along x and width along y, laying it over the segment.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank, 
                       color, angle, Vector2.Zero, new Vector2(length, width), 
                       SpriteEffects.None, 0);
        }

        public static void DrawLine(SpriteBatch batch, SpriteSheet sprite_sheet, float width, Color color, Vector2 point1, Vector2 point2)
        {
            DrawLine(batch, sprite_sheet.SourceRectangle("pixel"), sprite_sheet.Texture, width, color, point1, point2);
        }


        public static void DrawRectangle(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 p1, Vector2 p2)
        {
            float length_x = p2.X - p1.X;
            float length_y = p2.Y - p1.Y;

            // Corners and sizes are truncated to whole pixels. From (10.7, 5) to (50.2, 25), the
            // rectangle starts at x 10 with width 39, so its right edge is at 49.
            Rectangle rect = new Rectangle((int)p1.X, (int)p1.Y, (int)length_x, (int)length_y);

            DrawLine(batch, blank, texture, width, color, new Vector2((float)rect.X, (float)rect.Y), new Vector2((float)(rect.X + rect.Width), (float)rect.Y));
            DrawLine(batch, blank, texture, width, color, new Vector2((float)(rect.X + rect.Width), (float)rect.Y), new Vector2((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)));
            DrawLine(batch, blank, texture, width, color, new Vector2((float)rect.X, (float)(rect.Y + rect.Height)), new Vector2((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)));
            DrawLine(batch, blank, texture, width, color, new Vector2((float)rect.X, (float)rect.Y), new Vector2((float)rect.X, (float)(rect.Y + rect.Height)));


        }

        public static void DrawRectangle(SpriteBatch batch, SpriteSheet sprite_sheet, float width, Color color, Vector2 p1, Vector2 p2)
        {
            float length_x = p2.X - p1.X;
            float length_y = p2.Y - p1.Y;

            Rectangle rect = new Rectangle((int)p1.X, (int)p1.Y, (int)length_x, (int)length_y);

            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)rect.X, (float)rect.Y), new Vector2((float)(rect.X + rect.Width), (float)rect.Y));
            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)(rect.X + rect.Width), (float)rect.Y), new Vector2((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)));
            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)rect.X, (float)(rect.Y + rect.Height)), new Vector2((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)));
            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)rect.X, (float)rect.Y), new Vector2((float)rect.X, (float)(rect.Y + rect.Height)));


        }

        public static void DrawRectangle(SpriteBatch batch, SpriteSheet sprite_sheet, float width, Color color, Rectangle rect)
        {
           

            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)rect.X, (float)rect.Y), new Vector2((float)(rect.X + rect.Width), (float)rect.Y));
            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)(rect.X + rect.Width), (float)rect.Y), new Vector2((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)));
            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)rect.X, (float)(rect.Y + rect.Height)), new Vector2((float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)));
            DrawLine(batch, sprite_sheet, width, color, new Vector2((float)rect.X, (float)rect.Y), new Vector2((float)rect.X, (float)(rect.Y + rect.Height)));


        }



        public bool IsInsideField(Weapon balloon)
        {
            if (balloon.Team == Team) return false;
            if (IsPointInside(balloon.Position))
            {
                return true;
            }

            return false;
        }

        Vector2 pol2cart(float theta, float rho)
        {
            Vector2 res = new Vector2();
            res.X = (float)(rho * Math.Cos(theta));
            res.Y = (float)(rho * Math.Sin(theta));


            return res;
        }

        void DrawElipse(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float a, float b)
        {
            float step = 0.01f;
            // A step of 0.01 gives about 628 segments around the ellipse. Each radius comes from
            // the polar ellipse formula, which gives a at angle 0 and b at a right angle.
            for(float theta = step; theta < 6.28; theta += step)
            {
                Vector2 p1 = new Vector2(theta - step, (a * b) / (float)Math.Sqrt(((b * b) * Math.Cos(theta - step) * Math.Cos(theta - step) + (a * a) * Math.Sin(theta - step) * Math.Sin(theta - step))));
                Vector2 p2 = new Vector2(theta, (a * b) / (float)Math.Sqrt(((b * b) * Math.Cos(theta) * Math.Cos(theta) + (a * a) * Math.Sin(theta) * Math.Sin(theta))));

                

                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);

                p1 = p1 + center;
                p2 = p2 + center;

                DrawLine(batch, blank, texture, 1.0f, color, p1, p2);
               
            }
        
        }

        public float a
        {
            get 
            {
                return Width / 2;
            }
        }
        public float b
        {
            get
            {
                return Height / 2;
            }
        }


        public override bool IsPointInside(Vector2 pos)
        {
            // This is the ellipse equation centred on Position, and a point is inside only when
            // the sum is strictly below 1. With a 100 and b 50, an offset of (60, 30) gives 0.36 +
            // 0.36 = 0.72, which is inside.
            float result = (Position.X - pos.X) * (Position.X - pos.X) / (a * a) + (Position.Y - pos.Y) * (Position.Y - pos.Y) / (b * b);
            
            if (result < 1)
            {

                return true;
            }
            
            return false;
        }

        protected override void UpdateGraphicPos()
        {
            // Only AreaDest follows the position; AreaDest1 keeps its original corner.
            AreaDest.X = (int)Position.X;
            AreaDest.Y = (int)Position.Y;
        }

        /// <summary>
        /// Writes one attribute per team, Team0..TeamN-1, matching what Load reads. Width and
        /// Height are written without the stretch, as Initialise applies it.
        /// </summary>
        public override void Save(XmlWriter writer)
        {
            writer.WriteStartElement("BackgroundObject", "");
            writer.WriteAttributeString("Type", "GravityField");
            
            // Load reads TeamsNumber to know how many TeamN attributes to look for.
            writer.WriteAttributeString("TeamsNumber", Teams.Length.ToString());
            for (int i = 0; i < Teams.Length; i++)
            {
                writer.WriteAttributeString("Team" + i, Teams[i].ToString());
            }
            writer.WriteAttributeString("StartDelayTime", StartDelayTime.ToString());
            writer.WriteAttributeString("ChangeTeamRandomly", ChangeTeamRandomly.ToString());
            writer.WriteAttributeString("Time", Time.ToString());
            writer.WriteAttributeString("X", Position.X.ToString());
            writer.WriteAttributeString("Y", Position.Y.ToString());
            writer.WriteAttributeString("Width", ((int)Math.Round(this.Width / Towers.Tower.StretchSpeed())).ToString());
            writer.WriteAttributeString("Height", ((int)Math.Round(Height / Towers.Tower.StretchSpeed())).ToString());


            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects integer Width and Height; X and Y may be fractional, as Save can write them
        /// that way.
        /// </summary>
        public override void Load(XmlReader reader, Vector2 level_screen_size)
        {
            // Every attribute read here must be present: a missing one makes the indexer return
            // null, and the parse then throws.
            int Teams_number = int.Parse(reader["TeamsNumber"]);
            int[] teams = new int[Teams_number];
            for (int i = 0; i < Teams_number; i++)
            {
                teams[i] = int.Parse(reader["Team" + i]);
            }
            int Time = int.Parse(reader["Time"]);
            int ChangeTeamRandomly = int.Parse(reader["ChangeTeamRandomly"]);

            int StartDelayTime = int.Parse(reader["StartDelayTime"]);

            float x = float.Parse(reader["X"]);
            float y = float.Parse(reader["Y"]);
            Vector2 pos = new Vector2(x, y);
            // Only the position goes through StretchPos here; Width and Height are stretched
            // inside Initialise.
            pos = StretchPos(pos, level_screen_size);

            int Width = int.Parse(reader["Width"]);
            int Height = int.Parse(reader["Height"]);
            // The locals shadow the members of the same names. All of them reach the field through
            // Initialise, which also resets the timers and the fade.
            Initialise(pos, teams, Time, Width, Height, StartDelayTime, ChangeTeamRandomly);
        }

        public float IsWeaponInside(Tower tower1, Tower tower2)
        {

            // A field with several owners reports the stored length for any tower pair, while a
            // single-team field reports 0 when tower1 belongs to its team.
            if (Teams.Length > 1)
            {
                return DangerousPathLength[tower1.Index, tower2.Index];
            }
            else
            {
                if (Team == tower1.Team) return 0;
    

                return DangerousPathLength[tower1.Index, tower2.Index];
            }

            
        }
    }
}
