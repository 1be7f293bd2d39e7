// The TestAnimation scene (debug): one clip on the Animation and in the panel's list.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    public static class TestAnimationScene
    {
        /// <summary>
        /// The Animation's clip and the list's only entry are the same clip object.
        /// </summary>
        public static void Build()
        {
            var test = Add<TestAnimation>("TestAnimation");
            var clip = new AnimationClip("Intro", 2f);
            var anim = Add<Animation>("anim", test.transform);
            anim.clip = clip;
            // The template button carries a Text child.
            var template = Add<Button>("animTemplate", test.transform);
            Add<Text>("Text", template.transform);
            test.Set("anim", anim).Set("animationClips", new List<AnimationClip> { clip }).Set("animTemplate", template);
        }
    }
}
