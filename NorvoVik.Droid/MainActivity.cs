/*
 * Portrait-only launcher activity. It sets up the dialog library, then Xamarin.Forms, then loads
 * the shared App.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.OS;
using Xamarin.Forms;
using NorvoVik;
using NorvoVik.Droid;

namespace NorvoVik.Droid
{
    /// <summary>
    /// Because ConfigurationChanges lists screen size and orientation, those changes do not
    /// recreate the activity.
    /// </summary>
    [Activity(Label = "PM Mobile", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation=ScreenOrientation.Portrait )]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity 
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            try
            {
                // Any setup failure is swallowed so startup goes on. The lambda reads
                // Forms.Context each time it is invoked.
                UserDialogs.Init(() => (Activity)Xamarin.Forms.Forms.Context);
            }
            catch { }
            // Forms.Init comes before LoadApplication so App is built on an initialised platform.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
