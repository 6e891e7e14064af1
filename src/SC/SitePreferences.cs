/*
 * Holds a site's SCSITEPREF settings; auditing counts as enabled only for AuditFlag "1", "2" or
 * "3".
 */
using GALRENO.Persistence;

namespace GALRENO.CentralServices.SC
{
    public class SitePreferences
    {
        public string SiteID;
        public string AuditFlag;
        public string SecurityFlag;
        public string SecurityVariation;
        public string VATBands;

        public bool IsAuditingEnabled()
        {
            return (AuditFlag == "1" || AuditFlag == "2" || AuditFlag == "3");
        }
    }
}
