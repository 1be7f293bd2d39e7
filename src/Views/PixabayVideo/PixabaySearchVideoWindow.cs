/*
 * Hosts the Pixabay video browser and switches between the key-entry view and the result list
 * according to PixabayManager key tests. Enabling it hands the manager to both child views. It
 * then either shows the key view at once when no key is stored or tests the stored key, and
 * OnTestOk or OnTestFail picks the view. Disabling hides both children and clears the list, and
 * SetCommand forwards its command to the list view.
 */
using TelneMex.Pixabay;
using TelneMex.UI.Alerts;
using UnityEngine;
using UnityEngine.Events;

namespace TelneMex.Views.PixabayVideo
{
	public class PixabaySearchVideoWindow : MonoBehaviour, IWindowHidden, ICommandReceiver
	{
		[SerializeField]
		private GameObject _listView;
		
		[SerializeField]
		private GameObject _loginView;

		[SerializeField]
		private PixabayManager _pixabayManager;

		public void SetCommand<T>(UniRx.ReactiveCommand<T> command)
		{
			_listView.GetComponent<ICommandReceiver>().SetCommand(command);
		}

		private void OnEnable()
		{
			_pixabayManager.OnTestOk.AddListener(ConnectSuccess);
			_pixabayManager.OnTestFail.AddListener(ConnectFail);
			_pixabayManager.OnRequestTooLong.AddListener(QueryToLong);
			// Managers are set before either child can be shown, because the list view subscribes
			// to manager events in its own OnEnable.
			_listView.GetComponent<IControlledByPixabayView>().SetManager(_pixabayManager);
			_loginView.GetComponent<IControlledByPixabayView>().SetManager(_pixabayManager);
			if (string.IsNullOrEmpty(_pixabayManager.ApiKey))
			{
				// A null message makes ConnectFail show the key view without an alert.
				ConnectFail(null);
			}
			else
			{
				_pixabayManager.TestKey(_pixabayManager.ApiKey);
			}
		}

		private void OnDisable()
		{
			_pixabayManager.OnTestOk.RemoveListener(ConnectSuccess);
			_pixabayManager.OnTestFail.RemoveListener(ConnectFail);
			_pixabayManager.OnRequestTooLong.RemoveListener(QueryToLong);
			_loginView.GetComponent<IWindowHidden>().HideWindow();
			_listView.GetComponent<IWindowHidden>().HideWindow();
			_listView.GetComponent<IPixabaySearchVideoResultProcessor>().Clear();
		}
		
		private void ConnectSuccess()
		{
			_loginView.GetComponent<IWindowHidden>().HideWindow();
			_listView.GetComponent<IWindowHidden>().ShowWindow();
		}

		private void ConnectFail(string errorMessage)
		{
			if (!string.IsNullOrEmpty(errorMessage))
			{
				Alert.ShowErrorMessage(errorMessage);
			}
			_listView.GetComponent<IWindowHidden>().HideWindow();
			_loginView.GetComponent<IWindowHidden>().ShowWindow();
		}
		
		private static void QueryToLong()
		{
			Alert.ShowWarningMessage("Search string can't contain more than 100 symbols");
		}

		public void ShowWindow()
		{
			gameObject.SetActive(true);
		}

		public void HideWindow()
		{
			gameObject.SetActive(false);
		}
	}
}
