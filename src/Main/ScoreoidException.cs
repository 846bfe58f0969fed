using System;

namespace Main
{
    /// <summary>
    /// Thrown by ScoreRequests when the score server answers with an error element; the message
    /// is that whole element.
    /// </summary>
    public class ScoreoidException : Exception
    {
        public ScoreoidException(String message)
            : base(message)
        {
        }
    }
}
