using System;
using System.Diagnostics;

namespace TelneMex.CustomException
{
    /// <summary>
    /// A program that ended with a non-zero exit code.
    /// </summary>
    public class ProcessExitCodeException : Exception
    {
        public ProcessExitCodeException(Process process)
            : base($"{process.StartInfo.FileName} exited with code {process.ExitCode}")
        {
        }
    }
}
