/*
 * Keeps an ordered stack of GameScreen objects, loads the shared fonts, sprite sheets and textures
 * those screens draw with, and drives the screens each frame. Update walks a snapshot of the stack
 * from top to bottom, gives input only to the first active screen, and tells lower screens when a
 * non-popup covers them. Draw paints the visible screens from bottom to top, and when
 * IsRetinaDisplay is set it renders them to an offscreen target that is then stretched onto the
 * back buffer. AddScreen and RemoveScreen activate or unload screens and set the enabled touch
 * gestures to those of the top screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;
using SpriteSheetRuntime;
namespace GameStateManagement
{
	/// <summary>
	/// The screen manager is a component which manages one or more GameScreen
	/// instances. It maintains a stack of screens, calls their Update and Draw
	/// methods at the appropriate times, and automatically routes input to the
	/// topmost active screen.
	/// </summary>
	public class ScreenManager : DrawableGameComponent
	{
		/// <summary>
		/// Screen stack: index 0 is the bottom screen and the last element is the topmost, which is
		/// updated first and drawn last.
		/// </summary>
		List<GameScreen> screens = new List<GameScreen>();
		/// <summary>
		/// Per-frame snapshot of the stack that Update consumes from the end, so screens can be
		/// added or removed while others update.
		/// </summary>
		List<GameScreen> tempScreensList = new List<GameScreen>();

		InputState input = new InputState();
		const string StateFilename = "ScreenManagerState.xml";
		/// <summary>
		/// Loads the sprite sheets below; it is created in LoadContent and reused by LoadResources.
		/// </summary>
		public ContentManagerSpriteSheet _contentManagerSpriteSheet;

		SpriteBatch spriteBatch;
		SpriteFont font;

		SpriteFont menu_font;
		SpriteFont win_font;
		SpriteFont leaderboard_font;
		SpriteFont leaderboard_data_font;
		SpriteFont main_menu_top_title;
		SpriteFont main_menu_bottom_button;
		SpriteFont menu_small1_font;
		SpriteFont menu_font1;
		SpriteFont menu_font2;

		SpriteFont message_text_font;
		SpriteFont aboutfont;
		SpriteFont message_title_font;
		SpriteFont menu_top_font;
		SpriteFont menu_font_big;

		SpriteFont level_score_font;
		SpriteFont courier_font;

		SpriteFont 	tutorial_font;			
		SpriteFont 	tutorial_title;
		SpriteFont 	tutorial_text;
		public SpriteFont DetailsFont;

		Texture2D blankTexture;
		Texture2D loadingTexture;


		SpriteSheet 	menu_texture;
		SpriteSheet	menu_texture1;
		SpriteSheet 	intro_texture;
		SpriteSheet 	ouya_gamepad_texture;
		string ex_msg = "";

		bool isInitialized;

		bool traceEnabled;

		public SpriteSheet MenuTexure {
			get { return menu_texture; }
		}
		public SpriteSheet MenuTexure1 {
			get { return menu_texture1; }
		}

		public SpriteSheet IntroTexure {
			get { return intro_texture; }
		}

		public SpriteSheet OUYAGAMEPADTexure {
			get { return ouya_gamepad_texture; }
		}
		public SpriteBatch SpriteBatch { 
			get { return spriteBatch; } 
		}
		public SpriteFont Font {
			get { return font; }
		}
		public SpriteFont MainMenuButtonTextFont { 
			get { return menu_font; } 
		}
		public SpriteFont WinScreenTextFont { 
			get { return win_font; } 
		}
		public SpriteFont MainMenuTopTitle {
			get { return main_menu_top_title; }
		}

		public SpriteFont MainMenuBottomButtons {
			get { return main_menu_top_title; }
		}

		public SpriteFont MessageTextFont {
			get { return message_text_font; }
		}
		public SpriteFont AboutFont {
			get { return aboutfont; }
		}
		public SpriteFont MessageTitleFont {
			get { return message_title_font; }
		}
		public SpriteFont TutorialFont {
			get { return tutorial_font; }
		}
		public SpriteFont TutorialTitle {
			get { return tutorial_title; }
		}
		public SpriteFont TutorialText {
			get { return tutorial_text; }
		}
		public SpriteFont MainMenuSmall1Font {
			get { return menu_small1_font; }
		}
		public SpriteFont MainMenuFontBig {
			get { return menu_font_big; }
		}
		public SpriteFont MainMenuFont2 {
			get { return menu_font2; }
		}
		public SpriteFont MenuFont { 
			get { return menu_font1; } 
		}
		public SpriteFont MainMenuTopFont {
			get { return menu_top_font; }
		}
		public SpriteFont LevelScoreFont {
			get { return level_score_font; }
		}
		public SpriteFont CourierFont {
			get { return courier_font; }
		} 
		public SpriteFont LeaderboardFont {
			get { return leaderboard_font; }
		}
		public SpriteFont LeaderboardDataFont {
			get { return leaderboard_data_font; }
		}

		public Android.App.Activity CurrentActivity;

		public bool TraceEnabled {
			get { return traceEnabled; }
			set { traceEnabled = value; }
		}
		public Texture2D BlankTexture {
			get { return blankTexture; }
		}
		public Texture2D LoadingTexture {
			get { return loadingTexture; }
		}


		public ScreenManager (Game game)
			: base(game)
		{
			// No gestures are reported until a screen is added and its EnabledGestures are
			// applied.
			TouchPanel.EnabledGestures = GestureType.None;
		}
		public override void Initialize ()
		{
			base.Initialize ();

			isInitialized = true;
		}
		public ContentManager content;
		bool isContentLoaded;
		bool msg_was_shown;
		public RenderTarget2D screen_texture;

		/// <summary>
		/// In XNA this runs from base.Initialize, so screens added before initialization are
		/// activated by the loop at the end of this method instead of in AddScreen.
		/// </summary>
		protected override void LoadContent ()
		{
			// Load content belonging to the screen manager.
			content = Game.Content;
			spriteBatch = new SpriteBatch(GraphicsDevice);		
			font = content.Load<SpriteFont>("Fonts/menufont");

			menu_font = content.Load<SpriteFont>("Fonts/MainMenu1");
			main_menu_top_title = content.Load<SpriteFont>("Fonts/MainMenu1Small");
			menu_top_font = content.Load<SpriteFont>("Fonts/mainmenufont");
			courier_font = content.Load<SpriteFont>("Fonts/Courier New");
			leaderboard_data_font = content.Load<SpriteFont>("Fonts/LeaderboardData");
			main_menu_bottom_button = content.Load<SpriteFont>("Fonts/panel1");
			menu_small1_font = content.Load<SpriteFont>("Fonts/MainMenu1Small1");

			menu_font_big = content.Load<SpriteFont>("Fonts/MainMenu1Big");
			menu_font2 = content.Load<SpriteFont>("Fonts/MainMenu2");
			level_score_font = content.Load<SpriteFont>("Fonts/LevelScore");

			menu_font1 = content.Load<SpriteFont>("Fonts/menufont2");
			leaderboard_font = content.Load<SpriteFont>("Fonts/Leaderboard");

			message_text_font = content.Load<SpriteFont>("Fonts/MessageText");
			message_title_font = content.Load<SpriteFont>("Fonts/MessageTitle");
			tutorial_font = content.Load<SpriteFont>("Fonts/Tutorial");
			tutorial_title = content.Load<SpriteFont>("Fonts/tutorial_title");
			tutorial_text = content.Load<SpriteFont>("Fonts/tutorial_text");
			aboutfont = content.Load<SpriteFont>("Fonts/ShopPrice");
			win_font = content.Load<SpriteFont>("Fonts/WinText");
			DetailsFont = content.Load<SpriteFont>("Fonts/ShopDetails");

			_contentManagerSpriteSheet = new ContentManagerSpriteSheet(Game.Services);

			menu_texture = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListMenus");
			intro_texture = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListIntro");			
			ouya_gamepad_texture = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListOUYAGAMEPAD");
			menu_texture1 = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListMenus1");		
			blankTexture = content.Load<Texture2D>("pixel");
			loadingTexture = content.Load<Texture2D>("loading");
			isContentLoaded = true;


			// Activates screens that AddScreen stored while isInitialized was still false.
			foreach (GameScreen screen in screens) {
				screen.Activate (false);
			}

			// Records the viewport size as the screen size, for example a 1280x720 viewport gives
			// (1280, 720).
			Microsoft.Xna.Framework.Graphics.Viewport _vp = GraphicsDevice.Viewport;	
			Vector2 vector =  new Vector2(_vp.Width, GraphicsDevice.Viewport.Height);
			Main.Managers.SettingsManager.ScreenSize = vector;	

			// The offscreen target matches that size; Draw uses it only under the same flag, so
			// the flag must not switch on after this point.
			if (Main.Managers.SettingsManager.IsRetinaDisplay == true) {
				screen_texture=new RenderTarget2D(GraphicsDevice, (int) Main.Managers.SettingsManager.ScreenSize.X, (int) Main.Managers.SettingsManager.ScreenSize.Y);
			}
		}

		/// <summary>
		/// Reloads the shared fonts and sprite sheets on demand; it does nothing until LoadContent
		/// has run, since it needs the sprite sheet loader created there.
		/// </summary>
		public void LoadResources ()
		{
			if (!isContentLoaded)
				return;
				// Load content belonging to the screen manager.
				Microsoft.Xna.Framework.Content.ContentManager content = Game.Content;
				spriteBatch = new SpriteBatch(GraphicsDevice);		
				font = content.Load<SpriteFont>("Fonts/menufont");
				menu_font = content.Load<SpriteFont>("Fonts/MainMenu1");
				main_menu_top_title = content.Load<SpriteFont>("Fonts/MainMenu1Small");		
				main_menu_bottom_button = content.Load<SpriteFont>("Fonts/panel1");		
				menu_small1_font = content.Load<SpriteFont>("Fonts/MainMenu1Small1");
				menu_font_big = content.Load<SpriteFont>("Fonts/MainMenu1Big");
				menu_font2 = content.Load<SpriteFont>("Fonts/MainMenu2");
				menu_top_font = content.Load<SpriteFont>("Fonts/mainmenufont");
				level_score_font = content.Load<SpriteFont>("Fonts/LevelScore");
				courier_font = content.Load<SpriteFont>("Fonts/Courier New");
				menu_font1 = content.Load<SpriteFont>("Fonts/menufont2");
				leaderboard_font = content.Load<SpriteFont>("Fonts/Leaderboard");
				leaderboard_data_font = content.Load<SpriteFont>("Fonts/LeaderboardData");
				message_text_font = content.Load<SpriteFont>("Fonts/MessageText");
				message_title_font = content.Load<SpriteFont>("Fonts/MessageTitle");
				tutorial_font = content.Load<SpriteFont>("Fonts/Tutorial");
				tutorial_title = content.Load<SpriteFont>("Fonts/tutorial_title");
				tutorial_text = content.Load<SpriteFont>("Fonts/tutorial_text");
				aboutfont = content.Load<SpriteFont>("Fonts/ShopPrice");
				win_font = content.Load<SpriteFont>("Fonts/ShopTitle");

				menu_texture = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListMenus");
				intro_texture = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListIntro");
				menu_texture1 = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListMenus1");
				ouya_gamepad_texture = _contentManagerSpriteSheet.Load<SpriteSheet>("Content/TextureListOUYAGAMEPAD");

				blankTexture = content.Load<Texture2D>("pixel");

		}
		protected override void UnloadContent ()
		{
			foreach (GameScreen screen in screens) {
				screen.Unload ();
			}
		}
		/// <summary>
		/// While ex_msg holds text, the whole update is skipped, so neither input nor screens
		/// advance.
		/// </summary>
		public override void Update (GameTime gameTime)
		{			
			// Map the position of all controllers on every update (important for tilt-controlled games!)		
			if (ex_msg != "")
				return;
			input.Update ();	

							
			// Copies the stack so screens that add or remove screens during their own Update do
			// not disturb this loop.
			tempScreensList.Clear ();
			foreach (GameScreen screen in screens)
				tempScreensList.Add (screen);

			// Starts as true when the game window is inactive, so then no screen receives input
			// this frame.
			bool otherScreenHasFocus = !Game.IsActive;
			bool coveredByOtherScreen = false;

			// Loop as long as there are screens waiting to be updated.
			while (tempScreensList.Count > 0) {
				// Pop the topmost screen off the waiting list.
				GameScreen screen = tempScreensList [tempScreensList.Count - 1];
				// Takes screens from the top down; with a stack of [Background, Menu, Popup],
				// Popup is updated first, then Menu, then Background.
				tempScreensList.RemoveAt (tempScreensList.Count - 1);

				// Update the screen.
				screen.Update (gameTime, otherScreenHasFocus, coveredByOtherScreen);

				// Only screens transitioning on or fully active claim input and cover the screens
				// below them; screens transitioning off or hidden do not.
				if ((screen.ScreenState == ScreenState.TransitionOn) ||
					(screen.ScreenState == ScreenState.Active)) {
					// If this is the first active screen we came across,
					// give it a chance to handle input.
					if (!otherScreenHasFocus) {
						// Only the first such screen gets input; in the example, Popup handles
						// input and Menu and Background see otherScreenHasFocus as true.
						screen.HandleInput (gameTime, input);

						otherScreenHasFocus = true;

					}
					// If this is an active non-popup, inform any subsequent
					// screens that they are covered by it.
					if (!screen.IsPopup)
						coveredByOtherScreen = true;
				}
			}

			// Print debug trace?
			if (traceEnabled)
				TraceScreens ();

		}

		/// <summary>
		/// Builds a comma-separated list of the type names in the stack, bottom first.
		/// </summary>
		string TraceScreens ()
		{
			List<string> screenNames = new List<string> ();

			foreach (GameScreen screen in screens)
				screenNames.Add (screen.GetType ().Name);

			return string.Join (", ", screenNames.ToArray ());
		}
		/// <summary>
		/// Draws from the bottom of the stack up so top screens appear over lower ones; Hidden
		/// screens are skipped.
		/// </summary>
		public override void Draw (GameTime gameTime)
		{
		 
			// Redirects all screen drawing into screen_texture, which was sized to the viewport in
			// LoadContent.
			if (Main.Managers.SettingsManager.IsRetinaDisplay == true) {
				GraphicsDevice.SetRenderTarget (screen_texture);
				GraphicsDevice.Clear (Microsoft.Xna.Framework.Color.Black);
			}

			for (int i = 0; i < screens.Count; i++) {
				if (screens [i].ScreenState == ScreenState.Hidden)
					continue;
				
				screens [i].Draw (gameTime);
			}

			// Restores the back buffer and stretches the rendered frame into
			// SettingsManager.ScreenRectangleOriginal.
			if (Main.Managers.SettingsManager.IsRetinaDisplay == true) {
				GraphicsDevice.SetRenderTarget (null);
				GraphicsDevice.Clear (Microsoft.Xna.Framework.Color.Black);
				spriteBatch.Begin ();				
				spriteBatch.Draw (screen_texture,Main.Managers.SettingsManager.ScreenRectangleOriginal, Microsoft.Xna.Framework.Color.White);
				spriteBatch.End ();
			}
		}

		/// <summary>
		/// Attaches the screen to this manager and pushes it on top of the stack, so it is updated
		/// first and drawn last from the next frame on.
		/// </summary>
		public void AddScreen (GameScreen screen, PlayerIndex? controllingPlayer)
		{


			screen.ControllingPlayer = controllingPlayer;
			screen.ScreenManager = this;
			screen.IsExiting = false;

			DateTime dt = DateTime.Now;

			// Before initialization the screen is only stored here; LoadContent activates it
			// later.
			if (isInitialized) {
				screen.Activate (false);
			}

			TimeSpan ts = DateTime.Now.Subtract (dt);	


			screens.Add (screen);

			// The newly added top screen decides which touch gestures are reported.
			TouchPanel.EnabledGestures = screen.EnabledGestures;
		}
		/// <summary>
		/// Unloads the screen and takes it out of both the stack and the current frame's snapshot,
		/// so Update does not reach it later in the same frame.
		/// </summary>
		public void RemoveScreen (GameScreen screen)
		{
			if (isInitialized) {
				screen.Unload ();
			}

			screens.Remove (screen);
			tempScreensList.Remove (screen);

			if (screens.Count > 0) {
				// Gestures revert to those of the new top screen; with an empty stack they stay as
				// they were.
				TouchPanel.EnabledGestures = screens [screens.Count - 1].EnabledGestures;
			}
		}
		/// <summary>
		/// Returns a copy, so callers can iterate it while screens are added or removed.
		/// </summary>
		public GameScreen[] GetScreens ()
		{
			return screens.ToArray ();
		}
		/// <summary>
		/// Checks only the topmost screen's _tittle against "win", so it expects at least one
		/// screen on the stack.
		/// </summary>
		public bool IsWInScreenActive ()
		{
			if (screens [screens.Count - 1]._tittle == "win") {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Covers the whole viewport with the one-pixel texture tinted black at the given opacity,
		/// for example 0.5 gives a half-transparent black overlay. It opens its own batch, so it
		/// must be called while spriteBatch is not inside Begin.
		/// </summary>
		public void FadeBackBufferToBlack (float alpha)
		{
			spriteBatch.Begin ();
			spriteBatch.Draw (blankTexture, GraphicsDevice.Viewport.Bounds, Microsoft.Xna.Framework.Color.Black * alpha);
			spriteBatch.End ();
		}

		public void Deactivate ()
		{
		}

		public bool Activate (bool instancePreserved)
		{

			return false;
		}
	}
}
