// Stand-in for Unity's UnityEngine.UI.InputField, headless. Setting text fires onValueChanged when the text
// changes (single-line fields drop line breaks, characterLimit cuts); selecting the field (or
// ActivateInputField) focuses it and deselecting it (or DeactivateInputField) ends the edit with onEndEdit.
// The start's `set` activates, sets the text and deactivates, as a user's typing would.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        public LineType lineType;
        public Text textComponent;
        public Graphic placeholder;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        private int _anchor, _focus;

        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (lineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\t", "");
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                _anchor = Math.Min(_anchor, v.Length);
                _focus = Math.Min(_focus, v.Length);
                UpdateLabel();
                onValueChanged?.Invoke(v);
            }
        }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = Math.Max(0, value);
        }

        public bool isFocused { get; private set; }

        public int caretPosition
        {
            get => _focus;
            set => selectionAnchorPosition = selectionFocusPosition = value;
        }

        public int selectionAnchorPosition
        {
            get => _anchor;
            set => _anchor = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public int selectionFocusPosition
        {
            get => _focus;
            set => _focus = Mathf.Clamp(value, 0, m_Text.Length);
        }

        /// <summary>Focuses the field with all its text selected (active, interactable fields only).</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || isFocused) return;
            isFocused = true;
            _anchor = 0;
            _focus = m_Text.Length;
        }

        /// <summary>Ends the edit of a focused field: onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit?.Invoke(m_Text);
        }

        public void MoveTextEnd(bool shift)
        {
            _focus = m_Text.Length;
            if (!shift) _anchor = _focus;
        }

        public void ForceLabelUpdate() => UpdateLabel();

        private void UpdateLabel()
        {
            if (textComponent != null) textComponent.text = m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
