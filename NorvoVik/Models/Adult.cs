/*
 * Describes one adult as an SQLite-net row with an auto-incremented integer key and many string
 * columns for contact, address, position, emergency-contact, medical, insurance and form fields.
 * Numbered phone, position, contact and form slots are fixed properties rather than collections,
 * so each slot maps to its own column.
 */
using SQLite;

namespace NorvoVik.Models
{
    public class Adult
    {
        public Adult()
        {
        }

        /// <summary>
        /// SQLite fills ID on insert through AutoIncrement. No other field is marked as a key or
        /// index, so nothing stops two rows from sharing the same TSIRecno or WebRecno.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string TSIRecno { get; set; }
        public string WebRecno { get; set; }
        public string BSAID { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
        public string Spouse { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// Each phone slot is a type and number pair kept side by side, so adding a slot means
        /// adding both properties.
        /// </summary>
        public string Phone1Type { get; set; }
        public string Phone1Number { get; set; }
        public string Phone2Type { get; set; }
        public string Phone2Number { get; set; }
        public string Phone3Type { get; set; }
        public string Phone3Number { get; set; }
        public string Phone4Type { get; set; }
        public string Phone4Number { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string LeaderPOS1 { get; set; }
        public string LeaderPOS2 { get; set; }
        public string LeaderPOS3 { get; set; }
        public string LeaderPOS4 { get; set; }
        public string Contact1Name { get; set; }
        public string Contact1Number { get; set; }
        public string Contact2Name { get; set; }
        public string Contact2Number { get; set; }
        public string DoctorName { get; set; }
        public string DoctorNumber { get; set; }
        public string Insurance { get; set; }
        public string InsuranceNumber { get; set; }
        public string PolicyNumber { get; set; }
        public string PolicyGroup { get; set; }
        public string Medications { get; set; }
        public string Allergies { get; set; }
        public string Other { get; set; }
        public string Tetanus { get; set; }
        public string FormA { get; set; }
        public string FormB { get; set; }
        public string FormC { get; set; }
        public string FormD { get; set; }
        /// <summary>
        /// Updated is text like the rest, so the model places no format on it.
        /// </summary>
        public string Updated { get; set; }


    }
}
