using System;

namespace BriroZa
{
    /// <summary>
    /// Serializable so the exception can be stored or sent and rebuilt later through the protected
    /// constructor below.
    /// </summary>
    [Serializable()]
    public class NGCException : System.Exception
    {
        public NGCException() : base() { }
        public NGCException(string message) : base(message) { }
        public NGCException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Deserialization constructor: the stored state passes unchanged to System.Exception,
        /// which restores the message and inner exception.
        /// </summary>
        protected NGCException(System.Runtime.Serialization.SerializationInfo info, 
           System.Runtime.Serialization.StreamingContext context) : base (info, context)  {}
    }
}
