/*
 * Keeps an edit panel's transition-animation dropdown, bulk-action toggle and a set of design
 * objects in step with the slide manager. In Awake the dropdown is filled from the snapshot
 * controller's animation settings, and the toggle is wired to the manager's BulkAction flag. While
 * the panel is enabled, it listens for slide events and re-selects the dropdown entry whose text
 * matches the selected slide's transition name. Picking an entry writes that setting's name back
 * through SetTransitionName, so dropdown indices must line up with AnimationSettingsList indices.
 */
using System.Collections.Generic;
using TelneMex.Animations;
using TelneMex.Audio;
using TelneMex.UI.Slides;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelneMex.EditSlidesPanel
{
	public class EditSlidesPanel : MonoBehaviour
	{		
		[FormerlySerializedAs("objectsToHide")]
		[SerializeField] private List<GameObject> _designPanelObjectListToHide;
		
		[SerializeField,FormerlySerializedAs("bulkActionToggle")] private Toggle _bulkActionToggle;
		
		[SerializeField,FormerlySerializedAs("slideAnimations")] private Dropdown _slideAnimations;

		[UsedImplicitly]
		public bool IsBulkActionActive => _bulkActionToggle.isOn;

		private void Awake()
		{
			SetAnimationsList();
			
			_bulkActionToggle.onValueChanged.AddListener(BulkActionClick);
		}

		private void OnEnable()
		{
			var collection = SlidesManager.Instance.Collection;
			// The selected slide is stopped, the dropdown synced and audio stopped only when the
			// collection holds at least one slide.
			if (collection.Count > 0)
			{
				SlidesManager.Instance.SelectedSlide.Stop();
				
				Setup();
				AudioController.Instance.StopAudio();
			}
			
			SlidesManager.OnSlideEvent += OnSlideChanged;
		}

		private void OnDisable()
		{
			SlidesManager.OnSlideEvent -= OnSlideChanged;
			
			AudioController.Instance.StopAudio();
		}

		private void Setup()
		{
			var data = SlidesManager.Instance.SelectedSlideData;
			
			// Matching is by exact option text; FindIndex returns -1 when no option equals the
			// slide's transition name.
			_slideAnimations.value = _slideAnimations.options.FindIndex(x => x.text == data.TransitionAnimationName);
			_slideAnimations.RefreshShownValue();
		}
		private void OnSlideChanged(SlideEvent slideEvent)
		{
			if (!slideEvent.IsSlideBecameSelected)
			{
				return;
			}
			
			Setup();
		}
		
		private void SetAnimationsList()
		{
			// Options are added only when the dropdown has none yet, so repeated calls never
			// duplicate entries and options already present are kept.
			if (_slideAnimations.options.Count != 0)
			{
				return;
			}
			
			if (SnapshotController.Instance.AnimationSettingsList == null)
			{
				return;
			}
			
			foreach (var item in SnapshotController.Instance.AnimationSettingsList)
			{
				_slideAnimations.options.Add(new Dropdown.OptionData(item.Name));
			}
			
			_slideAnimations.value = 0;
			_slideAnimations.RefreshShownValue();
		}

		[UsedImplicitly]
		public void SelectSlideAnimation(int index)
		{
			// The dropdown index is used directly as an index into AnimationSettingsList, relying
			// on SetAnimationsList having added the options in that list's order.
			OptionItem item = SnapshotController.Instance.AnimationSettingsList[index];
			SlidesManager.Instance.SetTransitionName(item.Name);
		}

		[UsedImplicitly]
		public void ShowHideDesignPanel(bool value)
		{
			// True activates every listed object and false deactivates them all.
			foreach (var item in _designPanelObjectListToHide)
			{
				item.SetActive(value);
			}
		}

		/// <summary>
		/// Only forwards the toggle state to the manager's shared flag, which
		/// TextEffectViewController and ToolButtonController read.
		/// </summary>
		private static void BulkActionClick(bool value)
		{
			SlidesManager.Instance.BulkAction = value;
		}
		
	}
}
