// Stand-in for Android's Android.Net.Uri (Mono for Android): only holds the parsed text.

namespace Android.Net
{
	public class Uri
	{
		string text;

		public static Uri Parse (string uriString)
		{
			return new Uri { text = uriString };
		}

		public override string ToString ()
		{
			return text;
		}
	}
}
