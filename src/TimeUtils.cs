using System;

namespace TelneMex
{
    public static class TimeUtils
    {
        /// <summary>
        /// A number of seconds as "HH:mm:ss".
        /// </summary>
        public static string UnixTimeStampToDateTimeString(int seconds)
        {
            return new DateTime(1970, 1, 1).AddSeconds(seconds).ToString("HH:mm:ss");
        }
    }
}
