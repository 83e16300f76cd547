/*
 * Carries a message and stack trace given as text inside an Exception whose Message and StackTrace
 * return them unchanged, so they can go wherever an Exception object is expected.
 */
using System;

namespace ixsalio.telemetry
{
    public class DynamicsException : Exception
    {
        private string oldStackTrace;
        private string oldMessage;

        public DynamicsException(string message, string stackTrace)
        {
            oldMessage = message;
            oldStackTrace = stackTrace;
        }

        public override string StackTrace
        {
            get
            {
                return oldStackTrace;
            }
        }

        public override string Message
        {
            get
            {
                return oldMessage;
            }
        }
    }
}
