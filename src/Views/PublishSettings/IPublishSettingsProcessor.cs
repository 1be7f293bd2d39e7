/*
 * Takes a read-only publish settings model as its data.
 */
using JetBrains.Annotations;
using TelneMex.Models.PublishSettings;


namespace TelneMex.Views.PublishSettings
{
	public interface IPublishSettingsProcessor
	{
		void	SetData	(IPublishSettingsModel data);
	}
}
