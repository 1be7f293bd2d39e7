namespace IBM.Watson.DeveloperCloud.Logging
{
    /// <summary>
    /// This defines an interface for reactors that will process logs.
    /// </summary>
    public interface ILogReactor
    {
        /// <summary>
        /// Handle the specified log record.
        /// </summary>
        /// <param name="log">The log to process.</param>
        void ProcessLog(LogRecord log);
    }
}
