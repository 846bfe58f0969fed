// Stand-in for MonoGame-for-Android's static Microsoft.Xna.Framework.Game.Activity, which the desktop
// Game lacks: a C# 14 extension member, so the callers keep writing Game.Activity. It returns the
// activity GameMain hands to ScreenManager.CurrentActivity.

namespace Microsoft.Xna.Framework
{
	public static class GameActivity
	{
		extension (Game)
		{
			public static Android.App.Activity Activity => Android.App.Activity.Current;
		}
	}
}
