/*
 * Makes a tool button non-interactive while bulk action is on. OnEnable takes the initial state
 * from the manager's BulkAction flag, then subscribes a nested listener to BulkStatus entries in
 * MainStorage; an added entry disables the button and a removed one enables it. The subscription
 * lasts only while the component is enabled.
 */
using TelneMex.Core.Data;
using TelneMex.UI.Slides;
using static TelneMex.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.EditSlidesPanel
{
	public class ToolButtonController : MonoBehaviour
	{
		private IContainerListener _listener;
		
		[SerializeField]
		private Button _toolButton;

		private void Awake()
		{
			// Created once so the same listener instance is subscribed and later unsubscribed.
			_listener = new BulkActionListener(this);
		}

		private void EnableTool (bool isEnabled)
		{
			_toolButton.interactable = isEnabled;
		}

		private void OnEnable()
		{
			EnableTool(!SlidesManager.Instance.BulkAction);
			MainStorage.SubscriberManager.Subscribe<BulkStatus>(_listener);
		}

		private void OnDisable()
		{
			MainStorage.SubscriberManager.Unsubcribe<BulkStatus>(_listener);
		}
		
		private class BulkActionListener : BasicContainerListener
		{
			private readonly ToolButtonController _parent;

			internal BulkActionListener(ToolButtonController parent)
			{
				_parent = parent;
			}

			public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
			{
				_parent.EnableTool(false);
			}

			public override void ObjectWasRemoved<TKey>(object sender, TKey key, System.Type type)
			{
				_parent.EnableTool(true);
			}
		}
	}
}
