/*
 * Camera applies a screen-shake offset. Static Initialize creates one Camera and adds it to the
 * game's components so that Update runs each frame. Shake starts a 500 ms shake at intensity 30.
 * ShakeUpdate then builds a randomly translated Transform every frame until the time runs out, and
 * afterward resets Transform to identity.
 */
using System;
using Microsoft.Xna.Framework;

namespace Main {
	class Camera : GameComponent{

		/// <summary>
		/// All state is static, so Shake and Transform work through the class without an instance.
		/// </summary>
		static Camera camera = null;
		static Random RandomManager;
		static Vector2 position;
		static float rotation;
		static float scale3;
		static int shakeDuration;
		static int shakeIntensity;
		static Matrix transform;

		static int duration     = 500;
		static int intensity    = 30;

		static bool ShakeActive;

		

		/// <summary>
		/// Stays at identity until a shake runs.
		/// </summary>
		public static Matrix Transform{
			get{return transform;}
		}
		
		//******************* CONSTRUCTORS


		

		public Camera (Game game) : base (game){
			RandomManager 	= new Random();

			shakeDuration 	= 0;
			shakeIntensity	= 0;

			// default scale = 1
			position 	= Vector2.Zero;
			rotation 	= 0;
			scale3 		= 1;

			ShakeActive = false;

			transform 	= Matrix.Identity;
		}


		//******************* METHODS

		public static void Initialize(Game game){
			// A null game returns without creating the camera.
			if(game == null) return;
			camera = new Camera(game);
			game.Components.Add(camera);
		}

		//******************* UPDATING AND DRAWING

		public override void Update(GameTime game_time){
			if (ShakeActive) ShakeUpdate(game_time);
		}

		/// <summary>
		/// Applies scale, then rotation, then translation, with the translation multiplied by
		/// scale3.
		/// </summary>
		static void RecalculateTransformMatrix(){
			transform = Matrix.CreateScale(scale3,scale3,0) 
				      * Matrix.CreateRotationZ(rotation)
					  * Matrix.CreateTranslation(position.X*scale3,position.Y*scale3,0);
		}

		//******************* SHAKE EFFECT METHODS

		public static void Shake(){
			shakeDuration = duration;
			shakeIntensity = intensity;
			ShakeActive = true;
		}
		
		/// <summary>
		/// Each frame resets position to zero, so offsets do not build up.
		/// </summary>
		static void ShakeUpdate(GameTime gameTime){
			position = Vector2.Zero;

			if (shakeDuration > 0){
				// ElapsedGameTime.Milliseconds is only the milliseconds component of the frame
				// time.
				shakeDuration -= gameTime.ElapsedGameTime.Milliseconds;
				// Random.Next excludes its upper bound, so each offset falls in [−30, 30).
				position.X += RandomManager.Next(-shakeIntensity, shakeIntensity);
				position.Y += RandomManager.Next(-shakeIntensity, shakeIntensity);
				RecalculateTransformMatrix();
			} 
			else 
			{
				// Restores the identity transform when the shake ends.
				transform = Matrix.Identity;
				ShakeActive = false;
			}
		}
	}
}
