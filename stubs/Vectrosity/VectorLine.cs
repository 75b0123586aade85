// Stand-in for Vectrosity's VectorLine (older array-and-Material API): nothing is drawn; MakeSpline and GetPoint3D01 compute a real spline.
using System;
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous, Discrete }
	public enum Joins { Weld, None, Fill }

	public class VectorLine {
		readonly Vector3[] points;
		public bool useViewportCoords;
		public bool collider;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins) {
			if (points == null) throw new ArgumentNullException("points");
			this.points = points;
		}

		/// <summary>A Catmull-Rom spline through all control points, sampled evenly per segment into the line's points (first and last are the ends).</summary>
		public void MakeSpline(Vector3[] controlPoints) {
			int n = controlPoints.Length, count = points.Length;
			if (n == 0 || count == 0) return;
			for (int i = 0; i < count; i++) {
				float t = count == 1 ? 0f : (float)i / (count - 1) * (n - 1);
				int k = Math.Min((int)t, Math.Max(n - 2, 0));
				float u = t - k;
				if (n == 1) { points[i] = controlPoints[0]; continue; }
				Vector3 p0 = controlPoints[Math.Max(k - 1, 0)], p1 = controlPoints[k], p2 = controlPoints[k + 1], p3 = controlPoints[Math.Min(k + 2, n - 1)];
				points[i] = CatmullRom(p0, p1, p2, p3, u);
			}
		}

		static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u) {
			float u2 = u * u, u3 = u2 * u;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
		}

		/// <summary>The point at fraction t (0..1) of the line's length, measured along its points.</summary>
		public Vector3 GetPoint3D01(float t) {
			if (points.Length == 0) return Vector3.zero;
			t = Mathf.Clamp01(t);
			float total = 0f;
			for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
			float want = t * total;
			for (int i = 1; i < points.Length; i++) {
				float seg = Vector3.Distance(points[i - 1], points[i]);
				if (seg > 0f && want <= seg) return Vector3.Lerp(points[i - 1], points[i], want / seg);
				want -= seg;
			}
			return points[points.Length - 1];
		}
	}
}
