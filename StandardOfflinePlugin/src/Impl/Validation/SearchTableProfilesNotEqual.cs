/*
 * Exception raised when the network and local search table profiles differ. Besides the usual
 * constructors, it has the protected serialization constructor used by binary deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace StandardOfflinePlugin.Impl.Validation
{
    public class SearchTableProfilesNotEqual : Exception
    {
        public SearchTableProfilesNotEqual()
        {
        }

        public SearchTableProfilesNotEqual(string message) : base(message)
        {
        }

        public SearchTableProfilesNotEqual(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SearchTableProfilesNotEqual(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
