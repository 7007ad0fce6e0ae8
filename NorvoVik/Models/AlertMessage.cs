/*
 * Holds an alert's title, body text and accept and cancel captions; the constructor starts all
 * four as empty strings rather than null.
 */
using SQLite;

namespace NorvoVik.Models
{
    public class AlertMessage
    {
        public AlertMessage()
        {
            Title = "";
            Text = "";
            Accept = "";
            Cancel = "";
        }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Accept { get; set; }
        public string Cancel { get; set; }
  
    }
}
