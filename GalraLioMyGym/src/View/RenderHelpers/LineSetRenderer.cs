/*
 * Builds one dynamic mesh of flat quads, one quad per line segment, and draws it with this
 * object's transform. Callers clear it with Reset, add segments with AddLine, and upload with
 * Finish; Draw also calls Finish whenever the data is dirty. The vertex, UV and index lists are
 * shared state that Reset, AddLine and SetCapacities fill and Finish copies into the mesh. The
 * dirty flag is set by Reset and AddLine and cleared only by a successful upload. Drawing happens
 * per camera through Camera.onPreCull, and only while playing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GalraLio.MyGym.View.RenderHelpers {
[ExecuteInEditMode]
[AddComponentMenu("Kingdom/View/Render Helpers/Line Set Renderer")]
public class LineSetRenderer : MonoBehaviour
{
	/// <summary>
	/// Minimum quad capacity: Reset raises any request at or below this to 8 quads.
	/// </summary>
	public static readonly int initialReserve = 8;

	public Material material;
	public float lineWidth = 1f;

	Mesh mesh;
	bool dirty = false;

	/// <summary>
	/// Created only when the property is first read, and Draw passes a block only once it exists,
	/// so reading the property is what makes draws use it.
	/// </summary>
	MaterialPropertyBlock materialPropertyBlock_ = null;
	public MaterialPropertyBlock materialPropertyBlock {
		get {
			if (materialPropertyBlock_ == null) materialPropertyBlock_ = new MaterialPropertyBlock();
			return materialPropertyBlock_;
		}
	}

	List<Vector3> vertices = null;
	List<Vector2> uvs = null;
	List<int> indices = null;

	/// <summary>
	/// False after a Reset with no lines added, because the lists are empty; Draw then draws
	/// nothing.
	/// </summary>
	public bool isValid {
		get {
			return vertices != null && vertices.Count > 0
				&& indices != null && indices.Count > 0
				&& uvs != null && uvs.Count > 0
				&& mesh != null && mesh.subMeshCount > 0
				;
		}
	}

	void Awake()
	{
		mesh = new Mesh();
		mesh.MarkDynamic();
	}

	void Start () 
	{
	}

	void OnEnable()
	{
		// Subscribing only in play mode keeps edit-mode instances from drawing through this path;
		// OnDisable uses the same test so each add is paired with a remove.
		if (Application.isPlaying) {
			Camera.onPreCull += OnCameraPreRender;
		}
	}
	
	void OnDisable()
	{
		if (Application.isPlaying) {
			Camera.onPreCull -= OnCameraPreRender;
		}
	}

	public void Reset(int reserveQuads = 0)
	{
		// Creates the mesh here if none exists yet; clearing the lists below keeps their capacity.
		if (mesh == null) {
			mesh = new Mesh();
			mesh.MarkDynamic();
		}

		// For example, Reset(3) and Reset(8) both reserve 8 quads (32 vertices, 48 indices), while
		// Reset(20) reserves 20.
		if (reserveQuads <= initialReserve) reserveQuads = initialReserve;

		SetCapacities(reserveQuads);

		vertices.Clear();
		indices.Clear();
		uvs.Clear();

		dirty = true;
	}

	public void AddLine(Vector3 start, Vector3 end, float width = 0f)
	{
		var delta = end-start;
		// Segments shorter than Epsilon are skipped, and so are all segments while any scale axis
		// is zero.
		if (delta.sqrMagnitude < Mathf.Epsilon
		 || transform.localScale.x == 0 || transform.localScale.y == 0 || transform.localScale.z == 0) return;

		// A width of zero or less falls back to lineWidth.
		if (width <= 0f) width = lineWidth;

		float halfwidth = width * 0.5f;

		if (vertices == null || indices == null || uvs == null) Reset();

		int idx = vertices.Count;
		Vector3 dir = delta.normalized;
		// The normal lies in the horizontal plane; a vertical segment gives a zero cross product,
		// so the quad collapses to a line. For start (0,0,0), end (2,0,0) and width 1, the normal
		// is (0,0,1) and the quad runs x from -0.5 to 2.5 and z from -0.5 to 0.5, extending
		// halfwidth past each end.
		Vector3 normal = Vector3.Cross(delta, Vector3.up).normalized;

		// UV x is -1 on one long edge and +1 on the other, so a shader can tell the side of the
		// line; y is always 0.
		vertices.Add(start - dir * halfwidth + normal * halfwidth); uvs.Add(new Vector2(-1, 0)); // 0
		vertices.Add(start - dir * halfwidth + normal * -halfwidth); uvs.Add(new Vector2(+1, 0)); // 1
		vertices.Add(end + dir * halfwidth + normal * -halfwidth); uvs.Add(new Vector2(+1, 0)); // 2
		vertices.Add(end + dir * halfwidth + normal * halfwidth); uvs.Add(new Vector2(-1, 0)); // 3

		// Two triangles, (3,1,0) and (2,1,3), share the diagonal 1–3.
		indices.Add(idx+3);
		indices.Add(idx+1);
		indices.Add(idx+0);
		indices.Add(idx+2);
		indices.Add(idx+1);
		indices.Add(idx+3);

		dirty = true;
	}

	public void Finish() 
	{
		// The mesh is uploaded only when dirty and all lists hold data; otherwise dirty stays set.
		// UploadMeshData(false) keeps the mesh readable.
		if (dirty && mesh != null && indices != null && uvs != null && vertices != null
		 && vertices.Count > 0 && indices.Count > 0 && uvs.Count > 0) {
			mesh.MarkDynamic();
			mesh.Clear(false);
			mesh.SetVertices(vertices);
			mesh.SetTriangles(indices, 0);
			mesh.SetUVs(0, uvs);
			mesh.UploadMeshData(false);
			dirty = false;
		}
	}

	public void ReserveMore(int newLinesCountReserve = 0)
	{
		// Capacity is grown only when needed. With no argument it grows by the square root of the
		// current line count, at least 1: 100 lines give 110 and 0 lines give 1. An explicit count
		// at or below the current line count does nothing.
		int oldLinesCount = vertices == null ? 0 : vertices.Count/4;
		if (newLinesCountReserve <= 0) {
			newLinesCountReserve = oldLinesCount + System.Math.Max(1, (int)System.Math.Sqrt(oldLinesCount));
		} else {
			if (newLinesCountReserve <= oldLinesCount) return;
		}
		
		SetCapacities(newLinesCountReserve);
	}

	/// <summary>
	/// Creates each missing list, and otherwise only raises capacity and never shrinks it: 4
	/// vertices and UVs and 6 indices per quad.
	/// </summary>
	void SetCapacities(int reserveQuads)
	{
		int reserveVertices = reserveQuads * 4;
		if (vertices == null) {
			vertices = new List<Vector3>(reserveVertices);
		} else {
			if (reserveVertices > vertices.Capacity) vertices.Capacity = reserveVertices;
		}
		if (uvs == null) {
			uvs = new List<Vector2>(reserveVertices);
		} else {
			if (reserveVertices > uvs.Capacity) uvs.Capacity = reserveVertices;
		}

		int reserveIndices = reserveQuads * 6;
		if (indices == null) {
			indices = new List<int>(reserveIndices);
		} else {
			if (reserveIndices > indices.Capacity) indices.Capacity = reserveIndices;
		}
	}

	void OnCameraPreRender(Camera camera)
	{
		if (Application.isPlaying) {
			Draw(camera);
		}
	}

	/// <summary>
	/// The vertices are local, so localToWorldMatrix places the mesh; it is drawn as submesh 0 for
	/// this camera only, on this object's layer.
	/// </summary>
	void Draw(Camera camera)
	{
		if (material != null) {
			if (dirty) Finish(); // finish before repeated call and draw

			if (isValid) {
				if (materialPropertyBlock_ != null) {
					Graphics.DrawMesh(mesh, this.transform.localToWorldMatrix, material, gameObject.layer, camera, 0, materialPropertyBlock_);
				} else {
					Graphics.DrawMesh(mesh, this.transform.localToWorldMatrix, material, gameObject.layer, camera);
				}
			}
		}
	}

	/// <summary>
	/// Sets each material pass and draws at once with DrawMeshNow, skipping any pass whose SetPass
	/// returns false.
	/// </summary>
	void DrawImmediately()
	{
		if (material != null) {
			if (dirty) Finish();

			if (isValid) {
				for (int i = 0; i < material.passCount; i++) {
					if (material.SetPass(i)) {
						Graphics.DrawMeshNow(mesh, this.transform.localToWorldMatrix);
					}
				}
			}
		}
	}
}

} // namespace
