/*
 * Groups one Scout with its AdvLabels and Adv for a page.
 */
using SQLite;

namespace NorvoVik.Models
{
    public class AdvPageData
    {
        public Scout pageScout { get; set; }
        public AdvLabels pageAdvanceLabels { get; set; }
        public Adv pageAdv { get; set; }

    }
}
