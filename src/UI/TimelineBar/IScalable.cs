/*
 * Contract for anything that accepts a float scale factor.
 */
namespace TelneMex.UI.TimelineBar
{
	public interface IScalable
	{
		void SetScale (float scale);
	}
}
