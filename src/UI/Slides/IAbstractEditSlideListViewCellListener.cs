/*
 * Listener for select, duplicate and remove requests, each given the non-null slide list cell that
 * sent it.
 */
using JetBrains.Annotations;


namespace TelneMex.UI.Slides
{
	public interface IAbstractEditSlideListViewCellListener
	{
		void	DoSelect	([NotNull] AbstractEditSlideListViewCell sender);
		void	DoDublicate	([NotNull] AbstractEditSlideListViewCell sender);
		void	DoRemove	([NotNull] AbstractEditSlideListViewCell sender);
	}
}
