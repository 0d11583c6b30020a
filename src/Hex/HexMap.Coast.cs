/*
 * Builds the beach strip along one edge of a hex tile and appends it to mesh buffers that the
 * caller owns: vertices, triangles, two UV sets and colours. Each call marks the hex and the
 * chosen edge as having a coast, then walks the edge from one corner to the other in evenly spaced
 * columns. Each column gets three vertices: one on the edge, one pushed toward the hex centre by a
 * noise-driven distance, and one pushed further in and lowered. Extra stitching triangles join the
 * strip to whatever the buffers already ended with when the previous coast belonged to another
 * hex, and a corner piece closes the strip when the next coast does too. The ref noise coordinate
 * advances by the same step for every column, so the shoreline wobble stays continuous from one
 * call to the next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Utils;



namespace DalreLor.Shared.Hex
{
    public partial class HexMap
    {

        /// <summary>
        /// Appends one edge's coast geometry for hex c to the caller's buffers and returns the
        /// coast info that GetNextCoast gives for this edge. The four vertex streams (vertices,
        /// uvs, uvs2, colors) grow together, one entry each per vertex, so their indices stay
        /// aligned; triangles holds indices into vertices. sinusoidX is read and advanced across
        /// calls. prevCoast is only compared by its center, and only to decide whether to stitch to
        /// earlier geometry.
        /// </summary>
        private NextCoastInfo DrawCoast(DalreLor.Shared.Hex.Generator.Center c, int coast, List<Vector3> vertices, List<int> triangles, List<Vector2> uvs, List<Vector2> uvs2, List<Color> colors, ref float sinusoidX, NextCoastInfo prevCoast)
        {
            // The flags are set before any geometry is built, so they are set even for a coast
            // index outside 0 to 5, which matches no case below and adds nothing to the buffers.
            ptHexes[c.x, c.y].hasCoast = true;
            c.coastIsDrawn[coast] = true;

            // The next coast is fetched first because its center decides whether this edge ends
            // with a corner piece after the strip.
            NextCoastInfo nextCoast = GetNextCoast(c, coast);

            // Centre of the hex in world XZ. Rows with odd c.y are shifted right by _tile_w_med,
            // and each row step moves z by 1.5 × _tile_s. For example, c = (2, 1) gives x =
            // 2·_tile_w + 2·_tile_w_med and z = 2.5·_tile_s. All edge corners below are placed
            // relative to this point.
            Vector3 hexPosition = new Vector3(c.x * _tile_w + (c.y % 2) * _tile_w_med + _tile_w_med, 0, c.y * _tile_s * 1.5f + _tile_s);
            // Number of column steps along the edge. For example, _tile_s = 30 and beachResolution
            // = 5 gives 6 steps and 7 columns. The float result is truncated toward zero. If
            // beachResolution is larger than _tile_s this is 0; 1/0f is then positive infinity,
            // which Vector3.Lerp clamps to 1, so one column is emitted and the strip loop adds no
            // triangles.
            int resolution = (int)(_tile_s / world.worldParam.beachResolution);
            // Base inland distance added to every noise sample. With _tile_s = 30 this is 5.
            float maxOffset = _tile_s / 6;
            // How far the outer row of beach vertices drops below the edge plane, in world units
            // on y.
            float maxHeight = 3;
            if (vertices.Count >= 0)
            {
                // Index in vertices where this call's geometry begins. The strip triangle loop
                // offsets from it, and stitching moves it past the two copied vertices.
                int startIndex = vertices.Count;
                switch (coast)
                {
                    // Upper-right edge, walked from the upper-right corner (+_tile_w_med,
                    // +_tile_s_med) to the top corner (0, +_tile_s). The inner points move down
                    // and left, toward the centre.
                    case 0:

                        // The neighbour in the same direction index as the coast. Its biome is
                        // mixed into the edge vertices' second UV and colour. The neighbour's x
                        // and y are used directly as indices into centersCoord.
                        HexPoint hexPointNeighbor = c.GetNeighbor(0);
                        DalreLor.Shared.Hex.Generator.Center neighbor = centersCoord[hexPointNeighbor.x, hexPointNeighbor.y];
                        // Half of the neighbour's biome value plus half of Hill's, so the edge row
                        // blends the two. Every inner and lower vertex uses Hill alone.
                        Vector2 uv2_ = GetHalfUVFromBiome(neighbor.biome) + GetHalfUVFromBiome(BiomeEnum.Hill);
                        Color color_ = GetHalfColorFromBiome(neighbor.biome) + GetHalfColorFromBiome(BiomeEnum.Hill);

                        // The strip runs from pt1 to pt2. pt1 is also the moving cursor for the
                        // column loop.
                        Vector3 pt1 = new Vector3(hexPosition.x + _tile_w_med, 0, hexPosition.z + _tile_s_med);
                        Vector3 pt2 = new Vector3(hexPosition.x, 0, hexPosition.z + _tile_s);

                        // One step along the edge: (pt2 − pt1) / resolution. For example, with
                        // resolution 6, seven columns from pt1 with this spacing reach pt2.
                        Vector3 setSize = (Vector3.Lerp(pt1, pt2, 1 / (float)(resolution)) - pt1);

                        // Stitching only runs when the buffers already hold geometry and the
                        // previous coast came from a different hex; coasts of the same hex are
                        // joined by the corner piece instead.
                        if (vertices.Count > 0 && prevCoast.center != c)
                        {
                            // Only this case wraps the stitching in try/catch. If it throws, the
                            // exception is logged and startIndex is not advanced, so the strip
                            // below is indexed from the original start.
                            try
                            {
                                // Copies the second-to-last vertex already in the buffer. The copy
                                // gets UV, Hill uv2 and Hill colour computed for this hex, rather
                                // than sharing the earlier vertex and its attributes.
                                var borderDot = vertices[vertices.Count - 2];
                                vertices.Add(borderDot);
                                uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                                uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                                colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                                // These indices point past the current end of vertices: with the
                                // copy at index M, M+1 is the second copy and M+2, M+3 are the
                                // next column's edge and inner vertices. The triangles are (copy,
                                // inner, edge) and (copy, second copy, inner). They only become
                                // valid once the column loop has added them, so that loop must
                                // follow.
                                triangles.Add(vertices.Count - 1);
                                triangles.Add(vertices.Count + 2);
                                triangles.Add(vertices.Count + 1);
                                triangles.Add(vertices.Count - 1);
                                triangles.Add(vertices.Count);
                                triangles.Add(vertices.Count + 2);

                                // After the first copy, Count − 2 now points at what was the last
                                // vertex before this call. The second copy takes that vertex, so
                                // both of the previous strip's trailing vertices are duplicated in
                                // their original order.
                                borderDot = vertices[vertices.Count - 2];
                                vertices.Add(borderDot);
                                uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                                uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                                colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                                // With the second copy at M+1, this adds (second copy, first lower
                                // vertex at M+4, first inner vertex at M+3), closing the gap down
                                // to the lowered row.
                                triangles.Add(vertices.Count - 1);
                                triangles.Add(vertices.Count + 2);
                                triangles.Add(vertices.Count + 1);

                                // Skips the two copies, so the strip's first column starts at M+2,
                                // as the forward indices above assume.
                                startIndex += 2;
                            }
                            catch (System.Exception ex)
                            {
                                // The message and stack trace go to the game log. Drawing then
                                // continues with the strip.
                                string text = "DrawCoast 0 : " + ex.Message + "\r\n";
                                text += ex.StackTrace;
                                Global.WriteLog(text);
                            }
                        }


                        // Runs resolution + 1 times and emits three vertices per column in a fixed
                        // order: edge, inner, lower. The strip triangles rely on this stride of 3.
                        for (int x = 0; x <= resolution; x++)
                        {
                            // Edge vertex at y = 0, with the neighbour/Hill blend for uv2 and
                            // colour.
                            vertices.Add(pt1);
                            uvs.Add(GetUVFromPosition(hexPosition, pt1));
                            uvs2.Add(uv2_);
                            colors.Add(color_);

                            // Each column advances the shared noise coordinate by one step. A full
                            // call therefore moves it by (resolution + 1) steps, plus one more if
                            // a corner is added.
                            sinusoidX += world.worldParam.beachResolution;
                            // Inland distance for this column: the noise sample plus maxOffset,
                            // then doubled. For example, with maxOffset 5 and a sample of 0.5,
                            // offset = (0.5 + 5) × 2 = 11.
                            float offset = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            offset *= 2;
                            // This splits offset into components along 30°: height0 =
                            // cos30·offset, and offset2 = tan30·cos30·offset = sin30·offset. The
                            // displacement therefore keeps length offset. For offset = 11 it is
                            // about 5.5 in x and 9.53 in z.
                            float height0 = Mathf.Cos(30 * Mathf.Deg2Rad) * offset;
                            float offset2 = Mathf.Tan(30 * Mathf.Deg2Rad) * height0;

                            // Inner vertex moved by (−sin30, −cos30) × offset, at the same height
                            // as the edge.
                            Vector3 p = new Vector3(pt1.x - offset2, pt1.y, pt1.z - height0);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // The lower vertex lies 5 units further inland than the inner one,
                            // e.g. 16 for the example above, using the same 30° split.
                            offset += 5;
                            height0 = Mathf.Cos(30 * Mathf.Deg2Rad) * offset;
                            offset2 = Mathf.Tan(30 * Mathf.Deg2Rad) * height0;
                            // Dropped by maxHeight on y, so the band from inner to lower slopes
                            // downward.
                            p = new Vector3(pt1.x - offset2, pt1.y - maxHeight, pt1.z - height0);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // After the last pass the cursor sits one step beyond pt2. The corner
                            // code steps it back.
                            pt1 += setSize;
                        }

                        // Builds two quads between neighbouring columns over two passes. With
                        // column k at s = startIndex + 3k, the even pass adds (edge k, inner k,
                        // edge k+1) and (inner k, lower k, inner k+1), then moves the base by 1.
                        // The odd pass uses that +1 base to add (inner k, inner k+1, edge k+1) and
                        // (lower k, lower k+1, inner k+1), then moves it by 2. The base is then at
                        // the next column, and there are 4·resolution triangles in total.
                        for (int i = (resolution * 2), a = 0; a < i; a++)
                        {
                            // Even pass: the first triangle of each quad, anchored on column k.
                            if (a % 2 == 0)
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 4);
                                startIndex++;
                            }
                            else
                            {
                                // Odd pass: startIndex is now column k + 1, so startIndex + 3
                                // reaches column k+1's inner vertex and + 4 its lower one.
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 4);
                                triangles.Add(startIndex + 3);
                                startIndex += 2;
                            }
                        }

                        // A corner piece is added only when the next coast belongs to another hex.
                        // For a next coast on the same hex, the buffers end on the last column.
                        if (nextCoast.center != c)
                        {
                            // This extra advance keeps the noise walk in step with the extra
                            // geometry. The sample itself is taken one further step ahead.
                            sinusoidX += world.worldParam.beachResolution;
                            // The corner distance is the noise sample plus maxOffset, without the
                            // doubling applied to the strip.
                            float offset3 = PerlinNoise.InterpolateNoise_1D(sinusoidX + world.worldParam.beachResolution) + maxOffset;
                            float offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            // Returns the cursor to pt2, the top corner, which is where the corner
                            // piece is anchored.
                            pt1 -= setSize;

                            // The corner vertex moves by offset3 in x and tan30·offset3 in z, down
                            // and left from the top corner.
                            Vector3 p = new Vector3(pt1.x - offset3, pt1.y, pt1.z - offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // With N vertices before the corner vertex (the last column at N−3
                            // edge, N−2 inner, N−1 lower), the corner vertex is N. This adds
                            // (inner, corner, edge) and (inner, lower, corner).
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 4);
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 2);
                            triangles.Add(vertices.Count - 1);

                            // Second corner vertex: 5 units further out in x and correspondingly
                            // in z, and lowered by maxHeight like the strip's lower row.
                            offset3 += 5;
                            offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            p = new Vector3(pt1.x - offset3, pt1.y - maxHeight, pt1.z - offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Adds (last lower vertex, lowered corner at N+1, corner at N),
                            // closing the lower band at the corner.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 2);
                        }
                        break;
                    // Right edge, walked upward from (+_tile_w_med, −_tile_s_med) to
                    // (+_tile_w_med, +_tile_s_med). The inner points move straight in along −x.
                    case 1:

                        hexPointNeighbor = c.GetNeighbor(1);
                        neighbor = centersCoord[hexPointNeighbor.x, hexPointNeighbor.y];
                        uv2_ = GetHalfUVFromBiome(neighbor.biome) + GetHalfUVFromBiome(BiomeEnum.Hill);
                        color_ = GetHalfColorFromBiome(neighbor.biome) + GetHalfColorFromBiome(BiomeEnum.Hill);

                        // The edge runs parallel to z, so setSize has no x part and every column
                        // shares the same x.
                        pt1 = new Vector3(hexPosition.x + _tile_w_med, 0, hexPosition.z - _tile_s_med);
                        pt2 = new Vector3(hexPosition.x + _tile_w_med, 0, hexPosition.z + _tile_s_med);

                        setSize = Vector3.Lerp(pt1, pt2, 1 / (float)(resolution)) - pt1;

                        // Same stitching as case 0, but without the try/catch, so an exception
                        // here is not caught at this level.
                        if (vertices.Count > 0 && prevCoast.center != c)
                        {
                            var borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count);
                            triangles.Add(vertices.Count + 2);

                            borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);

                            startIndex += 2;
                        }

                        // Same column layout as case 0. Because this edge is vertical, the inland
                        // displacement needs no angle split.
                        for (int x = 0; x <= resolution; x++)
                        {
                            vertices.Add(pt1);
                            uvs.Add(GetUVFromPosition(hexPosition, pt1));
                            uvs2.Add(uv2_);
                            colors.Add(color_);

                            sinusoidX += world.worldParam.beachResolution;
                            float offset = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            offset *= 2;
                            // Inner vertex moved by −offset in x. For example, offset 11 places it
                            // 11 units left of the edge.
                            Vector3 p = new Vector3(pt1.x - offset, pt1.y, pt1.z);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            offset += 5;
                            // Lower vertex at −(offset + 5) in x and −maxHeight in y.
                            p = new Vector3(pt1.x - offset, pt1.y - maxHeight, pt1.z);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            pt1 += setSize;
                        }

                        // Same two-pass quad pattern as case 0, over the same stride of three
                        // vertices per column.
                        for (int i = (resolution * 2), a = 0; a < i; a++)
                        {
                            if (a % 2 == 0)
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 4);
                                startIndex++;
                            }
                            else
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 4);
                                triangles.Add(startIndex + 3);
                                startIndex += 2;
                            }
                        }

                        // Corner at the upper-right end, reached by stepping the cursor back to
                        // pt2.
                        if (nextCoast.center != c)
                        {
                            sinusoidX += world.worldParam.beachResolution;
                            // Because sinusoidX was advanced just before, subtracting one step
                            // samples the noise at the same coordinate as the last column.
                            float offset3 = PerlinNoise.InterpolateNoise_1D(sinusoidX - world.worldParam.beachResolution) + maxOffset;
                            float offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            pt1 -= setSize;

                            // Corner vertex moved −offset3 in x and +tan30·offset3 in z, inward
                            // and up toward the top.
                            Vector3 p = new Vector3(pt1.x - offset3, pt1.y, pt1.z + offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Same two corner triangles as case 0: (inner, corner, edge) and
                            // (inner, lower, corner), indexed from the new end.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 4);
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 2);
                            triangles.Add(vertices.Count - 1);

                            offset3 += 5;
                            offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            // Lowered corner: offset3 + 5 in x, the matching tan30 share in z, and
                            // −maxHeight in y.
                            p = new Vector3(pt1.x - offset3, pt1.y - maxHeight, pt1.z + offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Closes the lower band: (last lower vertex, lowered corner, corner).
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 2);
                        }
                        break;
                    // Lower-right edge, walked from the bottom corner (0, −_tile_s) to the
                    // lower-right corner (+_tile_w_med, −_tile_s_med).
                    case 2:

                        hexPointNeighbor = c.GetNeighbor(2);
                        neighbor = centersCoord[hexPointNeighbor.x, hexPointNeighbor.y];
                        uv2_ = GetHalfUVFromBiome(neighbor.biome) + GetHalfUVFromBiome(BiomeEnum.Hill);
                        color_ = GetHalfColorFromBiome(neighbor.biome) + GetHalfColorFromBiome(BiomeEnum.Hill);

                        // pt1 starts at the bottom corner, so the column loop moves up and to the
                        // right.
                        pt1 = new Vector3(hexPosition.x, 0, hexPosition.z - _tile_s);
                        pt2 = new Vector3(hexPosition.x + _tile_w_med, 0, hexPosition.z - _tile_s_med);

                        setSize = Vector3.Lerp(pt1, pt2, 1 / (float)(resolution)) - pt1;

                        // Stitching identical to case 1.
                        if (vertices.Count > 0 && prevCoast.center != c)
                        {
                            var borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count);
                            triangles.Add(vertices.Count + 2);

                            borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);

                            startIndex += 2;
                        }

                        // Column loop with the same three-vertex stride; only the inland direction
                        // changes.
                        for (int x = 0; x <= resolution; x++)
                        {
                            vertices.Add(pt1);
                            uvs.Add(GetUVFromPosition(hexPosition, pt1));
                            uvs2.Add(uv2_);
                            colors.Add(color_);

                            sinusoidX += world.worldParam.beachResolution;
                            float offset = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            offset *= 2;
                            // Split at 60°: height0 = cos60·offset = 0.5·offset, and offset2 =
                            // tan60·cos60·offset = sin60·offset. The length is still offset. For
                            // offset = 11 that is 5.5 in x and about 9.53 in z.
                            float height0 = Mathf.Cos(60 * Mathf.Deg2Rad) * offset;
                            float offset2 = Mathf.Tan(60 * Mathf.Deg2Rad) * height0;

                            // Inner vertex moved by (−cos60, +sin60) × offset, up and left toward
                            // the centre.
                            Vector3 p = new Vector3(pt1.x - height0, pt1.y, pt1.z + offset2);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // The lower vertex repeats the 60° split with offset + 5 and drops by
                            // maxHeight.
                            offset += 5;
                            height0 = Mathf.Cos(60 * Mathf.Deg2Rad) * offset;
                            offset2 = Mathf.Tan(60 * Mathf.Deg2Rad) * height0;
                            p = new Vector3(pt1.x - height0, pt1.y - maxHeight, pt1.z + offset2);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            pt1 += setSize;
                        }

                        // Same alternating two-pass triangle fill.
                        for (int i = (resolution * 2), a = 0; a < i; a++)
                        {
                            if (a % 2 == 0)
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 4);
                                startIndex++;
                            }
                            else
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 4);
                                triangles.Add(startIndex + 3);
                                startIndex += 2;
                            }
                        }

                        // Corner at the lower-right end of this edge.
                        if (nextCoast.center != c)
                        {
                            sinusoidX += world.worldParam.beachResolution;
                            // Samples at the freshly advanced coordinate, one step past the last
                            // column's sample.
                            float offset3 = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            pt1 -= setSize;

                            // Corner vertex moved straight up in z by offset3, with no x change.
                            Vector3 p = new Vector3(pt1.x, pt1.y, pt1.z + offset3);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Corner triangles (inner, corner, edge) and (inner, lower, corner),
                            // as in the other cases.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 4);
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 2);
                            triangles.Add(vertices.Count - 1);

                            offset3 += 5;
                            // Lowered corner 5 units further in z and maxHeight below.
                            p = new Vector3(pt1.x, pt1.y - maxHeight, pt1.z + offset3);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Final corner triangle for the lower band.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 2);
                        }
                        break;
                    // Lower-left edge, walked from the lower-left corner (−_tile_w_med,
                    // −_tile_s_med) to the bottom corner (0, −_tile_s).
                    case 3:

                        hexPointNeighbor = c.GetNeighbor(3);
                        neighbor = centersCoord[hexPointNeighbor.x, hexPointNeighbor.y];
                        uv2_ = GetHalfUVFromBiome(neighbor.biome) + GetHalfUVFromBiome(BiomeEnum.Hill);
                        color_ = GetHalfColorFromBiome(neighbor.biome) + GetHalfColorFromBiome(BiomeEnum.Hill);

                        // The cursor starts at the lower-left corner and moves down and right
                        // toward the bottom.
                        pt1 = new Vector3(hexPosition.x - _tile_w_med, 0, hexPosition.z - _tile_s_med);
                        pt2 = new Vector3(hexPosition.x, 0, hexPosition.z - _tile_s);

                        setSize = Vector3.Lerp(pt1, pt2, 1 / (float)(resolution)) - pt1;

                        // Stitching identical to case 1.
                        if (vertices.Count > 0 && prevCoast.center != c)
                        {
                            var borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count);
                            triangles.Add(vertices.Count + 2);

                            borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);

                            startIndex += 2;
                        }

                        // Column loop with the usual edge, inner, lower ordering.
                        for (int x = 0; x <= resolution; x++)
                        {
                            vertices.Add(pt1);
                            uvs.Add(GetUVFromPosition(hexPosition, pt1));
                            uvs2.Add(uv2_);
                            colors.Add(color_);

                            sinusoidX += world.worldParam.beachResolution;
                            float offset = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            offset *= 2;
                            // The 60° split again, giving about 0.5·offset and 0.866·offset.
                            float height0 = Mathf.Cos(60 * Mathf.Deg2Rad) * offset;
                            float offset2 = Mathf.Tan(60 * Mathf.Deg2Rad) * height0;

                            // Mirror of case 2: moved +x and +z, up and right toward the centre.
                            Vector3 p = new Vector3(pt1.x + height0, pt1.y, pt1.z + offset2);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // The lower vertex uses offset + 5 and −maxHeight, mirrored in x.
                            offset += 5;
                            height0 = Mathf.Cos(60 * Mathf.Deg2Rad) * offset;
                            offset2 = Mathf.Tan(60 * Mathf.Deg2Rad) * height0;
                            p = new Vector3(pt1.x + height0, pt1.y - maxHeight, pt1.z + offset2);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            pt1 += setSize;
                        }

                        // Same triangle fill; the index pattern does not depend on the edge
                        // direction.
                        for (int i = (resolution * 2), a = 0; a < i; a++)
                        {
                            if (a % 2 == 0)
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 4);
                                startIndex++;
                            }
                            else
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 4);
                                triangles.Add(startIndex + 3);
                                startIndex += 2;
                            }
                        }

                        // Corner at the bottom end of the lower-left edge.
                        if (nextCoast.center != c)
                        {
                            sinusoidX += world.worldParam.beachResolution;
                            // Samples at the last column's coordinate, as in case 1.
                            float offset3 = PerlinNoise.InterpolateNoise_1D(sinusoidX - world.worldParam.beachResolution) + maxOffset;
                            // The corner splits offset3 at 30° (tan30), while this case's strip
                            // uses 60°.
                            float offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            pt1 -= setSize;

                            // Corner vertex moved +offset3 in x and +tan30·offset3 in z.
                            Vector3 p = new Vector3(pt1.x + offset3, pt1.y, pt1.z + offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Two corner triangles joining the last column's edge, inner and lower
                            // vertices to the new corner vertex.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 4);
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 2);
                            triangles.Add(vertices.Count - 1);

                            offset3 += 5;
                            offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            // Lowered corner at offset3 + 5, mirrored the same way and maxHeight
                            // down.
                            p = new Vector3(pt1.x + offset3, pt1.y - maxHeight, pt1.z + offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Closes the lower band at this corner.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 2);
                        }
                        break;
                    // Left edge, walked downward from (−_tile_w_med, +_tile_s_med) to
                    // (−_tile_w_med, −_tile_s_med). The inner points move along +x.
                    case 4:

                        hexPointNeighbor = c.GetNeighbor(4);
                        neighbor = centersCoord[hexPointNeighbor.x, hexPointNeighbor.y];
                        uv2_ = GetHalfUVFromBiome(neighbor.biome) + GetHalfUVFromBiome(BiomeEnum.Hill);
                        color_ = GetHalfColorFromBiome(neighbor.biome) + GetHalfColorFromBiome(BiomeEnum.Hill);

                        // The edge is parallel to z, so all columns share x = hexPosition.x −
                        // _tile_w_med.
                        pt1 = new Vector3(hexPosition.x - _tile_w_med, 0, hexPosition.z + _tile_s_med);
                        pt2 = new Vector3(hexPosition.x - _tile_w_med, 0, hexPosition.z - _tile_s_med);

                        setSize = Vector3.Lerp(pt1, pt2, 1 / (float)(resolution)) - pt1;

                        // Stitching identical to case 1.
                        if (vertices.Count > 0 && prevCoast.center != c)
                        {
                            var borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count);
                            triangles.Add(vertices.Count + 2);

                            borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);

                            startIndex += 2;
                        }

                        // Column loop mirroring case 1.
                        for (int x = 0; x <= resolution; x++)
                        {
                            vertices.Add(pt1);
                            uvs.Add(GetUVFromPosition(hexPosition, pt1));
                            uvs2.Add(uv2_);
                            colors.Add(color_);

                            sinusoidX += world.worldParam.beachResolution;
                            float offset = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            offset *= 2;
                            // Inner vertex moved +offset in x.
                            Vector3 p = new Vector3(pt1.x + offset, pt1.y, pt1.z);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            offset += 5;
                            // Lower vertex moved +(offset + 5) in x and dropped by maxHeight.
                            p = new Vector3(pt1.x + offset, pt1.y - maxHeight, pt1.z);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            pt1 += setSize;
                        }

                        // Same two-pass quad fill.
                        for (int i = (resolution * 2), a = 0; a < i; a++)
                        {
                            if (a % 2 == 0)
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 4);
                                startIndex++;
                            }
                            else
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 4);
                                triangles.Add(startIndex + 3);
                                startIndex += 2;
                            }
                        }

                        // Corner at the lower-left end.
                        if (nextCoast.center != c)
                        {
                            sinusoidX += world.worldParam.beachResolution;
                            // Samples at the last column's coordinate.
                            float offset3 = PerlinNoise.InterpolateNoise_1D(sinusoidX - world.worldParam.beachResolution) + maxOffset;
                            float offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            pt1 -= setSize;

                            // Corner vertex moved +offset3 in x and −tan30·offset3 in z, toward
                            // the bottom.
                            Vector3 p = new Vector3(pt1.x + offset3, pt1.y, pt1.z - offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Corner triangles over the last column and the new corner vertex.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 4);
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 2);
                            triangles.Add(vertices.Count - 1);

                            offset3 += 5;
                            offset4 = Mathf.Tan(30 * Mathf.Deg2Rad) * offset3;
                            // Lowered corner, 5 units further in the same direction.
                            p = new Vector3(pt1.x + offset3, pt1.y - maxHeight, pt1.z - offset4);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Last corner triangle for the lower band.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 2);
                        }
                        break;
                    // Upper-left edge, walked from the top corner (0, +_tile_s) to the upper-left
                    // corner (−_tile_w_med, +_tile_s_med).
                    case 5:

                        hexPointNeighbor = c.GetNeighbor(5);
                        neighbor = centersCoord[hexPointNeighbor.x, hexPointNeighbor.y];
                        uv2_ = GetHalfUVFromBiome(neighbor.biome) + GetHalfUVFromBiome(BiomeEnum.Hill);
                        color_ = GetHalfColorFromBiome(neighbor.biome) + GetHalfColorFromBiome(BiomeEnum.Hill);

                        // The cursor starts at the top corner and moves down and left.
                        pt1 = new Vector3(hexPosition.x, 0, hexPosition.z + _tile_s);
                        pt2 = new Vector3(hexPosition.x - _tile_w_med, 0, hexPosition.z + _tile_s_med);

                        setSize = Vector3.Lerp(pt1, pt2, 1 / (float)(resolution)) - pt1;

                        // Stitching identical to case 1.
                        if (vertices.Count > 0 && prevCoast.center != c)
                        {
                            var borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count);
                            triangles.Add(vertices.Count + 2);

                            borderDot = vertices[vertices.Count - 2];
                            vertices.Add(borderDot);
                            uvs.Add(GetUVFromPosition(hexPosition, borderDot));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count + 2);
                            triangles.Add(vertices.Count + 1);

                            startIndex += 2;
                        }

                        // Column loop mirroring case 0 across x.
                        for (int x = 0; x <= resolution; x++)
                        {
                            vertices.Add(pt1);
                            uvs.Add(GetUVFromPosition(hexPosition, pt1));
                            uvs2.Add(uv2_);
                            colors.Add(color_);

                            sinusoidX += world.worldParam.beachResolution;
                            float offset = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            offset *= 2;
                            // The 30° split, as in case 0: about 0.866·offset in z and 0.5·offset
                            // in x.
                            float height0 = Mathf.Cos(30 * Mathf.Deg2Rad) * offset;
                            float offset2 = Mathf.Tan(30 * Mathf.Deg2Rad) * height0;

                            // Inner vertex moved by (+sin30, −cos30) × offset, down and right
                            // toward the centre.
                            Vector3 p = new Vector3(pt1.x + offset2, pt1.y, pt1.z - height0);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Lower vertex with offset + 5 and maxHeight drop.
                            offset += 5;
                            height0 = Mathf.Cos(30 * Mathf.Deg2Rad) * offset;
                            offset2 = Mathf.Tan(30 * Mathf.Deg2Rad) * height0;
                            p = new Vector3(pt1.x + offset2, pt1.y - maxHeight, pt1.z - height0);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            pt1 += setSize;
                        }

                        // Same alternating triangle fill.
                        for (int i = (resolution * 2), a = 0; a < i; a++)
                        {
                            if (a % 2 == 0)
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 4);
                                startIndex++;
                            }
                            else
                            {
                                triangles.Add(startIndex);
                                triangles.Add(startIndex + 3);
                                triangles.Add(startIndex + 2);
                                triangles.Add(startIndex + 1);
                                triangles.Add(startIndex + 4);
                                triangles.Add(startIndex + 3);
                                startIndex += 2;
                            }
                        }

                        // Corner at the upper-left end.
                        if (nextCoast.center != c)
                        {
                            sinusoidX += world.worldParam.beachResolution;
                            // Samples at the freshly advanced coordinate, as in case 2.
                            float offset3 = PerlinNoise.InterpolateNoise_1D(sinusoidX) + maxOffset;
                            pt1 -= setSize;

                            // Corner vertex moved straight down in z by offset3.
                            Vector3 p = new Vector3(pt1.x, pt1.y, pt1.z - offset3);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Corner triangles joining the last column to the corner vertex.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 4);
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 2);
                            triangles.Add(vertices.Count - 1);

                            offset3 += 5;
                            // Lowered corner 5 units further down in z.
                            p = new Vector3(pt1.x, pt1.y - maxHeight, pt1.z - offset3);
                            vertices.Add(p);
                            uvs.Add(GetUVFromPosition(hexPosition, p));
                            uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
                            colors.Add(GetColorFromBiome(BiomeEnum.Hill));

                            // Closes the lower band at the corner.
                            triangles.Add(vertices.Count - 3);
                            triangles.Add(vertices.Count - 1);
                            triangles.Add(vertices.Count - 2);
                        }
                        break;
                }
            }

            // Returned whether or not anything was drawn. Its center is what a later call would
            // compare as prevCoast.center when deciding whether to stitch.
            return nextCoast;
        }
    }
}
