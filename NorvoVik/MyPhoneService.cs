/*
 * Declares calling, SMS and email for platforms to implement. One Email overload takes a single
 * recipient, the other takes to, cc and bcc arrays.
 */
using System.Collections.Generic;

namespace NorvoVik
{
	public interface MyPhoneService
	{
        void Call(string person, string number);
        void SMS(string number, string message);
		void Email(string subject, string body, bool html, string to, IEnumerable<string> attachments = null);
		void Email(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null);
	}
}
