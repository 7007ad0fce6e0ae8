/*
 * Stores one sqlite-net row of access settings: a database version and message, flags for contact
 * info, medical data, uploading, emailing and auto-processing, and string settings for personal,
 * advancement, list and activity data.
 */
using SQLite;

namespace NorvoVik.Models
{
    public class Permissions
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int DatabaseVersion { get; set; }
        public string Message { get; set; }
        public bool AdultContactInfo { get; set; }
        public bool ScoutContactInfo { get; set; }
        public bool CanUpload { get; set; }
        public bool AutoProcess { get; set; }
        public bool ScoutMedical { get; set; }
        public bool AdultMedical { get; set; }
        /// <summary>
        /// These settings are plain strings, and nothing here limits what values they may hold.
        /// </summary>
        public string ScoutPersonal { get; set; }
        public string AdultPersonal { get; set; }
        public string Advancement { get; set; }
        public string ScoutList { get; set; }
        public string AdultList { get; set; }
        public string Activities { get; set; }
        public bool CanEmail { get; set; }

    }
}
