/*
 * Android MyPhoneService for the DependencyService. Dialling and email build intents started
 * through the ObjectExtensions helpers, while SMS goes straight through SmsManager.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using NorvoVik.Droid;
[assembly: Xamarin.Forms.Dependency(typeof(NorvoVik.Droid.PhoneService))]

namespace NorvoVik.Droid
{
	class PhoneService : MyPhoneService
	{
        public void Call(string name, string number)
        {
            // A string is not a Context, so the helper starts from the application context with
            // NewTask. ActionDial opens the dialer with the number filled in but places no call.
            number.StartActivity (new Intent (Intent.ActionDial, Android.Net.Uri.Parse("tel:"+number)));
        }

        public void SMS(string to, string body)
        {
            // Sends at once with no user step. The null intents mean no sent or delivery callback.
            Android.Telephony.SmsManager.Default.SendTextMessage(to, null, body, null, null);
        }

        public bool CanSend
        {
            get
            {
                // Always true; nothing is checked.
                return true;
            }
        }

        public void Email(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null)
        {

            var email = new Intent(Android.Content.Intent.ActionSend);
            email.SetType(html ? "text/html" : "text/plain"); 
            email.PutExtra(Intent.ExtraEmail, to);
            email.PutExtra(Intent.ExtraCc, cc);
            email.PutExtra(Intent.ExtraBcc, bcc);
            // A null subject becomes an empty string.
            email.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);

            if (html)
            {
                email.PutExtra(Android.Content.Intent.ExtraText, body ?? string.Empty);
            }
            else
            {
                email.PutExtra(Android.Content.Intent.ExtraText, body ?? string.Empty);
            }

            // This service is not a Context, so the intent starts from the application context
            // with NewTask.
            this.StartActivity(email);
            }
        public void Email(string subject, string body, bool html, string to, IEnumerable<string> attachments = null)
        {
            var email = new Intent(Android.Content.Intent.ActionSend);
            email.SetType(html ? "text/html" : "text/plain");
            // The single address is wrapped in a one-element array for ExtraEmail.
            email.PutExtra(Intent.ExtraEmail, new[] { to });
            email.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);

            if (html)
            {
                email.PutExtra(Android.Content.Intent.ExtraText, body);
            }
            else
            {
                email.PutExtra(Android.Content.Intent.ExtraText, body ?? string.Empty);
            }

            this.StartActivity(email);
        }
    }
}
