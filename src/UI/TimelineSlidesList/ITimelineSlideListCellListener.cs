/*
 * Receives a timeline slide cell's requests to be selected, to be pinned or unpinned, or to change
 * its time.
 */
using JetBrains.Annotations;


namespace TelneMex.UI.TimelineSlidesList
{
	public interface ITimelineSlideListCellListener
	{
		void TrySelectCell	([NotNull] TimelineSlidesListViewCell	sender);
		void TryPinSlide	([NotNull] TimelineSlidesListViewCell	sender,	bool  value);
		void TryChangeTime	([NotNull] TimelineSlidesListViewCell	sender,	float time);
	}
}
