/*
 * Extension methods that start, chain, inspect and clear pose animations on UI RectTransforms.
 * Each single-play path gets an AnimationInstance from the settings and seeds it with the
 * element's current local position, anchored offset and size. It then sets the delay and starts
 * the instance. The sequence path instead creates two new GameObjects, one with an
 * AnimationSequence and one with a bare AnimationInstance, and gives the settings array to the
 * sequence. The dispatch overloads repeat this over an array of elements, and ResetAnimations and
 * GetLocalTime look only at instances that are components of the element itself.
 */
namespace DalbeNix.Menus.Animations
{
    using System;
    using UnityEngine;

    public static class AnimationExtends
    {
        /// <summary>
        /// Adds the preset's instance to the element. The starting position and size are captured
        /// now, and the delay comes from the settings.
        /// </summary>
        public static AnimationInstance PlayAnimation(this RectTransform rt, AnimationSettings animationToPlay, Action onEnd = null)
        {
            // CreateInstance is passed null and the element, and the returned instance is filled
            // in below before it is played.
            var instance = animationToPlay.CreateInstance(null, rt);

            instance.onEnd = onEnd;
            // target and pos both start at the element's local position cast to Vector2, so z is
            // dropped.
            instance.target = (Vector2)rt.transform.localPosition;
            instance.pos = instance.target;
            // anchor holds the offset from localPosition to anchoredPosition; for example,
            // anchoredPosition (120, 40) and localPosition (100, 50) give anchor (20, -10).
            instance.anchor = rt.anchoredPosition - instance.target;
            instance.size = rt.sizeDelta;
            instance.Delay = animationToPlay.Delay;

            instance.Play(instance.Delay, instance.onEnd);

            return instance;
        }
        
        /// <summary>
        /// Same setup as the overload above, except that the delay argument replaces the settings'
        /// Delay.
        /// </summary>
        public static AnimationInstance PlayAnimation(this RectTransform rt, AnimationSettings animationToPlay, float delay, Action onEnd = null)
        {
            var instance = animationToPlay.CreateInstance(null, rt);

            instance.onEnd = onEnd;
            instance.target = (Vector2)rt.transform.localPosition;
            instance.pos = instance.target;
            instance.anchor = rt.anchoredPosition - instance.target;
            instance.size = rt.sizeDelta;
            instance.Delay = delay;

            instance.Play(instance.Delay, instance.onEnd);

            return instance;
        }
        
        public static AnimationSequence PlayAnimationSequence(this RectTransform rt, AnimationSettings[] animationsToPlay)
        {
            // Every call creates two new scene GameObjects named after the element, and the
            // starting instance lives on the second one rather than on rt.
            var sequenceGo = new GameObject("Sequence_" + rt.name);
            var sequence = sequenceGo.AddComponent<AnimationSequence>();
            
            GameObject animatorGo = new GameObject("Animation_" + rt.name);
            var instance = animatorGo.AddComponent<AnimationInstance>();
            
            instance.target = (Vector2) rt.transform.localPosition;
            instance.pos = instance.target;
            instance.anchor = rt.anchoredPosition - instance.target;
            instance.size = rt.sizeDelta;
            
            sequence.Target = rt;
            sequence.Animations = animationsToPlay;
            // Target, Animations and the captured pose are all set before the instance is added
            // and the sequence is played.
            sequence.AddInstance(instance);
            sequence.Play();

            return sequence;
        }
        
        public static AnimationInstance[] PlayAnimationDispatch(this RectTransform[] rts, AnimationSettings animationToPlay)
        {
            // The result array matches rts by index, and every element gets its own instance built
            // from the same settings.
            var animations = new AnimationInstance[rts.Length];
            
            for (int i = 0; i < rts.Length; i++)
            {
                animations[i] = rts[i].PlayAnimation(animationToPlay);
            }

            return animations;
        }
        
        public static AnimationInstance[] PlayAnimationDispatch(this RectTransform[] rts, AnimationSettings[] animationsToPlay)
        {
            var animations = new AnimationInstance[rts.Length];
            
            for (int i = 0; i < rts.Length; i++)
            {
                // currentAnimation is read immediately after Play, so each slot holds whatever
                // instance that sequence is running at that moment.
                animations[i] = rts[i].PlayAnimationSequence(animationsToPlay).currentAnimation;
            }

            return animations;
        }
    
        public static AnimationSequence Animate(this AnimationSettings[] animationsToPlay, RectTransform rt) =>
            rt.PlayAnimationSequence(animationsToPlay);

        /// <summary>
        /// Stops and removes every animation instance on the element; the element keeps its pose.
        /// </summary>
        public static void ResetAnimations(this RectTransform rt)
        {
            // GetComponents returns an array, so the loop is unaffected by the destroys, which
            // Unity carries out at the end of the frame; Destroy receives whatever Stop returns.
            foreach (var instance in rt.GetComponents<AnimationInstance>())
                UnityEngine.Object.Destroy(instance.Stop());
        }

        /// <summary>
        /// Progress (0-1) of the pose animation on the element, 0 when there is none.
        /// </summary>
        public static float GetLocalTime(this RectTransform rt) =>
            rt.TryGetComponent(out AnimationInstance instance) ? instance.LocalTime : 0f;

        /// <summary>
        /// Applies the matrix to the element's local pose (the matrix acts first).
        /// </summary>
        public static void ApplyMatrix(this RectTransform rt, Matrix4x4 matrix)
        {
            // The matrix is on the right, so its translation is scaled and rotated by the current
            // pose; with localPosition (10,0,0), localScale 2 and a matrix translating by (1,0,0),
            // the new position is (12,0,0).
            var m = Matrix4x4.TRS(rt.localPosition, rt.localRotation, rt.localScale) * matrix;
            rt.localPosition = m.GetColumn(3);
            rt.localRotation = m.rotation;
            // Matrix4x4.lossyScale is only an approximation when the combined matrix has shear.
            rt.localScale = m.lossyScale;
        }
    }
}
