using System;

namespace CYDEVEX.API
{
    /// <summary>
    /// Thrown by WebService.CheckDuplicateSession with the server's "message".
    /// </summary>
    public class DuplicateSessionException : Exception
    {
        public DuplicateSessionException(string message) : base(message)
        {
        }
    }
}
