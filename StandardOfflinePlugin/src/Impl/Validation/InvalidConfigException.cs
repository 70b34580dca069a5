/*
 * Exception for configuration that fails validation, with the three usual constructors passing
 * message and inner exception on to Exception.
 */
using System;

namespace StandardOfflinePlugin.Impl.Validation
{
    public class InvalidConfigException : Exception
    {
        public InvalidConfigException()
        {
        }

        public InvalidConfigException(string message) : base(message)
        {
        }

        public InvalidConfigException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
