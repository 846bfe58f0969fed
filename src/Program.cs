using System;

namespace TowerWars
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main ()
		{
			using (var game = new GameMain ())
				game.Run ();
		}
	}
}
