using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Class that able to play a sequence of animation
    /// </summary>
    public class AnimationSequence : MonoBehaviour
    {
        private RectTransform _rt;

        private AnimationSettings[] _animationsToPlay;

        private int _currentIndex;

        private readonly List<AnimationInstance> _instances = new List<AnimationInstance>();

        public RectTransform Target { get => _rt; set => _rt = value; }
        public AnimationSettings[] Animations { get => _animationsToPlay; set => _animationsToPlay = value; }

        /// <summary>
        /// The first step that has not finished yet.
        /// </summary>
        public AnimationInstance currentAnimation => _instances.Find(a => a && a.Settings && !a.Finished);

        public void AddInstance(AnimationInstance instance) => _instances.Add(instance);

        /// <summary>
        /// Play a queue of animation
        /// </summary>
        public void Play()
        {
            AnimationInstance instance = null;
            AnimationSettings previous = null;

            //Position
            Vector3 startingPos = Vector3.zero, startingScale = Vector3.zero;
            Quaternion startingRot = Quaternion.identity;
            Matrix4x4 startingMatrix = Matrix4x4.identity;
            // The current pose is saved so the temporary start pose set for each step below can be
            // undone once its instance is created.
            Vector3 savedPos = _rt.localPosition;
            Quaternion savedRot = _rt.localRotation;
            Vector3 savedScale = _rt.localScale;

            //Time
            for (int i = 0; i < _animationsToPlay.Length; i++)
            {
                if (_animationsToPlay[i] == null) continue;
                // Each step is delayed by the previous step's delay plus duration; with steps of
                // 1s and 2s duration and first delay 0, the third starts at 3s. The settings
                // objects are modified in place. Null steps are skipped, so the previous step is
                // the last one played.
                if (previous != null)
                    _animationsToPlay[i].Delay = previous.Delay + previous.Duration;

                //Position
                if (previous == null)
                {
                    startingPos = _animationsToPlay[i].From.Position;
                    startingScale = _animationsToPlay[i].From.Scale;
                    startingRot = _animationsToPlay[i].From.Rotation;
                    startingMatrix = _animationsToPlay[i].From.Matrix;
                }
                else if(_animationsToPlay[i].SelfUpdating)
                {
                    startingPos = _rt.localPosition;
                    startingScale = _rt.localScale;
                    startingRot = _rt.localRotation;
                    startingMatrix = Matrix4x4.identity;
                }
                else
                {
                    startingPos = previous.To.Position;
                    startingScale = previous.To.Scale;
                    startingRot = previous.To.Rotation;
                    startingMatrix = previous.To.Matrix;
                }

                //Start Position
                _rt.localPosition = startingPos;
                _rt.localRotation = startingRot;
                _rt.localScale = startingScale;
                _rt.ApplyMatrix(startingMatrix);

                //Create AnimationInstance, one per step with every channel
                if (_animationsToPlay[i].Curves.LocMove.isValid)
                    instance = AnimationInstance.Translate(null, _rt, _animationsToPlay[i].From.Position,
                        _animationsToPlay[i].To.Position, _animationsToPlay[i]);
                else
                    instance = AnimationInstance.Translate(null, _rt, startingPos, startingPos, _animationsToPlay[i]);

                if (_animationsToPlay[i].Curves.Rotation.isValid)
                    instance.MultiplyFromMatrix(Matrix4x4.Rotate(_animationsToPlay[i].From.Rotation))
                        .MultiplyToMatrix(Matrix4x4.Rotate(_animationsToPlay[i].To.Rotation));
                else
                    instance.MultiplyFromMatrix(Matrix4x4.Rotate(startingRot)).MultiplyToMatrix(Matrix4x4.Rotate(startingRot));

                if (_animationsToPlay[i].Curves.Scale.isValid)
                    instance.MultiplyFromMatrix(Matrix4x4.Scale(_animationsToPlay[i].From.Scale))
                        .MultiplyToMatrix(Matrix4x4.Scale(_animationsToPlay[i].To.Scale));
                else
                    instance.MultiplyFromMatrix(Matrix4x4.Scale(startingScale)).MultiplyToMatrix(Matrix4x4.Scale(startingScale));
                
                if(_animationsToPlay[i].Curves.Matrix.isValid)
                    instance.MultiplyFromMatrix(_animationsToPlay[i].From.Matrix).MultiplyToMatrix(_animationsToPlay[i].To.Matrix);
                else
                    instance.MultiplyFromMatrix(startingMatrix).MultiplyToMatrix(startingMatrix);

                // All steps are started at once; sequencing comes only from the accumulated
                // delays.
                instance.Play(_animationsToPlay[i].Delay);
                AddInstance(instance);
                previous = _animationsToPlay[i];

                _rt.localPosition = savedPos;
                _rt.localRotation = savedRot;
                _rt.localScale = savedScale;
            }
        }

        /// <summary>
        /// Stop all animation inside the sequence, relative rect transform follow the end of the current animation so if you want to reset their properties you need to set them manually
        /// </summary>
        public void Stop()
        {
            foreach (var instance in _instances)
            {
                // Finished steps are already gone.
                if (instance)
                    instance.Stop();
            }
        }
    }
}
