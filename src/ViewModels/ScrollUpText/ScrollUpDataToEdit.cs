/*
 * Wraps the scroll-up text element data chosen for editing, and keeps it read-only after
 * construction.
 */
using TelneMex.Models.ScrollUpText;
using JetBrains.Annotations;

namespace TelneMex.ViewModels.ScrollUpText
{
	public class ScrollUpDataToEdit
	{
		private readonly IScrollUpTextElementData _data;

		public ScrollUpDataToEdit([NotNull] IScrollUpTextElementData data)
		{
			_data = data;
		}

		public IScrollUpTextElementData Data
		{
			get { return _data; }
		}
	}
}
