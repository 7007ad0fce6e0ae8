/*
 * Android KeepAwakeService for the Xamarin.Forms DependencyService; switches the current
 * activity's window flags so the screen stays on or can lock again.
 */
using Android.Content;
using Xamarin.Forms;
using NorvoVik.Droid;
[assembly: Dependency(typeof(NorvoVik.Droid.AwakeService))]
namespace NorvoVik.Droid
{
    class AwakeService : KeepAwakeService
    {
        public void KeepAwake(bool awake)
        {
            // The cast throws if Forms.Context is not an Activity.
            var act = (Android.App.Activity)Forms.Context;
            // On false, KeepScreenOn is in the mask but not the value, so it is cleared as
            // AllowLockWhileScreenOn is set.
            if (awake)
                act.Window.SetFlags (Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);
            else
                act.Window.SetFlags (Android.Views.WindowManagerFlags.AllowLockWhileScreenOn, Android.Views.WindowManagerFlags.AllowLockWhileScreenOn | Android.Views.WindowManagerFlags.KeepScreenOn);
        }
    }
}
