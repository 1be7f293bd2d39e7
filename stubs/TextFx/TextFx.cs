// Stand-in for the TextFx library (namespace TextFx: TextFxUGUI, TextFxAnimationManager, LetterAnimation,
// LetterAction), headless: nothing is drawn, so an effect is only the data the code reads (begin delay,
// speed, the letter actions' delays and durations) and playing only clears Paused.
//
// Effect text read by TextFxAnimationManager.ImportData (the stand-in's own format): one directive a line,
// blank lines and text after '#' ignored, numbers in invariant culture.
//   begin_delay SECONDS      m_begin_delay (default 0)
//   speed FACTOR             m_animation_speed_factor (default 1)
//   animation                starts a LetterAnimation in m_master_animations
//   action DELAYS DURATIONS  adds an ANIM_SEQUENCE LetterAction to the current animation (one is started if
//                            none is): each of DELAYS and DURATIONS is one number (progression NONE) or
//                            numbers joined by ',' (progression EASED, one value per step; when both
//                            are lists they must be equally long)
//   break                    adds a BREAK LetterAction (the code's duration count stops there)
// Example:  begin_delay 0.1 / animation / action 0,0.05,0.1 0.5 / action 0 0.3 / break   (one a line)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TextFx
{
    public enum ACTION_TYPE
    {
        ANIM_SEQUENCE,
        BREAK
    }

    public enum PROGRESSION_TYPE
    {
        NONE,
        EASED
    }

    [Serializable]
    public class ActionFloatProgression
    {
        public float[] Values = { 0f };
        public PROGRESSION_TYPE Progression;
    }

    [Serializable]
    public class LetterAction
    {
        public ACTION_TYPE m_action_type;
        public ActionFloatProgression m_delay_progression = new ActionFloatProgression();
        public ActionFloatProgression m_duration_progression = new ActionFloatProgression();
    }

    [Serializable]
    public class LetterAnimation
    {
        public List<LetterAction> LetterActions = new List<LetterAction>();
    }

    [Serializable]
    public class TextFxAnimationManager
    {
        public List<LetterAnimation> m_master_animations = new List<LetterAnimation>();
        public float m_begin_delay;
        public float m_animation_speed_factor = 1f;
        public bool Paused;

        public int NumAnimations => m_master_animations.Count;

        public void RemoveAnimation(int index) => m_master_animations.RemoveAt(index);

        public void ResetAnimation() => Paused = false;

        public void PlayAnimation() => Paused = false;

        /// <summary>Nothing is drawn: the letters have no state to advance.</summary>
        public void UpdateAnimation(float timePassed) { }

        /// <summary>Replaces the animations with those of an effect text (format in this file's header).</summary>
        public void ImportData(string data)
        {
            m_master_animations.Clear();
            m_begin_delay = 0f;
            m_animation_speed_factor = 1f;
            LetterAnimation current = null;
            foreach (var line in (data ?? "").Split('\n'))
            {
                var parts = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                string Arg(int i) => i < parts.Length ? parts[i] : throw new FormatException($"TextFx effect: '{line.Trim()}' lacks a value");
                switch (parts[0])
                {
                    case "begin_delay":
                        m_begin_delay = Number(Arg(1));
                        break;
                    case "speed":
                        m_animation_speed_factor = Number(Arg(1));
                        break;
                    case "animation":
                        m_master_animations.Add(current = new LetterAnimation());
                        break;
                    case "action":
                    case "break":
                        if (current == null) m_master_animations.Add(current = new LetterAnimation());
                        var action = new LetterAction();
                        if (parts[0] == "break") action.m_action_type = ACTION_TYPE.BREAK;
                        else
                        {
                            action.m_delay_progression = Progression(Arg(1));
                            action.m_duration_progression = Progression(Arg(2));
                        }
                        current.LetterActions.Add(action);
                        break;
                    default:
                        throw new FormatException($"TextFx effect: unknown directive '{parts[0]}'");
                }
            }
        }

        private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private static ActionFloatProgression Progression(string s)
        {
            var values = s.Split(',').Select(Number).ToArray();
            return new ActionFloatProgression { Values = values, Progression = values.Length > 1 ? PROGRESSION_TYPE.EASED : PROGRESSION_TYPE.NONE };
        }
    }

    public class TextFxUGUI : Text
    {
        [SerializeField] private TextFxAnimationManager m_animation_manager = new TextFxAnimationManager();

        public TextFxAnimationManager AnimationManager => m_animation_manager;

        public void SetColour(Color colour) => color = colour;
    }
}
