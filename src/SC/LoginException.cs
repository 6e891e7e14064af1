namespace GALRENO.CentralServices.SC
{
    using System;
    using System.Runtime.Serialization;
    using GALRENO.UniformAppServices;

    /// <summary>
    /// LoginToUniform turns this exception into a failed LoginResponse carrying its message; it
    /// catches no other exception type.
    /// </summary>
    [Serializable()]
    public class LoginException : UniformException, ISerializable
    {
        public LoginException() : base() { }
        public LoginException(string message) : base(message) { }
        public LoginException(string message, Exception inner) : base(message, inner) { }

        // Constructor needed for serialization 
        // when exception propagates from a remoting server to the client. 
        public LoginException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
