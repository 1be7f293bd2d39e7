/*
 * Shows the TMP field's caret only while it is selected, by setting its width to 1 or 0, and can
 * select the field on Start.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace TelneMex.UI
{
	public class ScrollInputFieldController : MonoBehaviour
	{
		[SerializeField]
		private TMP_InputField inputFieldComponent;

		[SerializeField]
		private bool DoSelectInputFieldAtStart = true;

		private void Start()
		{
			if (DoSelectInputFieldAtStart)
			{
				inputFieldComponent.Select();
			}
		}

		[UsedImplicitly]
		public void OnSelect()
		{
			inputFieldComponent.caretWidth = 1;
		}

		[UsedImplicitly]
		public void OnDeselect()
		{
			inputFieldComponent.caretWidth = 0;
		}
	}
}
