/*
 * Drives a text slide element by keeping a TextElementData model in step with a TextFx text
 * component and an editable input field. It fits the element's RectTransform to the text and parks
 * any TextFx animation on a chosen frame. Setting Data or calling a Change method writes the model
 * first and then the visible components. Where the font changes, it also recomputes the
 * widest-glyph width used as a minimum width and refits the size, then calls Stop. EffectJson
 * imports animation data and stores its duration, which Stop seeks to. A double-click enters edit
 * mode, which suspends dragging and the base per-frame update until focus is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TelneMex.EditingFrame;
using TelneMex.Presentations;
using TelneMex.SlideElements.Datas;
using TelneMex.UI.Layers;
using TelneMex.Utils.Text;
using JetBrains.Annotations;
using Svelto.Tasks;
using Svelto.Tasks.Unity;
using TextFx;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelneMex.SlideElements
{
	public sealed class TextElementController : BaseSlideElementController, IDoubleClickHandler
	{
		/// <summary>
		/// Fraction of the font size added below the measured text height; with FontSize 40 the
		/// element gets 10 extra units.
		/// </summary>
		private const float _MULTIPLIER_OF_PLACE_AT_END_OF_TEXT = 0.25f;

		/// <summary>
		/// Called by OnEndEditTextEvent with the element's unique identifier and the final text,
		/// without a null check, so it must be assigned before editing ends.
		/// </summary>
		public UnityAction<string, string> OnEndEditTextCallback;

		[SerializeField]
		[FormerlySerializedAs("inputField")]
		private InputField _inputField;

		[SerializeField]
		[FormerlySerializedAs("textField")]
		private TextFxUGUI _textField;

		[SerializeField]
		private RectTransform _scaleHandler;

		private TextElementData _data;

		/// <summary>
		/// Width of the widest glyph for the model's font, size and style. UpdateSize uses it as
		/// the minimum element width, so every change to any of the three recomputes it.
		/// </summary>
		private int _maxCharacterWidth;

		public override BaseSlideElement Data
		{
			// Creates a default TextElementData on first read and computes its glyph width, but
			// pushes none of its font, colour or text to the visible components.
			get
			{
				if (_data != null)
				{
					return _data;
				}

				_data = new TextElementData();

				_maxCharacterWidth = TextUtils.GetMaxCharacterWidth(_data.FontName, _data.FontSize, _data.Style);

				return _data;
			}
			// Accepts only TextElementData. It pushes font, scaled size, colour, style, alignment,
			// text and input limits to the components, seeks the animation, then asks the parent
			// slide for a new thumbnail.
			set
			{
				if (!(value is TextElementData))
				{
					throw new ArgumentException("The specified object has an invalid type. Please specify an object derived from 'TextElementData'.", "value");
				}

				_data = (TextElementData)value;

				_textField.font = FontManager.Singleton.GetFont(_data.FontName);
				// The rendered size is the model size times the global font scale, rounded.
				// FontSize 30 at scale 1.5 gives 45, while the model keeps 30.
				_textField.fontSize = Mathf.RoundToInt(_data.FontSize * Configuration.FontScale.Value);
				_textField.SetColour(_data.FontColor);
				_textField.fontStyle = _data.Style;
				_textField.alignment = _data.Alignment;

				_maxCharacterWidth = TextUtils.GetMaxCharacterWidth(_data.FontName, _data.FontSize, _data.Style);


				_inputField.text = _data.Text;
				_inputField.ForceLabelUpdate();

				_inputField.characterLimit = _data.CharacterLimit;
				_inputField.lineType = _data.MultiLine;

				Stop();
				ParentSlideController.RequestThumbnailRender();
			}
		}

		public TextFxUGUI TextField
		{
			get { return _textField; }
		}

		public bool IsEditTextMode { get; private set; }

		/// <summary>
		/// Setting clears every loaded animation and imports the new data when it is non-empty. It
		/// then stores the playback duration, and the speed factor read here becomes the baseline
		/// for ChangeAnimationSpeed.
		/// </summary>
		public string EffectJson
		{
			get { return _data.TextFx; }
			set
			{
				_data.TextFx = value;

				TextFxAnimationManager animationManager = _textField.AnimationManager;
				// Always removes index 0, because each removal shifts the remaining animations
				// down.
				while (animationManager.NumAnimations > 0)
				{
					animationManager.RemoveAnimation(0);
				}

				bool prefabExists = !string.IsNullOrEmpty(value);
				if (prefabExists)
				{
					animationManager.ImportData(value);
				}

				// The authored duration is divided by the speed factor; 3 seconds at factor 1.5
				// gives 2 seconds.
				TextAnimationDuration = !prefabExists
					? 0.0f
					: GetTextAnimationDuration() / animationManager.m_animation_speed_factor;

				_defaultSpeedFactor = animationManager.m_animation_speed_factor;

				Stop();
			}
		}

		/// <summary>
		/// Seconds that Stop seeks to; zero when no effect is loaded.
		/// </summary>
		public float TextAnimationDuration { get; private set; }

		/// <summary>
		/// While enabled, follows the global font scale. The rendered font grows by the scale,
		/// while _scaleHandler shrinks by its inverse and its anchors widen around the pivot by the
		/// same amount.
		/// </summary>
		private void OnEnable()
		{
			Configuration.FontScale
				.TakeUntilDisable(this)
				.Subscribe(fontScale =>
			{
				if (_data != null)
				{
					_textField.fontSize = Mathf.RoundToInt(_data.FontSize * fontScale);
				}

				_scaleHandler.localScale = Vector3.one / fontScale;

				// With fontScale 2 and pivot (0.5, 0.5), scaleDelta is 1 and the anchors become
				// (-0.5, -0.5) to (1.5, 1.5). That rect is twice the parent, and the local scale
				// of 0.5 brings its drawn size back to the parent's.
				var scaleDelta = fontScale - 1.0f;
				_scaleHandler.anchorMin = new Vector2(-_scaleHandler.pivot.x * scaleDelta, -_scaleHandler.pivot.y * scaleDelta);
				_scaleHandler.anchorMax = new Vector2((1.0f - _scaleHandler.pivot.x) * scaleDelta + 1.0f, (1.0f - _scaleHandler.pivot.y) * scaleDelta + 1.0f);
			});

			Stop();
		}

		/// <summary>
		/// Only the first double-click focuses the input field and schedules the caret move. Every
		/// double-click turns the transform frame controls off, and they stay off while editing.
		/// </summary>
		public void OnDoubleClick(PointerEventData eventData)
		{
			if (!IsEditTextMode)
			{
				_inputField.ActivateInputField();
				_inputField.Select();
				StartCoroutine(MoveTextEndAfterFrame());
			}
			IsEditTextMode = true;
			TransformFrameController.Instance.Controls.IsActive = false;
		}

		/// <summary>
		/// Defers the caret move to the end of the frame in which the field was activated.
		/// </summary>
		private IEnumerator MoveTextEndAfterFrame()
		{
			yield return new WaitForEndOfFrame();
			_inputField.MoveTextEnd(false);
		}

		[UsedImplicitly]
		public void OnTextValueChanged(string text)
		{
			UpdateSize();
			Stop();
		}

		/// <summary>
		/// While editing text the base per-frame update is skipped entirely.
		/// </summary>
		protected override void Update()
		{
			if (IsEditTextMode)
			{
				return;
			}

			base.Update();
		}

		/// <summary>
		/// Keeps the width from TransformData and sets the height to the text's preferred height at
		/// that width plus the end-of-text margin. Does nothing in kinetic mode or for empty text.
		/// </summary>
		internal void UpdateSize()
		{
			var text = _inputField.text;
			if (Presentation.Current.IsKineticModeEnabled || text.Length == 0)
			{
				return;
			}

			var rt = GetComponent<RectTransform>();

			var textWidth = TransformData.Width;
			float textHeight = TransformData.Height;

			if (!Presentation.Current.IsKineticModeEnabled)
			{
				// A width below either the glyph width or MIN_EDGE_SIZE is raised to the larger of
				// the two.
				if (textWidth < _maxCharacterWidth || textWidth < TransformFrameController.MIN_EDGE_SIZE)
				{
					textWidth = Mathf.Max(_maxCharacterWidth, TransformFrameController.MIN_EDGE_SIZE);
				}
			}

			var tgSettings = _textField.GetGenerationSettings(new Vector2(textWidth, textHeight));
			// Preferred height of the text wrapped at textWidth, plus a quarter of the font size;
			// the result is then kept at MIN_EDGE_SIZE or more.
			float newTextHeight = TextUtils.GetGenerator().GetPreferredHeight(text, tgSettings) + _data.FontSize * _MULTIPLIER_OF_PLACE_AT_END_OF_TEXT;
			newTextHeight = Mathf.Max(newTextHeight, TransformFrameController.MIN_EDGE_SIZE);


			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textWidth);
			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newTextHeight);

			// Height changes of one unit or less leave the position alone and skip the transform
			// frame sync.
			if (Mathf.Abs(newTextHeight - textHeight) <= 1.0f)
			{
				return;
			}

			// Shifts the position by half the height change along the element's rotated up
			// direction. Growth of 20 at 90° gives changedOffset 10, so x moves by -10 and y by 0.
			Vector2 position = rt.localPosition;
			float changedOffset = (newTextHeight - textHeight) * 0.5f;
			float angle = (rt.localRotation.eulerAngles.z) * Mathf.Deg2Rad;

			float rotatedOffsetX = -changedOffset * Mathf.Sin(angle);
			float rotatedOffsetY = changedOffset * Mathf.Cos(angle);

			position.x += rotatedOffsetX;
			position.y += rotatedOffsetY;

			rt.localPosition = position;

			// During editing the controls are switched on just for the frame sync and then off
			// again, as edit mode expects them.
			if (IsEditTextMode)
			{
				TransformFrameController.Instance.Controls.IsActive = true;
				SyncTransformationFrame();
				TransformFrameController.Instance.Controls.IsActive = false;
			}
			else
			{
				SyncTransformationFrame();
			}
		}

		/// <summary>
		/// Sets a fixed height of twice the height of glyph 'A' at the model font size, in both
		/// TransformData and the RectTransform; the text itself is not measured.
		/// </summary>
		public void UpdateHeightForKinetic()
		{
			var rt = GetComponent<RectTransform>();
			var h = TextUtils.GetGlyphSize(_textField.font, 'A', _data.FontSize, _data.Style).Height * 2;
			TransformData.Height = h;
			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
		}

		/// <summary>
		/// Restarts the effect from its beginning; does nothing when no animation is loaded.
		/// </summary>
		public void Play()
		{
			if (_textField.AnimationManager.NumAnimations == 0)
			{
				return;
			}
			_textField.AnimationManager.ResetAnimation();
			_textField.AnimationManager.PlayAnimation();
		}

		/// <summary>
		/// Rather than resetting to the start, seeks to TextAnimationDuration and pauses, so the
		/// element shows the effect's final state.
		/// </summary>
		public void Stop()
		{
			SetAnimationOn(TextAnimationDuration);
		}

		[UsedImplicitly]
		public void OnEndEditTextEvent(string text)
		{
			OnEndEditTextCallback(Data.UniqueIdentifier, text);
		}

		/// <summary>
		/// Writes both model and input field, then asks the layers panel to refresh its element
		/// ordering.
		/// </summary>
		public void ChangeText(string text)
		{
			_data.Text = text;
			_inputField.text = text;

			LayersControler.Instance.UpdateElementOrderAccordition();
			Stop();
		}

		public void ChangeFont([NotNull] string fontName)
		{
			// An unchanged name returns early, so no remeasure or refit happens.
			if (string.Equals(_data.FontName, fontName))
			{
				return;
			}

			_data.FontName = fontName;

			_textField.font = FontManager.Singleton.GetFont(_data.FontName);
			_maxCharacterWidth = TextUtils.GetMaxCharacterWidth(_data.FontName, _data.FontSize, _data.Style);
			UpdateSize();
			Stop();
		}

		public void ChangeFontSize(int fontSize)
		{
			if (_data.FontSize == fontSize)
			{
				return;
			}

			_data.FontSize = fontSize;

			_textField.fontSize = Mathf.RoundToInt(_data.FontSize * Configuration.FontScale.Value);
			_maxCharacterWidth = TextUtils.GetMaxCharacterWidth(_data.FontName, _data.FontSize, _data.Style);
			UpdateSize();
			Stop();
		}

		public void ChangeFontColor(Color fontColor)
		{
			// Compares against the component's current colour, not the model's.
			if (_textField.color.Equals(fontColor))
			{
				return;
			}

			_data.FontColor = fontColor;

			_textField.SetColour(fontColor);
			Stop();

			// Seeks a second time one frame later on the Svelto coroutine scheduler, in addition
			// to the immediate Stop.
			DoAfterFrames(Stop).ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
		}

		/// <summary>
		/// Unlike the other setters there is no early return, so the glyph width and size are
		/// always recomputed.
		/// </summary>
		public void ChangeFontStyle(FontStyle fontStyle)
		{
			_data.Style = fontStyle;

			_textField.fontStyle = fontStyle;
			_maxCharacterWidth = TextUtils.GetMaxCharacterWidth(_data.FontName, _data.FontSize, _data.Style);
			UpdateSize();
			Stop();
		}

		public void ChangeTextAlignment(TextAnchor alignment)
		{
			_data.Alignment = alignment;

			_textField.alignment = alignment;
			Stop();
		}

		/// <summary>
		/// Strips the old marker type's prefixes, then prefixes every line with the new type. Stop
		/// is not called here.
		/// </summary>
		public void ChangeListMarker(ListMarkerType listType)
		{
			RemoveMarkersFromText();
			_data.MarkerType = listType;
			AddMarkersToText();
			UpdateSize();
		}

		/// <summary>
		/// Strips prefixes line by line and stops at the first line without the expected one, so
		/// later lines keep theirs. For Number, line i must start with i+1 and ". ". "1. a / 2. b /
		/// c" becomes "a / b / c", but "1. a / x / 3. c" becomes "a / x / 3. c".
		/// </summary>
		private void RemoveMarkersFromText()
		{
			switch (_data.MarkerType)
			{
				case ListMarkerType.Number:
					{
						var texts = _data.Text.Split(new[] { "\n" }, StringSplitOptions.None);
						for (int i = 0; i < texts.Length; i++)
						{
							var prefix = (i + 1) + ". ";
							if (texts[i].StartsWith(prefix))
							{
								texts[i] = texts[i].Remove(0, prefix.Length);
							}
							else
							{
								break;
							}
						}
						_data.Text = string.Join("\n", texts);
						_inputField.text = _data.Text;
						break;
					}
				case ListMarkerType.Point:
					{
						var texts = _data.Text.Split(new[] { "\n" }, StringSplitOptions.None);
						for (int i = 0; i < texts.Length; i++)
						{
							var prefix = "•" + " ";
							if (texts[i].StartsWith(prefix))
							{
								texts[i] = texts[i].Remove(0, prefix.Length);
							}
							else
							{
								break;
							}
						}
						_data.Text = string.Join("\n", texts);
						_inputField.text = _data.Text;
						break;
					}
				case ListMarkerType.None:
					break;
				default:
					// Marker types other than the three handled throw.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Prefixes every line unconditionally, empty ones included. Because text is split on "\n",
		/// a trailing newline yields an extra marked empty line.
		/// </summary>
		private void AddMarkersToText()
		{
			switch (_data.MarkerType)
			{
				case ListMarkerType.Number:
					{
						var texts = _data.Text.Split(new[] { "\n" }, StringSplitOptions.None);
						for (int i = 0; i < texts.Length; i++)
						{
							var prefix = (i + 1) + ". ";
							texts[i] = prefix + texts[i];
						}
						_data.Text = string.Join("\n", texts);
						_inputField.text = _data.Text;
						break;
					}
				case ListMarkerType.Point:
					{
						var texts = _data.Text.Split(new[] { "\n" }, StringSplitOptions.None);
						for (int i = 0; i < texts.Length; i++)
						{
							var prefix = "•" + " ";
							texts[i] = prefix + texts[i];
						}
						_data.Text = string.Join("\n", texts);
						_inputField.text = _data.Text;
						break;
					}
				case ListMarkerType.None:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// While editing text, all three drag events are ignored, so the element is not moved.
		/// </summary>
		public override void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsEditTextMode)
			{
				base.OnBeginDrag(eventData);
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (!IsEditTextMode)
			{
				base.OnDrag(eventData);
			}
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (!IsEditTextMode)
			{
				base.OnEndDrag(eventData);
			}
		}

		/// <summary>
		/// Losing focus ends edit mode, which re-enables dragging and the per-frame update.
		/// </summary>
		public override void OnLostFocus()
		{
			base.OnLostFocus();
			IsEditTextMode = false;
		}

		public override void ApplyData(TransformData data)
		{
			base.ApplyData(data);
			Stop();
		}

		/// <summary>
		/// Plays, advances to the given second and pauses, leaving that frame on screen. Skipped
		/// when the object is inactive in the hierarchy or has no animations.
		/// </summary>
		public void SetAnimationOn(float second)
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			if (_textField.AnimationManager.NumAnimations <= 0)
				return;

			_textField.AnimationManager.PlayAnimation();
			//set to second
			_textField.AnimationManager.UpdateAnimation(second);
			_textField.AnimationManager.Paused = true;
		}

		/// <summary>
		/// Waits frameCount end-of-frame ticks, then runs the action; a count of zero or less runs
		/// it on the first step.
		/// </summary>
		private static IEnumerator DoAfterFrames(Action doAction, int frameCount = 1)
		{
			while (frameCount > 0)
			{
				yield return new WaitForEndOfFrame();
				frameCount--;
			}

			doAction();
		}

		/// <summary>
		/// Longest delay plus duration over the progression values; a NONE progression uses its
		/// first value at every index. Delays 0, 0.1 and 0.2 with a constant duration of 1 give
		/// 1.2.
		/// </summary>
		private static float GetLetterActionDuration([NotNull] LetterAction letterAction)
		{
			var delayProgression = letterAction.m_delay_progression;
			var durationProgression = letterAction.m_duration_progression;

			var count = Mathf.Max(delayProgression.Values.Length, durationProgression.Values.Length);
			var durations = new float[count];
			for (int i = 0; i < count; i++)
			{
				var delayValue = delayProgression.Progression != PROGRESSION_TYPE.NONE ? delayProgression.Values[i] : delayProgression.Values[0];
				var durationValue = durationProgression.Progression != PROGRESSION_TYPE.NONE ? durationProgression.Values[i] : durationProgression.Values[0];
				durations[i] = delayValue + durationValue;
			}
			return durations.Max();
		}

		/// <summary>
		/// Sums action durations in order, stopping at the first BREAK action so none after it
		/// count.
		/// </summary>
		private static float GetLetterAnimationDuration([NotNull] LetterAnimation letterAnimation)
		{
			var totalAnimationDuration = 0.0f;
			foreach (var letterAction in letterAnimation.LetterActions)
			{
				if (letterAction.m_action_type == ACTION_TYPE.BREAK)
				{
					break;
				}
				totalAnimationDuration += GetLetterActionDuration(letterAction);
			}
			return totalAnimationDuration;
		}

		/// <summary>
		/// Begin delay plus the longest master animation. Returns zero for empty text or when no
		/// animations are loaded.
		/// </summary>
		private float GetTextAnimationDuration()
		{
			if (string.IsNullOrEmpty(_textField.text))
			{
				return 0.0f;
			}

			var animationManager = _textField.AnimationManager;
			var lettersAnimations = animationManager.m_master_animations;
			if (lettersAnimations.Count == 0)
			{
				return 0.0f;
			}

			var durations = new float[lettersAnimations.Count];
			for (int i = 0; i < durations.Length; i++)
			{
				durations[i] = GetLetterAnimationDuration(lettersAnimations[i]);
			}

			return animationManager.m_begin_delay + durations.Max();
		}

		/// <summary>
		/// Speed factor read at the last EffectJson import; ChangeAnimationSpeed scales relative to
		/// it.
		/// </summary>
		private float _defaultSpeedFactor;

		/// <summary>
		/// Divides the baseline by the requested speed, so speedFactor 2 on a baseline of 1.5 sets
		/// 0.75. TextAnimationDuration is not recomputed.
		/// </summary>
		public void ChangeAnimationSpeed(float speedFactor)
		{
			_textField.AnimationManager.m_animation_speed_factor = _defaultSpeedFactor / speedFactor;
		}
	}
}
