/*
 * Owns the rename window, shows it modally and turns its cancel or confirm into one callback for
 * the caller: false with null, or true with the new name. Instance is set on Awake, and Esc and
 * Return map to cancel and rename.
 */
using System;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.Rename
{
	public class RenameController : UiWindow
	{
		public static RenameController Instance { get; private set; }
		private Action<bool, string> _completionAction;
		
		[SerializeField]
		private Image modalImage;

		[SerializeField]
		private RenameWindow renameWindow;

		private void Awake()
		{
			Instance = this;
			renameWindow.CancelAction = () => {
				// ShowView must run first, because _completionAction is only set there.
				_completionAction(false, null);
				HideWindow();
			};

			renameWindow.CompletionAction = projectName => {
				_completionAction(true, projectName);
				HideWindow();
			};
		}

		private void SetModalMode(bool enable)
		{
			modalImage.enabled = enable;
		}

		public void ShowView([NotNull] string projectName, [NotNull] Action<bool, string> completionAction)
		{
			_completionAction = completionAction;
			renameWindow.SetRenameWindowData(projectName);
			ShowWindow();
		}

		public override void ShowWindow()
		{
			base.ShowWindow();
			renameWindow.gameObject.SetActive(true);
			SetModalMode(true);
		}

		public override void HideWindow()
		{
			// The inner window and the modal image are hidden before the base window.
			renameWindow.gameObject.SetActive(false);
			SetModalMode(false);
			base.HideWindow();
		}

		public override void OnEscKeyCode()
		{
			renameWindow.OnCancel();
		}

		public override void OnReturnKeyCode()
		{
			renameWindow.OnRename();
		}
	}
}
