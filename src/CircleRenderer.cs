/*
 * Draws a circle outline in the object's local XY plane with a LineRenderer, fixing the point
 * count once in Awake and rewriting every point each frame so radius changes show.
 */
using UnityEngine;
using System;

public class CircleRenderer : MonoBehaviour {

	public float detail = 0.01f;
	public float radius = 1;
	public float thickness = 0.02f;

	private int size;

	private LineRenderer lineRenderer;

	private void Awake() {
		float lineSegment = 2 * (float)Math.PI / detail;
		// With detail 0.01, 2π/0.01 ≈ 628.3 truncates to 628, plus one gives 629 points.
		size = (int)(lineSegment);
		size += 1;

        lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = new Material (Shader.Find ("Particles/Additive"));
		lineRenderer.SetWidth(thickness, thickness);
		lineRenderer.SetVertexCount (size);
		lineRenderer.useWorldSpace = false;
	}

	private void Update() {
		float angle = 0;

		for(int i = 0; i < size; i++) {
			angle += detail;

			float x = radius * Mathf.Cos (angle);
			float y = radius * Mathf.Sin (angle);
			Vector3 pos = new Vector3 (x, y, 0);

			lineRenderer.SetPosition(i, pos);
		}
	}
}
