/*
 * Holds the rename form: it fills and focuses the name field, rejects blank names and passes the
 * trimmed name or a cancel to the actions its controller assigns.
 */
using System;
using System.Collections;
using TelneMex.UI.Alerts;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.Rename
{
	public class RenameWindow : MonoBehaviour
	{
		[SerializeField]
		private InputField newProjectNameInputField;

		[SerializeField]
		private Text presentationNameText;

		internal Action CancelAction;
		internal Action<string> CompletionAction;

		public void SetRenameWindowData(string presentationName = "Unnamed")
		{
			presentationNameText.text = presentationName;
			newProjectNameInputField.text = presentationName;
			newProjectNameInputField.Select();
			newProjectNameInputField.ActivateInputField();
		}

		[UsedImplicitly]
		public void OnEndEdit()
		{
			// Rename runs only when editing ends with Return held, so losing focus alone does not
			// submit.
			if (Input.GetKey(KeyCode.Return))
			{
				OnRename();
			}
		}

		public void OnRename()
		{
			// Leading and trailing spaces are dropped, e.g. "  Deck  " becomes "Deck"; an
			// all-space name is rejected.
			var presentationName = newProjectNameInputField.text.Trim();
			if (string.IsNullOrEmpty(presentationName))
			{
				Alert.ShowErrorMessage("Incorrect project name");
				return;
			}

			CompletionAction.Invoke(presentationName);
		}

		public void OnCancel()
		{
			CancelAction.Invoke();
		}

		public void OnEnable()
		{
			StartCoroutine(ActivateInput());
		}

		private IEnumerator ActivateInput()
		{
			// Waits until the end of the frame so the field takes focus after enabling finishes.
			yield return new WaitForEndOfFrame();
			newProjectNameInputField.ActivateInputField();
			newProjectNameInputField.Select();
		}
	}
}
