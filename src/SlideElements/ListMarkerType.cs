/*
 * List marker styles with fixed values; None is zero, so default(ListMarkerType) is None.
 */
using UnityEngine.Assertions;


namespace TelneMex.SlideElements
{
	public enum ListMarkerType
	{
		None        = 0,
		Point		= 1,
		Number		= 2
	}
}
