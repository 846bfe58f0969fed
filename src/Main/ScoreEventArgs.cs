/*
 * Event data holding a result string and an Exception, both stored as given.
 */
using System;

namespace Main
{
    public class ScoreEventArgs : EventArgs
    {
        public String result;
        public Exception error;

        public ScoreEventArgs(String r, Exception e)
        {
            result = r;
            error = e;
        }
    }
}
