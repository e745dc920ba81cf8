using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Elastic : MonoBehaviour
{
    public event System.Action<TanglePoint> OnAddTangle;
    public event System.Action<TanglePoint> OnRemoveLastTangle;
    public event System.Action OnReachMaxlenght;
    public event System.Action OnExitMaxlenght;

    [SerializeField] Transform start;
    [SerializeField] Transform end;
    [SerializeField] bool orientEnd = true;
    [SerializeField][Space][Range(0.001f, 2)] float untangleTreshold = 1f;
    [SerializeField][Min(0.001f)] float _maxLength = 2;
    [SerializeField][Min(0.001f)] float minLengthBetweenTangles = 0.1f;
    [SerializeField][Min(0)] float surfaceOffset = 0.001f;
    [SerializeField][Min(0)] int maxTangles = 50;

    [SerializeField][Header("For Gizmos only")][Tooltip("If empty, all objects are affected")]
    string affectedTags;

    [SerializeField] LayerMask affectedLayers;

    [SerializeField][Header("Debug")] bool drawGizmos = true;

    List<TanglePoint> tanglePoints = new List<TanglePoint>();
    float _currentLength;
    bool isMaxLength = false;

    public class TanglePoint
    {
        Vector3 _position;
        Vector3 _normal;
        float _lengthFromPrevious;
        Transform _objectTangled;

        public TanglePoint(Vector3 position, Vector3 normal, float lengthFromPrevious, Transform objectTangled)
        {
            _position = position;
            _normal = normal;
            _lengthFromPrevious = lengthFromPrevious;
            _objectTangled = objectTangled;
        }

        public Vector3 Position => _position;
        public Vector3 Normal => _normal;
        public float LengthFromPrevious => _lengthFromPrevious;
        public Transform ObjectTangled => _objectTangled;
    }

    #region Monobehaviours

    void FixedUpdate()
    {
        // Casts from the newest wrap point, or the start when none exist, to the end point, so
        // only the free last stretch of cord can gain a new wrap.
        // Each transform can hold at most one wrap point; a second hit on an already wrapped
        // object adds nothing.
        if (Physics.Linecast(LastTanglePointPosition, end.position, out RaycastHit hitInfo, affectedLayers,
                QueryTriggerInteraction.Ignore)
            && !tanglePoints.Any(p => ReferenceEquals(p.ObjectTangled, hitInfo.transform)))
        {
            // The point is pushed out along the surface normal by surfaceOffset so the next
            // linecast starts just off the surface instead of on it.
            tanglePoints.Add(new TanglePoint(hitInfo.point + hitInfo.normal * surfaceOffset,
                                             hitInfo.normal,
                                             Vector3.Distance(LastTanglePointPosition, hitInfo.point),
                                             hitInfo.transform));
            OnAddTangle?.Invoke(tanglePoints[^1]);
        }

        if (tanglePoints.Count > maxTangles)
        {
            // Trims the oldest points but keeps two beyond maxTangles; with maxTangles 50 and 53
            // points, one is removed, leaving 52.
            tanglePoints.RemoveRange(0, Mathf.Max((tanglePoints.Count - maxTangles - 2), 0));
        }

        // Walks from the newest index down to 1 so RemoveAt(i) never shifts an index still to be
        // visited; index 0 is never removed here.
        for (int i = tanglePoints.Count - 1; i > 0; i--)
        {
            TanglePoint tanglePoint = tanglePoints[i];

            if (tanglePoint.LengthFromPrevious < 0.001f)
            {
                OnRemoveLastTangle?.Invoke(tanglePoint);
                tanglePoints.RemoveAt(i);
            }
        }


        // Sampled before unwinding and clamping, so events below compare against the length as it
        // was at the start of this step.
        bool isOnMaxLength = MaxLenght < CurrentLength;

        // Unwinds from the newest point while the end is back on the side the cord came from,
        // farther than untangleTreshold in front of the wrapped surface.
        while (tanglePoints.Count > 0 && Vector3.Dot(end.position - LastTanglePointPosition, tanglePoints[^1].Normal) > untangleTreshold)
        {
            OnRemoveLastTangle?.Invoke(tanglePoints[^1]);
            tanglePoints.RemoveAt(tanglePoints.Count - 1);
        }

        if (isOnMaxLength && tanglePoints.Count <= 1)
        {
            CurrentLength = MaxLenght - TangledLength;
        }

        // Reach and exit fire only on a change of state, once per crossing, not every step while
        // at maximum.
        if (isMaxLength == false && isOnMaxLength)
        {
            OnReachMaxlenght?.Invoke();
        }

        if (isMaxLength && isOnMaxLength == false)
        {
            OnExitMaxlenght?.Invoke();
        }

        isMaxLength = isOnMaxLength;

        RefreshStartEnd();
    }

    #endregion Monobehaviour

    public float GetCurrentLenght()
    {
        return CurrentLength;
    }

    public float MaxLenght
    {
        get => _maxLength;
        set => _maxLength = value;
    }
    public float CurrentLength
    {
        get => _currentLength;
        set => _currentLength = value;
    }
    public Transform Start => start;
    public Transform End => end;
    public List<TanglePoint> TanglePoints => tanglePoints;
    public Vector3 EndDirection => CalculateDirection(end.position, LastTanglePointPosition, CurrentLength);
    /// <summary>
    /// With no wrap points the cord runs straight from the start transform.
    /// </summary>
    public Vector3 LastTanglePointPosition => tanglePoints.Count > 0 ? tanglePoints[^1].Position : start.position;

    /// <summary>
    /// Length of the cord from the start to the newest wrap point.
    /// </summary>
    float TangledLength => tanglePoints.Sum(p => p.LengthFromPrevious);

    /// <summary>
    /// Measures the cord from the start over its wraps to the end, and turns the end along it.
    /// </summary>
    void RefreshStartEnd()
    {
        CurrentLength = TangledLength + Vector3.Distance(LastTanglePointPosition, end.position);

        if (orientEnd && EndDirection != Vector3.zero)
            end.rotation = Quaternion.LookRotation(EndDirection);
    }

    Vector3 CalculateDirection(Vector3 to, Vector3 from, float length)
    {
        return length > 0f ? (to - from).normalized : Vector3.zero;
    }
}
