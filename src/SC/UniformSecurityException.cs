namespace GALRENO.CentralServices.SC
{
    using System;
    using System.Runtime.Serialization;
    using GALRENO.UniformAppServices;

    /// <summary>
    /// Thrown by EnforceUniqueUniformDatabaseLogin when there are no credentials or the login
    /// record is missing or overridden. It is serializable so it can cross remoting boundaries.
    /// </summary>
    [Serializable()]
    public class UniformSecurityException : UniformException
    {
        public UniformSecurityException() : base() { }
        public UniformSecurityException(string message) : base(message) { }
        public UniformSecurityException(string message, Exception inner) : base(message, inner) { }

        // Constructor needed for serialization 
        // when exception propagates from a remoting server to the client. 
        public UniformSecurityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
