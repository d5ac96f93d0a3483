/*
 * Exception type that carries only a message, passed to Exception.
 */
using System;

namespace Velrorex
{
    class NotLoggedInException : Exception
    {
        public NotLoggedInException(string message)
            : base(message)
        {
        }
    }
}
