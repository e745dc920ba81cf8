using UnityEngine;

namespace DalbeNix.CameraManager
{
    /// <summary>
    /// ScriptableObject so a shake can be authored as an asset or built at runtime through Create;
    /// one instance holds a single seed and start time, so playing it twice at once makes both
    /// share the same state.
    /// </summary>
    [CreateAssetMenu]
    public class Shake : ScriptableObject
    {
        #region ENUMS
        public enum SmoothTypes { Constant, EaseIn, EaseOut, EaseInOut }
        public enum NoiseTypes { Perlin, Sin }
        #endregion

        #region INTERNAL
        /// <summary>
        /// Length in seconds of the ease curve; Stop(true) uses it to set how long the shake keeps
        /// going after the call.
        /// </summary>
        const float TRANSITION_DURATION = 1f;
        /// <summary>
        /// Seeds are drawn in [-1000, 1000) so each axis samples a different stretch of the noise
        /// and the three axes do not move together.
        /// </summary>
        const float SEED_RANGE = 1000f;

        [Tooltip("Determines the way in which the shake adjusts its moveExtent and rotateExtent :\n" +
        "Constant - Shake_Extents vary linearly\n" +
        "EaseIn - Shake_Extents accelerate parabolically\n" +
        "EaseOut - Shake_Extents decelerate parabolically\n" +
        "EaseInOut - A mix between EaseIn and EaseOut")]
        [SerializeField] SmoothTypes smooth;
        [Tooltip("Determines the type of randomization that is used to generate a transform's values.")]
        [SerializeField] NoiseTypes noise;
        [Tooltip("Defines the range of translation values along every field.")]
        [SerializeField] Vector3 moveExtent;
        [Tooltip("Defines the range of rotation values along every field.")]
        [SerializeField] Vector3 rotateExtent;
        [Tooltip("Multiplier on the noise.")]
        [SerializeField] float speed;
        [Tooltip("True decides that the shake will loop forever.")]
        [SerializeField] bool loop;
        [Tooltip("Duration of the shake.")]
        [SerializeField] float duration;

        Vector3 seed;
        float startTime;
        #endregion


        #region CREATE
        /// <summary>
        /// Builds a shake with loop set and duration 0, so it plays until Stop is called.
        /// </summary>
        public static Shake Create(SmoothTypes _smooth, NoiseTypes _noise, Vector3 _moveExtent, Vector3 _rotateExtent, float _speed)
        {
            return Create(_smooth, _noise, _moveExtent, _rotateExtent, _speed, true, 0);
        }
        /// <summary>
        /// Builds a shake that ends on its own after _duration seconds.
        /// </summary>
        public static Shake Create( SmoothTypes _smooth, NoiseTypes _noise, Vector3 _moveExtent, Vector3 _rotateExtent, float _speed, float _duration)
        {
            return Create(_smooth, _noise, _moveExtent, _rotateExtent, _speed, false, _duration);
        }
        static Shake Create(SmoothTypes _smooth, NoiseTypes _noise, Vector3 _moveExtent, Vector3 _rotateExtent, float _speed, bool _loop, float _duration)
        {
            Shake shake = CreateInstance<Shake>();
            shake.smooth = _smooth;
            shake.noise = _noise;
            shake.moveExtent = _moveExtent;
            shake.rotateExtent = _rotateExtent;
            shake.speed = _speed;
            shake.loop = _loop;
            shake.duration = _duration;
            return shake;
        }
        #endregion
        /// <summary>
        /// Initialize the shake's seed and start time. 
        /// </summary>
        public void Initialize()
        {
            // A new seed on every Initialize gives each Play a different motion even with the same
            // settings.
            seed = new Vector3(UnityEngine.Random.Range(-SEED_RANGE, SEED_RANGE), UnityEngine.Random.Range(-SEED_RANGE, SEED_RANGE), UnityEngine.Random.Range(-SEED_RANGE, SEED_RANGE));
            startTime = Time.time;
        }
        /// <summary>
        /// Stops the shake
        /// </summary>
        /// <param name="_immediate">True : Shake will play it's ending curve after the transition @TRANSITION_DURATION default value = false</param>
        public void Stop(bool _immediate = false)
        {
            // Ends TRANSITION_DURATION seconds from now, whatever the shake's own duration was.
            if (_immediate) duration = Time.time - startTime + TRANSITION_DURATION;
            loop = false;
        }
        /// <summary>
        /// Launch the shake
        /// </summary>
        /// <returns>A complete shake object</returns>
        public Shake Play()
        {
            // Play must run before ComputeMatrix, since startTime and seed are only set here.
            Initialize();
            return this;
        }
        /// <summary>
        /// Apply Shake to a transform(translation and/or rotation) with a stable matrix
        /// </summary>
        /// <returns>A matrix processed by the shake</returns>
        public Matrix4x4 ComputeMatrix()
        {
            Matrix4x4 matrix = Matrix4x4.identity;

            // The eased extent is scaled again by its own length, so amplitude grows with the
            // square of the extent: an extent of (2,0,0) gives an amplitude of 4 on x.
            Vector3 moveAmplitude = AdjustExtents(moveExtent, smooth) * moveExtent.magnitude;
            Vector3 rotateAmplitude = AdjustExtents(rotateExtent, smooth) * rotateExtent.magnitude;


            Vector3 translate = ApplyNoise(Vector3.zero, moveAmplitude);
            Vector3 rotate = ApplyNoise(Vector3.zero, rotateAmplitude);
            Matrix4x4 translateMatrix = new Matrix4x4();
            translateMatrix.SetTRS(translate, Quaternion.identity, Vector3.one);

            Matrix4x4 rotateMatrix = new Matrix4x4();
            rotateMatrix.SetTRS(Vector3.zero, Quaternion.Euler(rotate.x, rotate.y, rotate.z), Vector3.one);

            // Rotation is multiplied first, so the offset is applied in the rotated frame.
            matrix *= rotateMatrix;
            matrix *= translateMatrix;

            return matrix;

        }
        /// <summary>
        /// Check if the shake is done.
        /// </summary>
        /// <returns>
        /// - True if the shake is finished and that loop is set to false.
        /// - False if loop is set to true, means that the shake will play forever.
        /// </returns>
        public bool IsDone()
        {
            // Done once Progress reaches 1, so with duration 2 that is 2 seconds after Play.
            return !loop && (Progress() - 1f) >= 0f;
        }

        /// <summary>
        /// Moves and rotates the camera by the shake, from where it was put this frame.
        /// </summary>
        public void SetPositionNRotation(Camera _camera)
        {
            Matrix4x4 matrix = _camera.transform.localToWorldMatrix * ComputeMatrix();
            _camera.transform.SetPositionAndRotation(matrix.GetColumn(3), matrix.rotation);
        }

        #region PRIVATE FUNCTIONS
        /// <summary>
        ///  Define the progression of the entire shake.
        /// </summary>
        /// <returns>
        /// - A float between 0 and 1 if loop is set to false and duration is equal to 0 or higher 
        /// - 1 If duration is equal to 0, means it will play forever.
        /// - A float superior to 0 if loop is set to true and duration is set to 0
        /// <returns>
        float Progress()
        {
            float absoluteTime = Time.time - startTime;
            // With duration 0 this returns a constant 1 when looping, otherwise the raw seconds
            // since Play, so a non-looping shake with no duration is done after 1 second.
            return duration > 0 ? absoluteTime / duration : loop ? 1f : absoluteTime;
        }
        /// <summary>
        /// Adjust the intensity of the shake by a Mathf.Sin
        /// </summary>
        /// <param name="_start">Beginning of the intensity</param>
        /// <param name="_end">End of the intensity</param>
        /// <param name="_value">Value of the Mathf.Sin()</value>
        /// <returns>A percent animation multiplicator for the shake's intensity</returns>
        float ApplyEaseOutSin(float _start, float _end, float _value)
        {
            // Value is clamped to [_start, _end], then 0..TRANSITION_DURATION maps to a quarter
            // sine: 0 gives 0, 0.5 gives about 0.71, 1 and above give 1.
            return Mathf.Sin(Mathf.Clamp(_value, _start, _end) / TRANSITION_DURATION * Mathf.PI * 0.5f);

        }

        /// <summary>
        /// Adjust the shake intensity based on the shake's product
        /// </summary>
        /// <param name="_extents">Intensity of the shake</param>
        /// <param name="_smooth">Type of the shake animation curve</param>
        /// <returns>
        /// A Vector3 based on the shake's product with the shake's intensity 
        /// </returns>
        Vector3 AdjustExtents(Vector3 _extents, SmoothTypes _smooth)
        {
            switch (_smooth)
            {
                case SmoothTypes.Constant:
                    return _extents;

                case SmoothTypes.EaseIn:
                    // Amplitude grows linearly from 0 to full over the first full Progress and
                    // then stays full.
                    return Vector3.Lerp(Vector3.zero, _extents, Mathf.Clamp01(Progress()));

                case SmoothTypes.EaseOut:
                    // One minus the quarter sine, so the amplitude drops from full to 0 as
                    // Progress goes from 0 to 1.
                    return Vector3.Lerp(Vector3.zero, _extents, Mathf.Clamp01(1f - ApplyEaseOutSin(.0f, duration, Progress())));

                case SmoothTypes.EaseInOut:
                    // Rises over the first half of the shake, then falls.
                    return Vector3.Lerp(Vector3.zero, _extents, Mathf.Clamp01(Progress() < 0.5f ? Progress() : 1 - ApplyEaseOutSin(.0f, duration, Progress())));
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Randomize the Shake effect
        /// </summary>
        /// <param name="_target">Element to affect with the result</param>
        /// <param name="_amplitude">Intensity of the shake</param>
        /// <returns></returns>
        Vector3 ApplyNoise(Vector3 _target, Vector3 _amplitude)
        {
            switch (noise)
            {
                case NoiseTypes.Perlin:
                    float perlin = (Time.time - startTime) * speed;
                    // PerlinNoise gives values around 0..1; subtracting 0.5 centres the offset on
                    // zero. Each axis reads a different row (0, 1, 3) so the axes stay apart.
                    _target.x += _amplitude.x * (Mathf.PerlinNoise(seed.x + perlin, 0) - 0.5f);
                    _target.y += _amplitude.y * (Mathf.PerlinNoise(seed.y + perlin, 1) - 0.5f);
                    _target.z += _amplitude.z * (Mathf.PerlinNoise(seed.z + perlin, 3) - 0.5f);
                    break;
                case NoiseTypes.Sin:
                    float sin = (Time.time - startTime) * speed;
                    // Sine already moves between -1 and 1, so the offset spans the full
                    // ±amplitude, twice the range of the Perlin branch.
                    _target.x += Mathf.Sin(sin + seed.x) * _amplitude.x;
                    _target.y += Mathf.Sin(sin + seed.y) * _amplitude.y;
                    _target.z += Mathf.Sin(sin + seed.z) * _amplitude.z;
                    break;
            }
            return _target;
        }
        #endregion
    }
}
