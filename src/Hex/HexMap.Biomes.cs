/*
 * Turns per-corner elevation, water and river data into a biome for each hex center, and into
 * per-vertex texture and colour blends for drawing. CalculateDownslopes links each corner to its
 * lowest neighbour, and CreateRivers walks those links to add river counts. AssignCornerMoisture
 * spreads moisture out from non-ocean water and river corners. AssignPolygonMoisture averages it
 * onto each center, and AssignBiomes maps elevation and moisture to a biome through GetBiome under
 * the world's climate setting. AssignRandomBiomes instead draws land biomes from weighted counts
 * in the world parameters. Both biome passes walk centers row by row, fill hexIndex, isOdd, x, y
 * and centersCoord, and set the biomes that SetTextureSplatting reads.
 */
using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Utils;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
    public partial class HexMap
    {
        /// <summary>
        /// Fills uvs[0..6] and colors[0..6] of every center, so both arrays need at least seven
        /// entries. Slots 0 to 5 each blend the center's biome with the two neighbours on either
        /// side of that slot. Slot 6 always takes the center's own biome. The method only reads
        /// biome, so it gives meaningful results only after AssignBiomes or AssignRandomBiomes has
        /// run.
        /// </summary>
        private void SetTextureSplatting()
        {
            // i walks centers in the same row-major order the nested loops use, so centers must
            // hold width * height entries laid out row by row.
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Center center = centers[i];
                    // The list is read by position, so it must have six entries in this order:
                    // mid, topRight, botRight, bot, botLeft, topLeft. Slot k blends neighbour k-1
                    // with neighbour k, wrapping so that slot 0 uses topLeft and mid.
                    List<HexPoint> neightbors = center.GetNeighborsHex();
                    HexPoint mid = neightbors[0];
                    // GetCenter can return null, and each slot below treats null as a missing
                    // neighbour rather than failing.
                    Center midCenter = GetCenter(mid.x, mid.y);

                    HexPoint topRight = neightbors[1];
                    Center topRightCenter = GetCenter(topRight.x, topRight.y);

                    HexPoint botRight = neightbors[2];
                    Center botRightCenter = GetCenter(botRight.x, botRight.y);

                    HexPoint bot = neightbors[3];
                    Center botCenter = GetCenter(bot.x, bot.y);

                    HexPoint botLeft = neightbors[4];
                    Center botLeftCenter = GetCenter(botLeft.x, botLeft.y);

                    HexPoint topLeft = neightbors[5];
                    Center topLeftCenter = GetCenter(topLeft.x, topLeft.y);

                    //Middle
                    if (topLeftCenter != null && midCenter != null)
                    {
                        // Slot 0 sits between topLeft and mid. If both match the center, the slot
                        // gets the plain biome. If one matches, it gets half the center's biome
                        // plus half of the odd neighbour's. If neither matches, it gets a third of
                        // each of the three biomes.
                        if (center.biome == midCenter.biome && center.biome == topLeftCenter.biome)
                        {
                            center.uvs[0] = GetUVFromBiome(center.biome);
                            center.colors[0] = GetColorFromBiome(center.biome);
                        }
                        else if (center.biome == midCenter.biome)
                        {
                            // mid agrees with the center, so only topLeft contributes a different
                            // biome. The pair is summed as two halves.
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topLeftCenter.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topLeftCenter.biome);
                        }
                        else if (center.biome == topLeftCenter.biome)
                        {
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(midCenter.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(midCenter.biome);
                        }
                        else
                        {
                            // Neither neighbour matches. Two neighbours that match each other
                            // still get a third each. For example, a center of Grassland with two
                            // Desert neighbours sums one Grassland third and two Desert thirds.
                            center.uvs[0] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(midCenter.biome) + GetThirdUVFromBiome(topLeftCenter.biome);
                            center.colors[0] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(midCenter.biome) + GetThirdColorFromBiome(topLeftCenter.biome);
                        }
                    }
                    else if (midCenter != null)
                    {
                        // topLeft is off the map, so the slot uses a two-way blend with mid only
                        // and never uses thirds.
                        if (center.biome == midCenter.biome)
                        {
                            center.uvs[0] = GetUVFromBiome(center.biome);
                            center.colors[0] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(midCenter.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(midCenter.biome);
                        }
                    }
                    else if (topLeftCenter != null)
                    {
                        // mid is off the map, so only topLeft is compared.
                        if (center.biome == topLeftCenter.biome)
                        {
                            center.uvs[0] = GetUVFromBiome(center.biome);
                            center.colors[0] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[0] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topLeftCenter.biome);
                            center.colors[0] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topLeftCenter.biome);
                        }
                    }
                    else
                    {
                        // Both neighbours are missing, so the slot falls back to the center's own
                        // biome.
                        center.uvs[0] = GetUVFromBiome(center.biome);
                        center.colors[0] = GetColorFromBiome(center.biome);
                    }


                    //Top Right
                    if (midCenter != null && topRightCenter != null)
                    {
                        // Slot 1 follows the same rules as slot 0, using mid and topRight.
                        if (center.biome == midCenter.biome && center.biome == topRightCenter.biome)
                        {
                            center.uvs[1] = GetUVFromBiome(center.biome);
                            center.colors[1] = GetColorFromBiome(center.biome);
                        }
                        else if (center.biome == midCenter.biome)
                        {
                            // mid matches, so the odd one out is topRight.
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topRightCenter.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topRightCenter.biome);
                        }
                        else if (center.biome == topRightCenter.biome)
                        {
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(midCenter.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(midCenter.biome);
                        }
                        else
                        {
                            // Three-way blend: center, mid and topRight each contribute a third.
                            center.uvs[1] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(midCenter.biome) + GetThirdUVFromBiome(topRightCenter.biome);
                            center.colors[1] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(midCenter.biome) + GetThirdColorFromBiome(topRightCenter.biome);
                        }
                    }
                    else if (midCenter != null)
                    {
                        if (center.biome == midCenter.biome)
                        {
                            center.uvs[1] = GetUVFromBiome(center.biome);
                            center.colors[1] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(midCenter.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(midCenter.biome);
                        }
                    }
                    else if (topRightCenter != null)
                    {
                        if (center.biome == topRightCenter.biome)
                        {
                            center.uvs[1] = GetUVFromBiome(center.biome);
                            center.colors[1] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[1] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topRightCenter.biome);
                            center.colors[1] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topRightCenter.biome);
                        }
                    }
                    else
                    {
                        center.uvs[1] = GetUVFromBiome(center.biome);
                        center.colors[1] = GetColorFromBiome(center.biome);
                    }


                    //Bot Right
                    if (topRightCenter != null && botRightCenter != null)
                    {
                        // Slot 2 uses topRight and botRight.
                        if (center.biome == topRightCenter.biome && center.biome == botRightCenter.biome)
                        {
                            center.uvs[2] = GetUVFromBiome(center.biome);
                            center.colors[2] = GetColorFromBiome(center.biome);
                        }
                        else if (center.biome == topRightCenter.biome)
                        {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botRightCenter.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botRightCenter.biome);
                        }
                        else if (center.biome == botRightCenter.biome)
                        {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topRightCenter.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topRightCenter.biome);
                        }
                        else
                        {
                            // None of the three agree, so topRight and botRight each add a third.
                            center.uvs[2] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(topRightCenter.biome) + GetThirdUVFromBiome(botRightCenter.biome);
                            center.colors[2] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(topRightCenter.biome) + GetThirdColorFromBiome(botRightCenter.biome);
                        }
                    }
                    else if (topRightCenter != null)
                    {
                        if (center.biome == topRightCenter.biome)
                        {
                            center.uvs[2] = GetUVFromBiome(center.biome);
                            center.colors[2] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topRightCenter.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topRightCenter.biome);
                        }
                    }
                    else if (botRightCenter != null)
                    {
                        if (center.biome == botRightCenter.biome)
                        {
                            center.uvs[2] = GetUVFromBiome(center.biome);
                            center.colors[2] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[2] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botRightCenter.biome);
                            center.colors[2] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botRightCenter.biome);
                        }
                    }
                    else
                    {
                        center.uvs[2] = GetUVFromBiome(center.biome);
                        center.colors[2] = GetColorFromBiome(center.biome);
                    }


                    //Bot
                    if (botRightCenter != null && botCenter != null)
                    {
                        // Slot 3 uses botRight and bot.
                        if (center.biome == botRightCenter.biome && center.biome == botCenter.biome)
                        {
                            center.uvs[3] = GetUVFromBiome(center.biome);
                            center.colors[3] = GetColorFromBiome(center.biome);
                        }
                        else if (center.biome == botRightCenter.biome)
                        {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botCenter.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botCenter.biome);
                        }
                        else if (center.biome == botCenter.biome)
                        {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botRightCenter.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botRightCenter.biome);
                        }
                        else
                        {
                            // Three-way blend of center, botRight and bot.
                            center.uvs[3] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(botRightCenter.biome) + GetThirdUVFromBiome(botCenter.biome);
                            center.colors[3] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(botRightCenter.biome) + GetThirdColorFromBiome(botCenter.biome);
                        }
                    }
                    else if (botRightCenter != null)
                    {
                        if (center.biome == botRightCenter.biome)
                        {
                            center.uvs[3] = GetUVFromBiome(center.biome);
                            center.colors[3] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botRightCenter.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botRightCenter.biome);
                        }
                    }
                    else if (botCenter != null)
                    {
                        if (center.biome == botCenter.biome)
                        {
                            center.uvs[3] = GetUVFromBiome(center.biome);
                            center.colors[3] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[3] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botCenter.biome);
                            center.colors[3] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botCenter.biome);
                        }
                    }
                    else
                    {
                        center.uvs[3] = GetUVFromBiome(center.biome);
                        center.colors[3] = GetColorFromBiome(center.biome);
                    }


                    //Bot Left
                    if (botCenter != null && botLeftCenter != null)
                    {
                        // Slot 4 uses bot and botLeft.
                        if (center.biome == botCenter.biome && center.biome == botLeftCenter.biome)
                        {
                            center.uvs[4] = GetUVFromBiome(center.biome);
                            center.colors[4] = GetColorFromBiome(center.biome);
                        }
                        else if (center.biome == botCenter.biome)
                        {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botLeftCenter.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botLeftCenter.biome);
                        }
                        else if (center.biome == botLeftCenter.biome)
                        {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botCenter.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botCenter.biome);
                        }
                        else
                        {
                            // Three-way blend of center, bot and botLeft.
                            center.uvs[4] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(botCenter.biome) + GetThirdUVFromBiome(botLeftCenter.biome);
                            center.colors[4] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(botCenter.biome) + GetThirdColorFromBiome(botLeftCenter.biome);
                        }
                    }
                    else if (botCenter != null)
                    {
                        if (center.biome == botCenter.biome)
                        {
                            center.uvs[4] = GetUVFromBiome(center.biome);
                            center.colors[4] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botCenter.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botCenter.biome);
                        }
                    }
                    else if (botLeftCenter != null)
                    {
                        if (center.biome == botLeftCenter.biome)
                        {
                            center.uvs[4] = GetUVFromBiome(center.biome);
                            center.colors[4] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[4] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botLeftCenter.biome);
                            center.colors[4] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botLeftCenter.biome);
                        }
                    }
                    else
                    {
                        center.uvs[4] = GetUVFromBiome(center.biome);
                        center.colors[4] = GetColorFromBiome(center.biome);
                    }


                    //Top Left 
                    if (topLeftCenter != null && botLeftCenter != null)
                    {
                        // Slot 5 uses topLeft and botLeft, closing the ring back toward slot 0.
                        if (center.biome == topLeftCenter.biome && center.biome == botLeftCenter.biome)
                        {
                            center.uvs[5] = GetUVFromBiome(center.biome);
                            center.colors[5] = GetColorFromBiome(center.biome);
                        }
                        else if (center.biome == topLeftCenter.biome)
                        {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botLeftCenter.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botLeftCenter.biome);
                        }
                        else if (center.biome == botLeftCenter.biome)
                        {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topLeftCenter.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topLeftCenter.biome);
                        }
                        else
                        {
                            // Three-way blend of center, topLeft and botLeft.
                            center.uvs[5] = GetThirdUVFromBiome(center.biome) + GetThirdUVFromBiome(topLeftCenter.biome) + GetThirdUVFromBiome(botLeftCenter.biome);
                            center.colors[5] = GetThirdColorFromBiome(center.biome) + GetThirdColorFromBiome(topLeftCenter.biome) + GetThirdColorFromBiome(botLeftCenter.biome);
                        }
                    }
                    else if (topLeftCenter != null)
                    {
                        if (center.biome == topLeftCenter.biome)
                        {
                            center.uvs[5] = GetUVFromBiome(center.biome);
                            center.colors[5] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(topLeftCenter.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(topLeftCenter.biome);
                        }
                    }
                    else if (botLeftCenter != null)
                    {
                        if (center.biome == botLeftCenter.biome)
                        {
                            center.uvs[5] = GetUVFromBiome(center.biome);
                            center.colors[5] = GetColorFromBiome(center.biome);
                        }
                        else
                        {
                            center.uvs[5] = GetHalfUVFromBiome(center.biome) + GetHalfUVFromBiome(botLeftCenter.biome);
                            center.colors[5] = GetHalfColorFromBiome(center.biome) + GetHalfColorFromBiome(botLeftCenter.biome);
                        }
                    }
                    else
                    {
                        center.uvs[5] = GetUVFromBiome(center.biome);
                        center.colors[5] = GetColorFromBiome(center.biome);
                    }

                    //Center(header) has no splatting
                    center.uvs[6] = GetUVFromBiome(center.biome);
                    // Slot 6 matches uvs[6], so both arrays stay aligned index for index.
                    center.colors[6] = GetColorFromBiome(center.biome);

                    // Advancing i last keeps it equal to y * width + x for the next pass of the
                    // inner loop.
                    i++;
                }
            }
        }
        /// <summary>
        /// Maps a center to a biome by checking, in order, ocean, then water, then elevation bands,
        /// then moisture. Every comparison is strict, so a value sitting exactly on a threshold
        /// falls into the lower case. For example, elevation 0.8 goes to the next band down. Only
        /// the climate setting changes the thresholds.
        /// </summary>
        BiomeEnum GetBiome(Center p)
        {
            // The climate is read from the shared world parameters on every call, so all centers
            // in one pass use the same table unless it changes mid-pass.
            if (world.worldParam.worldClimat == HexWorldParam.WorldClimatEnum.Normal) {
                // The ocean flag wins over elevation and moisture, so an ocean center is always
                // Ocean in this climate.
                if (p.ocean)
                { 
                    return BiomeEnum.Ocean;
                }
                else if (p.water)
                {
                    // Inland water is split by elevation only: Marsh below 0.1, Ice above 0.8,
                    // Lake in between. Moisture is ignored here.
                    if (p.elevation < 0.1)
                    {
                        return BiomeEnum.Marsh;
                    }
                    else if (p.elevation > 0.8)
                    {
                        return BiomeEnum.Ice;
                    }
                    else
                    {
                        return BiomeEnum.Lake;
                    }
                }
                else if (p.elevation > 0.8)
                {
                    // Land above 0.8 elevation. For example, moisture 0.4 is not above 0.5 but is
                    // above 0.33, so the center is Tundra. Moisture of 0.33 or less gives Plain.
                    if (p.moisture > 0.5)
                    {
                        return BiomeEnum.Mountain;
                    }
                    else if (p.moisture > 0.33)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else
                    {
                        return BiomeEnum.Plain;
                    }
                }
                else if (p.elevation > 0.6)
                {
                    // Elevation in (0.6, 0.8]. Only moisture above 0.66 avoids Desert. For
                    // example, elevation 0.7 with moisture 0.5 gives Desert.
                    if (p.moisture > 0.66)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }

                }
                else if (p.elevation > _lakeThreshold)
                {
                    // This band is only reached with elevation at most 0.6, so it covers
                    // (_lakeThreshold, 0.6]. Moisture steps are 0.64 for Forest, 0.32 for
                    // Grassland and 0.04 for Plain. For example, moisture 0.5 gives Grassland.
                    if (p.moisture > 0.64)
                    {
                        return BiomeEnum.Forest;
                    }
                    else if (p.moisture > 0.32)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.04)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
                else {
                    // Land at or below _lakeThreshold uses the same moisture steps, but its
                    // wettest biome is Jungle rather than Forest.
                    if (p.moisture > 0.64)
                    {
                        return BiomeEnum.Jungle;
                    }
                    else if (p.moisture > 0.32)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.04)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
            }
            else if (world.worldParam.worldClimat == HexWorldParam.WorldClimatEnum.Barren)
            {
                // Barren raises the moisture needed for wet biomes. Low land needs more than 0.6 to
                // avoid Desert and more than 0.9 for Forest or Jungle, where Normal needs 0.04 and
                // 0.64.
                if (p.ocean)
                {
                    return BiomeEnum.Ocean;
                }
                else if (p.water)
                {
                    if (p.elevation < 0.1)
                    {
                        return BiomeEnum.Marsh;
                    }
                    else if (p.elevation > 0.8)
                    {
                        return BiomeEnum.Ice;
                    }
                    else
                    {
                        return BiomeEnum.Lake;
                    }
                }
                else if (p.elevation > 0.8)
                {
                    // Under Barren, the high band needs only moisture above 0.1 for Tundra, where
                    // Normal needs above 0.33.
                    if (p.moisture > 0.5)
                    {
                        return BiomeEnum.Mountain;
                    }
                    else if (p.moisture > 0.1)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else
                    {
                        return BiomeEnum.Plain;
                    }
                }
                else if (p.elevation > 0.6)
                {
                    // Tundra in the 0.6 to 0.8 band needs moisture above 0.8 here, against 0.66
                    // under Normal.
                    if (p.moisture > 0.8)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }

                }
                else if (p.elevation > _lakeThreshold)
                {
                    // For example, moisture 0.7 gives Plain here, where Normal would give Forest.
                    if (p.moisture > 0.9)
                    {
                        return BiomeEnum.Forest;
                    }
                    else if (p.moisture > 0.8)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.6)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
                else {
                    if (p.moisture > 0.9)
                    {
                        return BiomeEnum.Jungle;
                    }
                    else if (p.moisture > 0.8)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.6)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
            }
            else if (world.worldParam.worldClimat == HexWorldParam.WorldClimatEnum.Wet)
            {
                // The Wet climate lowers most moisture thresholds and widens the marsh elevation
                // band.
                if (p.ocean)
                {
                    return BiomeEnum.Ocean;
                }
                else if (p.water)
                {
                    // Inland water below elevation 0.2 becomes Marsh under Wet, against 0.1 for
                    // Normal and Barren.
                    if (p.elevation < 0.2)
                    {
                        return BiomeEnum.Marsh;
                    }
                    else if (p.elevation > 0.8)
                    {
                        return BiomeEnum.Ice;
                    }
                    else
                    {
                        return BiomeEnum.Lake;
                    }
                }
                else if (p.elevation > 0.8)
                {
                    // High land needs moisture above 0.7 for Mountain and above 0.5 for Tundra.
                    if (p.moisture > 0.7)
                    {
                        return BiomeEnum.Mountain;
                    }
                    else if (p.moisture > 0.5)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else
                    {
                        return BiomeEnum.Plain;
                    }
                }
                else if (p.elevation > 0.6)
                {
                    // In this band, moisture is compared against _lakeThreshold itself rather than
                    // a fixed number.
                    if (p.moisture > _lakeThreshold)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }

                }
                else if (p.elevation > _lakeThreshold)
                {
                    // Forest starts above 0.5 moisture, Grassland above 0.2 and Plain above 0.02.
                    // For example, moisture 0.3 gives Grassland where Normal also would, while
                    // 0.55 gives Forest instead of Grassland.
                    if (p.moisture > 0.5)
                    {
                        return BiomeEnum.Forest;
                    }
                    else if (p.moisture > 0.2)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.02)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
                else {
                    // The lowest land uses the same Wet moisture steps, with Jungle as its wettest
                    // biome.
                    if (p.moisture > 0.5)
                    {
                        return BiomeEnum.Jungle;
                    }
                    else if (p.moisture > 0.2)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.02)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
            }
            else
            {
                // Any climate other than Normal, Barren and Wet uses the same thresholds as Normal.
                if (p.ocean)
                { 
                    return BiomeEnum.Ocean;
                }
                else if (p.water)
                {
                    if (p.elevation < 0.1)
                    {
                        return BiomeEnum.Marsh;
                    }
                    else if (p.elevation > 0.8)
                    {
                        return BiomeEnum.Ice;
                    }
                    else
                    {
                        return BiomeEnum.Lake;
                    }
                }
                else if (p.elevation > 0.8)
                {
                    if (p.moisture > 0.5)
                    {
                        return BiomeEnum.Mountain;
                    }
                    else if (p.moisture > 0.33)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else
                    {
                        return BiomeEnum.Plain;
                    }
                }
                else if (p.elevation > 0.6)
                {
                    if (p.moisture > 0.66)
                    {
                        return BiomeEnum.Tundra;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }

                }
                else if (p.elevation > _lakeThreshold)
                {
                    if (p.moisture > 0.64)
                    {
                        return BiomeEnum.Forest;
                    }
                    else if (p.moisture > 0.32)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.04)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
                else {
                    if (p.moisture > 0.64)
                    {
                        return BiomeEnum.Jungle;
                    }
                    else if (p.moisture > 0.32)
                    {
                        return BiomeEnum.Grassland;
                    }
                    else if (p.moisture > 0.04)
                    {
                        return BiomeEnum.Plain;
                    }
                    else {
                        return BiomeEnum.Desert;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list of the corners that are neither ocean nor coast. The input list is
        /// not changed, and an empty input gives an empty list.
        /// </summary>
        List<Corner> LandCorners(List<Corner> corners)
        {
            List<Corner> locations = new List<Corner>();
            foreach (Corner q in corners)
            {
                if (!q.ocean && !q.coast)
                {
                    locations.Add(q);
                }
            }
            return locations;
        }

        /// <summary>
        /// Uses the elevation, moisture, ocean and water values already on each center, so those
        /// must be set before this runs.
        /// </summary>
        void AssignBiomes()
        {
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Center center = centers[i];
                    // The biome is chosen per center on its own, with no look at neighbours.
                    // Blending across borders is left to SetTextureSplatting.
                    center.biome = GetBiome(center);
                    // hexIndex records the center's position in centers, which is also y * width +
                    // x.
                    center.hexIndex = i;

                    // isOdd marks odd rows, such as y = 1 or y = 3.
                    if (y % 2 == 1)
                    {
                        center.isOdd = true;
                    }
                    else
                    {
                        center.isOdd = false;
                    }
                    i++;
                    center.x = x;
                    center.y = y;
                    // centersCoord gives lookup by (x, y) to the same Center object stored at
                    // centers[i].
                    centersCoord[x, y] = center;
                }
            }
        }

        /// <summary>
        /// An alternative to AssignBiomes that ignores elevation and moisture for land. Each land
        /// center draws its biome from a table in which each biome appears as many times as its
        /// count in the world parameters. It fills the same index, row and coordinate fields as
        /// AssignBiomes.
        /// </summary>
        void AssignRandomBiomes()
        {
            int i = 0;

            // The counts are summed into the table length. For example, desertPercent 2,
            // tundraPercent 1 and all others 0 give total 3.
            int total = world.worldParam.desertPercent + world.worldParam.tundraPercent + world.worldParam.mountainPercent + world.worldParam.plainPercent + world.worldParam.grassPercent + world.worldParam.forestPercent + world.worldParam.junglePercent + world.worldParam.lakePercent + world.worldParam.marshPercent;
            // Continuing that example, the loops below fill [Desert, Desert, Tundra], so Desert is
            // drawn twice as often as Tundra.
            BiomeEnum[] randomRepartition = new BiomeEnum[total];
            int index = 0;
            // Each loop appends one biome's count in a fixed order. index is shared between the
            // loops and keeps moving forward across them.
            for (int lc = 0; lc < world.worldParam.desertPercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Desert;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.tundraPercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Tundra;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.mountainPercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Mountain;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.plainPercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Plain;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.grassPercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Grassland;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.forestPercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Forest;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.junglePercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Jungle;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.lakePercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Lake;
                index++;
            }
            for (int lc = 0; lc < world.worldParam.marshPercent; lc++)
            {
                randomRepartition[index] = BiomeEnum.Marsh;
                index++;
            }
            for (; index < total; index++)
            {
                randomRepartition[index] = BiomeEnum.Plain;
            }

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Center center = centers[i];
                    // Ocean centers always stay Ocean. Only non-ocean centers draw from the table,
                    // so Lake and Marsh can land on centers without water.
                    if (center.ocean)
                    {
                        center.biome = BiomeEnum.Ocean;
                    }
                    else
                    {
                        // Each land center draws independently from the shared _random, so the
                        // result depends on that generator's state when this runs.
                        int randomIndex = (int)_random.NextIntRange(0, total - 1);
                        center.biome = randomRepartition[randomIndex];
                    }

                    // The bookkeeping from here on matches AssignBiomes, so code that reads
                    // hexIndex, isOdd or centersCoord works after either pass.
                    center.hexIndex = i;
                    if (y % 2 == 1)
                    {
                        center.isOdd = true;
                    }
                    else
                    {
                        center.isOdd = false;
                    }
                    i++;
                    center.x = x;
                    center.y = y;
                    centersCoord[x, y] = center;
                }
            }
        }

        /// <summary>
        /// Sets each center's moisture to the mean of its corners' moisture. Any corner above 1 is
        /// first clamped to 1 on the corner itself, so this also changes corner data. For example,
        /// corners at 1.4, 0.5 and 0.3 become 1, 0.5 and 0.3, and the center gets 0.6.
        /// </summary>
        void AssignPolygonMoisture()
        {
            double total;
            foreach (Center p in centers)
            {
                // total is reset for each center so sums do not carry over between centers.
                total = 0;
                foreach (Corner q in p.corners)
                {
                    if (q.moisture > 1)
                    {
                        q.moisture = 1;
                    }
                    total += q.moisture;
                }
                // A center with no corners would divide 0.0 by 0 here and get NaN.
                p.moisture = total / p.corners.Count;
            }
        }

        /// <summary>
        /// Replaces moisture values with their rank, spread evenly over [0, 1]. The caller's list
        /// is sorted in place. For example, five corners get 0, 0.25, 0.5, 0.75 and 1 from driest
        /// to wettest.
        /// </summary>
        void RedistributeMoisture(List<Corner> locations)
        {
            // Sorting ascending makes the lowest moisture get rank 0. The order among equal values
            // is not guaranteed.
            locations.Sort((Corner c1, Corner c2) => c1.moisture.CompareTo(c2.moisture));
            for (int i = 0; i < locations.Count; i++)
            {
                // The 1.0 forces floating-point division. A list of one corner divides 0 by 0.0
                // and gets NaN.
                locations[i].moisture = i / (locations.Count - 1.0);
            }
        }

        /// <summary>
        /// Seeds moisture at non-ocean corners that are water or carry a river, then floods it
        /// outward through adjacent corners, losing 10% per step. Afterwards, ocean and coast
        /// corners are set to 1. River counts must already be set, because they decide the seed
        /// values.
        /// </summary>
        void AssignCornerMoisture()
        {
            Queue<Corner> queue = new Queue<Corner>();

            foreach (Corner q in corners)
            {
                // Ocean corners are excluded as sources even though they are water. Every other
                // corner starts at 0 so propagation can only raise it.
                if ((q.water || q.river > 0) && !q.ocean)
                {
                    // River corners get 0.2 per river, capped at 3.0, and other water corners get
                    // 1. For example, river 1 gives 0.2, river 4 gives 0.8 and river 20 gives 3.0.
                    // A river corner with water set still uses the river value.
                    q.moisture = q.river > 0 ? Math.Min(3.0, (0.2 * q.river)) : 1;
                    queue.Enqueue(q);
                }
                else
                {
                    q.moisture = 0;
                }
            }

            // The queue holds corners whose moisture has just been raised. The loop ends once no
            // neighbour can be raised any further.
            while (queue.Count > 0)
            {
                Corner q = queue.Dequeue();

                foreach (Corner r in q.adjacent)
                {
                    // Each step multiplies by 0.9. For example, a source at 1 gives 0.9 to its
                    // neighbour and 0.81 to the next.
                    double newMoisture = q.moisture * 0.9;
                    // A corner is updated and re-queued only when the new value is strictly
                    // higher. A corner can therefore be processed again if a wetter path reaches
                    // it later. Ocean corners can also relay moisture during this loop.
                    if (newMoisture > r.moisture)
                    {
                        r.moisture = newMoisture;
                        queue.Enqueue(r);
                    }
                }
            }

            // Salt water
            foreach (Corner q in corners)
            {
                // This runs after the flood, so the 1 set on ocean and coast corners does not
                // spread to their neighbours. It also replaces any value they picked up during the
                // flood.
                if (q.ocean || q.coast)
                {
                    q.moisture = 1;
                }
            }
        }

        /// <summary>
        /// Scans q.protrudes for the first edge with s at either end. Returns null if none touches
        /// s.
        /// </summary>
        GraphEdge LookupEdgeFromCorner(Corner q, Corner s)
        {
            foreach (GraphEdge edge in q.protrudes)
            {
                if (edge.v0 == s || edge.v1 == s) return edge;
            }
            return null;
        }

        /// <summary>
        /// Makes size / 2 attempts using integer division, so size 7 gives 3 walks. Each walk
        /// starts at a random corner and follows downslope links, adding river counts along the
        /// way. Downslopes must already be set by CalculateDownslopes.
        /// </summary>
        void CreateRivers(int size)
        {
            for (int i = 0; i < size / 2; i++)
            {
                // The start corner is drawn from the shared _random, so the rivers produced depend
                // on its state.
                Corner q = corners[(int)_random.NextIntRange(0, corners.Count - 2)];
                // Ocean corners, low corners below _lakeThreshold and peaks above 0.9 are skipped.
                // A skipped attempt still uses up one of the size / 2 tries.
                if (q.ocean || q.elevation < _lakeThreshold || q.elevation > 0.9)
                {
                    continue;
                }

                // The walk stops on reaching a coast corner.
                while (!q.coast)
                {
                    // A corner that is its own downslope has no lower neighbour, so the walk ends
                    // there.
                    if (q == q.downslope)
                    {
                        break;
                    }

                    GraphEdge edge = LookupEdgeFromCorner(q, q.downslope);
                    // River counts are added unless both ends of the edge are water. Passing
                    // through a lake therefore adds nothing along its inner edges.
                    if (!edge.v0.water || !edge.v1.water)
                    {
                        // Counts add up over walks, so paths shared by several walks get higher
                        // river values. AssignCornerMoisture later turns these values into
                        // moisture.
                        edge.river = edge.river + 1;
                        q.river = q.river + 1;
                        q.downslope.river = q.downslope.river + 1;
                    }
                    q = q.downslope;
                }
            }
        }

        /// <summary>
        /// For each corner, picks the lowest adjacent corner whose elevation is at or below its
        /// own. If none qualifies, the corner keeps itself as its downslope.
        /// </summary>
        void CalculateDownslopes()
        {
            Corner r;
            for (int i = 0; i < corners.Count; i++)
            {
                Corner q = corners[i];
                r = q;

                foreach (Corner a in q.adjacent)
                {
                    // Because the test is <=, a later neighbour with equal elevation replaces an
                    // earlier one. For example, from 0.5 with neighbours at 0.6, 0.4 (first) and
                    // 0.4 (second), the second 0.4 is chosen.
                    if (a.elevation <= r.elevation)
                    {
                        r = a;
                    }
                }
                q.downslope = r;
            }
        }
    }
}
