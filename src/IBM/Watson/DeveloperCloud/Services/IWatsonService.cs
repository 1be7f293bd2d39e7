using IBM.Watson.DeveloperCloud.Connection;
using IBM.Watson.DeveloperCloud.Logging;

namespace IBM.Watson.DeveloperCloud.Services
{
    /// <summary>
    /// This defines an interface for a Watson Service.
    /// </summary>
    public interface IWatsonService
    {
        /// <summary>
        /// Gets the Status ID for this service.
        /// </summary>
        /// <returns>The Status ID.</returns>
        string GetServiceID();
    };

    /// <summary>
    /// The ServiceStatus delegate.
    /// </summary>
    /// <param name="serviceID">The service identifier.</param>
    /// <param name="active">If set to <c>true</c> active.</param>
    public delegate void ServiceStatus(string serviceID, bool active);
}
