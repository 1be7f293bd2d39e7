/*
 * Loads the Preload scene once the first frame has finished rendering, by starting a coroutine in
 * Start that waits for the end of that frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelneMex
{
    public class DefaultFontLoader : MonoBehaviour
    {
        private void Start()
        {
            StartCoroutine(DoAfterFirstFrame());
        }

        private static IEnumerator DoAfterFirstFrame()
        {
            yield return new WaitForEndOfFrame();
            SceneManager.LoadScene("Preload");
        }
    }
}
