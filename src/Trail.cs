/*
 * Builds a ribbon mesh behind a moving object from a ring buffer of sampled points. Update samples
 * only after the object moves at least minVertexDistance; it adds a point when the rotation turns
 * past maxAngle and otherwise drags the newest point along. Rebuild then turns the points into a
 * quad strip, width wide, along the object's right axis. The mesh lives on a separate hidden
 * GameObject at the world origin, so its vertices are world positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trail : BaseEntity {
	class Point {
		public Vector3 position = Vector3.zero;
		public Quaternion rotation = Quaternion.identity;
		public bool enabled;

		public Point(){
			enabled = false;
		}

		public void update(Vector3 pos, Quaternion rot){
			position = pos;
			rotation = rot;
			enabled = true;
		}
	}

	public float width;
	public float maxAngle = 2f;
	public Material material;
	public float minVertexDistance;
	public int maxPoints = 100;

	public bool emit = true;
	bool finishedEmitting = true;

	/// <summary>
	/// A copy of material, so colour changes on one trail leave the shared material untouched.
	/// </summary>
	Material instanceMaterial;
	GameObject trailObj;
	Mesh mesh;
	Point[] points;
	int startIndex = 0;
	int endIndex = 0;
	Vector3 lastPos;
	Quaternion lastRot;

	List<Vector3> vertices;
	List<int> triangles;

	int Count {
		get {
			// The number of points held in the buffer; for example, startIndex 0 and endIndex 5
			// give 5, and an endIndex one slot behind startIndex counts as full.
			return endIndex == (startIndex-1) ? maxPoints : endIndex - startIndex;
		}
	}
	
	protected override void Awake () {
		base.Awake();

		points = new Point[maxPoints];
		for (int i = 0; i < maxPoints; i++) {
			points[i] = new Point();
		}
		
		trailObj = new GameObject("Trail");
		trailObj.transform.parent = null;
		trailObj.transform.position = Vector3.zero;
		trailObj.transform.rotation = Quaternion.identity;
		trailObj.transform.localScale = Vector3.one;
		MeshFilter meshFilter = trailObj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		mesh = meshFilter.mesh;
		mesh.MarkDynamic();
		trailObj.AddComponent(typeof(MeshRenderer));
		instanceMaterial = new Material(material);
		trailObj.GetComponent<Renderer>().material = instanceMaterial;
		trailObj.hideFlags = HideFlags.HideInHierarchy;
	}
	
	void Update() {
		finishedEmitting = false;
		if(!emit) return;

if (Vector3.Distance(transform.position, lastPos) < minVertexDistance) return;
		
		// only emit when moving
		if ((startIndex==0&&endIndex==0)) {
			InsertPoint(transform);
			InsertPoint(transform);
			
			Rebuild(RebuildMode.RebuildAll);
		} else if(Quaternion.Angle(transform.rotation, points[(endIndex-1+maxPoints)%maxPoints].rotation) > maxAngle){
			InsertPoint(transform);
			Rebuild(RebuildMode.PointAdded);
		} else {
			// The newest point moves to the current position but keeps its rotation, so angle
			// tests are still measured from where that point began.
			points[(endIndex-1+maxPoints)%maxPoints].update(transform.position, points[(endIndex-1+maxPoints)%maxPoints].rotation);
			
			Rebuild(RebuildMode.MoveLastVertices);
		}
		
		lastPos = transform.position;
		lastRot = transform.rotation;
	}
	
	void Rebuild(RebuildMode rebuildMode){
		int count = Count;
		if(count == maxPoints) return;
		
		if(vertices == null){rebuildMode = RebuildMode.RebuildAll;}

		if(rebuildMode == RebuildMode.MoveLastVertices){
			// Vertices are inserted at the front, so indices 0 and 1 belong to the newest point,
			// and only those move.
			vertices[1] = points[(endIndex-1+maxPoints)%maxPoints].position + transform.right * (width*0.5f);
			vertices[0] = points[(endIndex-1+maxPoints)%maxPoints].position - transform.right * (width*0.5f);
		} else {
			if(rebuildMode == RebuildMode.PointAdded){
				// Adds vertices only for points beyond the vertices.Count/2 already built, up to
				// the second-newest point.
				for (int i = vertices.Count / 2; i < count-1; i++) {
					int index = (startIndex + i) % maxPoints;

					vertices.Insert(0, points[index].position + transform.right * (width*0.5f));
					vertices.Insert(0, points[index].position - transform.right * (width*0.5f));

					int idx = index * 2;
					
					triangles.Insert(0, idx);
					triangles.Insert(0, idx - 1);
					triangles.Insert(0, idx - 2);

					triangles.Insert(0, idx - 1);
					triangles.Insert(0, idx);
					triangles.Insert(0, idx + 1);
				}
			} else if (rebuildMode == RebuildMode.RebuildAll) {
				vertices = new List<Vector3>(count * 2);
				triangles = new List<int>((count-1) * 6);
				
				for (int i = 0; i < count; i++) {
					int index = (startIndex + i) % maxPoints;
					
					if(!points[index].enabled)
						break;

					vertices.Insert(0, points[index].position + transform.right * (width*0.5f));
					vertices.Insert(0, points[index].position - transform.right * (width*0.5f));

					if(i > 0){
						// For i = 1, idx 2 adds triangles (0,1,2) and (3,2,1), which form one quad
						// across two points; inserting at the front reverses each group.
						int idx = i * 2;
						triangles.Insert(0, idx);
						triangles.Insert(0, idx - 1);
						triangles.Insert(0, idx - 2);
						
						triangles.Insert(0, idx - 1);
						triangles.Insert(0, idx);
						triangles.Insert(0, idx + 1);
					}
				}
			}else{
				return;
			}
		}
		
		if(vertices.Count > maxPoints*2){
			vertices.RemoveRange(maxPoints*2, vertices.Count - maxPoints*2);
		}
		if(triangles.Count > maxPoints * (maxPoints-1) * 6){
			triangles.RemoveRange((maxPoints-1)*6, triangles.Count - maxPoints*2);
		}
		
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
	}
	
	public void Clear () {
		for (int i = maxPoints - 1; i >= 0; i--) {
			points[i].enabled = false;
		}
		
		endIndex = 0;
		startIndex = 0;

		trailObj.GetComponent<Renderer>().enabled = false;
	}

	void InsertPoint(Transform trans){
		InsertPoint(trans.position, trans.rotation);
	}
	void InsertPoint(Vector3 pos, Quaternion rot){
		points[endIndex].update(pos, rot);
		
		// When the write position reaches startIndex, the oldest point is discarded by advancing
		// startIndex.
		endIndex = ++endIndex % maxPoints;
		
		if (endIndex == startIndex) {
			startIndex = ++startIndex % maxPoints;
		}

		// The renderer stays off until two points exist, and Clear turns it off again.
		if(Count >= 2)
			trailObj.GetComponent<Renderer>().enabled = true;
	}
}
