/*
 * Each physics step, this keeps a Curvy spline's first and last control points on the Elastic
 * component's start and end, aiming the last point along the cord's final stretch, and then zeroes
 * the handles of every control point. Awake moves the control points under this object, and the
 * Elastic wrap events are only subscribed while this component is enabled.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

[RequireComponent(typeof(Elastic))]
public class ElasticVisual : MonoBehaviour
{
    [SerializeField] CurvySpline spline;
    [SerializeField] Transform endTarget;
    [SerializeField] bool linearHandles;

    Elastic elastic;

    #region Monobehaviour

    void Awake()
    {
        elastic = GetComponent<Elastic>();

        foreach (CurvySplineSegment curvySplineSegment in spline.ControlPoints)
        {
            curvySplineSegment.transform.SetParent(transform);
        }
    }

    void OnEnable()
    {
        // These subscriptions are paired with the removals in OnDisable, so a disabled visual
        // receives no wrap callbacks.
        elastic.OnAddTangle += Elastic_OnAddTangle;
        elastic.OnRemoveLastTangle += Elastic_OnRemoveLastTangle;
    }

    void OnDisable()
    {
        elastic.OnAddTangle -= Elastic_OnAddTangle;
        elastic.OnRemoveLastTangle -= Elastic_OnRemoveLastTangle;
    }

    void UpdateEnd()
    {
        endTarget.position = elastic.End.position;
        endTarget.rotation = elastic.End.rotation;
    }

    void Elastic_OnAddTangle(Elastic.TanglePoint newTangle)
    {
    }

    void Elastic_OnRemoveLastTangle(Elastic.TanglePoint removedTangle)
    {
    }

    void FixedUpdate()
    {
        RefreshStartEnd();
    }

    #endregion Monobehaviour

    void RefreshStartEnd()
    {
        spline.ControlPoints[0].transform.SetPositionAndRotation(elastic.Start.position, elastic.Start.rotation);
        // EndDirection is zero when the cord length is not positive, and LookRotation needs a
        // non-zero direction, so the end's own rotation is used instead.
        spline.ControlPoints[^1].transform.SetPositionAndRotation(elastic.End.position,
                                                                  elastic.EndDirection != Vector3.zero
                                                                      ? Quaternion.LookRotation(elastic.EndDirection)
                                                                      : elastic.End.rotation);
        RefreshCurrentTangeants();
    }

    void RefreshCurrentTangeants()
    {
        foreach (CurvySplineSegment curvySplineSegment in spline.ControlPoints)
        {
            // Default handles are zero vectors, so each handle collapses onto its control point.
            curvySplineSegment.Handle1 = default;
            curvySplineSegment.Handle2 = default;
        }
    }
}
