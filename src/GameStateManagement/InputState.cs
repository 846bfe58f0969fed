using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace GameStateManagement
{
	/// <summary>
	/// Reads the keyboard, four gamepads and the touch panel once per frame and keeps the
	/// previous frame's states, so a new press (down now, up last frame) can be told from a held
	/// one.
	/// </summary>
	public class InputState
	{
		public const int MaxInputs = 4;

		public readonly KeyboardState[] CurrentKeyboardStates;
		public readonly GamePadState[] CurrentGamePadStates;

		public readonly KeyboardState[] LastKeyboardStates;
		public readonly GamePadState[] LastGamePadStates;

		/// <summary>
		/// Stays true for a pad once it has been seen connected, even if it is unplugged later.
		/// </summary>
		public readonly bool[] GamePadWasConnected;

		public TouchCollection TouchState;

		/// <summary>
		/// Every gesture read this frame. It is a list, so several readers can go over it in one
		/// frame.
		/// </summary>
		public readonly List<GestureSample> Gestures = new List<GestureSample> ();

		public InputState ()
		{
			CurrentKeyboardStates = new KeyboardState[MaxInputs];
			CurrentGamePadStates = new GamePadState[MaxInputs];

			LastKeyboardStates = new KeyboardState[MaxInputs];
			LastGamePadStates = new GamePadState[MaxInputs];

			GamePadWasConnected = new bool[MaxInputs];
		}

		/// <summary>
		/// Called once per frame by ScreenManager before any screen handles input.
		/// </summary>
		public void Update ()
		{
			for (int i = 0; i < MaxInputs; i++) {
				LastKeyboardStates [i] = CurrentKeyboardStates [i];
				LastGamePadStates [i] = CurrentGamePadStates [i];

				// One keyboard serves every player.
				CurrentKeyboardStates [i] = Keyboard.GetState ();
				CurrentGamePadStates [i] = GamePad.GetState ((PlayerIndex)i);

				if (CurrentGamePadStates [i].IsConnected) {
					GamePadWasConnected [i] = true;
				}
			}

			TouchState = TouchPanel.GetState ();

			Gestures.Clear ();
			while (TouchPanel.IsGestureAvailable) {
				Gestures.Add (TouchPanel.ReadGesture ());
			}
		}

		/// <summary>
		/// True while the key is down. With a null controllingPlayer every player is tried and
		/// playerIndex tells which one it was.
		/// </summary>
		public bool IsKeyPressed (Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue) {
				playerIndex = controllingPlayer.Value;

				return CurrentKeyboardStates [(int)playerIndex].IsKeyDown (key);
			}

			return IsKeyPressed (key, PlayerIndex.One, out playerIndex) ||
				IsKeyPressed (key, PlayerIndex.Two, out playerIndex) ||
				IsKeyPressed (key, PlayerIndex.Three, out playerIndex) ||
				IsKeyPressed (key, PlayerIndex.Four, out playerIndex);
		}

		public bool IsButtonPressed (Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue) {
				playerIndex = controllingPlayer.Value;

				return CurrentGamePadStates [(int)playerIndex].IsButtonDown (button);
			}

			return IsButtonPressed (button, PlayerIndex.One, out playerIndex) ||
				IsButtonPressed (button, PlayerIndex.Two, out playerIndex) ||
				IsButtonPressed (button, PlayerIndex.Three, out playerIndex) ||
				IsButtonPressed (button, PlayerIndex.Four, out playerIndex);
		}

		/// <summary>
		/// True only in the frame the key goes down: down now and up in the last frame.
		/// </summary>
		public bool IsNewKeyPress (Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue) {
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;

				return CurrentKeyboardStates [i].IsKeyDown (key) &&
					LastKeyboardStates [i].IsKeyUp (key);
			}

			return IsNewKeyPress (key, PlayerIndex.One, out playerIndex) ||
				IsNewKeyPress (key, PlayerIndex.Two, out playerIndex) ||
				IsNewKeyPress (key, PlayerIndex.Three, out playerIndex) ||
				IsNewKeyPress (key, PlayerIndex.Four, out playerIndex);
		}

		public bool IsNewButtonPress (Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue) {
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;

				return CurrentGamePadStates [i].IsButtonDown (button) &&
					LastGamePadStates [i].IsButtonUp (button);
			}

			return IsNewButtonPress (button, PlayerIndex.One, out playerIndex) ||
				IsNewButtonPress (button, PlayerIndex.Two, out playerIndex) ||
				IsNewButtonPress (button, PlayerIndex.Three, out playerIndex) ||
				IsNewButtonPress (button, PlayerIndex.Four, out playerIndex);
		}
	}
}
