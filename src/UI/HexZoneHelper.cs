/*
 * Draws a hexagonal zone, or any closed polygon, as the RageSpline on the same GameObject, sized
 * from the hex grid's hexSize. Awake caches the spline and the HexWorld.instance singleton, and
 * every public method uses them, so none may run before Awake. SetPosition lays six corners around
 * a grid center, SetPoints rebuilds the outline from a caller's vertex list, and the color setters
 * change its look; each ends by refreshing the mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.UI
{

    public class HexZoneHelper : MonoBehaviour
    {
        private RageSpline _rageSpline;
        private DalreLor.Shared.Hex.HexWorld _hexWorld;

        private void Awake()
        {
            this._rageSpline = GetComponent<RageSpline>();
            this._hexWorld = DalreLor.Shared.Hex.HexWorld.instance;
        }

        private void InitRageSpline()
        {
            float hexSize = this._hexWorld.hexSize * 0.9F;
            float halfSide = hexSize * 0.5F;
            float side = hexSize * 2F;
            float shape_width = Mathf.Sqrt(3F) / 2F * side;
            float half = shape_width * 0.5F;

            Vector3 p0 = new Vector3(half,   0,  halfSide);
            Vector3 p1 = new Vector3(half,   0, -halfSide);
            Vector3 p2 = new Vector3(  0,    0, -hexSize);
            Vector3 p3 = new Vector3(-half,  0, -halfSide);
            Vector3 p4 = new Vector3(-half,  0,  halfSide);
            Vector3 p5 = new Vector3(  0,    0,  hexSize);
            this._rageSpline.SetPointWorldSpace(0, p0);
            this._rageSpline.SetPointWorldSpace(1, p1);
            this._rageSpline.SetPointWorldSpace(2, p2);
            this._rageSpline.SetPointWorldSpace(3, p3);
            this._rageSpline.SetPointWorldSpace(4, p4);
            this._rageSpline.SetPointWorldSpace(5, p5);
            this._rageSpline.SetOutlineColor1(Color.green);
            this._rageSpline.RefreshMesh();
        }

        public void RefreshMesh()
        {
            this._rageSpline.RefreshMesh();
        }

        /// <summary>
        /// Writes a hexagon centered on pos.x and pos.z at height 1, with two corners on the z axis
        /// and circumradius r = 0.9 × hexSize; pos.y is ignored. With hexSize 1: r = 0.9, halfSide
        /// = 0.45, half = √3/2 × 0.9 ≈ 0.779, giving corners (±0.779, ±0.45) and (0, ±0.9) around
        /// the center, set in perimeter order into indices 0 to 5.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            float x = pos.x;
            float z = pos.z;
            float hexSize = this._hexWorld.hexSize * 0.9F;
            float halfSide = hexSize * 0.5F;
            float side = hexSize * 2F;
            float shape_width = Mathf.Sqrt(3F) / 2F * side;
            float half = shape_width * 0.5F;

            Vector3 p0 = new Vector3(x + half, 1F, z + halfSide);
            Vector3 p1 = new Vector3(x + half, 1F, z - halfSide);
            Vector3 p2 = new Vector3(x, 1F, z - hexSize);
            Vector3 p3 = new Vector3(x - half, 1F, z - halfSide);
            Vector3 p4 = new Vector3(x - half, 1F, z + halfSide);
            Vector3 p5 = new Vector3(x, 1F, z + hexSize);
            this._rageSpline.SetPointWorldSpace(0, p0);
            this._rageSpline.SetPointWorldSpace(1, p1);
            this._rageSpline.SetPointWorldSpace(2, p2);
            this._rageSpline.SetPointWorldSpace(3, p3);
            this._rageSpline.SetPointWorldSpace(4, p4);
            this._rageSpline.SetPointWorldSpace(5, p5);
            this._rageSpline.RefreshMesh();
        }

        public void SetOutlineColor(Color color)
        {
            this._rageSpline.SetOutlineColor1(color);
            this._rageSpline.RefreshMesh();
        }

        public void SetFillColor(Color color)
        {
            this._rageSpline.SetFillColor1(color);
            this._rageSpline.RefreshMesh();
        }

        /// <summary>
        /// Rebuilds the spline from a closed polygon in world coordinates; at least three vertices
        /// are needed since indices 0 to 2 are read directly, and with exactly three the loop adds
        /// nothing. Each point's first handle lies beyond it on the line away from the next vertex,
        /// the second away from the previous one, wrapping between last and first.
        /// </summary>
        public void SetPoints(List<Vector3> vertices)
        {
            Vector3 lastPos = transform.position;

            transform.position = new Vector3(-lastPos.x, 1F, 0);

            this._rageSpline.ClearPoints();
            // Points are placed in world space with the rotation cleared; the object is turned 90°
            // about X only after RefreshMesh.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0)); // correction to build mesh

            Vector3 vertex1 = vertices[0];
            Vector3 vertex2 = vertices[1];
            Vector3 vertex3 = vertices[2];
            Vector3 vertex6 = vertices[vertices.Count - 1];

            // For the first vertex the previous neighbour is the last vertex, which closes the
            // loop.
            Vector3 dir23 = Vector3Lerp(vertex1, vertex6, -0.1F);
            Vector3 dir21 = Vector3Lerp(vertex1, vertex2, -0.1F);

            Vector3 dir12 = Vector3Lerp(vertex2, vertex1, -0.1F);
            Vector3 dir13 = Vector3Lerp(vertex2, vertex3, -0.1F);

            this._rageSpline.AddPointWorldSpaceAll(0, vertex1, dir21, dir23, 1F, false);
            this._rageSpline.AddPointWorldSpaceAll(1, vertex2, dir13, dir12, 1F, false);

            for (int i = 2; i < vertices.Count - 1; i++)
            {
                Vector3 dirIn = Vector3Lerp(vertices[i], vertices[i + 1], -0.1F);
                Vector3 dirOut = Vector3Lerp(vertices[i], vertices[i - 1], -0.1F);
                this._rageSpline.AddPointWorldSpaceAll(i, vertices[i], dirIn, dirOut, 1F, false);
            }

            // For the last vertex the next neighbour is vertex1, closing the loop from the other
            // side.
            Vector3 dir61 = Vector3Lerp(vertex6, vertices[vertices.Count - 2], -0.1F);
            Vector3 dir65 = Vector3Lerp(vertex6, vertex1, -0.1F);

            this._rageSpline.AddPointWorldSpaceAll(vertices.Count - 1, vertex6, dir65, dir61, 1F, false);
            this._rageSpline.VertexDensity = 5;
            this._rageSpline.RefreshMesh();
            transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        }

        /// <summary>
        /// Unlike Vector3.Lerp, which clamps to 0..1, this allows negative values. Example: v1
        /// (0,0,0), v2 (10,0,0), value -0.1 gives (-1,0,0), one tenth of the edge beyond v1, away
        /// from v2.
        /// </summary>
        private Vector3 Vector3Lerp(Vector3 v1, Vector3 v2, float value)
        {
            return new Vector3(v1.x + (v2.x - v1.x) * value, v1.y + (v2.y - v1.y) * value, v1.z + (v2.z - v1.z) * value);
        }
    }
}
