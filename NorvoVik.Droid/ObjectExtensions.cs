/*
 * Lets any object start an Android activity. A Context or Activity receiver starts it directly;
 * any other object falls back to the application context.
 */
using Android.App;
using Android.Content;

namespace NorvoVik
{
	public static class ObjectExtensions
	{
		public static void StartActivity(this object o, Intent intent)
		{
			Context context = o as Context;
			if (context != null)
			{
				context.StartActivity(intent);
				return;
			}
			// The application context is not an activity, so NewTask is needed. SetFlags replaces
			// any flags already on the intent.
			intent.SetFlags(ActivityFlags.NewTask);
			Application.Context.StartActivity(intent);
		}

		public static void StartActivityForResult(this object o, Intent intent)
		{
			Activity activity = o as Activity;
			if (activity != null)
			{
				activity.StartActivityForResult(intent, 0);
				return;
			}
			// Without an Activity no result can come back, so a plain start is used.
			intent.SetFlags(ActivityFlags.NewTask);
			Application.Context.StartActivity(intent);
		}
	}
}
