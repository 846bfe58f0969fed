// Stand-in for Android's Android.Content.Context and Android.Content.Intent (Mono for Android).
// There is no other app to hand an intent to here: StartActivity writes the intent to the console
// and keeps it in LastIntent, so a run (or a test) can read what the game asked for.

using System;
using System.Collections.Generic;

namespace Android.Content
{
	public class Context
	{
		public Intent LastIntent;

		public void StartActivity (Intent intent)
		{
			LastIntent = intent;
			Console.WriteLine ("StartActivity: " + intent);
		}
	}

	public class Intent
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryHome = "android.intent.category.HOME";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";

		public string Action;
		public List<string> Categories = new List<string> ();
		public Dictionary<string, object> Extras = new Dictionary<string, object> ();
		public Android.Net.Uri Data;
		public string Type;

		public Intent (string action)
		{
			Action = action;
		}

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent AddCategory (string category)
		{
			Categories.Add (category);
			return this;
		}

		public Intent PutExtra (string name, string value)
		{
			Extras [name] = value;
			return this;
		}

		public Intent PutExtra (string name, string[] value)
		{
			Extras [name] = value;
			return this;
		}

		public Intent SetType (string type)
		{
			Type = type;
			return this;
		}

		public override string ToString ()
		{
			string s = "action=" + Action;
			foreach (string category in Categories)
				s += " category=" + category;
			foreach (KeyValuePair<string, object> extra in Extras)
				s += " " + extra.Key + "=" + (extra.Value is string[] ? string.Join (",", (string[])extra.Value) : extra.Value);
			if (Data != null)
				s += " data=" + Data;
			if (Type != null)
				s += " type=" + Type;
			return s;
		}
	}
}
