/*
 * Tests for curve drawing, ropes, elastics and a few UI widgets on a stepped engine loop. Most
 * components are built inactive with Inactive, and their private fields are set by name before
 * activation, so Awake sees a full setup. Polylines and polygons come from the shape library, and
 * Curvy splines are used for ropes and elastics. Asserts read the drawn positions, colours and
 * thickness that one or more steps produce, and check that the loop logged no exceptions where a
 * case could fail quietly.
 */
using System.Collections.Generic;
using Curve;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator.Modules;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;

public class CurveTests
{
    /// <summary>
    /// Exposes the protected graphic reference and rounds every corner by half the rect height,
    /// which gives a pill shape.
    /// </summary>
    public class RoundModifier : ProceduralImageModifier
    {
        public Graphic Image => _Graphic;
        public override Vector4 CalculateRadius(Rect imageRect) => Vector4.one * imageRect.height / 2f;
    }

    static Transform At(Vector3 position, Transform parent = null)
    {
        // The parent is set before the position, so the position given is the world position.
        var t = new GameObject().transform;
        t.SetParent(parent);
        t.position = position;
        return t;
    }

    static T Inactive<T>(out GameObject go) where T : Component
    {
        // Added while inactive, so Awake waits until the test activates the object.
        go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static CurvePoint Point(Vector3 position, Transform parent = null)
    {
        // A point with one handle, as a child placed at the same spot.
        CurvePoint point = At(position, parent).gameObject.AddComponent<CurvePoint>();
        point.HandleA = At(position, point.transform).gameObject.AddComponent<CurveHandle>();
        return point;
    }

    [Fact]
    public void SimpleCurveDrawsItsBezierPartlyByDrawAmount()
    {
        EngineLoop.Reset();
        var curve = Inactive<SimpleCurve>(out GameObject go);
        // Start, two handles and end lie on the x axis at 0, 1, 2 and 3, so the Bezier is a
        // straight line from 0 to 3.
        TestUtil.Set(curve, "_start", At(Vector3.zero));
        TestUtil.Set(curve, "_handleA", At(Vector3.right));
        TestUtil.Set(curve, "_handleB", At(Vector3.right * 2f));
        TestUtil.Set(curve, "_end", At(Vector3.right * 3f));
        go.SetActive(true);
        EngineLoop.Step(0.02f);

        var line = go.GetComponent<LineRenderer>();
        Assert.Equal(Vector3.zero, line.GetPosition(0));
        // With the full draw amount, the line runs from the start to the end exactly.
        Assert.Equal(Vector3.right * 3f, line.GetPosition(line.positionCount - 1));

        // 5 * 0.5 * 10 = 25 points: the line stops at 13.5 / 25 of the curve, x = 3 * 0.54.
        curve.DrawAmount = 0.5f;
        EngineLoop.Step(0.02f);
        Assert.Equal(1.62f, line.GetPosition(line.positionCount - 1).x, 3);
    }

    [Fact]
    public void CurveRendererAddsAPartFromTheLastPoint()
    {
        EngineLoop.Reset();
        var root = Inactive<SimpleCurve>(out GameObject rootObject);
        CurvePoint last = Point(new Vector3(1f, 2f, 0f));
        // Two points, with the last one at (1, 2, 0), from which the added part has to start.
        root.Points = new List<CurvePoint> { Point(Vector3.zero), last };
        rootObject.SetActive(true);
        GameObject prefab = EngineLoop.CreatePrefab("Part", typeof(SimpleCurve));
        foreach (string field in new[] { "_start", "_handleA", "_handleB", "_end" })
            TestUtil.Set(prefab.GetComponent<SimpleCurve>(), field, prefab.transform);
        var renderer = Inactive<CurveRenderer>(out GameObject go);
        TestUtil.Set(renderer, "_simpleCurvePrefab", prefab);
        TestUtil.Set(renderer, "_rootCurve", root);
        go.SetActive(true);

        renderer.AddCurve();
        EngineLoop.Step(0.02f);

        // The new part is the renderer's first child and is named after the root's two points.
        Transform part = go.transform.GetChild(0);
        Assert.Equal("Curve Part (2)", part.name);
        var line = part.GetComponent<LineRenderer>();
        Assert.Equal(last.transform.position, line.GetPosition(0));
        Assert.Equal(new Vector3(6f, 0f, 0f), line.GetPosition(line.positionCount - 1));
        // Any exception logged during the add or the step would show up here, even though nothing
        // was thrown at the test.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CurvePointWithAutoInitLinksItsHandles()
    {
        EngineLoop.Reset();
        var point = Inactive<CurvePoint>(out GameObject go);
        point.AutoInit = true;
        // Both handles are in place before activation, so auto-init links them on Awake: A's
        // chained handle becomes B.
        point.HandleA = At(Vector3.left, go.transform).gameObject.AddComponent<CurveHandle>();
        point.HandleB = At(Vector3.right, go.transform).gameObject.AddComponent<CurveHandle>();
        go.SetActive(true);

        Assert.True(point.IsEdge);
        Assert.Same(point.HandleB, point.HandleA.ChainedHandle);
    }

    [Fact]
    public void PolylineCurveColoursItsPointsAlongTheCurveAndFollowsEndPos()
    {
        EngineLoop.Reset();
        var curve = Inactive<PolylineCurve>(out GameObject go);
        curve.DrawAmount = 1f;
        // The polyline is closed over three points at x = 0, 2 and 4, with a red-to-blue gradient
        // and a thickness going from 1 to 3.
        TestUtil.Set(curve, "_loop", true);
        TestUtil.Set(curve, "_smoothness", 0.5f);
        var gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.blue, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        TestUtil.Set(curve, "_gradient", gradient);
        TestUtil.Set(curve, "_thicknessCurve", AnimationCurve.Linear(0f, 1f, 1f, 3f));
        go.SetActive(true);
        for (int i = 0; i < 3; i++) curve.AddPoint().transform.position = new Vector3(2f * i, 0f, 0f);
        EngineLoop.Step(0.02f);

        List<PolylinePoint> points = go.GetComponent<Polyline>().points;
        Assert.True(go.GetComponent<Polyline>().Closed);
        Assert.Equal(Vector3.zero, points[0].point);
        Assert.Equal(Color.red, points[0].color);
        // The second segment starts half way along the line: half its colour and thickness.
        Assert.Equal(new Vector3(2f, 0f, 0f), points[points.Count / 2].point);
        Assert.Equal(0.5f, points[points.Count / 2].color.b, 3);
        Assert.Equal(2f, points[points.Count / 2].thickness, 3);
        // The last point sits at the end of the thickness curve, 3.
        Assert.Equal(3f, points[^1].thickness, 3);

        // Setting EndPos moves the last drawn point there after one step.
        curve.EndPos = new Vector3(4f, 2f, 0f);
        EngineLoop.Step(0.02f);
        Assert.Equal(new Vector3(4f, 2f, 0f), go.GetComponent<Polyline>().points[^1].point);
    }

    [Fact]
    public void PolylineCurveWithOnePointDrawsNothing()
    {
        EngineLoop.Reset();
        // Created active, so the single point is added after Awake.
        var curve = new GameObject().AddComponent<PolylineCurve>();
        curve.DrawAmount = 1f;
        curve.AddPoint();
        EngineLoop.Step(0.02f);

        // One point is not enough for a segment, so the polyline stays empty and nothing is
        // logged.
        Assert.Empty(curve.Polyline.points);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PolygonCurveFillsItsPolygonThroughItsPoints()
    {
        EngineLoop.Reset();
        var curve = Inactive<PolygonCurve>(out GameObject go);
        TestUtil.Set(curve, "_smoothness", 0.1f);
        go.SetActive(true);
        for (int i = 0; i < 3; i++) curve.AddPoint();
        // Points are moved after being added, and the next step redraws the polygon through the
        // new third position.
        go.transform.GetChild(2).localPosition = Vector3.up;
        EngineLoop.Step(0.02f);

        // Ten points a spline, the last spline closing back on the first point.
        List<Vector2> points = curve.Polygon.points;
        // Three splines of ten points each, with smoothness 0.1.
        Assert.Equal(30, points.Count);
        Assert.Equal(new Vector2(1f, 0f), points[10]);
        Assert.Equal(new Vector2(0f, 1f), points[20]);
        // Index 15 is halfway through the second spline, halfway between (1,0) and (0,1).
        Assert.Equal(new Vector2(0.5f, 0.5f), points[15]);
    }

    [Fact]
    public void ElasticWrapsAroundAPostAndUnwindsWhileItsSplineFollowsTheEnds()
    {
        EngineLoop.Reset();
        var post = new GameObject("Post").AddComponent<BoxCollider>();
        // The post is 0.2 wide, so it spans x and z from -0.1 to 0.1. The line from (-5,0,0) to
        // (5,0,0.1) passes through it.
        post.size = new Vector3(0.2f, 2f, 0.2f);
        var spline = new GameObject("Spline").AddComponent<CurvySpline>();
        At(Vector3.zero, spline.transform).gameObject.AddComponent<CurvySplineSegment>();
        At(Vector3.zero, spline.transform).gameObject.AddComponent<CurvySplineSegment>();
        var visual = Inactive<ElasticVisual>(out GameObject go);
        var elastic = go.GetComponent<Elastic>();
        Transform end = At(new Vector3(5f, 0f, 0.1f));
        TestUtil.Set(elastic, "start", At(new Vector3(-5f, 0f, 0f)));
        TestUtil.Set(elastic, "end", end);
        // Every layer bit is set, so the post's layer is always included.
        TestUtil.Set(elastic, "affectedLayers", (LayerMask) ~0);
        elastic.MaxLenght = 100f;
        TestUtil.Set(visual, "spline", spline);
        go.SetActive(true);
        var added = new List<Elastic.TanglePoint>();
        var removed = new List<Elastic.TanglePoint>();
        elastic.OnAddTangle += added.Add;
        elastic.OnRemoveLastTangle += removed.Add;

        EngineLoop.Step(0.02f);
        Assert.Same(post.transform, Assert.Single(added).ObjectTangled);
        // The tangle holds the distance from the start (-5,0,0) to the post's edge near x = -0.1,
        // which is 4.9.
        Assert.Equal(4.9f, elastic.TanglePoints[0].LengthFromPrevious, 2);
        // The spline's second control point follows the elastic's end.
        Assert.Equal(end.position, spline.ControlPoints[1].transform.position);

        int reached = 0;
        elastic.OnReachMaxlenght += () => reached++;
        // The maximum is lowered and the end moved, so the current length of 10.36 is over the
        // 10.2 limit. The reach event fires once across two steps.
        elastic.MaxLenght = 10.2f;
        end.position = new Vector3(5f, 0f, 2f);
        EngineLoop.Step(0.02f);
        EngineLoop.Step(0.02f);
        Assert.Equal(10.36f, elastic.GetCurrentLenght(), 2);
        Assert.Equal(1, reached);

        // Moving the end back past the post unwinds it: the same tangle is removed. The length is
        // then the straight 3 units from (-5,0,0) to (-5,0,3).
        end.position = new Vector3(-5f, 0f, 3f);
        EngineLoop.Step(0.02f);
        Assert.Same(added[0], Assert.Single(removed));
        Assert.Empty(elastic.TanglePoints);
        Assert.Equal(3f, elastic.GetCurrentLenght(), 3);
        Assert.Equal(end.position, spline.ControlPoints[1].transform.position);
    }

    [Fact]
    public void ElasticAtItsMaximumLengthReachesAndExitsOnce()
    {
        EngineLoop.Reset();
        var elastic = Inactive<Elastic>(out GameObject go);
        Transform end = At(Vector3.right);
        TestUtil.Set(elastic, "start", At(Vector3.zero));
        TestUtil.Set(elastic, "end", end);
        go.SetActive(true);
        int reached = 0, exited = 0;
        float lengthAtReach = 0f;
        elastic.OnReachMaxlenght += () => { reached++; lengthAtReach = elastic.GetCurrentLenght(); };
        elastic.OnExitMaxlenght += () => exited++;

        // The end starts 1 unit away and is then moved to 3 units away.
        EngineLoop.Run(0.1f);
        end.position = Vector3.right * 3f;
        EngineLoop.Run(0.1f);
        Assert.Equal((1, 0), (reached, exited));
        // The length reported at the reach is 2, though the end is 3 units away.
        Assert.Equal(2f, lengthAtReach);

        // Coming back to 1 unit fires the exit event once, and the reach count stays at 1.
        end.position = Vector3.right;
        EngineLoop.Run(0.1f);
        Assert.Equal((1, 1), (reached, exited));
        Assert.Equal(1f, elastic.GetCurrentLenght());
    }

    [Fact]
    public void RopeFollowsItsEndsAndKeepsOutOfItsColliders()
    {
        EngineLoop.Reset();
        var rope = Inactive<Rope>(out GameObject go);
        var spline = new GameObject("Spline").AddComponent<CurvySpline>();
        Transform target = At(new Vector3(4f, 0f, 0f));
        TestUtil.Set(rope, "start", At(Vector3.zero));
        TestUtil.Set(rope, "target", target);
        TestUtil.Set(rope, "spline", spline);
        TestUtil.Set(rope, "mesh", go.AddComponent<BuildShapeExtrusion>());
        // Four segments give five points, with an upper length of 10 against a gap of about 4.1,
        // so the rope has slack to sag.
        TestUtil.Set(rope, "segmentCount", 4);
        TestUtil.Set(rope, "maxLenght", 10f);
        TestUtil.Set(rope, "gravityFactor", 1f);
        TestUtil.Set(rope, "tensionParameter", 0.5f);
        var post = new GameObject("Post").AddComponent<RopeCircleCollider>();
        // The circle collider sits between the ends, just off the straight line in z.
        post.transform.position = new Vector3(2f, 0f, -0.3f);
        go.SetActive(true);

        target.position = new Vector3(4f, 0f, 1f);
        // The target moves after activation, and one second of steps lets the rope settle.
        EngineLoop.Run(1f);

        CurvySplineSegment[] points = rope.AllPoints;
        Assert.Equal(5, points.Length);
        Assert.Equal(Vector3.zero, points[0].transform.position);
        Assert.Equal(target.position, points[4].transform.position);
        // The ends stay pinned while gravity pulls the middle point more than 1 unit down.
        Assert.True(points[2].transform.position.y < -1f);
        foreach (CurvySplineSegment point in points)
        {
            Vector3 offset = point.transform.position - post.transform.position;
            // Every point keeps at least about 1 unit from the post's centre in the horizontal x–z
            // plane.
            Assert.True(new Vector2(offset.x, offset.z).magnitude >= 0.999f);
        }
    }

    [Fact]
    public void RopeShapeDrawsItsRopeWithItsPolylineCurve()
    {
        EngineLoop.Reset();
        var shape = Inactive<RopeShape>(out GameObject go);
        var curve = new GameObject("Curve").AddComponent<PolylineCurve>();
        curve.DrawAmount = 1f;
        TestUtil.Set(shape, "_polylineCurve", curve);
        TestUtil.Set(shape, "_start", At(Vector3.zero));
        TestUtil.Set(shape, "_target", At(new Vector3(3f, 0f, 0f)));
        TestUtil.Set(shape, "_spline", new GameObject("Spline").AddComponent<CurvySpline>());
        // Three segments, with a maximum length of 3 equal to the gap, so the rope is drawn from
        // start to target.
        TestUtil.Set(shape, "_segmentCount", 3);
        TestUtil.Set(shape, "_maxLenght", 3f);
        go.SetActive(true);

        EngineLoop.Run(0.1f);

        List<PolylinePoint> points = curve.Polyline.points;
        Assert.Equal(Vector3.zero, points[0].point);
        Assert.Equal(new Vector3(3f, 0f, 0f), points[^1].point);
    }

    static Texture2D Texture(params Color[] pixels)
    {
        var texture = new Texture2D(2, 2);
        // SetPixels fills rows from the bottom left, so red and green form the bottom row and blue
        // and white the top.
        texture.SetPixels(pixels);
        return texture;
    }

    [Fact]
    public void ColorPickerPicksFromItsPalettesOrAHexCodeAndReturnsItOnValidate()
    {
        EngineLoop.Reset();
        var picker = Inactive<ColorPicker>(out GameObject go);
        picker.textureRectTransform = (RectTransform) new GameObject("Palette", typeof(RectTransform)).transform;
        picker.aimRT = (RectTransform) new GameObject("Aim", typeof(RectTransform)).transform;
        picker.aimRT.SetParent(picker.textureRectTransform);
        picker.textureImage = new GameObject().AddComponent<Image>();
        picker.text = new GameObject().AddComponent<TextMeshProUGUI>();
        picker.previews = new[] { new GameObject().AddComponent<Image>() };
        picker.paletteHolder = (RectTransform) new GameObject("Holder", typeof(RectTransform)).transform;
        // One palette button is instantiated from this prefab for each texture, so the holder's
        // child 1 is the second, all-black palette.
        picker.paletteButtonPrefab = EngineLoop.CreatePrefab("Button", typeof(Image), typeof(PaletteButton));
        picker.paletteButtonPrefab.GetComponent<PaletteButton>().image = picker.paletteButtonPrefab.GetComponent<Image>();
        picker.sensitivity = 1f;
        picker.textures = new[]
        {
            Sprite.Create(Texture(Color.red, Color.green, Color.blue, Color.white), new Rect(0f, 0f, 2f, 2f), Vector2.zero),
            Sprite.Create(Texture(Color.black, Color.black, Color.black, Color.black), new Rect(0f, 0f, 2f, 2f), Vector2.zero),
        };
        go.SetActive(true);
        Color validated = Color.clear;
        // Validate hands the chosen colour to this callback.
        picker.onValidate = color => validated = color;
        picker.Initialize();
        Assert.Equal(Color.white, picker.previews[0].color);

        // A press on the palette's lower left, then a drag to the right.
        EngineLoop.SetMouse(new Vector3(-40f, -40f, 0f), true);
        EngineLoop.Step(0.02f);
        // The press on the lower left reads red; dragging to the right along the same row reads
        // green.
        Assert.Equal(Color.red, picker.previews[0].color);
        EngineLoop.SetMouse(new Vector3(10f, -40f, 0f), true);
        EngineLoop.Step(0.02f);
        Assert.Equal(Color.green, picker.previews[0].color);

        // Selecting the all-black palette shows black at once, without a step.
        picker.paletteHolder.GetChild(1).GetComponent<PaletteButton>().Select();
        Assert.Equal(Color.black, picker.previews[0].color);

        picker.TrySetColor("#0000FF");
        // Invalid text is ignored, so the code from the valid call stays.
        picker.TrySetColor("nothex");
        Assert.Equal("#0000FF", picker.text.text);
        picker.Validate();
        Assert.Equal(Color.blue, validated);
        // Validating also deactivates the picker's object.
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void NiceToggleSlidesToItsNewStateAndReportsIt()
    {
        EngineLoop.Reset();
        var toggle = new GameObject().AddComponent<NiceToggle>();
        toggle.backRT = (RectTransform) new GameObject("Back", typeof(RectTransform)).transform;
        // The knob moves within the spare width: (100 - 50) / 2 = 25. So it rests at -25 when off
        // and at +25 when on.
        toggle.backRT.sizeDelta = new Vector2(100f, 50f);
        toggle.centerRT = (RectTransform) new GameObject("Center", typeof(RectTransform)).transform;
        toggle.centerRT.sizeDelta = new Vector2(50f, 50f);
        toggle.backImage = new GameObject().AddComponent<Image>();
        toggle.text = new GameObject().AddComponent<TextMeshProUGUI>();
        toggle.trueSet = new NiceToggle.StateSettings { text = "ON", backColor = Color.green };
        toggle.falseSet = new NiceToggle.StateSettings { text = "OFF", backColor = Color.red };
        var reports = new List<bool>();
        toggle.pressed += reports.Add;
        // Initializing in the off state places the knob at once and reports nothing.
        toggle.Initialize(false);
        Assert.Equal(-25f, toggle.centerRT.anchoredPosition.x);

        toggle.Press();
        // The slide happens over time, and the 0.5 s run lets it finish with the on colour, text
        // and one report of true.
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { true }, reports);
        Assert.Equal(25f, toggle.centerRT.anchoredPosition.x);
        Assert.Equal(Color.green, toggle.backImage.color);
        Assert.Equal("ON", toggle.text.text);
    }

    [Fact]
    public void ProceduralImageModifierReachesTheImageBesideIt()
    {
        EngineLoop.Reset();
        var go = new GameObject();
        var image = go.AddComponent<Image>();

        // The modifier finds the Image already on the same object through its protected graphic
        // reference.
        Assert.Same(image, go.AddComponent<RoundModifier>().Image);
    }
}
