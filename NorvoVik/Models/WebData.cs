/*
 * Bundles a message with lists of Scout, Adult, Adv and Members plus a MiscLabels object; any list
 * left unset stays null.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace NorvoVik.Models
{
    public class WebData
    {
        public string Message { get; set; }
        public List<Scout> scoutList { get; set; }
        public List<Adult> adultList { get; set; }
        public List<Adv> AdvList { get; set; }
        public List<Members> members { get; set; }
        public MiscLabels MiscLabels { get; set; }


    }
}
