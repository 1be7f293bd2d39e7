/*
 * Gives global access to a preview player mediator. It holds the player and the list of playable
 * components.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelneMex.ViewModels
{
	public static class PreviewPlayerProxy
	{
		private class SimplePreviewPlayerMediator : IPreviewPlayerProxy
		{
			private readonly IList<IPlayable> _playableComponents = new List<IPlayable> ();

			public SimplePreviewPlayerMediator ()
			{
			}

			public IPreviewPlayer Player {
				get;
				set;
			}

			public IList<IPlayable> PlayableComponents {
				get {
					return _playableComponents;
				}
			}
		}

		private static IPreviewPlayerProxy _mediator;

		[NotNull]
		public static IPreviewPlayerProxy Mediator {
			get {
				// The default mediator is created on first read. Setting null makes the next read
				// create a new, empty one.
				return _mediator ?? (_mediator = new SimplePreviewPlayerMediator ());
			}
			set {
				_mediator = value;
			}
		}
	}
}
