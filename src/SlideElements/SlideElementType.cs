/*
 * Kinds of element a slide can hold, numbered from zero.
 */
namespace TelneMex.SlideElements
{
	public enum SlideElementType
	{
		Text,
		Image,
		Watermark,
		Layout,
		ScrollUpText,
	}
}
