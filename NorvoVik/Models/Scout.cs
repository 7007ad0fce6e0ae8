/*
 * Maps one scout's record to a sqlite-net table row. It holds an auto-numbered local ID plus
 * string columns for record numbers, name, patrol and rank, home address, four phone type/number
 * pairs and two emails, leader positions, up to three parents, contacts, doctor, insurance,
 * medical notes and form fields. Every column but ID is a string, so any value is stored as text.
 * Lists of Scout also travel inside WebData.
 */
using Xamarin.Forms;
using SQLite;
using Flurl;
using Flurl.Http;

namespace NorvoVik.Models
{
	public class Scout
	{
		public Scout ()
		{
		}

		/// <summary>
		/// sqlite-net sets ID on insert and it stays 0 on a new object; updates and deletes find
		/// the row by this key, so it must not be changed after insert.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		/// <summary>
		/// TELDEVIARecno and WebRecno are separate record numbers kept as text; nothing here ties
		/// one to the other.
		/// </summary>
		public string TELDEVIARecno { get; set; }
        public string WebRecno { get; set; }
        public string BSAID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Name and Details match the bindings in TMTextCellListView, so Scout rows can feed that
        /// list directly.
        /// </summary>
        public string Details { get; set; }
        public string Patrol { get; set; }
        public string Rank { get; set; }

        // scout & adult

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// Each PhoneNType pairs with the PhoneNNumber of the same N, up to four per person, with
        /// no columns for a fifth.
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

        // scouts only

        public string ParentRecno { get; set; }
        public string LeaderPOS1 { get; set; }
        public string LeaderPOS2 { get; set; }

        //a parent for a scout only

        public string Parent1Name { get; set; }
        /// <summary>
        /// The three parent blocks are fixed columns, each with a name, relation, four phone pairs
        /// and two emails; a fourth parent has no place.
        /// </summary>
        public string Parent1Relation { get; set; }
        public string Parent1Phone1Type { get; set; }
        public string Parent1Phone1Number { get; set; }
        public string Parent1Phone2Type { get; set; }
        public string Parent1Phone2Number { get; set; }
        public string Parent1Phone3Type { get; set; }
        public string Parent1Phone3Number { get; set; }
        public string Parent1Phone4Type { get; set; }
        public string Parent1Phone4Number { get; set; }
        public string Parent1Email1 { get; set; }
        public string Parent1Email2 { get; set; }

        //a parent for a scout only

        public string Parent2Name { get; set; }
        public string Parent2Relation { get; set; }
        public string Parent2Phone1Type { get; set; }
        public string Parent2Phone1Number { get; set; }
        public string Parent2Phone2Type { get; set; }
        public string Parent2Phone2Number { get; set; }
        public string Parent2Phone3Type { get; set; }
        public string Parent2Phone3Number { get; set; }
        public string Parent2Phone4Type { get; set; }
        public string Parent2Phone4Number { get; set; }
        public string Parent2Email1 { get; set; }
        public string Parent2Email2 { get; set; }

        //a parent for a scout only

        public string Parent3Name { get; set; }
        public string Parent3Relation { get; set; }
        public string Parent3Phone1Type { get; set; }
        public string Parent3Phone1Number { get; set; }
        public string Parent3Phone2Type { get; set; }
        public string Parent3Phone2Number { get; set; }
        public string Parent3Phone3Type { get; set; }
        public string Parent3Phone3Number { get; set; }
        public string Parent3Phone4Type { get; set; }
        public string Parent3Phone4Number { get; set; }
        public string Parent3Email1 { get; set; }
        public string Parent3Email2 { get; set; }

        //scouts and adults

        public string Contact1Name { get; set; }
        /// <summary>
        /// Contact1 and Contact2 carry one number each with no type column, unlike the phone pairs
        /// above.
        /// </summary>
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
        /// Updated is kept as plain text, and no format is enforced here.
        /// </summary>
        public string Updated { get; set; }
    }
}
