/*
 * Image transformation modes: normal, stretch, zoom and letterbox.
 */
namespace TelneMex.TextPanel
{
	public enum ImageTransformationType
	{
		Normal,
		Stretch,
		Zoom,
		LetterBox
	}
}
