/*
 * Cell in a loop scroll view: a non-null view transform, an optional reuse identifier and a
 * settable, nullable controller reference.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.UI.Common.LoopScrollView 
{ 
	public interface ILoopScrollViewCell
	{
		[NotNull]	Transform				View                { get; }
		[CanBeNull]	string					ReuseIdentifier     { get; }
		[CanBeNull]	LoopScrollViewController Controller			{ get; set; }
	}
}
