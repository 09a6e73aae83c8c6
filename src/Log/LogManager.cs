namespace Log
{
    /// <summary>
    /// Hands out the application logger.
    /// </summary>
    public static class LogManager
    {
        private static readonly Logger mLogger = new Logger();

        public static Logger GetLogger()
        {
            return mLogger;
        }
    }
}
