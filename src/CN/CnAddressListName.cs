/*
 * Plain data holder pairing a field name with an address list name and a description of that
 * field.
 */
using System.Data.SqlClient;

using GALRENO.Persistence;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CnAddressListName.
	/// </summary>
    public class CnAddressListName
	{
        public string FieldName;
        public string ListName;
        public string FieldDescription;
	}

}
