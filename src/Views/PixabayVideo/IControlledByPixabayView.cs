/*
 * Receives a non-null PixabayManager instance to work with.
 */
using TelneMex.Pixabay;
using JetBrains.Annotations;


namespace TelneMex.Views.PixabayVideo
{
	public interface IControlledByPixabayView
	{
		void SetManager([NotNull] PixabayManager manager);
	}
}
