/*
 * Factory contract that creates a GameObject for use as a list view cell.
 */
using UnityEngine;

namespace TelneMex.Pool
{
	public interface ICreatorOfPoolObject
	{
		GameObject CreateListViewCell();
	}
}
