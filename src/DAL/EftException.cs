/*
 * Application-specific serializable exception carrying a message and, optionally, the exception it
 * wraps.
 */
using System;

namespace EFT_Proj.DAL
{
    [Serializable]
    public class EftException : Exception
    {
        public EftException(string message) : base(message) { }

        public EftException(string message, Exception innerException) : base(message, innerException) { }
    }
}
