// Stand-in for Unity's UnityEngine.UI.Dropdown, headless. Setting value (clamped to the options) fires
// onValueChanged when it changes and shows the option in captionText. Show() (a click) builds the list:
// CreateDropdownList (a copy of the template, or an empty object) named "Dropdown List" under the
// template's parent (else the dropdown), with a ScrollRect (the list is its viewport and content when the
// template gives none); one "Item i: text" per option under the content (a Toggle, a DropdownItem and an
// "Item Label" Text; switching an item's toggle on picks that option); then CreateBlocker (a "Blocker"
// with a Button that hides the list). Hide() (OnCancel) destroys both.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler, ICancelHandler
    {
        protected internal class DropdownItem : MonoBehaviour
        {
            public Text text { get; internal set; }
            public Toggle toggle { get; internal set; }
            public RectTransform rectTransform => (RectTransform)transform;
        }

        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class OptionDataList
        {
            public List<OptionData> options = new List<OptionData>();
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public RectTransform template;
        public Text captionText;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();
        private GameObject _list, _blocker;

        public List<OptionData> options
        {
            get => m_Options.options;
            set
            {
                m_Options.options = value;
                RefreshShownValue();
            }
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged?.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text : "";
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions) => AddOptions(newOptions.Select(o => new OptionData(o)).ToList());

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        protected override void Awake()
        {
            base.Awake();
            if (template != null) template.gameObject.SetActive(false);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnCancel(BaseEventData eventData) => Hide();

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || _list != null) return;
            _list = CreateDropdownList(template != null ? template.gameObject : null);
            _list.name = "Dropdown List";
            _list.transform.SetParent(template != null ? template.parent : transform, false);
            _list.SetActive(true);
            var scroll = _list.GetComponent<ScrollRect>() ?? _list.AddComponent<ScrollRect>();
            if (scroll.viewport == null) scroll.viewport = (RectTransform)_list.transform;
            if (scroll.content == null) scroll.content = scroll.viewport;
            for (int i = 0; i < options.Count; i++)
            {
                var go = new GameObject($"Item {i}: {options[i].text}");
                go.transform.SetParent(scroll.content, false);
                var label = new GameObject("Item Label");
                label.transform.SetParent(go.transform, false);
                var item = go.AddComponent<DropdownItem>();
                item.text = label.AddComponent<Text>();
                item.text.text = options[i].text;
                item.toggle = go.AddComponent<Toggle>();
                item.toggle.SetIsOnWithoutNotify(i == m_Value);
                int index = i;
                item.toggle.onValueChanged.AddListener(on => OnSelectItem(item.toggle, index));
            }
            Canvas rootCanvas = null;
            for (var t = transform; t != null; t = t.parent) rootCanvas = t.GetComponent<Canvas>() ?? rootCanvas;
            _blocker = CreateBlocker(rootCanvas);
        }

        private void OnSelectItem(Toggle toggle, int index)
        {
            if (!toggle.isOn) toggle.isOn = true;
            value = index;
            Hide();
        }

        public void Hide()
        {
            if (_list != null) DestroyDropdownList(_list);
            if (_blocker != null) Destroy(_blocker);
            _list = _blocker = null;
        }

        protected virtual GameObject CreateDropdownList(GameObject template) =>
            template != null ? Instantiate(template) : new GameObject("Dropdown List");

        protected virtual void DestroyDropdownList(GameObject dropdownList) => Destroy(dropdownList);

        /// <summary>A full-screen catcher under the root canvas (else the dropdown's root): its click hides the list.</summary>
        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            var blocker = new GameObject("Blocker");
            blocker.transform.SetParent(rootCanvas != null ? rootCanvas.transform : transform.root, false);
            blocker.AddComponent<Button>().onClick.AddListener(Hide);
            return blocker;
        }
    }
}
