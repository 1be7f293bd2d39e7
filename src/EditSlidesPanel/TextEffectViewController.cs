/*
 * Lets the user pick a text effect for the selected slide, or for every slide when bulk action is
 * on, and applies it as an undoable action. The dropdown is built from _effectText, and the chosen
 * index picks the effect name at the same index of _effectName. Setup mirrors the selected slide's
 * TextAnimationName into the dropdown with _changeEnabled cleared, so that programmatic change
 * raises no new action. Each action records one restoring closure per slide it changed in
 * CommitedActions, and undo resyncs the dropdown afterwards.
 */
using System.Linq;
using TelneMex.UI.Slides;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelneMex.EditSlidesPanel
{
	public class TextEffectViewController : MonoBehaviour
	{
		[SerializeField,FormerlySerializedAs("effectsDropdown")]
		private Dropdown _effectsDropdown;
		
		[SerializeField,FormerlySerializedAs("effectsView")]
		private Button _effectsView;
		
		/// <summary>
		/// Parallel to _effectText by index; the null at index 0 means no text effect.
		/// </summary>
		private readonly string[] _effectName =
		{
			null,
			"effect_slide",
			"effect_scramble"
		};
		
		private readonly string[] _effectText =
		{
			"None",
			"Slide",
			"Scramble"
		};

		/// <summary>
		/// Cleared by Setup while it sets the dropdown value, so OnEffectChanged ignores that
		/// change instead of recording an action.
		/// </summary>
		private bool _changeEnabled = true;


		private void Awake()
		{
			_effectsDropdown.ClearOptions();
			_effectsDropdown.AddOptions(_effectText.Select(value => new Dropdown.OptionData(value)).ToList());
			_effectsDropdown.onValueChanged.AddListener(OnEffectChanged);
			_effectsView.onClick.AddListener(OnViewRequested);
		}

		private void OnEnable()
		{
			var collection = SlidesManager.Instance.Collection;
			if (collection.Count > 0)
			{
				Setup();
			}
			
			SlidesManager.OnSlideEvent += DidChangeSlide;
		}

		private void OnDisable()
		{
			SlidesManager.OnSlideEvent -= DidChangeSlide;
		}
		
		private void Setup ()
		{
			var data = SlidesManager.Instance.SelectedSlideData;

			_changeEnabled = false;
			try
			{
				// A null name, or one not in _effectName, falls through to index 0 ("None"); the
				// early return still runs the finally block, so _changeEnabled is restored on
				// every path.
				if (data.TextAnimationName != null)
				{
					for (var i = 0; i < _effectName.Length; i++)
					{
						if (!string.Equals(_effectName[i], data.TextAnimationName))
						{
							continue;
						}

						_effectsDropdown.value = i;
						return;
					}
				}

				_effectsDropdown.value = 0;
			}
			finally
			{
				_changeEnabled = true;
			}
		}

		private void DidChangeSlide(SlideEvent slideEvent)
		{
			if (slideEvent.IsSlideBecameSelected)
			{
				Setup();
			}
		}

		private void OnEffectChanged(int val)
		{
			if (!_changeEnabled)
			{
				return;
			}

			if (val < 0 || val >= _effectName.Length)
			{
				return;
			}
			
			var textAnimationName = _effectName[val];

			TwoWayAction action;
			// In bulk mode the action covers all slides; otherwise it captures the selected
			// slide's data at this moment.
			if (SlidesManager.Instance.BulkAction)
			{
				action = new BulkEffectAction(this, textAnimationName);
			}
			else
			{
				action = new EffectAction(this, SlidesManager.Instance.SelectedSlideData, textAnimationName);
			}

			UndoController.Singleton.Execute(action);
		}

		private static void OnViewRequested()
		{
			SlidesManager
				.Instance.SelectedSlide
				.Play();
		}

		private static void SetAnimation(
			[NotNull] SlideData data,
			[CanBeNull] string animationName)
		{
			// Writes the name into the data, then reapplies text effects, requests a new thumbnail
			// and forces an update on the controller whose slide Id matches; both doing and
			// undoing go through this.
			var slideManager = SlidesManager.Instance;

			data.TextAnimationName = animationName;
			slideManager.Collection.Perform(controller =>
			{
				controller.ApplyTextEffects();
				controller.RequestThumbnailRender();
				
				SlidesManager.Instance.ForceUpdateSlide(data);
			}, data.Id);
		}

		private class EffectAction : BaseEffectAction
		{
			[NotNull]
			private readonly SlideData _data;

			[CanBeNull]
			private readonly string _animationName;

			public EffectAction(
				[NotNull] TextEffectViewController textEffectViewController,
				[NotNull] SlideData data,
				[CanBeNull] string animationName)
				: base(textEffectViewController)
			{
				_data = data;
				_animationName = animationName;
			}

			public override void UpDo()
			{
				var oldAnimationName = _data.TextAnimationName;
				// Choosing the current name records nothing, so base.UpDo sees an empty
				// CommitedActions and skips Setup.
				if (string.Equals(oldAnimationName, _animationName))
				{
					return;
				}

				SetAnimation(_data, _animationName);

				// The closure captures the previous name, so undo restores it, for example
				// "effect_slide" back to null.
				CommitedActions.Add(() => { SetAnimation(_data, oldAnimationName); });

				base.UpDo();
			}
		}

		private class BulkEffectAction : BaseEffectAction
		{
			[CanBeNull]
			private readonly string _animationName;

			public BulkEffectAction(
				[NotNull] TextEffectViewController textEffectViewController,
				[CanBeNull] string animationName)
				: base(textEffectViewController)
			{
				_animationName = animationName;
			}

			public override void UpDo()
			{
				// Slides already using the chosen effect are skipped, and each changed slide gets
				// its own closure holding its own old name.
				foreach (var slideData in SlidesManager.Instance.Collection.OrderedData)
				{
					var oldAnimationName = slideData.TextAnimationName;
					if (string.Equals(oldAnimationName, _animationName))
					{
						continue;
					}

					SetAnimation(slideData, _animationName);
					CommitedActions.Add(() => { SetAnimation(slideData, oldAnimationName); });

					
				}

				base.UpDo();
			}
		}

		private abstract class BaseEffectAction : TwoWayAction
		{
			[NotNull]
			private readonly TextEffectViewController _textEffectViewController;

			protected BaseEffectAction([NotNull] TextEffectViewController textEffectViewController)
			{
				_textEffectViewController = textEffectViewController;
				
			}

			public override void UpDo ()
			{
				// The dropdown is resynced only if at least one slide was changed.
				if (CommitedActions.Count > 0)
				{
					_textEffectViewController.Setup();
				}
			}

			public override void UnDo ()
			{
				base.UnDo();

				// Setup runs after the base undo step so the dropdown is read back from the slide
				// data as it stands then.
				_textEffectViewController.Setup();
			}
		}
	}
}
