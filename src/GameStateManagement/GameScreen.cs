using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace GameStateManagement
{
	/// <summary>
	/// A screen is a single layer that has update and draw logic, and which can be combined with
	/// other layers to build up a complex menu system. The ScreenManager updates every screen,
	/// draws the ones that are not hidden and gives input to the topmost active one.
	/// </summary>
	public abstract class GameScreen
	{
		/// <summary>
		/// Free tag for the screen; WinScreen sets it to "win", which ScreenManager.IsWInScreenActive
		/// looks for.
		/// </summary>
		public string _tittle;

		bool otherScreenHasFocus;

		/// <summary>
		/// The manager this screen belongs to. It is set by AddScreen before Activate runs, so it
		/// is still null inside a constructor.
		/// </summary>
		public ScreenManager ScreenManager { get; internal set; }

		/// <summary>
		/// The player this screen listens to; null means input from any player is accepted.
		/// </summary>
		public PlayerIndex? ControllingPlayer { get; internal set; }

		/// <summary>
		/// True once ExitScreen has been called, while the screen transitions off. When the
		/// transition ends the screen removes itself.
		/// </summary>
		public bool IsExiting { get; protected internal set; }

		/// <summary>
		/// A popup does not cover the screens below it, so they do not transition off.
		/// </summary>
		public bool IsPopup { get; protected set; }

		public ScreenState ScreenState { get; protected set; }

		public TimeSpan TransitionOnTime { get; protected set; }

		public TimeSpan TransitionOffTime { get; protected set; }

		/// <summary>
		/// Runs from 1 (fully off) to 0 (fully on). A new screen starts fully off.
		/// </summary>
		public float TransitionPosition { get; protected set; } = 1;

		/// <summary>
		/// Runs from 0 (fully off) to 1 (fully on), the opposite of TransitionPosition.
		/// </summary>
		public float TransitionAlpha {
			get { return 1f - TransitionPosition; }
		}

		/// <summary>
		/// True while the screen is on or coming on and no screen above it took the input in the
		/// last Update.
		/// </summary>
		public bool IsActive {
			get {
				return !otherScreenHasFocus &&
					(ScreenState == ScreenState.TransitionOn ||
					ScreenState == ScreenState.Active);
			}
		}

		/// <summary>
		/// The gestures this screen wants; ScreenManager passes them to the touch panel when the
		/// screen becomes the topmost one.
		/// </summary>
		public GestureType EnabledGestures { get; protected set; }

		public virtual void Activate (bool instancePreserved)
		{
		}

		public virtual void Deactivate ()
		{
		}

		public virtual void Unload ()
		{
		}

		/// <summary>
		/// Moves the transition on, off or towards hidden. Unlike HandleInput this is called for
		/// every screen, active or not.
		/// </summary>
		public virtual void Update (GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			this.otherScreenHasFocus = otherScreenHasFocus;

			if (IsExiting) {
				// The screen is going away for good: once it is fully off it removes itself.
				ScreenState = ScreenState.TransitionOff;

				if (!UpdateTransition (gameTime, TransitionOffTime, 1)) {
					ScreenManager.RemoveScreen (this);
				}
			} else if (coveredByOtherScreen) {
				// Another screen is on top: transition off, then stay hidden.
				if (UpdateTransition (gameTime, TransitionOffTime, 1))
					ScreenState = ScreenState.TransitionOff;
				else
					ScreenState = ScreenState.Hidden;
			} else {
				if (UpdateTransition (gameTime, TransitionOnTime, -1))
					ScreenState = ScreenState.TransitionOn;
				else
					ScreenState = ScreenState.Active;
			}
		}

		/// <summary>
		/// Returns false once the position has reached its end (0 going on, 1 going off). A zero
		/// time finishes the transition in one step.
		/// </summary>
		bool UpdateTransition (GameTime gameTime, TimeSpan time, int direction)
		{
			float transitionDelta;

			if (time == TimeSpan.Zero)
				transitionDelta = 1;
			else
				transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

			TransitionPosition += transitionDelta * direction;

			if (((direction < 0) && (TransitionPosition <= 0)) ||
				((direction > 0) && (TransitionPosition >= 1))) {
				TransitionPosition = MathHelper.Clamp (TransitionPosition, 0, 1);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only called for the topmost screen that is transitioning on or active.
		/// </summary>
		public virtual void HandleInput (GameTime gameTime, InputState input)
		{
		}

		public virtual void Draw (GameTime gameTime)
		{
		}

		/// <summary>
		/// With no off transition the screen is removed at once; otherwise it transitions off and
		/// Update removes it at the end.
		/// </summary>
		public void ExitScreen ()
		{
			if (TransitionOffTime == TimeSpan.Zero) {
				ScreenManager.RemoveScreen (this);
			} else {
				IsExiting = true;
			}
		}
	}
}
