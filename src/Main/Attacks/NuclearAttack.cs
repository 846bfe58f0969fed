/*
 * Grows a white ring outward from the screen centre and zeroes the damage of weapons at its
 * leading edge. Update widens the ring in fixed steps until it passes the screen corners, then
 * deactivates the object. DrawAdditive1 builds the ring from short line segments using the polar
 * helpers. UpdateWeapon compares each weapon's distance from the centre with the current radius.
 * Initialise must run before drawing, as it fetches the pixel rectangle the lines are drawn from.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpriteSheetRuntime;

using Main.BackgroundObjects;

namespace Main.Attacks
{
    class NuclearAttack : BackgroundObject
    {
        float MaxRadius;
        float CurrentRadius;
        float RadiusStep = 3;
        Rectangle Pixel;
        Vector2 ScreenCenter;
        int TimeUpdate = 15;
        int elapsed_time;

        public NuclearAttack()
        {
            BkgObjType = BackgroundObjectType.Nuclear;
            // This is half the screen diagonal, the distance from the centre to a corner: on an
            // 800 by 480 view it is sqrt(57600 + 160000), about 466.5, or about 156 steps of 3.
            MaxRadius = (float)Math.Sqrt(view_height * view_height / 4 + view_width * view_width / 4);
            ScreenCenter = new Vector2(view_width / 2f, view_height / 2f);
            Active = true;
        }

        public virtual void Initialise()
        {
            Pixel = SpriteSheetAdditive1.SourceRectangle("pixel");
        }

        public override void Update(GameTime game_time, int completed_action)
        {
            if (!Active) return;

            elapsed_time += (int)(game_time.ElapsedGameTime.TotalMilliseconds);

            // Each step resets the counter to zero and drops any leftover milliseconds, so the
            // ring grows by at most 3 pixels per update. With 16 ms frames that is one step every
            // frame.
            if (elapsed_time > TimeUpdate)
            {
                elapsed_time = 0;

                CurrentRadius += RadiusStep;

                if (CurrentRadius > MaxRadius)
                {
                    Active = false;
                }
            }
        }

        public override void DrawAdditive1(SpriteBatch spriteBatch)
        {
            DrawCircle(spriteBatch, Pixel, SpriteSheetAdditive1.Texture, 2, Color.White, ScreenCenter, CurrentRadius);
            DrawCircle(spriteBatch, Pixel, SpriteSheetAdditive1.Texture, 5, Color.Red, ScreenCenter, 10);
        }

        void DrawLine(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            // Rotating about point1 by this angle and scaling the source rectangle by length along
            // x and width along y lays it over the segment from point1 to point2.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, blank,
                       color, angle, Vector2.Zero, new Vector2(length, width),
                       SpriteEffects.None, 0);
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
            float step = 0.1f;
            for (float theta = step; theta < 6.28; theta += step)
            {
                // This is the polar radius of an ellipse with semi-axes a and b, ab over the
                // square root of b squared cos squared theta plus a squared sin squared theta. At
                // theta 0 it gives a, and when a equals b it gives that radius at every angle.
                Vector2 p1 = new Vector2(theta - step, (a * b) / (float)Math.Sqrt(((b * b) * Math.Cos(theta - step) * Math.Cos(theta - step) + (a * a) * Math.Sin(theta - step) * Math.Sin(theta - step))));
                Vector2 p2 = new Vector2(theta, (a * b) / (float)Math.Sqrt(((b * b) * Math.Cos(theta) * Math.Cos(theta) + (a * a) * Math.Sin(theta) * Math.Sin(theta))));



                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);

                p1 = p1 + center;
                p2 = p2 + center;

                DrawLine(batch, blank, texture, 1.0f, color, p1, p2);

            }

        }

        void DrawCircle(SpriteBatch batch, Rectangle blank, Texture2D texture, float width, Color color, Vector2 center, float radius)
        {
            float step = 0.1f;
            for (float theta = 0; theta <= 6.28; theta += step)
            {
                Vector2 p1 = new Vector2(theta - step, radius);
                Vector2 p2 = new Vector2(theta, radius);


                p1 = pol2cart(p1.X, p1.Y);
                p2 = pol2cart(p2.X, p2.Y);

                p1 = p1 + center;
                p2 = p2 + center;

                DrawLine(batch, blank, texture, 1.0f, color, p1, p2);

            }
        }

        public override int UpdateWeapon(Weapon balloon, int gf_index)
        {
            float dist = Vector2.Distance(ScreenCenter, balloon.Position);

            // Only the band just outside the ring counts. With CurrentRadius 100 and a weapon of
            // radius 10, a centre 105 away has its damage zeroed and returns 2, while one 95 away,
            // already inside, returns 1.
            if (dist > CurrentRadius && dist < CurrentRadius +  balloon.Radius)
            {
                balloon.Damage = 0;
                return 2;
            }

            return 1;
        }
    }
}
