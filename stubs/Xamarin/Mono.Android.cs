// Stand-in for Mono.Android (Xamarin.Android's Android API, not served by any registry here): the members that
// PM Mobile's Android head calls. What a phone would do with an intent or a text message is recorded as a device event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        /// <summary>
        /// The request code is dropped; Android would deliver a result to OnActivityResult.
        /// </summary>
        public void StartActivityForResult(Android.Content.Intent intent, int requestCode) => StartActivity(intent);
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        internal void Create(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }
}

namespace Android.Content
{
    public class Context
    {
        public virtual void StartActivity(Intent intent) => Xamarin.Forms.Screen.Events.Add("start " + intent);
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW", ActionDial = "android.intent.action.DIAL", ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL", ExtraCc = "android.intent.extra.CC", ExtraBcc = "android.intent.extra.BCC",
            ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT";

        readonly string action;
        readonly Android.Net.Uri data;
        string type;
        readonly List<string> extras = new List<string>();

        public Intent(string action, Android.Net.Uri uri = null) { this.action = action; data = uri; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetType(string type) { this.type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent PutExtra(string name, string value) => PutExtra(name, new[] { value });

        public Intent PutExtra(string name, string[] value)
        {
            // Only the lower-cased last dotted part of the name is kept (ExtraSubject gives
            // subject=), and a repeated name is added again; an Android Intent keys extras by the
            // full name and replaces a repeat.
            extras.Add(name.Substring(name.LastIndexOf('.') + 1).ToLowerInvariant() + "=" + string.Join(";", value));
            return this;
        }

        public override string ToString() =>
            string.Join(" ", new[] { action, data?.ToString(), type == null ? null : "type=" + type }.Concat(extras).Where(s => s != null));
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Net
{
    public class Uri
    {
        string text;
        public static Uri Parse(string uriString) => new Uri { text = uriString };
        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Telephony
{
    public class SmsManager
    {
        public static SmsManager Default { get; } = new SmsManager();

        public void SendTextMessage(string destinationAddress, string scAddress, string text, object sentIntent, object deliveryIntent) =>
            Xamarin.Forms.Screen.Events.Add("sms to " + destinationAddress + ": " + text);
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { AllowLockWhileScreenOn = 0x1, KeepScreenOn = 0x80 }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        /// <summary>
        /// Bits of flags outside mask are set too, while Android's SetFlags keeps only flags &amp;
        /// mask, so SetFlags(KeepScreenOn, 0) sets KeepScreenOn here but changes nothing there.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = Flags & ~mask | flags;
    }
}
