/*
 * Shows a three-second countdown overlay (3, 2, 1, one second each) and then opens
 * RecordAudioPanel. MicrophonePanel starts this coroutine with its own StartCoroutine, so the
 * coroutine runs on that component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Audio.Record
{
    public class StartRecordAnimation : MonoBehaviour
    {
        public static StartRecordAnimation Instance;

        [SerializeField] private GameObject animationPanel;

        [SerializeField] private Text textField;

        private void Awake()
        {
            Instance = this;
        }

        public IEnumerator AnimateText()
        {
            textField.text = "3";
            animationPanel.SetActive(true);
            yield return new WaitForSeconds(1f);
            textField.text = "2";
            yield return new WaitForSeconds(1f);
            textField.text = "1";
            yield return new WaitForSeconds(1f);
            animationPanel.SetActive(false);
            RecordAudioPanel.Instance.ShowWindow();
        }
    }
}
