/*
 * Holds one sqlite-net row of connection settings (server, customer number, user ID, password, pin
 * and friendly name), with ID assigned on insert.
 */
using Xamarin.Forms;
using SQLite;
using Flurl;
using Flurl.Http;

namespace NorvoVik.Models
{
    public class Settings
    {
        public Settings()
        {

        }
    
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Server { get; set; }
        public string CustomerNumber { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string Pin { get; set; }
        public string FriendlyName { get; set; }
    }
}
