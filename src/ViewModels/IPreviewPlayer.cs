/*
 * A playable whose current time can be read and written.
 */
using UnityEngine;


namespace TelneMex.ViewModels
{
	public interface IPreviewPlayer : IPlayable
	{
		float	CurrentTime	{ get; set; }
	}
}
