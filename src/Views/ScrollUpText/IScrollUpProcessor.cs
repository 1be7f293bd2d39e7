/*
 * Takes scroll-up text element data as its input.
 */
using JetBrains.Annotations;
using TelneMex.Models.ScrollUpText;


namespace TelneMex.Views.ScrollUpText
{
	public interface IScrollUpProcessor
	{
		void	SetData (IScrollUpTextElementData data);
	}
}
