using DalbeNix.MenuManagement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Class that able to play a sequence of animation
    /// </summary>
    public class AnimationSequence
    {
        private RectTransform _rt;

        private AnimationSettings[] _animationsToPlay;

        private int _currentIndex;

        /// <summary>
        /// Play a queue of animation
        /// </summary>
        public void Play()
        {
            AnimationInstance a = null;

            //Position
            Vector3 startingPos = Vector3.zero, startingScale = Vector3.zero;
            Quaternion startingRot = Quaternion.identity;
            Matrix4x4 startingMatrix = Matrix4x4.identity;
            
            //Time
            for (int i = 0; i < _animationsToPlay.Length; i++)
            {
                if (_animationsToPlay[i] == null) continue;
                // Each step is delayed by the previous step's delay plus duration; with steps of
                // 1s and 2s duration and first delay 0, the third starts at 3s. The settings
                // objects are modified in place.
                if (i - 1 >= 0)
                    _animationsToPlay[i].Delay = _animationsToPlay[i - 1].Delay + _animationsToPlay[i - 1].Duration;

                //Position
                if (i == 0)
                {
                    startingPos = _animationsToPlay[0].From.Position;
                    startingScale = _animationsToPlay[0].From.Scale;
                    startingRot = _animationsToPlay[0].From.Rotation;
                    startingMatrix = _animationsToPlay[0].From.Matrix;
                }
                else if(_animationsToPlay[i].SelfUpdating)
                {
                    startingPos = _rt.localPosition;
                    startingScale = _rt.localScale;
                    startingRot = _rt.localRotation;
                    startingMatrix = _rt.localToWorldMatrix;
                }
                else
                {
                    startingPos = _animationsToPlay[i - 1].To.Position;
                    startingScale = _animationsToPlay[i - 1].To.Scale;
                    startingRot = _animationsToPlay[i - 1].To.Rotation;
                    startingMatrix = _animationsToPlay[i - 1].To.Matrix;
                }
            }
            // The current pose is saved so the temporary start poses set below can be undone after
            // all instances are created.
            Vector3 c = _rt.localPosition;
            Quaternion r = _rt.localRotation;
            Vector3 s = _rt.localScale;
            Matrix4x4 m = _rt.localToWorldMatrix;

            for (int i = 0; i < _animationsToPlay.Length; i++)
            {
                if (_animationsToPlay[i] == null) continue;
                
                //Start Position
                _rt.localPosition = startingPos;
                _rt.localRotation = startingRot;
                _rt.localScale = startingScale;
                _rt.ApplyMatrix(startingMatrix);

                //Create AnimationInstance
                if (_animationsToPlay[i].Curves.LocMove.isValid)
                    a = AnimationInstance.Translate(null, _rt, _animationsToPlay[i].From.Position,
                        _animationsToPlay[i].To.Position, _animationsToPlay[i]);
                else
                    a = AnimationInstance.Translate(null, _rt, startingPos, startingPos, _animationsToPlay[i]);

                if (_animationsToPlay[i].Curves.Rotation.isValid)
                    a = AnimationInstance.Rotate(null, _rt, _animationsToPlay[i].From.Rotation,
                        _animationsToPlay[i].To.Rotation, _animationsToPlay[i]);
                else
                    a = AnimationInstance.Rotate(null, _rt, startingRot, startingRot, _animationsToPlay[i]);

                if (_animationsToPlay[i].Curves.Scale.isValid)
                    a = AnimationInstance.Scale(null, _rt, _animationsToPlay[i].From.Scale, _animationsToPlay[i].To.Scale,
                        _animationsToPlay[i]);
                else
                    a = AnimationInstance.Scale(null, _rt, startingScale, startingScale, _animationsToPlay[i]);
                
                if(_animationsToPlay[i].Curves.Matrix.isValid)
                    a.MultiplyFromMatrix(_animationsToPlay[i].From.Matrix).MultiplyToMatrix(_animationsToPlay[i].To.Matrix);
                else
                    a.MultiplyFromMatrix(startingMatrix).MultiplyToMatrix(startingMatrix);

                // All steps are started at once; sequencing comes only from the accumulated
                // delays.
                a.Play(_animationsToPlay[i].Delay);
            }

            _rt.localPosition = c;
            _rt.localRotation = r;
            _rt.localScale = s;
        }

        /// <summary>
        /// Stop all animation inside the sequence, relative rect transform follow the end of the current animation so if you want to reset their properties you need to set them manually
        /// </summary>
        public void Stop()
        {
            for (int i = 0; i < _animationsToPlay.Length; i++)
            {
                // Looks up an AnimationInstance on the element once per configured step.
                if(_rt.TryGetComponent(out AnimationInstance a))
                    a.Stop();
            }
        }
    }
}
