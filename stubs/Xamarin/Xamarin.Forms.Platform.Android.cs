// Stand-in for Xamarin.Forms.Platform.Android (not served by any registry here): Forms.Init, which hands
// Device.OpenUri to Android as an ACTION_VIEW intent, and the activity that loads the Forms application.
using Android.Content;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformOpenUri = uri => activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => Application.Current = application;
    }
}
