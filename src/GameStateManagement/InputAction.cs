using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
	/// <summary>
	/// A menu or game action bound to gamepad buttons and keyboard keys. It fires either once per
	/// press (newPressOnly) or on every frame the input is held.
	/// </summary>
	public class InputAction
	{
		readonly Buttons[] buttons;
		readonly Keys[] keys;
		readonly bool newPressOnly;

		delegate bool ButtonPress (Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex player);
		delegate bool KeyPress (Keys key, PlayerIndex? controllingPlayer, out PlayerIndex player);

		public InputAction (Buttons[] buttons, Keys[] keys, bool newPressOnly)
		{
			this.buttons = buttons;
			this.keys = keys;
			this.newPressOnly = newPressOnly;
		}

		/// <summary>
		/// True if any of the buttons or keys fires for controllingPlayer (any of the four players
		/// when it is null); player tells who. Buttons are tried before keys.
		/// </summary>
		public bool Evaluate (InputState state, PlayerIndex? controllingPlayer, out PlayerIndex player)
		{
			ButtonPress buttonTest;
			KeyPress keyTest;

			if (newPressOnly) {
				buttonTest = state.IsNewButtonPress;
				keyTest = state.IsNewKeyPress;
			} else {
				buttonTest = state.IsButtonPressed;
				keyTest = state.IsKeyPressed;
			}

			foreach (Buttons button in buttons) {
				if (buttonTest (button, controllingPlayer, out player))
					return true;
			}
			foreach (Keys key in keys) {
				if (keyTest (key, controllingPlayer, out player))
					return true;
			}

			player = PlayerIndex.One;
			return false;
		}
	}
}
