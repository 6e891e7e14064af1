// Stand-in for System.Data.OleDb.OleDbException: what a failing statement throws (Mono does not implement OLE DB).
using System.Runtime.InteropServices;

namespace System.Data.OleDb
{
	[Serializable]
	public class OleDbException : ExternalException
	{
		public OleDbException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
