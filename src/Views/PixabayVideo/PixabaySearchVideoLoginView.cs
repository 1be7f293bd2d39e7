/*
 * Lets the user enter a Pixabay API key and asks the shared PixabayManager to test it;
 * PixabaySearchVideoWindow handles the result events and switches views.
 */
using TelneMex.Pixabay;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.PixabayVideo
{
	public class PixabaySearchVideoLoginView : MonoBehaviour, IWindowHidden, IControlledByPixabayView
	{
		[SerializeField]
		private InputField _keyInputField;
		private PixabayManager _pixabayManager;

		public void SetManager(PixabayManager manager)
		{
			_pixabayManager = manager;
		}

		public void ShowWindow()
		{
			gameObject.SetActive(true);
		}

		public void HideWindow()
		{
			gameObject.SetActive(false);
		}

		[JetBrains.Annotations.UsedImplicitlyAttribute]
		public void GoBack()
		{
			// Back retests the key already stored in the manager, so the list returns only if that
			// key still passes the test.
			_pixabayManager.TestKey(_pixabayManager.ApiKey);
		}
		
		[JetBrains.Annotations.UsedImplicitlyAttribute]
		public void Connect()
		{
			_pixabayManager.TestKey(_keyInputField.text);
		}
		
		[JetBrains.Annotations.UsedImplicitlyAttribute]
		public void OpenLink()
		{
			Application.OpenURL("https://pixabay.com/api/docs/#api_key");
		}
	}
}
