/*
 * Exception that carries only a message string, with no extra data.
 */
using System;

namespace SM_NetworkCore
{
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message) { }
    }
}
