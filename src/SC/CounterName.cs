/*
 * Plain data record with a counter's key, module code, record class, name and reference syntax.
 */
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;

namespace GALRENO.CentralServices.SC {
	public class CounterName 
	{
		public string KeyVal;
		public string ModuleCode;
		public string RecordClass;
		public string CntrName;
		public string RefValSyntax;
		public string U_VERSION;
	}

}
