/*
 * Accepts a scroll position given in normalized form.
 */
namespace TelneMex.UI.TimelineBar
{
	public interface IScrollable
	{
		void SetNormalizedScroll (float normalizedPosition);
	}
}
