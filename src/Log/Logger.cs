using System;

namespace Log
{
    /// <summary>
    /// Writes each log line to the console.
    /// </summary>
    public class Logger
    {
        public void Info(string _message)
        {
            Console.WriteLine("INFO " + _message);
        }
    }
}
