// Stand-in for the Curvy splines asset (CurvySpline, CurvySplineSegment, SplinePathMeshBuilder) (headless: the control points are the spline's child objects, the curve is evaluated from them on demand, no mesh is built).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Bezier here uses automatic handles, which gives the Catmull-Rom curve through the control points.
public enum CurvyInterpolation { Linear, CatmullRom, Bezier }

public class CurvySpline : MonoBehaviour
{
    public CurvyInterpolation Interpolation = CurvyInterpolation.CatmullRom;

    public List<CurvySplineSegment> ControlPoints => GetComponentsInChildren<CurvySplineSegment>(true).Where(cp => cp.transform.parent == transform).ToList();

    public static CurvySpline Create() { return new GameObject("Curvy Spline").AddComponent<CurvySpline>(); }

    public CurvySplineSegment Add()
    {
        var cp = new GameObject("CP" + ControlPoints.Count.ToString("D4")).AddComponent<CurvySplineSegment>();
        cp.transform.SetParent(transform, false);
        return cp;
    }

    // Nothing is cached: the curve is always read from the control points' current positions.
    public void RefreshImmediately() { }

    public void Destroy() { Destroy(gameObject); }

    // World position at tf (0..1 over the whole spline, each segment an equal share).
    public Vector3 Interpolate(float tf)
    {
        var cps = ControlPoints;
        if (cps.Count < 2) return cps.Count == 1 ? cps[0].Position : transform.position;
        int n = cps.Count - 1, i = Mathf.Min((int)(Mathf.Clamp01(tf) * n), n - 1);
        float t = Mathf.Clamp01(tf) * n - i;
        Vector3 a = cps[Mathf.Max(i - 1, 0)].Position, b = cps[i].Position, c = cps[i + 1].Position, d = cps[Mathf.Min(i + 2, n)].Position;
        if (Interpolation == CurvyInterpolation.Linear) return Vector3.Lerp(b, c, t);
        return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * (t * t) + (3f * b - a - 3f * c + d) * (t * t * t));
    }

    // World direction of the curve at tf.
    public Vector3 GetTangent(float tf)
    {
        const float e = 0.001f;
        return (Interpolate(Mathf.Min(tf + e, 1f)) - Interpolate(Mathf.Max(tf - e, 0f))).normalized;
    }
}

public class CurvySplineSegment : MonoBehaviour
{
    public CurvySpline Spline => transform.parent == null ? null : transform.parent.GetComponent<CurvySpline>();

    public Vector3 Position { get => transform.position; set => transform.position = value; }
}

[RequireComponent(typeof(MeshFilter)), RequireComponent(typeof(MeshRenderer))]
public class SplinePathMeshBuilder : MonoBehaviour
{
    public enum MeshScaleModifier { ControlPoint }

    public CurvySpline Spline;
    public MeshScaleModifier ScaleModifier;
    public int CapSegments;
    public float CapWidth, CapHeight;

    public static SplinePathMeshBuilder Create() { return new GameObject("Curvy Mesh").AddComponent<SplinePathMeshBuilder>(); }
}
