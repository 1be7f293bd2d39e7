using TelneMex.ExportVideo;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Models.PublishSettings
{
	/// <summary>
	///     A storage model that stores presentation publish settings.
	/// </summary>
	public class PublishSettingsStorage
    {
		/// <summary>
		///     A singleton storage instance.
		/// </summary>
		[NotNull]
        public static PublishSettingsStorage Singleton => _singletonInstance;

        //-- Constructors.
        private PublishSettingsStorage()
        {
            Data = new PublishSettingsData();
        }

        /// <summary>
        ///     Sets the new data.
        /// </summary>
        /// <param name="data">New settings data.</param>
        public void SetData([NotNull] IPublishSettingsModel data)
        {
            Data = data;
        }

        /// <summary>
        ///     The actual certain settings storage.
        /// </summary>
        [NotNull]
        public IPublishSettingsModel Data { get; private set; }

        /// <summary>
        ///     A singleton instance of publish settings storage.
        /// </summary>
        private static readonly PublishSettingsStorage _singletonInstance = new PublishSettingsStorage();
    }
}
