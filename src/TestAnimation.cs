/*
 * Animation tester that builds one button per serialized clip, labelled with the clip's name; the
 * button makes that clip current on the Animation component and plays it. GoToFrame shows the pose
 * at a given time instead of playing the clip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestAnimation : MonoBehaviour
{
    [SerializeField]
    Animation anim;
    [SerializeField]
    List<AnimationClip> animationClips;
    [SerializeField]
    Button animTemplate;
    [SerializeField]
    Transform parent;

    private void Start()
    {
        foreach (var clip in animationClips)
        {
            GameObject buttonObject = Instantiate(animTemplate, parent).GetComponent<Button>().gameObject;
            Button button = buttonObject.GetComponent<Button>();
            CreateListener(clip, button);
        }
    }

    void CreateListener(AnimationClip clip, Button btn)
    {
        btn.GetComponentInChildren<Text>().text = clip.name;
        btn.onClick.AddListener(() =>
        {
            PlaySelectedAnimatin(clip);
        });
    }

    public void PlaySelectedAnimatin(AnimationClip clip)
        {
        anim.clip = clip;
        anim.Play();
    }

    public void PlayTestAnimation()
    {
        Debug.Log(anim.clip.length);
        anim.Play();
    }

    /// <summary>
    /// Sets the current clip's state time, then Play, Sample and Stop apply that pose once and
    /// halt, which leaves the object frozen at the requested time in seconds.
    /// </summary>
    public void GoToFrame(float time)
    {
        Debug.Log("animation name: " + anim.clip.name + ", time: " + time);
        anim[anim.clip.name].time = time;
        anim.Play();
        anim.Sample();
        anim.Stop();
    }
}
