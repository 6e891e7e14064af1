// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): Log and LogService, writing through System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace GALRENO.UniformAppServices
{
	public class Log
	{
		public bool IsDebugEnabled { get { return true; } }

		public void Debug(string message) { Trace.WriteLine(message, "DEBUG"); }
		public void Info(string message) { Trace.WriteLine(message, "INFO"); }
		public void Warn(string message) { Trace.WriteLine(message, "WARN"); }
		public void Error(string message) { Trace.WriteLine(message, "ERROR"); }
		public void Error(Exception exception) { Trace.WriteLine(exception.ToString(), "ERROR"); }
		public void Error(string message, Exception exception) { Trace.WriteLine(message + Environment.NewLine + exception, "ERROR"); }
	}

	public static class LogService
	{
		private static readonly Log mProcessScopedLog = new Log();

		public static Log ProcessScopedLog { get { return mProcessScopedLog; } }
	}
}
