using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Animates and uses canvasGroup with the animation service
    /// </summary>
    public class AnimationService : MonoBehaviour
    {
        private const float VISIBLE = 1f;

        private const float INVISIBLE = 0f;

        [Serializable]
        private class CanvasGroupInfo
        {
            public CanvasGroup CanvasGroup;
            public Coroutine Coroutine;
        }

        /// <summary>
        /// Singleton Instance of the animation service.
        /// </summary>
        private static AnimationService _instance;
        /// <summary>
        /// Singleton Instance of the animation service.
        /// </summary>
        public static AnimationService Instance => _instance ? _instance : Create();

        private const string INSTANCE_NAME = "[Animation Service]";

        /// <summary>
        /// Checks if we already have an instance
        /// </summary>
        private static bool _exists => _instance != null;

        /// <summary>
        /// Starts a unity Coroutine on the animation service, which lets you run an Enumerator independant of the object you are calling it from. Useful when the calling object gets disabled/destroyed.
        /// </summary>
        /// <param name="routine">Enumerator you want to run.</param>
        /// <returns>A regular Coroutine you can use to stop the coroutine yourself</returns>
        public static Coroutine Play(IEnumerator routine)
        {
             
            // Runs on the service object, so stopping or disabling the caller does not end the
            // routine.
            return Instance.StartCoroutine(routine);
        }


        /// <summary>
        /// Stops a Coroutine you've tied to the AnimationServiceManager Gameobject.
        /// </summary>
        /// <param name="coroutine">Coroutine you want to stop.</param>
        public static void Stop(Coroutine coroutine)
        {
            // Only stops coroutines started on this service; a coroutine started elsewhere is not
            // affected.
            Instance.StopCoroutine(coroutine);
        }

        /// <summary>
        /// You can tie an action to an animation, executing it when the animation ends. Useful when you need the calling object to be Inactive.
        /// </summary>
        /// <param name="action">Action you want to run.</param>
        /// <param name="delay">Seconds to wait before running the action.</param>
        public static Coroutine ActionIn(Action action, float delay)
        {
            return Instance.StartCoroutine(DelayingAction(action, delay));
        }
        /// <summary>
        /// Runs the action after the delay in scaled time, on the service object, so it survives
        /// the caller being disabled.
        /// </summary>
        private static IEnumerator DelayingAction(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            
            action();
        }

        /// <summary>
        /// Static, so the map outlives the service object; keys stay until Stop(rt) or
        /// StopAllAnimations removes them.
        /// </summary>
        private static Dictionary<RectTransform, AnimationInstance> _animationInstances = new Dictionary<RectTransform, AnimationInstance>();

        /// <summary>
        /// Plays a single animation in the specified object.
        /// </summary>
        /// <param name="rt">RectTransform that we will push the animation to.</param>
        /// <param name="animationToPlay">Animation settings you wanna play on the rect transform. We recommend creating a regular static List on your Menu class, instantiating a copy of these and storing them for use.</param>
        /// <param name="onEnd">An optional Action you can use when an animation ends, for example to deactivate the panel you're animating.</param>
        /// <returns>An instance of the animation, which you use to update the settings at real time. You can also use it with AnimationService.Stop() when you stop an animation.</returns>
        public static AnimationInstance Play(RectTransform rt, AnimationSettings animationToPlay, Action onEnd = null)
        {
            return Play(rt, animationToPlay, 0, onEnd);
        }
        /// <summary>
        /// Plays a single animation in the specified object.
        /// </summary>
        /// <param name="rt">RectTransform that we will push the animation to.</param>
        /// <param name="animationToPlay">Animation settings you wanna play on the rect transform. We recommend creating a regular static List on your Menu class, instantiating a copy of these and storing them for use.</param>
        /// <param name="delay">How long to wait before playing the animation.</param>
        /// <param name="onEnd">An optional Action you can use when an animation ends, for example to deactivate the panel you're animating.</param>
        /// <returns>An instance of the animation, which you use to update the settings at real time. You can also use it with AnimationService.Stop() when you stop an animation.</returns>
        public static AnimationInstance Play(RectTransform rt, AnimationSettings animationToPlay, float delay, Action onEnd = null)
        {
            if (rt == null) return null;
            // Coroutines cannot run animations on inactive objects, so inactive panels are ignored
            // and no onEnd is ever called.
            if (!rt.gameObject.activeInHierarchy) return null;

            // A null setting falls back to the shared default animation instead of failing.
            if (animationToPlay == null) animationToPlay = AnimationSettings.defaultAnimation;
            AnimationInstance instance = null;
            Instance.StartCoroutine(PlayCoroutine());

            // Without a delay the coroutine has created the instance by now; with one, it is made
            // only once the delay has passed, so null is returned.
            return instance;

            IEnumerator PlayCoroutine()
            {
                if (delay > 0)
                    yield return new WaitForSeconds(delay);
                
                // The delay may outlast the object; a destroyed RectTransform compares equal to
                // null here, so nothing is started.
                if (rt == null)
                {
                    yield break;
                }

                // A new play on the same RectTransform stops the one already running before
                // replacing its entry.
                if (_animationInstances.ContainsKey(rt))
                {
                    Stop(_animationInstances[rt]);
                }
                _animationInstances[rt] = instance = animationToPlay.Animate(rt);
                int counter = 0;
                
                // Waits while this RectTransform's entry is still this play's unfinished instance;
                // Stop(rt) removing the key or a newer Play replacing it also ends this wait.
                while(_animationInstances.ContainsKey(rt) && _animationInstances[rt] == instance && instance != null && !instance.Finished)
                {
                    counter++;
                    // Caps the wait at 3000 frames, so onEnd still runs for an animation that
                    // never reports Finished; at 60 frames per second that is about 50 seconds.
                    if (counter >= 3000)
                    {
                        break;
                    }
                    yield return null;
                }
                
                // This play's entry is set to null rather than removed (a newer play's entry is
                // left), so the key stays and IsAnimated keeps reporting false until Stop(rt)
                // clears it.
                if (rt && _animationInstances.ContainsKey(rt))
                {
                    if (_animationInstances[rt] == instance)
                    {
                        _animationInstances[rt] = null;
                    }
                }
                // onEnd runs however the wait ended: finished, stopped, replaced or capped. It
                // does not run if rt was destroyed during the delay.
                onEnd?.Invoke();
            }
        }
        /// <summary>
        /// Plays multiple animations in sequence.
        /// </summary>
        /// <param name="rt">RectTransform that we will push the animation to.</param>
        /// <param name="animationsToPlay">Animation settings you wanna play on the rect transform in order. We recommend creating a regular static List on your Menu class, instantiating a copy of these and storing them for use.</param>
        /// <returns>A sequence instance, which you will normaly use to know which animation is the one currently playing. You can also use it with AnimationService.Stop() when you stop the sequence.</returns>
        public static AnimationSequence Play(RectTransform rt, params AnimationSettings[] animationsToPlay)
        {
            return animationsToPlay.Animate(rt);
        }

        /// <summary>
        /// Stops the Animation that is currently attached to a RectTransform, be it the only one, or one from a sequence.
        /// </summary>
        /// <param name="rt">RectTransform that we will stop the animation from.</param>
        public static void Stop(RectTransform rt)
        {
            if (_animationInstances.ContainsKey(rt) == false)
            {
                return;
            }
            if (_animationInstances[rt] == null)
            {
                _animationInstances.Remove(rt);
                return;
            }
            // Stopping the instance may remove the key itself, so the key is checked again before
            // removal.
            _animationInstances[rt].Stop();

            if (_animationInstances.ContainsKey(rt))
            {
                _animationInstances.Remove(rt);
            }
        }

        /// <summary>
        /// Stops a specific AnimationInstance.
        /// </summary>
        /// <param name="instance">Instance you want to stop.</param>
        public static void Stop(AnimationInstance instance)
        {
            if (instance != null)
            {
                instance.Stop();
            }
        }
        
        /// <summary>
        /// Stops All Animations Playing.
        /// </summary>
        public static void StopAllAnimations()
        {
            // Keys are copied first because Stop(rt) removes entries, and removing while
            // enumerating the dictionary would throw.
            RectTransform[] rectTransforms = new RectTransform[_animationInstances.Keys.Count];
            _animationInstances.Keys.CopyTo(rectTransforms, 0);
            foreach (var rt in rectTransforms)
            {
                Stop(rt);
            }
        }

        /// <summary>
        /// Checks if the provided RectTransform is animated by the AnimationInstance/Sequence.
        /// </summary>
        /// <param name="rt">RectTransform you want to check.</param>
        /// <returns>bool with true if the RectTransform is animating or false if not.</returns>
        public static bool IsAnimated(RectTransform rt)
        {
            // A present key with a null value means the animation already ended; only a non-null,
            // active and enabled instance counts as animating.
            return _animationInstances.ContainsKey(rt) && _animationInstances[rt] != null && _animationInstances[rt].isActiveAndEnabled;
        }

        /// <summary>
        /// Returns All Instances Using a Setting
        /// </summary>
        /// <param name="setting">The Setting The Instance is Using</param>
        /// <returns>An array of instances</returns>
        public static AnimationInstance[] InstancesPlayingSetting(AnimationSettings setting)
        {
            List<AnimationInstance> animationInstances = new List<AnimationInstance>();
            foreach (var keyValuePair in _animationInstances)
            {
                if (keyValuePair.Value != null && keyValuePair.Value.Settings == setting)
                {
                    animationInstances.Add(keyValuePair.Value);
                }
            }

            return animationInstances.ToArray();
        }

        /// <summary>
        /// One entry per CanvasGroup, created on first fade and never removed, so a later fade on
        /// the same group can stop the earlier one.
        /// </summary>
        private Dictionary<CanvasGroup, CanvasGroupInfo> _playingCanvasGroups = new Dictionary<CanvasGroup, CanvasGroupInfo>();
        private CanvasGroupInfo GetCanvasGroupInfo(CanvasGroup canvasGroup)
        {
            if (!_playingCanvasGroups.ContainsKey(canvasGroup))
            {
                _playingCanvasGroups.Add(canvasGroup, new CanvasGroupInfo()
                {
                    CanvasGroup = canvasGroup,
                    Coroutine = null
                });
            }

            return _playingCanvasGroups[canvasGroup];
        }

        /// <summary>
        /// A special alpha animation that you can use to make visible CanvasGroups.
        /// </summary>
        /// <param name="canvasGroup">CanvasGroup you want to make visible, just set its interactable and raycasting to false if you want to disable interaction.</param>
        /// <param name="duration">How long it takes for the canvas group to be completely visible.</param>
        /// <param name="onEnd">An optional Action you can use when an animation ends, for example to deactivate the panel you're animating.</param>
        public void FadeIn(CanvasGroup canvasGroup, float duration, Action onEnd = null)
        {
            CanvasGroupInfo info = GetCanvasGroupInfo(canvasGroup);

            // Stopping the running fade first keeps two coroutines from writing alpha on the same
            // group.
            if (info.Coroutine != null)
            {
                Stop(info.Coroutine);
            }

            // Starting from the current alpha lets a reversed fade continue smoothly, e.g. a
            // fade-out stopped at 0.4 fades in from 0.4.
            float from = !canvasGroup ? VISIBLE : canvasGroup.alpha;
            
            info.Coroutine = Instance.StartCoroutine(Fading(info, from, VISIBLE, duration, onEnd));
        }
        /// <summary>
        /// A special alpha animation that you can use to make invisible CanvasGroups.
        /// </summary>
        /// <param name="canvasGroup">CanvasGroup you want to make invisible, just set its interactable and raycasting to false if you want to disable interaction.</param>
        /// <param name="duration">How long it takes for the canvas group to be completely invisible.</param>
        /// <param name="onEnd">An optional Action you can use when an animation ends, for example to deactivate the panel you're animating.</param>
        public void FadeOut(CanvasGroup canvasGroup, float duration, Action onEnd = null)
        {
            CanvasGroupInfo info = GetCanvasGroupInfo(canvasGroup);

            if (info.Coroutine != null)
            {
                Stop(info.Coroutine);
            }
            
            float from = !canvasGroup ? VISIBLE : canvasGroup.alpha;

            info.Coroutine = Instance.StartCoroutine(Fading(info, from, INVISIBLE, duration, onEnd));
        }
        private IEnumerator Fading(CanvasGroupInfo info ,float from, float to, float duration, Action onEnd)
        {
            if (!info.CanvasGroup)
            {
                yield break;
            }
            
            // Alpha is set once before the first wait so the starting value shows even if the
            // group changes it this frame.
            info.CanvasGroup.alpha = from;

            yield return new WaitForEndOfFrame();

            float elapsed = 0;

            // A duration of zero or less skips the loop and jumps straight to the target alpha.
            while (elapsed < duration)
            {
                // Destroyed groups end the loop early, but onEnd still runs after the final wait.
                if (!info.CanvasGroup)
                {
                    break;
                }

                elapsed += Time.deltaTime;
                // elapsed / duration can exceed 1 on the last frame; Lerp clamps it, e.g. 0.55 /
                // 0.5 gives the target value.
                info.CanvasGroup.alpha = Mathf.Lerp(from, to, elapsed / duration);
                yield return null;
            }
            
            if (info.CanvasGroup)
            {
                info.CanvasGroup.alpha = to;
            }

            yield return new WaitForEndOfFrame();

            // Cleared before onEnd so a fade started from onEnd is not stopped by a stale
            // coroutine handle.
            info.Coroutine = null;
            onEnd?.Invoke();
        }
        /// <summary>
        /// It is recommended you use this method to create it, as we use Singleton Access, making sure there's no more than one instance in your project at any given time.
        /// </summary>
        private static AnimationService Create()
        {
            // Created lazily on first access to Instance and kept across scene loads, so static
            // calls always have a host for coroutines.
            AnimationService newInstance = new GameObject(INSTANCE_NAME).AddComponent<AnimationService>();
            _instance = newInstance;
            DontDestroyOnLoad(_instance.gameObject);
            return _instance;
        }
    }
}
