/*
 * Draws a level's backdrop: a texture chosen by level index and scaled to cover the screen plus a
 * 25-pixel margin on each side, along with lightning run by a LightningManager. The static
 * ContentManager and SpriteSheet must be set through LoadContent before Initialise, which loads
 * the texture, computes the scale and creates the lightning manager and a render target. Each
 * frame, UpdateLayers advances the shader timers and Update advances the lightning. Draw2 draws
 * the scaled texture through the camera transform, and DrawAdditive draws the lightning. Save and
 * Load keep the texture names and fog speed as XML attributes, with fog speed stored in tenths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

using Main;
using Main.Managers;
using Effects;

using SpriteSheetRuntime;

namespace Main
{
    class Background
    {
        #region Fields

        /// <summary>
        /// Textures for the layered shader pass; Draw1 draws only element 0, with the same scale as
        /// the backdrop.
        /// </summary>
        List<Texture2D> background_layers;

        /// <summary>
        /// Backdrop loaded in Initialise; its size drives the scale, the render target size and the
        /// shader offsets.
        /// </summary>
        Texture2D background;

        string texture_name;
        string fog_texture_name;

        RenderTarget2D bkg_final;

        //additional extra space on screen boundary
        int extra_space = 25;

        //Content Manager
        static ContentManager Content;
        static SpriteSheet SpriteSheet;

        LightningManager lm;

        /// <summary>
        /// Fog drift speed, shown by FogSpeed and saved in whole tenths, so 0.5 becomes 5.
        /// </summary>
        float fog_speed = 0.3f;

        //parallaxing layers Implementation
        //array of parallaxing backgrounds
        ParallaxingBackground[] bkg_layers;

        //rectangle: area occupied by the game
        Rectangle fullscreen;
        Rectangle fullscreen1;
        #endregion
        #region Effect Variables
        //effect stuff
        Effect effect;
        /// <summary>
        /// Cross-fade weight between shader layers, kept between 0 and 1 by UpdateLayers.
        /// </summary>
        float layerFactor;
        /// <summary>
        /// Phase accumulators: timeFactor1 grows by one every 15 seconds, and timeFactor2 grows
        /// twice as fast.
        /// </summary>
        float timeFactor1;
        float timeFactor2;

        //shader effect
        Vector4 layer1Offset;
        Vector4 layer2Offset;


        /// <summary>
        /// Draw1 sets the factor and offset handles every frame before it applies the pass.
        /// </summary>
        EffectParameter layer1TextureParam;
        EffectParameter layer2TextureParam;
        EffectParameter layer3TextureParam;
        EffectParameter layer4TextureParam;
        EffectParameter layer5TextureParam;
        EffectParameter layerFactorParam;
        EffectParameter layer1OffsetParam;
        EffectParameter layer2OffsetParam;

        int width;
        int height;

        //Graphics Device
        GraphicsDevice graphic;
        float scale;
        float timer;

        #endregion

        #region Property

        /// <summary>
        /// return Background Texture
        /// </summary>
        public string BackgroundTexture
        {
            get 
            {
                // Both "none" and "null" mean no texture and are reported as "fog".
                if (texture_name == "none" || texture_name == "null")
                    return "fog";
                else
                    return texture_name; 
            }
        }

        public string FogTexture
        {
            get { return fog_texture_name; }
        }

        public int FogSpeed
        {
            // Truncates to whole tenths, as Save does, so 0.35 gives 3.
            get { return (int)(fog_speed * 10); }
        }

        #endregion

        #region Constructor and Initialisation
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="graphic"></param>
        public Background(GraphicsDevice graphic)
        {
            this.graphic = graphic;
            bkg_layers = new ParallaxingBackground[7];
            // Widens the area by extra_space on every side; a 1280x720 screen gives origin
            // (-25,-25) and size 1330x770.
            fullscreen = new Rectangle(-extra_space, -extra_space, (int)SettingsManager.ScreenSize.X + 2 * extra_space, (int)SettingsManager.ScreenSize.Y + 2 * extra_space);
            fullscreen1 = new Rectangle(0, 0, (int)SettingsManager.ScreenSize.X, (int)SettingsManager.ScreenSize.Y);
            
        }

        /// <summary>
        /// Sets only Content and leaves any SpriteSheet set earlier in place.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            if (content == null)
                throw new System.ArgumentNullException("content_manager");

            Content = content;
        }

        public SpriteSheet GetSpriteSheet()
        {
            return SpriteSheet;
        }

        public static void LoadContent(ContentManager content, 
                                       SpriteSheet sprite_sheet)
        {
            if (content == null || sprite_sheet == null)
                throw new System.ArgumentNullException("content_manager");

            SpriteSheet = sprite_sheet;
            Content = content;
        }

        /// <summary>
        /// Loading background textures
        /// </summary>
        /// <param name="texture_name"></param>
        /// <param name="fog_texture_name"></param>
        public void Initialise(string texture_name, string fog_texture_name, float fog_speed, int level_index)
        {
            this.texture_name = texture_name;
            this.fog_texture_name = fog_texture_name;
            this.fog_speed = fog_speed;

            string InitialPath = @"";

            string temp = @"Background/Background";

            // Each block of 16 levels shares a backdrop: up to 16 (including zero and negatives)
            // uses 01, 17 to 32 uses 02, 33 to 48 uses 03, and higher uses 04. For example, level
            // 20 loads Background/Background02.
            if (level_index <= 16)
            {
                temp += "01";
            }
            else if (level_index <= 32)
            {
                temp += "02";
            }
            else if (level_index <= 48)
            {
                temp += "03";
            }
            else
            {
                temp += "04";
            }

            background = Content.Load<Texture2D>(InitialPath + temp);

            // With a 1024x768 texture and a 1330x770 area, scale is max(1.299, 1.003) = 1.299, so
            // the width fits exactly and the height overflows.
            width = background.Width;
            height = background.Height;

            int layer = 1;
            // Reads the static SpriteSheet, so the two-argument LoadContent must run first.
            lm = new LightningManager(SpriteSheet, layer,new Point(fullscreen.Width, fullscreen.Height));
            //calculates the scale factor to fit the screen
            scale = Math.Max((float)fullscreen.Width / (float)width, (float)fullscreen.Height / (float)height);

            bkg_final = new RenderTarget2D(graphic, width, height);
        }



        #endregion

        #region Update function

        /// <summary>
        /// Updates the background layers
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void UpdateLayers(TimeSpan elapsedTime)
        {
            // Adds only the millisecond component of the span (0 to 999); a 16 ms frame adds
            // 0.032.
            timer += elapsedTime.Milliseconds / 500f;

            //effect stuff
            timeFactor1 += (float)elapsedTime.TotalSeconds / 15;
            timeFactor2 += (float)(elapsedTime.TotalSeconds * 2) / 15;

            // Maps the sine from [-1,1] to [0,1], so the weight swings fully between layers at a
            // rate scaled by CrossFadeSpeed.
            layerFactor = (float)((Math.Sin(timeFactor2 * CrossFadeSpeed) * 0.5) + 0.5);

            // Each offset shifts a sine or cosine into [0,2] and scales it by 100 over the texture
            // size, giving texture-space fractions. For a 1024-wide texture, this X stays between
            // 0 and 0.059. The different divisors keep the four motions out of step.
            layer1Offset.X = (float)(100.0 / width * 1 * .30 * (Math.Sin((timeFactor1 * OffsetSpeed) / 2) + 1));
            layer1Offset.Y = (float)(100.0 / height * 1 * (Math.Cos((timeFactor1 * OffsetSpeed) / 1.4) + 1));
            layer2Offset.X = (float)(100.0 / width * 1 * (Math.Sin((timeFactor1 * OffsetSpeed)) + 1));
            layer2Offset.Y = (float)(100.0 / height * 1 * .7 * (Math.Cos((timeFactor1 * OffsetSpeed) / 1.3) + 1));
        }

        /// <summary>
        /// Update Background
        /// </summary>
        public void Update(GameTime game_time)
        {
           lm.Update(game_time);
        }
        #endregion

        #region Drawing functions

        /// <summary>
        /// Draw the background
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw1(SpriteBatch spriteBatch)
        {
            graphic.Clear(Color.Black);

            // Immediate mode keeps the pass applied below in effect for the draw that follows.
            spriteBatch.Begin(SpriteSortMode.Immediate,
                              BlendState.AlphaBlend);

            effect.Parameters["timer"].SetValue(timer);
            layerFactorParam.SetValue(layerFactor);
            layer1OffsetParam.SetValue(layer1Offset);
            layer2OffsetParam.SetValue(layer2Offset);

            effect.CurrentTechnique.Passes[0].Apply();

            spriteBatch.Draw(background_layers[0], new Vector2(0, 0), null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        public void Draw2(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred,
                              BlendState.AlphaBlend,
                              null, null, null, null, Camera.Transform);

            // Placed at (-extra_space, -extra_space) to match the fullscreen rectangle, and drawn
            // in world space through Camera.Transform.
            spriteBatch.Draw(background, new Vector2(-extra_space, - extra_space), null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        public void DrawAdditive(SpriteBatch spriteBatch)
        {
           lm.Draw(spriteBatch, SpriteSheet.Texture);
        }

        /// <summary>
        /// Draw the background and foreground elements
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
        }
        #endregion

        #region Save And Load from file

        public void Save(XmlWriter writer)
        {
            // Nothing is written until Initialise has set a texture name.
            if (texture_name == null) return;
            
            writer.WriteStartElement("Background", "");
            
            writer.WriteAttributeString("Texture", texture_name);
            writer.WriteAttributeString("Fog", fog_texture_name);
            // Stored as whole tenths; Load divides by ten to read it back.
            writer.WriteAttributeString("FogSpeed", ((int)(fog_speed * 10)).ToString());

            writer.WriteEndElement();
        }

        public void Load(XmlReader reader, int level_index)
        {
            string texture_name = reader["Texture"];
            string fog_texture_name; 
            float fog_speed;

            // If Fog or FogSpeed is missing, the parse throws, and the values fall back to "none"
            // and zero speed.
            try
            {
                fog_texture_name = reader["Fog"];
                fog_speed = float.Parse(reader["FogSpeed"], System.Globalization.CultureInfo.InvariantCulture) / 10.0f;
            }
            catch
            {
                fog_texture_name = "none";
                fog_speed = 0.0f;
            }

            // Replaces the Texture and Fog values read above with "none", so only the file's fog
            // speed reaches Initialise and BackgroundTexture then reports "fog".
            texture_name = "none";
            fog_texture_name = "none";
            
            Initialise(texture_name,fog_texture_name,fog_speed, level_index);
        }

        #endregion

        //effect stuff
        public float CrossFadeSpeed = 1.0f;
        /// <summary>
        /// UpdateLayers multiplies the cross-fade phase by CrossFadeSpeed and the drift of both
        /// layer offsets by OffsetSpeed.
        /// </summary>
        public float OffsetSpeed = 0.5f;
        int elapsed_time = 300;

        bool first_time = true;
    }
}
