namespace DalbeNix.Menus.Animations
{
    using System;
    using UnityEngine;

    public static class AnimationExtends
    {
        /// <summary>
        /// Creates a new GameObject for each call to host the animation. The starting position and
        /// size are captured now, and the delay comes from the settings.
        /// </summary>
        public static AnimationInstance PlayAnimation(this RectTransform rt, AnimationSettings animationToPlay, Action onEnd = null)
        {
            GameObject animatorGo = new GameObject("Animation_" + rt.name);
            var instance = animatorGo.AddComponent<AnimationInstance>();

            instance.onEnd = onEnd;
            instance.Target = rt;
            instance.target = (Vector2)rt.transform.localPosition;
            instance.pos = instance.target;
            // Offset from local position to anchored position. For example, local (100, 50) and
            // anchored (120, 40) give (20, -10).
            instance.anchor = (Vector2)rt.anchoredPosition - instance.target;
            instance.size = rt.sizeDelta;
            instance.animationSettings = animationToPlay;
            instance.Delay = animationToPlay.Delay;

            instance.Play();

            return instance;
        }
        
        /// <summary>
        /// Same as above, but the given delay replaces the one in the settings.
        /// </summary>
        public static AnimationInstance PlayAnimation(this RectTransform rt, AnimationSettings animationToPlay, float delay, Action onEnd = null)
        {
            GameObject animatorGo = new GameObject("Animation_" + rt.name);
            var instance = animatorGo.AddComponent<AnimationInstance>();

            instance.onEnd = onEnd;
            instance.Target = rt;
            instance.target = (Vector2)rt.transform.localPosition;
            instance.pos = instance.target;
            instance.anchor = (Vector2)rt.anchoredPosition - instance.target;
            instance.size = rt.sizeDelta;
            instance.animationSettings = animationToPlay;
            instance.Delay = delay;

            instance.Play();

            return instance;
        }
        
        public static AnimationSequence PlayAnimationSequence(this RectTransform rt, AnimationSettings[] animationsToPlay)
        {
            var sequenceGo = new GameObject("Sequence_" + rt.name);
            var sequence = sequenceGo.AddComponent<AnimationSequence>();
            
            // This instance only gets the starting pose. The target and the settings go to the
            // sequence instead.
            GameObject animatorGo = new GameObject("Animation_" + rt.name);
            var instance = animatorGo.AddComponent<AnimationInstance>();
            
            instance.target = (Vector2) rt.transform.localPosition;
            instance.pos = instance.target;
            instance.anchor = (Vector2) rt.anchoredPosition - instance.target;
            instance.size = rt.sizeDelta;
            
            sequence.Target = rt;
            sequence.Animations = animationsToPlay;
            sequence.AddInstance(instance);
            sequence.Play();

            return sequence;
        }
        
        public static AnimationInstance[] PlayAnimationDispatch(this RectTransform[] rts, AnimationSettings animationToPlay)
        {
            var animations = new AnimationInstance[rts.Length];
            
            for (int i = 0; i < rts.Length; i++)
            {
                animations[i] = rts[i].PlayAnimation(animationToPlay);;
            }

            return animations;
        }
        
        /// <summary>
        /// Every sequence shares the same settings array. Each entry is that sequence's
        /// currentAnimation, read right after Play.
        /// </summary>
        public static AnimationInstance[] PlayAnimationDispatch(this RectTransform[] rts, AnimationSettings[] animationsToPlay)
        {
            var animations = new AnimationInstance[rts.Length];
            
            for (int i = 0; i < rts.Length; i++)
            {
                animations[i] = rts[i].PlayAnimationSequence(animationsToPlay).currentAnimation;
            }

            return animations;
        }
    }
}
