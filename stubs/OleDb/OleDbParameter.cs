// Stand-in for System.Data.OleDb.OleDbParameter (Mono does not implement OLE DB).
namespace System.Data.OleDb
{
	public sealed class OleDbParameter
	{
		public string ParameterName;
		public object Value;
		public int Size;
		public DbType DbType;
		public ParameterDirection Direction = ParameterDirection.Input;
	}
}
