// Stand-in for Android's Android.App.Activity (Mono for Android), which cannot be had on desktop Linux.
// GameMain hands one to ScreenManager.CurrentActivity; the newest one is what Game.Activity returns.

namespace Android.App
{
	public class Activity : Android.Content.Context
	{
		internal static Activity Current;

		public Activity ()
		{
			Current = this;
		}
	}
}
