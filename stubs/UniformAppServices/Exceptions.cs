// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): its exception types.
using System;
using System.Runtime.Serialization;

namespace GALRENO.UniformAppServices
{
	[Serializable]
	public class UniformException : Exception
	{
		public UniformException() { }
		public UniformException(string message) : base(message) { }
		public UniformException(string message, Exception inner) : base(message, inner) { }
		public UniformException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class UniformBusinessLogicException : UniformException
	{
		public UniformBusinessLogicException(string message, Exception inner) : base(message, inner) { }
		protected UniformBusinessLogicException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class RecordDoesNotExistException : UniformException
	{
		public RecordDoesNotExistException(string message) : base(message) { }
		protected RecordDoesNotExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
