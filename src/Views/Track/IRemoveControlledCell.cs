/*
 * Cell exposing an observable that signals removal with a Unit value.
 */
using System;
using UniRx;


namespace TelneMex.Views.Track
{
	public interface IRemoveControlledCell
	{
		IObservable<Unit>	RemoveToObservable	();
	}
}
