/*
 * A single switch that turns a view's translucency on or off.
 */
namespace TelneMex.UI.FullScreenProgressbar
{
	public interface ITranslucent
	{
		void SetTranslucent (bool value);
	}
}
