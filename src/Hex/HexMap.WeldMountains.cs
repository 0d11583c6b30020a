/*
 * Builds per-hex mountain meshes and reshapes vertex heights where two Mountain hexes meet. With n
 * = 2^tessellationLevel, GenerateMountain lays a hex out as 2n+1 rows of vertices that grow from
 * n+1 to 2n+1 and shrink back to n+1. It also sets heights, blended UV2 and colours, and
 * triangles. Both WeldMountains overloads index that same row layout inside one shared vertex
 * array, starting at each Center's vertexIndex, and set isWeld on each Mountain they visit, so the
 * visiting order decides which side of a seam writes and which copies. GetPrevCoast and
 * GetNextCoast step to an adjacent coast edge around a hex.
 */
using UnityEngine;
using DalreLor.MyCiv;
using System;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Utils;
using System.Collections.Generic;

namespace DalreLor.Shared.Hex
{
    public partial class HexMap
    {
        /// <summary>
        /// Returns the coast edge reached by turning from edge coast toward edge (coast + 1) % 6.
        /// If c's own edge (coast + 1) % 6 is a coast, the result is that edge on c. Otherwise the
        /// result is the neighbor across that edge, with its edge (coast + 5) % 6. Example: coast 0
        /// gives (c, 1) when c.isCoast[1] is true, else (neighbor across edge 1, edge 5). A coast
        /// value outside 0 to 5 falls through to a default NextCoastInfo.
        /// </summary>
        NextCoastInfo GetPrevCoast(Center c, int coast)
        {
            switch (coast)
            {
                case 0:
                    if (c.isCoast[1]) return new NextCoastInfo(c, 1);
                    else
                    {
                        HexPoint point = c.GetNeighbor(1);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 5);
                    }
                case 1:
                    if (c.isCoast[2]) return new NextCoastInfo(c, 2);
                    else
                    {
                        HexPoint point = c.GetNeighbor(2);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 0);
                    }
                case 2:
                    if (c.isCoast[3]) return new NextCoastInfo(c, 3);
                    else
                    {
                        HexPoint point = c.GetNeighbor(3);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 1);
                    }
                case 3:
                    if (c.isCoast[4]) return new NextCoastInfo(c, 4);
                    else
                    {
                        HexPoint point = c.GetNeighbor(4);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 2);
                    }
                case 4:
                    if (c.isCoast[5]) return new NextCoastInfo(c, 5);
                    else
                    {
                        HexPoint point = c.GetNeighbor(5);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 3);
                    }
                case 5:
                    if (c.isCoast[0]) return new NextCoastInfo(c, 0);
                    else
                    {
                        HexPoint point = c.GetNeighbor(0);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 4);
                    }
            }
            return new NextCoastInfo();
        }

        /// <summary>
        /// Mirror of GetPrevCoast, turning the other way. The result is c's edge (coast + 5) % 6
        /// when that edge is a coast, otherwise the neighbor across that edge with its edge (coast
        /// + 1) % 6. Example: coast 0 gives (c, 5) when c.isCoast[5] is true, else (neighbor across
        /// edge 5, edge 1). A coast outside 0 to 5 returns a default NextCoastInfo.
        /// </summary>
        NextCoastInfo GetNextCoast(Center c, int coast)
        {
            switch (coast)
            {
                case 0:
                    if (c.isCoast[5]) return new NextCoastInfo(c, 5);
                    else
                    {
                        HexPoint point = c.GetNeighbor(5);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 1);
                    }
                case 1:
                    if (c.isCoast[0]) return new NextCoastInfo(c, 0);
                    else
                    {
                        HexPoint point = c.GetNeighbor(0);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 2);
                    }
                case 2:
                    if (c.isCoast[1]) return new NextCoastInfo(c, 1);
                    else
                    {
                        HexPoint point = c.GetNeighbor(1);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 3);
                    }
                case 3:
                    if (c.isCoast[2]) return new NextCoastInfo(c, 2);
                    else
                    {
                        HexPoint point = c.GetNeighbor(2);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 4);
                    }
                case 4:
                    if (c.isCoast[3]) return new NextCoastInfo(c, 3);
                    else
                    {
                        HexPoint point = c.GetNeighbor(3);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 5);
                    }
                case 5:
                    if (c.isCoast[4]) return new NextCoastInfo(c, 4);
                    else
                    {
                        HexPoint point = c.GetNeighbor(4);
                        return new NextCoastInfo(GetCenter(point.x, point.y), 0);
                    }
            }
            return new NextCoastInfo();
        }        
        /// <summary>
        /// Computes per-vertex tangents from positions, normals and the first UV set, and assigns
        /// them to theMesh.tangents. Each triangle adds its u-direction (into tan1) and v-direction
        /// (into tan2) to all three of its corners, so a shared vertex gets the sum over its
        /// triangles. A second pass makes each sum perpendicular to the vertex normal and stores a
        /// handedness sign in w. The mesh needs normals and uv arrays as long as its vertex array.
        /// </summary>
        public void CreateTangents(Mesh theMesh)
        {
            //speed up math by copying the mesh arrays
            int vertexCount = theMesh.vertexCount;
            Vector3[] vertices = theMesh.vertices;
            Vector3[] normals = theMesh.normals;
            Vector2[] texcoords = theMesh.uv;
            int[] triangles = theMesh.triangles;
            // Integer division, so any trailing indices that do not fill a whole triangle are
            // ignored.
            int triangleCount = triangles.Length / 3;

            //variable definitions
            Vector4[] tangents = new Vector4[vertexCount];
            // Per-vertex running sums: tan1 collects the direction in which u grows, and tan2 the
            // direction in which v grows, over every triangle that uses the vertex.
            Vector3[] tan1 = new Vector3[vertexCount];
            Vector3[] tan2 = new Vector3[vertexCount];
            int tri = 0;

            for (int i = 0; i < (triangleCount); i++)
            {
                int i1 = triangles[tri];
                int i2 = triangles[tri + 1];
                int i3 = triangles[tri + 2];

                Vector3 v1 = vertices[i1];
                Vector3 v2 = vertices[i2];
                Vector3 v3 = vertices[i3];

                Vector2 w1 = texcoords[i1];
                Vector2 w2 = texcoords[i2];
                Vector2 w3 = texcoords[i3];

                // Object-space edge vectors from the first corner to the other two. Below they are
                // paired with the matching UV deltas: s along u, t along v.
                float x1 = v2.x - v1.x;
                float x2 = v3.x - v1.x;
                float y1 = v2.y - v1.y;
                float y2 = v3.y - v1.y;
                float z1 = v2.z - v1.z;
                float z2 = v3.z - v1.z;

                float s1 = w2.x - w1.x;
                float s2 = w3.x - w1.x;
                float t1 = w2.y - w1.y;
                float t2 = w3.y - w1.y;

                // Inverse of the UV-delta determinant. Example: UVs (0,0), (1,0), (0,1) give s1=1,
                // t1=0, s2=0, t2=1 and r=1, so tangent is v2-v1 and tangent2 is v3-v1. Collinear
                // UVs make the determinant 0, r infinite, and that triangle adds infinities or NaN
                // to its vertices' sums.
                float r = 1.0f / (s1 * t2 - s2 * t1);

                // Solving the 2x2 system that maps the UV deltas onto the edge vectors gives the
                // directions in which u (tangent) and v (tangent2) increase across this triangle.
                Vector3 tangent = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
                Vector3 tangent2 = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

                tan1[i1] += tangent;
                tan1[i2] += tangent;
                tan1[i3] += tangent;

                tan2[i1] += tangent2;
                tan2[i2] += tangent2;
                tan2[i3] += tangent2;

                tri += 3;
            }

            for (int i = 0; i < (vertexCount); i++)
            {
                Vector3 n = normals[i];
                Vector3 t = tan1[i];

                // OrthoNormalize normalizes n, removes from t its component along n, then
                // normalizes t. The stored tangent is therefore unit length and lies in the plane
                // of the normal.
                Vector3.OrthoNormalize(ref n, ref t);
                tangents[i].x = t.x;
                tangents[i].y = t.y;
                tangents[i].z = t.z;
                // w is -1 when cross(n, t) points away from the summed v-direction tan2, as with
                // mirrored UVs, and +1 otherwise.
                tangents[i].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0.0f) ? -1.0f : 1.0f;
            }

            // The arrays above are local, so only this assignment changes the mesh.
            theMesh.tangents = tangents;
        }

        /// <summary>
        /// Reshapes heights near every side shared by two Mountain hexes, inside one vertex array
        /// that holds all hexes, each starting at its Center.vertexIndex. On each handled side, a
        /// strip of rows next to that side gets a ramp height plus a random offset from
        /// _randomMountain.NextFloatRange(-1f, 1f). Sides 0, 1 and 5 are handled only while the
        /// neighbor is not yet welded. Sides 2, 3 and 4 are handled only after the neighbor is
        /// welded, and there the boundary vertices are first copied whole from the neighbor.
        /// </summary>
        void WeldMountains(Mesh mesh)
        {
            try
            {
                // Mesh.vertices hands back a copy, so every edit below lands in this array and
                // reaches the mesh only at the assignment after the loop.
                Vector3[] vertices = mesh.vertices;

                foreach (Center c in centers)
                {
                    if (c.biome == BiomeEnum.Mountain)
                    {
                        // Indexed 0 to 5 by side below, so six neighbors are expected in side
                        // order. A null from GetCenter skips that side.
                        List<HexPoint> neighbors = c.GetNeighborsHex();
                        HexPoint point = neighbors[0];
                        Center nc = GetCenter(point.x, point.y);

                        // Edge 0
                        if (nc != null && nc.biome == BiomeEnum.Mountain)
                        {
                            // Side 0 runs along the ends of upper-half rows 1 to n. Row 0 has n+1
                            // vertices and row 1 has n+2, so (n+1)*2 past c.vertexIndex is the
                            // last vertex of row 1. numVerticesPerSide tracks the current row's
                            // length.
                            int sideVertexCount = (int)Mathf.Pow(2, world.tessellationLevel);
                            int vertexIndex = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            int numVerticesPerSide = vertexIndex + 1;
                            vertexIndex *= 2;
                            vertexIndex += c.vertexIndex;
                            int xCount = 2;
                            // Strip width starts at 2 and grows by one per row up to maxXCount,
                            // which is n/2 + 1 after the int cast.
                            int maxXCount = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            int xVertexIndex = vertexIndex;
                            // Base ramp height is the y of the vertex halfway through this hex's
                            // block, divided by 1.5 here and once more per level above 1, giving y
                            // / 1.5^L in total. The other five sides compute the same start value.
                            float height = vertices[c.vertexIndex + (world.numVerticesPerMountain - 1) / 2].y / 1.5f;
                            for (int k = 1; k < world.tessellationLevel; k++)
                            {
								height /= 1.5f;
                            }
                            // Runs only when the neighbor has not been welded earlier. isWeld is
                            // not reset anywhere in this method.
                            if (!nc.isWeld)
                            {
                                for (int i = 1; i <= sideVertexCount; i++)
                                {
                                    for (int j = 1; j <= xCount; j++)
                                    {
                                        // Walks backward from the row's last vertex and replaces
                                        // only y, so x and z stay where GenerateMountain put them.
                                        Vector3 tmpVertice = vertices[xVertexIndex];
                                        tmpVertice.y = height + _randomMountain.NextFloatRange(-1f, 1f);
                                        vertices[xVertexIndex] = tmpVertice;
                                        xVertexIndex--;
                                    }
                                    if (xCount < maxXCount) xCount++;

                                    // Rows 1 to n each have one more vertex than the row before,
                                    // so adding the incremented length moves from one row's last
                                    // vertex to the next row's last vertex.
                                    numVerticesPerSide++;
                                    vertexIndex += numVerticesPerSide;
                                    xVertexIndex = vertexIndex;
                                    // Before the final pass over row n, the widest row, the walk
                                    // starts one vertex in and the strip narrows by one, leaving
                                    // that row's end vertex untouched.
                                    if (i == sideVertexCount - 1)
                                    {
                                        xVertexIndex--;
                                        xCount--;
                                    }
                                    // Example L=3, n=8: rows 1 and 2 get y/3.375 and y/2.25, rows
                                    // 3 to 6 get y/1.5, then divisions for i > 5 give y/2.25 on
                                    // row 7 and y/3.375 on row 8.
                                    if (i < world.tessellationLevel) height *= 1.5f;
                                    else if (i > (sideVertexCount - world.tessellationLevel)) height /= 1.5f;
                                }
                            }
                        }

                        // Edge 1
                        point = neighbors[1];
                        nc = GetCenter(point.x, point.y);
                        if (nc != null && nc.biome == BiomeEnum.Mountain)
                        {
                            int numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            // Side 1 runs along the ends of lower-half rows. 2^(L+1)/2 is n.
                            // Taking the halfway vertex as the centre of the middle row (2n+1
                            // wide), adding n reaches that row's last vertex, and the strip starts
                            // one vertex before it.
                            int vertexIndex = c.vertexIndex + (int)Mathf.Pow(2, world.tessellationLevel + 1) / 2 + (world.numVerticesPerMountain - 1) / 2;
                            int sideVertexCount = (int)Mathf.Pow(2, world.tessellationLevel);
                            float height = vertices[c.vertexIndex + (world.numVerticesPerMountain - 1) / 2].y / 1.5f;
                            for (int k = 1; k < world.tessellationLevel; k++)
                            {
								height /= 1.5f;
                            }
                            if (!nc.isWeld)
                            {

                                int maxLengthZ = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                                int lengthZ = maxLengthZ - 1;
                                int vertexIndexLengthZ = vertexIndex - 1;
                                // From here, numVerticesPerLine is the length of the next row: 2n
                                // for the row below the middle, one fewer for each row after.
                                // Adding it moves vertexIndex from one row's last vertex to the
                                // next row's last vertex.
                                numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel + 1);
                                for (int i = 1; i <= sideVertexCount; i++)
                                {
                                    for (int j = 1; j <= lengthZ; j++)
                                    {
                                        Vector3 tmpVertice = vertices[vertexIndexLengthZ];
                                        tmpVertice.y = height + _randomMountain.NextFloatRange(-1f, 1f);
                                        vertices[vertexIndexLengthZ] = tmpVertice;
                                        vertexIndexLengthZ--;
                                    }
                                    vertexIndex += numVerticesPerLine;
                                    numVerticesPerLine--;
                                    vertexIndexLengthZ = vertexIndex;
                                    // Strip width is n/2 on the middle row and n/2 + 1 on the
                                    // next. It then drops by one per row once i passes maxLengthZ.
                                    if (i == 1) lengthZ++;
                                    else if (i > maxLengthZ) lengthZ--;
                                    if (i < world.tessellationLevel) height *= 1.5f;
                                    // Here the ramp falls for i > n - (L - 1), over one row fewer
                                    // than on side 0.
                                    if (i > (sideVertexCount - (world.tessellationLevel - 1))) height /= 1.5f;
                                }
                            }
                        }

                        // Edge 2
                        point = neighbors[2];
                        nc = GetCenter(point.x, point.y);
                        if (nc != null && nc.biome == BiomeEnum.Mountain)
                        {
                            int numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel) + 2;
                            // Side 2 is the last row. numVerticesPerMountain - (n + 2) + 1 is
                            // numVerticesPerMountain - (n + 1), the start of that n+1-wide row
                            // when numVerticesPerMountain is the hex's vertex count. The strip
                            // starts one vertex in.
                            int vertexIndex = world.numVerticesPerMountain - numVerticesPerLine + 1 + c.vertexIndex;
                            int lengthZ = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            int lengthZIndex = numVerticesPerLine - 3;
                            int vertexIndexLengthZ = vertexIndex + 1;
                            // Second vertex of the neighbor's row 0. On the first pass its n-1
                            // interior vertices are copied onto this hex's last row.
                            int tmpIndex = nc.vertexIndex + 1;
                            float height = vertices[c.vertexIndex + (world.numVerticesPerMountain - 1) / 2].y / 1.5f;
                            for (int k = 1; k < world.tessellationLevel; k++)
                            {
								height /= 1.5f;
                            }
                            // Runs only after the neighbor has been welded, so the vertices being
                            // copied have already been reshaped.
                            if (nc.isWeld)
                            {
                                for (int i = 1; i <= lengthZ; i++)
                                {
                                    for (int j = 1; j <= lengthZIndex; j++)
                                    {
                                        if (i == 1)
                                        {
                                            // The whole vertex is copied, position included, so
                                            // the two hexes share identical points along this row.
                                            // Later rows only get a new height.
                                            vertices[vertexIndexLengthZ] = vertices[tmpIndex];
                                            tmpIndex++;
                                        }
                                        else
                                        {
                                            Vector3 tmpVertice = vertices[vertexIndexLengthZ];
                                            tmpVertice.y = height + _randomMountain.NextFloatRange(-1f, 1f);
                                            vertices[vertexIndexLengthZ] = tmpVertice;
                                        }
                                        vertexIndexLengthZ++;
                                    }
                                    // The strip widens once after the copied row and then narrows
                                    // by one per row. Each step moves to the previous row's start,
                                    // since rows grow by one going up, and skips i vertices from
                                    // that start.
                                    if (i == 1) lengthZIndex++;
                                    else lengthZIndex--;
                                    vertexIndex -= numVerticesPerLine;
                                    numVerticesPerLine++;
                                    vertexIndexLengthZ = vertexIndex + i;
                                    if (i < world.tessellationLevel) height *= 1.5f;
                                }
                            }
                        }

                        // Edge 3
                        point = neighbors[3];
                        nc = GetCenter(point.x, point.y);
                        if (nc != null && nc.biome == BiomeEnum.Mountain)
                        {
                            // Side 3 runs along the starts of lower-half rows. Subtracting n from
                            // the halfway vertex gives the first vertex of the middle row.
                            int vertexIndex = c.vertexIndex - (int)Mathf.Pow(2, world.tessellationLevel + 1) / 2 + (world.numVerticesPerMountain - 1) / 2;
                            int vertexIndexLengthZ = vertexIndex + 1;
                            // Strip width on the middle row. It widens once after that row and
                            // narrows by one once i reaches maxLengthZStop, which is n/2 + 1.
                            int maxLengthZ = 4;
                            int sideVertexCount = (int)Mathf.Pow(2, world.tessellationLevel);
                            int maxLengthZStop = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            int numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel + 1);
                            float height = vertices[c.vertexIndex + (world.numVerticesPerMountain - 1) / 2].y / 1.5f;
                            for (int k = 1; k < world.tessellationLevel; k++)
                            {
								height /= 1.5f;
                            }
                            if (nc.isWeld)
                            {
                                // As on side 0, (n+1)*2 past nc.vertexIndex is the last vertex of
                                // the neighbor's row 1, and lengthZ starts at that row's length,
                                // n+2.
                                int ncVertexIndex = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                                ncVertexIndex *= 2;
                                ncVertexIndex += nc.vertexIndex;
                                int lengthZ = sideVertexCount + 2;
                                for (int i = 1; i <= sideVertexCount; i++)
                                {
                                    for (int j = 1; j <= maxLengthZ; j++)
                                    {
                                        // From pass 2 on, the first vertex of this hex's row n+k
                                        // takes the whole vertex at the end of the neighbor's row
                                        // k. lengthZ grows first, so the jump lands on the end of
                                        // the neighbor's next, longer row.
                                        if (j == 1 && i > 1)
                                        {
                                            vertices[vertexIndexLengthZ] = vertices[ncVertexIndex];
                                            lengthZ++;
                                            ncVertexIndex += lengthZ;
                                        }
                                        else
                                        {
                                            Vector3 tmpVertice = vertices[vertexIndexLengthZ];
                                            tmpVertice.y = height + _randomMountain.NextFloatRange(-1f, 1f);
                                            vertices[vertexIndexLengthZ] = tmpVertice;
                                        }
                                        vertexIndexLengthZ++;
                                    }
                                    if (i == 1) maxLengthZ++;
                                    else if (i >= maxLengthZStop) maxLengthZ--;
                                    // The middle row is 2n+1 long and rows below it shrink from
                                    // 2n, so the step is bumped once for i == 1 and then
                                    // decreases, keeping vertexIndex on each row's first vertex.
                                    if (i == 1) numVerticesPerLine++;
                                    else numVerticesPerLine--;
                                    vertexIndex += numVerticesPerLine;
                                    vertexIndexLengthZ = vertexIndex;
                                    if (i < world.tessellationLevel) height *= 1.5f;
                                    else if (i > (sideVertexCount - world.tessellationLevel)) height /= 1.5f;
                                }
                            }
                        }

                        // Edge 4
                        point = neighbors[4];
                        nc = GetCenter(point.x, point.y);
                        if (nc != null && nc.biome == BiomeEnum.Mountain)
                        {
                            int xCount = (int)Mathf.Pow(2, world.tessellationLevel) - 1;
                            int numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            int lengthX = numVerticesPerLine;
                            int xmaxCount = 2;
                            int maxXCount = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            // Side 4 runs along the starts of upper-half rows 1 to n-1.
                            // numVerticesPerLine now holds the running row start, beginning at
                            // c.vertexIndex + (n+1), the first vertex of row 1.
                            numVerticesPerLine += c.vertexIndex;
                            int vertexIndexLengthX = numVerticesPerLine;
                            float height = vertices[c.vertexIndex + (world.numVerticesPerMountain - 1) / 2].y / 1.5f;
                            for (int k = 1; k < world.tessellationLevel; k++)
                            {
								height /= 1.5f;
                            }
                            if (nc.isWeld)
                            {
                                // Finds the last vertex of the neighbor's row n+1. Summing n+1 row
                                // lengths from n+1 gives that row's start. ncnumVerticesPerLine
                                // ends at 2n+2, and minus 2 it is that row's length 2n; adding 2n
                                // - 1 reaches its last vertex. Example n=2: 3+4+5 = 12, then 12+3
                                // = 15.
                                int ncVertexIndex = nc.vertexIndex;
                                int ncnumVerticesPerLine = lengthX;
                                for (int i = 0; i < lengthX; i++)
                                {
                                    ncVertexIndex += ncnumVerticesPerLine;
                                    ncnumVerticesPerLine++;
                                }
                                ncnumVerticesPerLine -= 2;
                                ncVertexIndex += ncnumVerticesPerLine - 1;

                                for (int i = 1; i <= xCount; i++)
                                {
                                    for (int j = 1; j <= xmaxCount; j++)
                                    {
                                        Vector3 tmpVertice = vertices[vertexIndexLengthX];
                                        // The first vertex of each row takes the whole neighbor
                                        // vertex, and the rest of the strip gets the ramp height.
                                        if (j == 1)
                                        {
                                            vertices[vertexIndexLengthX] = vertices[ncVertexIndex];
                                        }
                                        else
                                        {
                                            tmpVertice.y = height + _randomMountain.NextFloatRange(-1f, 1f);
                                            vertices[vertexIndexLengthX] = tmpVertice;
                                        }
                                        vertexIndexLengthX++;
                                    }
                                    xmaxCount++;
                                    if (xmaxCount > maxXCount) xmaxCount = maxXCount;
                                    // Upper-half rows grow by one, so adding the new length moves
                                    // to the next row's first vertex.
                                    lengthX++;
                                    numVerticesPerLine += lengthX;
                                    vertexIndexLengthX = numVerticesPerLine;
                                    // Before the last pass, the copy lands one vertex into the
                                    // row, leaving that row's first vertex as it was, and the
                                    // strip narrows by one.
                                    if (i == xCount - 1)
                                    {
                                        vertexIndexLengthX++;
                                        xmaxCount--;

                                    }
                                    if (i < world.tessellationLevel) height *= 1.5f;
                                    if (i > (xCount - (world.tessellationLevel - 1))) height /= 1.5f;

                                    // The neighbor's rows below its middle shrink by one, so the
                                    // step drops before each jump to the end of its next row.
                                    ncnumVerticesPerLine--;
                                    ncVertexIndex += ncnumVerticesPerLine;
                                }
                            }
                        }

                        // Edge 5
                        point = neighbors[5];
                        nc = GetCenter(point.x, point.y);
                        if (nc != null && nc.biome == BiomeEnum.Mountain)
                        {
                            // Side 5 is row 0. The strip covers its n-1 interior vertices from the
                            // second one, then moves down maxXCount rows, skipping i vertices at
                            // each row start.
                            int numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                            int xCount = numVerticesPerLine - 2;
                            int vertexIndex = c.vertexIndex;
                            int vertexIndexLengthX = vertexIndex + 1;
                            int maxXCount = (int)Mathf.Pow(2, world.tessellationLevel - 1) + 1;
                            float height = vertices[c.vertexIndex + (world.numVerticesPerMountain - 1) / 2].y / 1.5f;
                            for (int k = 1; k < world.tessellationLevel; k++)
                            {
								height /= 1.5f;
                            }
                            if (!nc.isWeld)
                            {
                                for (int i = 1; i <= maxXCount; i++)
                                {
                                    for (int j = 1; j <= xCount; j++)
                                    {
                                        Vector3 tmpVertice = vertices[vertexIndexLengthX];
                                        tmpVertice.y = height + _randomMountain.NextFloatRange(-1f, 1f);
                                        vertices[vertexIndexLengthX] = tmpVertice;
                                        vertexIndexLengthX++;
                                    }
                                    // Upper-half rows grow by one, so stepping by the growing
                                    // length keeps vertexIndex on row starts.
                                    vertexIndex += numVerticesPerLine;
                                    vertexIndexLengthX = vertexIndex + i;
                                    numVerticesPerLine++;
                                    // The strip widens once, because row 1 is one longer than row
                                    // 0, then narrows by one per row.
                                    if (i == 1) xCount++;
                                    else xCount--;
                                    if (i < world.tessellationLevel) height *= 1.5f;
                                }
                            }
                        }
                        // Set only after all six sides, so this hex counts as welded only for
                        // neighbors visited after it.
                        c.isWeld = true;
                    }
                }

                // Reached only if the whole loop completes. An exception skips it, leaving the
                // mesh's vertices unchanged while isWeld flags already set stay set.
                mesh.vertices = vertices;
            }
            catch (Exception e)
            {
                // The failure is logged with message and stack trace and not rethrown, so the
                // caller continues as if welding finished.
                string log = "HexMap - WeldMountains : " + e.Message + "\r\n";
                log += e.StackTrace;
                Global.WriteLog(log);
            }
        }
        /// <summary>
        /// Works on the caller's vertex list in place through its indexer, using the same per-hex
        /// row layout at Center.vertexIndex. Only sides 1 and 4 change vertices: side 1 averages
        /// the end vertex of lower-half rows, and side 4 copies heights from a welded neighbor or
        /// averages. There is no try/catch, so an out-of-range index throws to the caller.
        /// </summary>
        void WeldMountains(List<Vector3> vertices)
        {
            foreach (Center c in centers)
            {
                if (c.biome == BiomeEnum.Mountain)
                {
                    List<HexPoint> neighbors = c.GetNeighborsHex();
                    HexPoint point = neighbors[0];
                    Center nc = GetCenter(point.x, point.y);

                    // Edge 0
                    if (nc != null && nc.biome == BiomeEnum.Mountain)
                    {
                    }
                    // Edge 1
                    point = neighbors[1];
                    nc = GetCenter(point.x, point.y);
                    if (nc != null && nc.biome == BiomeEnum.Mountain)
                    {
                        // Reaches the start of row n+1 by adding the lengths of rows 0 to n, which
                        // run from n+1 to 2n+1. numVerticesPerLine ends at 2n+2.
                        int numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel) + 1;
                        int vertexIndex = c.vertexIndex;
                        for (int i = numVerticesPerLine, j = 0; j < i; j++)
                        {
                            vertexIndex += numVerticesPerLine;
                            numVerticesPerLine++;
                        }
                        // 2n+2 - 3 = 2n-1, so vertexIndex lands on the last vertex of row n+1,
                        // which has 2n vertices. numVerticesPerLine is now the step from one
                        // lower-half row's last vertex to the next.
                        numVerticesPerLine -= 3;
                        vertexIndex += numVerticesPerLine;
                        int sideVertexCount = (int)Mathf.Pow(2, world.tessellationLevel) - 1;
                        if (!nc.isWeld)
                        {
                            for (int i = 0; i < sideVertexCount; i++)
                            {
                                // Each target takes the mean height of the vertex before it and of
                                // the second- and third-to-last vertices of the row above. Example
                                // n=2, with rows 3,4,5,4,3 starting at 0,3,7,12,16: target 15,
                                // left 14, topLeft 15-3-2 = 10, topLeftLeft 9. sideVertexCount is
                                // 1, so only vertex 15 changes.
                                Vector3 left = vertices[vertexIndex - 1];
                                Vector3 topLeft = vertices[(vertexIndex - numVerticesPerLine - 2)];
                                Vector3 topLeftLeft = vertices[(vertexIndex - numVerticesPerLine - 3)];

                                Vector3 pos = vertices[vertexIndex];
                                pos.y = (left.y + topLeft.y + topLeftLeft.y) / 3;
                                vertices[vertexIndex] = pos;

                                // Rows shrink by one, so the step to the next row's last vertex
                                // drops by one each pass.
                                vertexIndex += numVerticesPerLine;
                                numVerticesPerLine--;
                            }
                        }
                    }
                    // Edge 2
                    point = neighbors[2];
                    nc = GetCenter(point.x, point.y);
                    if (nc != null && nc.biome == BiomeEnum.Mountain)
                    {
                    }

                    // Edge 3
                    point = neighbors[3];
                    nc = GetCenter(point.x, point.y);
                    if (nc != null && nc.biome == BiomeEnum.Mountain)
                    {
                    }

                    // Edge 4
                    point = neighbors[4];
                    nc = GetCenter(point.x, point.y);
                    if (nc != null && nc.biome == BiomeEnum.Mountain)
                    {
                        int numSideVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel - 1);
                        if (numSideVerticesPerLine <= 0) numSideVerticesPerLine = 1;
                        // n-1 passes, one per upper-half row starting at row 1.
                        int numIteration = (int)Mathf.Pow(2, world.tessellationLevel) - 1;
                        int numVerticesPerLine = (int)Mathf.Pow(2, world.tessellationLevel) + 1;

                        int decreaseNumPerLine =(int) System.Math.Pow(2,world.tessellationLevel) + 1;

                        int vertexIndex = nc.vertexIndex;

                        // Same lookup as side 4 of the Mesh overload: vertexIndex ends on the last
                        // vertex of the neighbor's row n+1. For n=2 that is 12 + 3 = 15.
                        int previousDecreaseNumPerLine = decreaseNumPerLine;
                        for (int i = 0; i < numVerticesPerLine; i++)
                        {
                            vertexIndex += previousDecreaseNumPerLine;
                            previousDecreaseNumPerLine++;
                        }
                        previousDecreaseNumPerLine -= 2;
                        vertexIndex += previousDecreaseNumPerLine - 1;

                        // Now n+2, the length of this hex's row 1, used as the step from one row
                        // start to the next.
                        decreaseNumPerLine++;

                        // First vertex of this hex's row 1.
                        numVerticesPerLine += c.vertexIndex;
                        int vertexIndexMap = numVerticesPerLine;

                        // Welded neighbor: only the height is copied, from the end of the
                        // neighbor's row n+k to the start of this hex's row k, with the neighbor's
                        // step shrinking by one per row.
                        if (nc.isWeld)                        {
                            for (int i = 0; i < numIteration; i++)
                            {
                                Vector3 mapV = vertices[vertexIndexMap];
                                Vector3 ncV = vertices[vertexIndex];
                                mapV.y = ncV.y;
                                vertices[vertexIndexMap] = mapV;
                                numVerticesPerLine += decreaseNumPerLine;
                                
                                decreaseNumPerLine++;

                                vertexIndexMap = numVerticesPerLine;
                                previousDecreaseNumPerLine--;

                                vertexIndex += previousDecreaseNumPerLine;
                            }
                        }
                        else
                        {
                            // Neighbor not welded: average the next vertex in the row with the
                            // second and third vertices of the following row (row start + row
                            // length + 1 and + 2). Example n=2: row 1 starts at 3 with length 4,
                            // so vertex 3 takes the mean of 4, 8 and 9.
                            for (int i = 0; i < numIteration; i++)
                            {
                                Vector3 mapV = vertices[vertexIndexMap];
                                Vector3 left = vertices[vertexIndexMap+1];
                                Vector3 topLeft = vertices[(vertexIndexMap +decreaseNumPerLine +1)];
                                Vector3 topLeftLeft = vertices[(vertexIndexMap + decreaseNumPerLine + 2)];
                                mapV.y = (left.y + topLeft.y + topLeftLeft.y) / 3;
								vertices[vertexIndexMap] = mapV;
								
								numVerticesPerLine += decreaseNumPerLine;
                                
                                decreaseNumPerLine++;

                                vertexIndexMap = numVerticesPerLine;
                                
                            }
                        }
                    }

                    // Edge 5
                    point = neighbors[5];
                    nc = GetCenter(point.x, point.y);
                    if (nc != null && nc.biome == BiomeEnum.Mountain)
                    {
                    }

                    // Set after the sides, as in the Mesh overload, so later hexes see this one as
                    // welded.
                    c.isWeld = true;
                }
            }
        }
        /// <summary>
        /// Builds one hex mountain as its own Mesh in local coordinates. Rows of vertices are laid
        /// from (0, _tile_h_75), heights come from heightTexture alpha rotated by rotation degrees,
        /// and UV2 and colour come from c's corner values and from blends with the six neighbor
        /// biomes. Every neighbor must be non-null, since each one's biome is read.
        /// </summary>
        Mesh GenerateMountain(float vertexHeight, int tessellationLevel, Texture2D heightTexture, Center c, float rotation)
        {
            List<HexPoint> neighbors = c.GetNeighborsHex();
            HexPoint point = neighbors[0];
            Center nc0 = GetCenter(point.x, point.y);
            point = neighbors[1];
            Center nc1 = GetCenter(point.x, point.y);
            point = neighbors[2];
            Center nc2 = GetCenter(point.x, point.y);
            point = neighbors[3];
            Center nc3 = GetCenter(point.x, point.y);
            point = neighbors[4];
            Center nc4 = GetCenter(point.x, point.y);
            point = neighbors[5];
            Center nc5 = GetCenter(point.x, point.y);

            Vector2 uv = GetUVFromBiome(c.biome);
            Color biomeColor = GetColorFromBiome(c.biome);
            Vector2 uvHalf = GetHalfUVFromBiome(c.biome);
            Color biomeColorHalf = GetHalfColorFromBiome(c.biome);

            // Each side value sums the neighbor's half value with this hex's half value. It is
            // used on the non-corner outline vertices of that side.
            Vector2 uv0 = GetHalfUVFromBiome(nc0.biome) + uvHalf;
            Vector2 uv1 = GetHalfUVFromBiome(nc1.biome) + uvHalf;
            Vector2 uv2 = GetHalfUVFromBiome(nc2.biome) + uvHalf;
            Vector2 uv3 = GetHalfUVFromBiome(nc3.biome) + uvHalf;
            Vector2 uv4 = GetHalfUVFromBiome(nc4.biome) + uvHalf;
            Vector2 uv5 = GetHalfUVFromBiome(nc5.biome) + uvHalf;

            Color color0 = GetHalfColorFromBiome(nc0.biome) + biomeColorHalf;
            Color color1 = GetHalfColorFromBiome(nc1.biome) + biomeColorHalf;
            Color color2 = GetHalfColorFromBiome(nc2.biome) + biomeColorHalf;
            Color color3 = GetHalfColorFromBiome(nc3.biome) + biomeColorHalf;
            Color color4 = GetHalfColorFromBiome(nc4.biome) + biomeColorHalf;
            Color color5 = GetHalfColorFromBiome(nc5.biome) + biomeColorHalf;

            // Negative levels act as their absolute value. With n = 2^level, each step along a row
            // adds _tile_w_med / n to x and _tile_s / 2n to z.
            tessellationLevel = System.Math.Abs(tessellationLevel);
            float decreaseWidth = _tile_w_med / Mathf.Pow(2, tessellationLevel);
            float decreaseHeight = _tile_s / Mathf.Pow(2, tessellationLevel + 1);
			
            float originX = 0f;
            float originY = 0f;
            float x = 0f;
            float y = _tile_h_75;

            float ratioX = (x - originX) / _tile_w;
            float ratioY = (y - originY) / _tile_height;

            // Seeds lastPosRow; only its x and z feed vertex positions.
            Vector3 firstPointToDisplay = new Vector3(x, vertexHeight, y);

            // 2n+1 rows: the first n+1 grow from n+1 to 2n+1 vertices, the rest shrink back to
            // n+1. Example level 1: 3, 4, 5, 4, 3, giving 19 vertices with row 2 in the middle.
            int xRowCount = (int)Math.Pow(2, tessellationLevel) * 2 + 1;
            int maxXRowCount = (int)Math.Pow(2, tessellationLevel);
            int itRow = (int)Math.Pow(2, tessellationLevel) + 1;
            Vector3 lastPosRow = firstPointToDisplay;
            float tmpVertexHeight = 0f;
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector2> uvs2 = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> triangles = new List<int>();
            List<Vector3> normals = new List<Vector3>();
            // Starts at -1 and is incremented before use, so it always equals the index of the
            // vertex being added.
            int vertexIndex = -1;
            for (int xRow = 0; xRow < xRowCount; xRow++)
            {
                for (int z = 0; z < itRow; z++)
                {
                    vertexIndex++;
                    // Each row starts at lastPosRow and steps diagonally, adding decreaseWidth to
                    // x and decreaseHeight to z per vertex.
                    if (z == 0)
                    {
                        x = lastPosRow.x;
                        y = lastPosRow.z;
                    }
                    else
                    {
                        x += decreaseWidth;
                        y += decreaseHeight;
                    }
                    ratioX = (x - originX) / _tile_w;
                    ratioY = (y - originY) / _tile_height;

                    // Outline vertices (first or last of a row, and all of the first or last row)
                    // keep the flat vertexHeight.
                    if (z == 0 || xRow == 0 || z == itRow - 1 || xRow == xRowCount - 1)
                    {
                        tmpVertexHeight = vertexHeight;
                    }
                    else
                    {

                        // Rotates the tile-relative position about (0.5, 0.5) by rotation degrees
                        // around z. Points landing on or outside the unit square get the flat
                        // height.
                        Vector2 tmpRatio = new Vector2(ratioX - 0.5f, ratioY - 0.5f);
                        Vector2 tmpNewPos = Quaternion.Euler(0f, 0f, rotation) * tmpRatio;
                        tmpNewPos.x += 0.5f;
                        tmpNewPos.y += 0.5f;
                        if (tmpNewPos.x <= 0 || tmpNewPos.y <= 0 || tmpNewPos.x >= 1 || tmpNewPos.y >= 1)
                            tmpVertexHeight = vertexHeight;
                        else
                        {

                            // Height is the distance of alpha from 0.5, jittered by up to 0.03
                            // either way and scaled by _tile_w, and it replaces vertexHeight
                            // rather than adding to it. Example: alpha 0.9 and alpha 0.1 both give
                            // about 0.4 × _tile_w.
                            float _addedHeight = heightTexture.GetPixelBilinear(tmpNewPos.x, tmpNewPos.y).a - 0.5f;
                            _addedHeight += _randomMountain.NextFloatRange(-0.03f, 0.03f);
                            tmpVertexHeight = Math.Abs(_addedHeight) * _tile_w;
                        }
                    }

                    // Halved for the stored UVs, after the texture lookup has used the full-range
                    // values.
                    ratioX /= 2;
                    ratioY /= 2;

                    Vector3 newEntry = new Vector3(
                        x,
                        tmpVertexHeight,
                        y
                        );
                    vertices.Add(newEntry);

                    uvs.Add(new Vector2(ratioX, ratioY));
                    normals.Add(Vector3.up);
                    // Row 0 takes side 5, the middle row's interior takes the hex's own values,
                    // and the last row takes side 2. In other rows the first vertex takes side 4
                    // (upper half) or 3 (lower half), and the last vertex takes side 0 or 1. The
                    // six hex corners take c.uvs[i] and c.colors[i] directly.
                    if (xRow == 0)
                    {
                        if (z == 0)
                        {
                            uvs2.Add(c.uvs[5]);
                            colors.Add(c.colors[5]);
                        }
                        else if (z == itRow - 1)
                        {
                            uvs2.Add(c.uvs[0]);
                            colors.Add(c.colors[0]);
                        }
                        else
                        {
                            uvs2.Add(uv5);
                            colors.Add(color5);
                        }
                    }
                    else if (xRow == maxXRowCount)
                    {
                        if (z == 0)
                        {
                            uvs2.Add(c.uvs[4]);
                            colors.Add(c.colors[4]);
                        }
                        else if (z == itRow - 1)
                        {
                            uvs2.Add(c.uvs[1]);
                            colors.Add(c.colors[1]);
                        }
                        else
                        {
                            uvs2.Add(uv);
                            colors.Add(biomeColor);
                        }
                    }
                    else if (xRow == xRowCount - 1)
                    {
                        if (z == 0)
                        {
                            uvs2.Add(c.uvs[3]);
                            colors.Add(c.colors[3]);
                        }
                        else if (z == itRow - 1)
                        {
                            uvs2.Add(c.uvs[2]);
                            colors.Add(c.colors[2]);
                        }
                        else
                        {
                            uvs2.Add(uv2);
                            colors.Add(color2);
                        }
                    }
                    else if (xRow <= maxXRowCount)
                    {
                        if (z == 0)
                        {
                            uvs2.Add(uv4);
                            colors.Add(color4);
                        }
                        else if (z == itRow - 1)
                        {
                            uvs2.Add(uv0);
                            colors.Add(color0);
                        }
                        else
                        {
                            uvs2.Add(uv);
                            colors.Add(biomeColor);
                        }
                    }
                    else
                    {
                        if (z == 0)
                        {
                            uvs2.Add(uv3);
                            colors.Add(color3);
                        }
                        else if (z == itRow - 1)
                        {
                            uvs2.Add(uv1);
                            colors.Add(color1);
                        }
                        else
                        {
                            uvs2.Add(uv);
                            colors.Add(biomeColor);
                        }
                    }

                    // Upper half: the next row is one longer, so vertex z forms a triangle with z
                    // and z+1 below it, plus a second with z+1 in its own row except at the row
                    // end. A row of k vertices adds 2k-1 triangles.
                    if (xRow < maxXRowCount)
                    {
                        triangles.Add(vertexIndex);
                        triangles.Add(vertexIndex + itRow + 1);
                        triangles.Add(vertexIndex + itRow);
                        if (z < itRow - 1)
                        {
                            triangles.Add(vertexIndex + 1);
                            triangles.Add(vertexIndex + itRow + 1);
                            triangles.Add(vertexIndex);
                        }
                    }
                    else if (xRow < xRowCount - 1)
                    {
                        if (z == 0)
                        {
                            triangles.Add(vertexIndex + 1);
                            triangles.Add(vertexIndex + itRow);
                            triangles.Add(vertexIndex);
                        }
                        else if (z < itRow - 1)
                        {
                            triangles.Add(vertexIndex);
                            triangles.Add(vertexIndex + itRow);
                            triangles.Add(vertexIndex + itRow - 1);
                            triangles.Add(vertexIndex + 1);
                            triangles.Add(vertexIndex + itRow);
                            triangles.Add(vertexIndex);
                        }
                    }
                }

                // After an upper-half row, the next start moves back 2 × decreaseHeight in z and
                // the row grows. From the middle row on, the start moves +x and -z along the
                // outline and rows shrink.
                if (xRow < maxXRowCount)
                {
                    itRow++;
                    lastPosRow.z -= decreaseHeight * 2;
                }
                else
                {
                    lastPosRow.z -= decreaseHeight;
                    lastPosRow.x += decreaseWidth;
                    itRow--;
                }
            }

            Mesh mesh = new Mesh();

            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.uv2 = uvs2.ToArray();
            mesh.colors = colors.ToArray();
            mesh.normals = normals.ToArray();

            // Tangents are computed against the flat up normals set above, then RecalculateNormals
            // replaces those normals. Without bump mapping every normal stays Vector3.up.
            if (world.worldParam.bumpMapping)
            {
                CreateTangents(mesh);
                mesh.RecalculateNormals();
            }
            return mesh;
        }

    }
}
