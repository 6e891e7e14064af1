/*
 * Data holders for code lists: CnCodeListName pairs a field name with its list name and
 * description, and CnCodeNameValuePair pairs a code value with its text.
 */
using System.Data.SqlClient;

using GALRENO.Persistence;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CnCodeListName.
	/// </summary>
    public class CnCodeListName
	{
        public string FieldName;
        public string ListName;
        public string FieldDescription;
	}

    public class CnCodeNameValuePair
	{
        public string CodeValue;
        public string CodeText;
	}

    
}
