// Stand-in for Android's Android.Widget.Toast and ToastLength (Mono for Android): Show writes the
// text to the console instead of popping it up over the game.

using System;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short
	}

	public class Toast
	{
		string text;

		public static Toast MakeText (Android.Content.Context context, string text, ToastLength duration)
		{
			return new Toast { text = text };
		}

		public void Show ()
		{
			Console.WriteLine ("Toast: " + text);
		}
	}
}
