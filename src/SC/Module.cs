/*
 * Maps SCMODULE rows to Module objects and offers static lookups: a module name by its SUBSYS
 * code, which throws when no row exists, and the full module list with children.
 */
using System;
using GALRENO.UniformAppServices;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;

namespace GALRENO.CentralServices.SC
{
	public class Module
	{
		public String SubSys;
		public String ModuleName;
		public Module(){}

	}

	public class ModuleHelper
	{
		private ModuleHelper(){}

		public static string GetModuleNameBySubSys ( string strSubSys , PersistenceSession session )
		{			
			// SUBSYS is matched exactly, with apostrophes escaped.
			string strStatement = "SELECT SUBSYS, MODULENAME FROM SCMODULE WHERE SUBSYS = '" + SqlFormatter.EscapeApostrophes( strSubSys ) + "'";

			Type type = typeof( Module );
			Module module = (Module)session.RetrieveObject( strStatement , type );
			
			if ( module == null  ) 
			{
				throw new UniformException ( "No record could be found in SCMODULE for " + strSubSys );
			}
			else 
			{
                return module.ModuleName;
            }
		}
        /// <summary>
        /// Builds the select from the Module class map with an Expression that has no terms added.
        /// Any exception is logged and then rethrown unchanged.
        /// </summary>
        public static Module[] GetModulesDetails(PersistenceSession session)
        {
            SelectStatement select = new SelectStatement();
            Expression expression = new Expression();
            Module[] modules = null;
            try
            {
                select.LoadColumnAndTableListsFromClassMap
                    (Persistence.ORMetadata.ORMetadataServer.GetClassToDbMap(typeof(Module)));
                select.SearchCondition = new SearchByExpression(expression);

                Type type = typeof(Module);
                modules = (Module[])session.RetrieveObjectListWithChildren(select, type).ToArray(type);
            }
            catch (Exception ex)
            {
                LogService.ProcessScopedLog.Error(ex);
                throw;
            }
            catch
            {
                throw;
            }

            return modules;
        }
	}
}
