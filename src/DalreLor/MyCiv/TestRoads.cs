/*
 * Builds a flat hex-grid mesh covering every cell from (0,0) up to the largest x and y found in
 * the road list, with six corner vertices and four triangles per cell. Each cell's UVs are shifted
 * into one tile of an 8x8 texture atlas, chosen by the road value at that cell, or tile (0,0) when
 * no road lists it. The finished mesh replaces the shared mesh of the attached MeshFilter.
 */
using UnityEngine;
using System.Collections.Generic;
namespace DalreLor.MyCiv{
[System.Serializable]
public class HexRoad{
	public int x;
	public int y;
	public int value;	
}
public class TestRoads : MonoBehaviour {
	public List<HexRoad> roads;
	
	public void Generate(){
		int maxX=0;
		int maxY=0;
		float size = 20;
		float w = size*2;
		// h is the width of a pointy-top hex, sqrt(3)/2*40 ≈ 34.64, and odd rows shift right by
		// half of it.
		float h = Mathf.Sqrt(3)/2*w;
		float oddoffset = h*.5f;
		float hh = size*.5f;
		// s is one atlas tile, 1/8 of the texture; the six UV points place the hex corners inside
		// that tile.
		float s = 0.125f;
		float p0 = s*.5f;
		float p1 = s;
		float p2 = s*.25f;
		Vector2 _uv = new Vector2(p0,p1);
		Vector2 _uv1 = new Vector2(p1,p0+p2);
		Vector2 _uv2 = new Vector2(p1,p2);
		Vector2 _uv3 = new Vector2(p0,0);
		Vector2 _uv4 = new Vector2(0,p2);
		Vector2 _uv5 = new Vector2(0,p0+p2);
		
		for(int i=0;i<roads.Count;i++){
			HexRoad rd = roads[i];
			maxX = System.Math.Max(maxX,rd.x);
			maxY = System.Math.Max(maxY,rd.y);
		}
		
		List<Vector3> verts = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Vector2> uvs = new List<Vector2>();
		List<Vector3> normals = new List<Vector3>();
		int index=0;
		for(int y=0;y<=maxY;y++){
			for(int x=0;x<=maxX;x++){
				// Rows are 1.5*size = 30 apart; for example x=1, y=1 gives c.x ≈ 34.64+17.32+17.32
				// = 69.28 and c.z = 50.
				Vector3 c = new Vector3(x*h+(y%2)*oddoffset+oddoffset,0,y*size*1.5f+size);
				
				verts.Add(new Vector3(c.x,0,c.z+size));
				verts.Add(new Vector3(c.x+oddoffset,0,c.z+hh));
				verts.Add(new Vector3(c.x+oddoffset,0,c.z-hh));
				verts.Add(new Vector3(c.x,0,c.z-size));
				verts.Add(new Vector3(c.x-oddoffset,0,c.z-hh));
				verts.Add(new Vector3(c.x-oddoffset,0,c.z+hh));
			
				Vector2 _offset = GetUVFromRoad(x,y);
				uvs.Add(_offset+_uv);uvs.Add(_offset+_uv1);uvs.Add(_offset+_uv2);uvs.Add(_offset+_uv3);uvs.Add(_offset+_uv4);uvs.Add(_offset+_uv5);
				
				// The four triangles cover the hexagon without a center vertex, using only the six
				// corners just added.
				triangles.Add(index+0);triangles.Add(index+1);triangles.Add(index+2);
				triangles.Add(index+2);triangles.Add(index+3);triangles.Add(index+0);
				
				triangles.Add(index+3);triangles.Add(index+5);triangles.Add(index+0);
				
				triangles.Add(index+3);triangles.Add(index+4);triangles.Add(index+5);
				
				index+=6;
			}
		}
		
		for(int i=0;i<verts.Count;i++){
			normals.Add(Vector3.up);
		}
		
		
		Mesh mesh = new Mesh();
		mesh.vertices = verts.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.normals = normals.ToArray();
		mesh.uv = uvs.ToArray();
		
		
		this.GetComponent<MeshFilter>().sharedMesh = mesh;
	}
	
	public Vector2 GetUVFromRoad(int x,int y){
		// This is a linear search for each cell, and a duplicate (x,y) entry resolves to the first
		// match.
		HexRoad rd = roads.Find((HexRoad r)=>{return (r.x==x && r.y==y);});
		if(rd==null)
			return new Vector2(0,0);
		return GetUVFromRoadValue(rd.value);	
	}
	
	public Vector2 GetUVFromRoadValue(int value){
		// The value is read row-major in the 8-wide atlas; for example 10 gives _y=1 and _x=2, so
		// the offset is (0.25, 0.125).
		int _y = value/8;
		int _x = value-_y*8;
		return new Vector2(_x*0.125f,_y*0.125f);
	}
}
}
