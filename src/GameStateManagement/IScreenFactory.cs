using System;

namespace GameStateManagement
{
	/// <summary>
	/// Creates screens from their type.
	/// </summary>
	public interface IScreenFactory
	{
		GameScreen CreateScreen (Type screenType);
	}
}
