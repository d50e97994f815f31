/*
 * Exception type that carries only a message.
 */
using System;
namespace RalneNix.Exceptions
{
    public class MissingHxServiceException : Exception
    {
        public MissingHxServiceException(string message) : base(message) { }
    }
}
