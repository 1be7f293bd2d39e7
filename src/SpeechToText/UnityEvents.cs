/*
 * Serializable UnityEvent types for speech-to-text: a recognition event on success and a message
 * string on failure.
 */
using System;
using IBM.Watson.DeveloperCloud.Services.SpeechToText.v1;
using UnityEngine.Events;

namespace TelneMex.SpeechToText {
	[Serializable]
    public class SpeechTextReady : UnityEvent<SpeechRecognitionEvent> {
    }

	[Serializable]
    public class SpeechTextFail : UnityEvent<string> {
    }
}
