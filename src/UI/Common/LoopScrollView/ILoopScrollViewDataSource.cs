/*
 * Data source for a loop scroll view: ProvideCell returns a cell for an index, and ProvideData
 * fills a given non-null cell for an index.
 */
using JetBrains.Annotations;


namespace TelneMex.UI.Common.LoopScrollView
{
	public interface ILoopScrollViewDataSource
	{
		ILoopScrollViewCell	ProvideCell	(
			[NotNull]   LoopScrollViewController	loopScroll,
			int										index
		);
		
		void	ProvideData	(
				[NotNull]	ILoopScrollViewCell	sender,
							int					index
		);
	}
}
