namespace IBM.Watson.DeveloperCloud.Logging
{
    /// <summary>
    /// The log levels.
    /// </summary>
    /// <seealso cref="Log"/>
    public enum LogLevel
    {
        /// <summary>
        /// NONE is 0, the default. Values rise with severity in declaration order.
        /// </summary>
        NONE = 0,
        DEBUG = 1,
        STATUS = 2,
        WARNING = 3,
        ERROR = 4,
        CRITICAL = 5,
    }
}
