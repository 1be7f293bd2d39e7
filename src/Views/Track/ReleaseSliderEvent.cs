/*
 * Serializable UnityEvent carrying one float, so listeners can be wired in the Unity inspector.
 */
using System;
using UnityEngine.Events;

namespace TelneMex.Views.Track
{
	[Serializable]
	public class ReleaseSliderEvent : UnityEvent<float>
	{
	}
}
