/*
 * Builds the hex map data and tile meshes for the partial HexMap class. Generate runs a fixed
 * pipeline over the shared centers, corners and edges collections: shape points, a Voronoi graph
 * over pointy-hex points, then elevation, water, rivers, moisture and biomes, with optional text
 * dumps between steps. GenerateMountainHill appends one tile's tessellated hexagon to caller-owned
 * vertex, UV, color and triangle lists and raises interior vertices from a height texture. The
 * biome lookup helpers choose the splat UV and color for each vertex. GetCoasts flags the sides of
 * water tiles that face land, and ClearVariables empties and nulls the generators and graph
 * collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DalreLor.Shared.Geom;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Utils;

namespace DalreLor.Shared.Hex {
  public partial class HexMap {

    #region "Private Methods"
    /// <summary>
    /// Appends one hexagonal tile as a grid of rows to the shared mesh lists, keeping vertices,
    /// uvs, uvs2 and colors in step, one entry per vertex. Triangles use index as the position of
    /// the vertex just added, so on entry index must be one below the position the first new vertex
    /// will take. On return, index holds the position of the last vertex added.
    /// </summary>
    private void GenerateMountainHill(ref int index, List<Vector3> vertices, List<Vector2> uvs, List<int> triangles, List<Vector2> uvs2, List<Color> colors, Vector3 vertexC, int tessellationLevel, Texture2D heightTexture, Center c, float rotation) {

      // Neighbors are read by position 0 to 5, so the list must hold at least six entries and
      // GetCenter must resolve each one. Neighbor k feeds the edge blend uvHalfk and colorHalfk
      // below.
      List<HexPoint> neighbors = c.GetNeighborsHex();
      HexPoint neighborTempPoint = neighbors[0];
      Center c0 = GetCenter(neighborTempPoint.x, neighborTempPoint.y);
      neighborTempPoint = neighbors[1];
      Center c1 = GetCenter(neighborTempPoint.x, neighborTempPoint.y);
      neighborTempPoint = neighbors[2];
      Center c2 = GetCenter(neighborTempPoint.x, neighborTempPoint.y);
      neighborTempPoint = neighbors[3];
      Center c3 = GetCenter(neighborTempPoint.x, neighborTempPoint.y);
      neighborTempPoint = neighbors[4];
      Center c4 = GetCenter(neighborTempPoint.x, neighborTempPoint.y);
      neighborTempPoint = neighbors[5];
      Center c5 = GetCenter(neighborTempPoint.x, neighborTempPoint.y);

      Vector2 uvVertex = GetUVFromBiome(c.biome);
      Color colorVertex = GetColorFromBiome(c.biome);
      Vector2 uvHalfVertex = GetHalfUVFromBiome(c.biome);
      Color colorHalfVertex = GetHalfColorFromBiome(c.biome);
      // Each edge value is the neighbour's half entry plus this tile's half entry, so edge
      // vertices combine both tiles' biomes while interior vertices use the full own-biome entry.
      Vector2 uvHalf0 = GetHalfUVFromBiome(c0.biome) + uvHalfVertex;
      Vector2 uvHalf1 = GetHalfUVFromBiome(c1.biome) + uvHalfVertex;
      Vector2 uvHalf2 = GetHalfUVFromBiome(c2.biome) + uvHalfVertex;
      Vector2 uvHalf3 = GetHalfUVFromBiome(c3.biome) + uvHalfVertex;
      Vector2 uvHalf4 = GetHalfUVFromBiome(c4.biome) + uvHalfVertex;
      Vector2 uvHalf5 = GetHalfUVFromBiome(c5.biome) + uvHalfVertex;
      Color colorHalf0 = GetHalfColorFromBiome(c0.biome) + colorHalfVertex;
      Color colorHalf1 = GetHalfColorFromBiome(c1.biome) + colorHalfVertex;
      Color colorHalf2 = GetHalfColorFromBiome(c2.biome) + colorHalfVertex;
      Color colorHalf3 = GetHalfColorFromBiome(c3.biome) + colorHalfVertex;
      Color colorHalf4 = GetHalfColorFromBiome(c4.biome) + colorHalfVertex;
      Color colorHalf5 = GetHalfColorFromBiome(c5.biome) + colorHalfVertex;

      // A negative level is treated like its positive value, so the powers of two below stay at 1
      // or more.
      tessellationLevel = Math.Abs(tessellationLevel);

      // Column step sizes for one edge split into 2^L segments. For example, L = 1 steps x by half
      // of _tile_w_med and z by a quarter of _tile_s per column.
      float tile_w_inc = _tile_w_med / Mathf.Pow(2f, tessellationLevel);
      float tile_s_inc = _tile_s / Mathf.Pow(2f, tessellationLevel + 1);

      // The fixed origin of the tile's UV space; every vertex's uvs value is measured from this
      // point.
      float minorX1 = vertexC.x - _tile_w_med;
      float minorY1 = vertexC.z - _tile_s;

      // The first vertex of the first row; vertexTemp1 then tracks the start of each later row.
      float majorX1 = vertexC.x - _tile_w_med;
      float majorY1 = vertexC.z + _tile_s_med;

      float minorU = (majorX1 - minorX1) / _tile_w;
      float minorV = (majorY1 - minorY1) / _tile_height;

      Vector3 vertexTemp = new Vector3(majorX1, vertexC.y, majorY1);

      // The hexagon has 2*2^L+1 rows. Rows widen from 2^L+1 vertices up to the middle row and then
      // narrow. For L = 0 that gives rows of 2, 3, 2, which is the centre plus six corners. For L
      // = 1 it gives 3, 4, 5, 4, 3, which is 19 vertices and 24 triangles.
      int levelWidth = (int)Math.Pow(2f, tessellationLevel) * 2 + 1;
      int halfLevelWidth = (int)Math.Pow(2f, tessellationLevel);
      int w1 = (int)Math.Pow(2f, tessellationLevel) + 1;

      Vector3 vertexTemp1 = vertexTemp;
      float u = 0f;
      // Records the position of this tile's first vertex in the shared list.
      c.vertexIndex = index + 1;

      for (int i = 0; i < levelWidth; i++) {
        for (int j = 0; j < w1; j++) {
          // Pre-incrementing makes index the position of the vertex added in this pass, which the
          // triangle code relies on.
          index++;

          if (j == 0) {
            majorX1 = vertexTemp1.x;
            majorY1 = vertexTemp1.z;
          }
          else {
            majorX1 += tile_w_inc;
            majorY1 += tile_s_inc;
          }

          minorU = (majorX1 - minorX1) / _tile_w;
          minorV = (majorY1 - minorY1) / _tile_height;

          // Vertices on the outer ring keep the tile's base height vertexC.y, so tile borders stay
          // flat.
          if (j == 0 || i == 0 || j == w1 - 1 || i == levelWidth - 1) {
            u = vertexC.y;
          }
          else {
            Vector2 uvCurrent = new Vector2(minorU - 0.5f, minorV - 0.5f);

            // Rotates the UV about (0.5, 0.5) by rotation degrees. The Vector2 goes through
            // Vector3 for the quaternion multiply and comes back as x and y.
            Vector2 newUV = Quaternion.Euler(0f, 0f, rotation) * uvCurrent;
            newUV.x += 0.5f;
            newUV.y += 0.5f;

            // Samples that fall on or outside the unit square after rotation use the base height
            // instead of reading the texture.
            if (newUV.x <= 0f || newUV.y <= 0f || newUV.x >= 1f || newUV.y >= 1f) {
              u = vertexC.y;
            }
            else {
              // Height comes from the alpha channel centred on 0.5 plus a small jitter from
              // _randomMountain. Its absolute value is scaled by _tile_w, so the result is never
              // negative and does not depend on vertexC.y. Because the jitter is drawn from
              // _randomMountain, the order in which tiles are built changes the heights.
              Color colorNoise = heightTexture.GetPixelBilinear(newUV.x, newUV.y);
              float noiseHeight = colorNoise.a - 0.5f;
              noiseHeight += _randomMountain.NextFloatRange(-0.03f, 0.03f);
              u = Math.Abs(noiseHeight) * _tile_w;
            }
          }

          // The UV written to uvs is half the distance-based value computed above; the unhalved
          // value was used only for the height lookup.
          minorU /= 2f;
          minorV /= 2f;

          Vector3 vertex = new Vector3(majorX1, u, majorY1);

          vertices.Add(vertex);
          uvs.Add(new Vector2(minorU, minorV));

          // Picks uvs2 and colors by where the vertex sits in the grid. The six hexagon corners
          // take c.uvs[0..5] and c.colors[0..5]. The first row edge takes blend 5, the last row
          // edge blend 2, the upper-left and upper-right edges blends 4 and 0, and the lower-left
          // and lower-right edges blends 3 and 1. All other vertices, including the middle row's
          // interior, take the plain biome value.
          if (i == 0) {
            if (j == 0) {
              uvs2.Add(c.uvs[5]);
              colors.Add(c.colors[5]);
            }
            else if (j == w1 - 1) {
              uvs2.Add(c.uvs[0]);
              colors.Add(c.colors[0]);
            }
            else {
              uvs2.Add(uvHalf5);
              colors.Add(colorHalf5);
            }
          }
          else if (i == halfLevelWidth) {
            if (j == 0) {
              uvs2.Add(c.uvs[4]);
              colors.Add(c.colors[4]);
            }
            else if (j == w1 - 1) {
              uvs2.Add(c.uvs[1]);
              colors.Add(c.colors[1]);
            }
            else {
              uvs2.Add(uvVertex);
              colors.Add(colorVertex);
            }
          }
          else if (i == levelWidth - 1) {
            if (j == 0) {
              uvs2.Add(c.uvs[3]);
              colors.Add(c.colors[3]);
            }
            else if (j == w1 - 1) {
              uvs2.Add(c.uvs[2]);
              colors.Add(c.colors[2]);
            }
            else {
              uvs2.Add(uvHalf2);
              colors.Add(colorHalf2);
            }
          }
          else if (i <= halfLevelWidth) {
            if (j == 0) {
              uvs2.Add(uvHalf4);
              colors.Add(colorHalf4);
            }
            else if (j == w1 - 1) {
              uvs2.Add(uvHalf0);
              colors.Add(colorHalf0);
            }
            else {
              uvs2.Add(uvVertex);
              colors.Add(colorVertex);
            }
          }
          else {
            if (j == 0) {
              uvs2.Add(uvHalf3);
              colors.Add(colorHalf3);
            }
            else if (j == w1 - 1) {
              uvs2.Add(uvHalf1);
              colors.Add(colorHalf1);
            }
            else {
              uvs2.Add(uvVertex);
              colors.Add(colorVertex);
            }
          }

          // In the upper half the next row is one vertex longer. index+w1 is the next-row vertex
          // in the same column and index+w1+1 is the one after it. Each vertex adds one triangle,
          // plus a second one unless it is last in its row.
          if (i < halfLevelWidth) {
            triangles.Add(index);
            triangles.Add(index + w1 + 1);
            triangles.Add(index + w1);

            if (j < w1 - 1) {
              triangles.Add(index + 1);
              triangles.Add(index + w1 + 1);
              triangles.Add(index);
            }
          }
          else if (i < levelWidth - 1) {
            if (j == 0) {
              triangles.Add(index + 1);
              triangles.Add(index + w1);
              triangles.Add(index);
            }
            else if (j < w1 - 1) {
              triangles.Add(index);
              triangles.Add(index + w1);
              triangles.Add(index + w1 - 1);
              triangles.Add(index + 1);
              triangles.Add(index + w1);
              triangles.Add(index);
            }
          }
        }

        // Moves to the next row's start: down two z steps while widening, then down one z step and
        // right one x step while narrowing.
        if (i < halfLevelWidth) {
          w1++;
          vertexTemp1.z -= tile_s_inc * 2f;
        }
        else {
          vertexTemp1.z -= tile_s_inc;
          vertexTemp1.x += tile_w_inc;
          w1--;
        }
      }
    }
    #endregion

    #region "Public Methods"
    /// <summary>
    /// Leaves _random, _randomMountain, centers, corners and edges null. Generate sets the seeds of
    /// both generators after reset() and GenerateShapePoints(), so those calls must give the
    /// generators values first.
    /// </summary>
    public void ClearVariables() {
      this._random = null;
      this._randomMountain = null;

      if (centers != null) {
        centers.Clear();
        centers = null;
      }
      if(corners != null) {
        corners.Clear();
        corners = null;
      }
      if(edges != null){
        edges.Clear();
        edges = null;
      }
    }

    /// <summary>
    /// Stores both seeds and then runs the whole pipeline with them.
    /// </summary>
    public void Generate(uint seed, uint islandSeed) {
      this._seed = seed;
      this._islandSeed = islandSeed;

      Generate();
    }

    /// <summary>
    /// The order of steps matters. Each step reads what the previous ones wrote to centers and
    /// corners.
    /// </summary>
    public void Generate() {
      reset();

      //-- 1) GenerateShapePoints - Generate shape
      GenerateShapePoints();

      // Both generators are reseeded only after the shape step, so every later step restarts from
      // _seed.
      _random.seed = _seed;
      _randomMountain.seed = _seed;

      //-- 2) Improve points - Generate graph in Voronoi
      int size = Hex.GetSizeFromHexMapSize(_mapSize);
      List<Point> points = GeneratePointyHexagon(size);
      // The Voronoi diagram spans a size by size rectangle that matches the point grid. It is only
      // needed until BuildGraph and ImproveCorners finish.
      Voronoi voronoi = new Voronoi(points, null, new Generator.Rectangle(0, 0, size, size));

      BuildGraph(points, voronoi);

      if (world.isDebug) {
        SaveInFile(1, "BuildGraph", "center", "water");
        SaveInFile(1, "BuildGraph", "corner", "water");
      }

      ImproveCorners();

      //-- Clear 
      voronoi.dispose();
      voronoi = null;
      points = null;

      //-- 3) AssignCornerElevations
      AssignCornerElevations();

      if (world.isDebug) {
        SaveInFile(2, "CornerElevations", "corner", "elevation");
      }

      //-- 4) Assign OCEAN, COAST e LAND
      AssignOceanCoastAndLand();

      if (world.isDebug) {
        SaveInFile(3, "CoastAndLang", "center", "water");
        SaveInFile(3, "CoastAndLang", "center", "elevation");
        SaveInFile(3, "CoastAndLang", "corner", "water");
        SaveInFile(3, "CoastAndLang", "corner", "elevation");
      }

      // Elevations are redistributed over land corners only. The loop that follows then forces
      // ocean and coast corners to 0, overriding any value they had.
      RedistributeElevations(LandCorners(corners));

      // Assign elevations to non-land corners
      foreach (Corner c in corners) {
        if (c.ocean || c.coast) {
          c.elevation = 0.0;
        }
      }

      // Polygon elevations are the average of their corners
      AssignPolygonElevations();

      // Determine downslope paths.
      CalculateDownslopes();

      // Create rivers.
      CreateRivers(size);

      // Moisture follows the same corner, redistribute, polygon order as elevation.
      AssignCornerMoisture();
      RedistributeMoisture(LandCorners(corners));
      AssignPolygonMoisture();


      if (_randomBiome) {
        AssignRandomBiomes();
      }
      else {
        AssignBiomes();
      }

      SetTextureSplatting();
    }

    /// <summary>
    /// Writes a debug snapshot to a relative file name built from _debugGuid, the step number and
    /// the labels, so it lands in the process working directory. An obj other than "center" or
    /// "corner" produces an empty file, and an unknown part writes only line breaks or braces.
    /// </summary>
    private void SaveInFile(int position, string step, string obj, string part) {
      string filename = _debugGuid.ToString() + "_" + position + "_" + step + "_" + obj + "_" + part + ".txt";
      StreamWriter writer = new StreamWriter(filename);

      switch (obj) {
        case "center":

          // Reads centers in row-major order, height rows of width entries each, and writes one
          // text line per map row.
          int i = 0;
          for (int y = 0; y < height; y++) {
            for (int j = 0; j < width; j++) {
              Center center = centers[i];

              switch (part) {
                case "biome":
                  switch (center.biome) {
                    case BiomeEnum.Desert:
                      writer.Write("d");
                      break;
                    case BiomeEnum.Forest:
                      writer.Write("f");
                      break;
                    case BiomeEnum.Grassland:
                      writer.Write("g");
                      break;
                    case BiomeEnum.Hill:
                      writer.Write("h");
                      break;
                    case BiomeEnum.Ice:
                      writer.Write("i");
                      break;
                    case BiomeEnum.Jungle:
                      writer.Write("j");
                      break;
                    case BiomeEnum.Lake:
                      writer.Write("l");
                      break;
                    case BiomeEnum.Marsh:
                      // Marsh is written as "s". Ocean tiles show "C" when the tile is coast and a
                      // blank otherwise.
                      writer.Write("s");
                      break;
                    case BiomeEnum.Mountain:
                      writer.Write("m");
                      break;
                    case BiomeEnum.Plain:
                      writer.Write("p");
                      break;
                    case BiomeEnum.Tundra:
                      writer.Write("t");
                      break;
                    case BiomeEnum.Ocean:
                      if (center.coast)
                        writer.Write("C");
                      else
                        writer.Write(" ");
                      
                      break;
                  }
                  break;
                case "elevation":
                  // Values that format as 0.00 are replaced by five spaces, which matches the
                  // width of "x.xx " for elevations from 0 up to just under 10, so the columns
                  // stay aligned.
                  string elevation = center.elevation.ToString("0.00");
                  if (elevation != "0.00") {
                    writer.Write(elevation + " ");
                  }
                  else {
                    writer.Write("     ");
                  }
                  break;
                case "water":
                case "ocean":
                  if (center.water && center.ocean) {
                    writer.Write("wo");
                  }
                  else if (center.water) {
                    writer.Write("w ");
                  }
                  else if (center.ocean) {
                    writer.Write(" o");
                  }
                  else {
                    writer.Write(" ");
                  }
                  break;
              }

              i++;
            }

            writer.WriteLine(string.Empty); //Enter
          }

          break;
        case "corner":

          // For each center, writes the values of all its corners inside braces, so a shared
          // corner appears once for every center that holds it.
          int l = 0;
          for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
              Center c = centers[l];

              writer.Write("{");

              foreach (Corner corner in c.corners) {
                switch (part) {
                  case "elevation":
                    string elevation = corner.elevation.ToString("0.00");
                    if (elevation != "0.00") {
                      writer.Write(elevation + " ");
                    }
                    else {
                      writer.Write("     ");
                    }
                    break;
                  case "water":
                  case "ocean":
                    if (corner.water && corner.ocean) {
                      writer.Write("wo");
                    }
                    else if (corner.water) {
                      writer.Write("w ");
                    }
                    else if (corner.ocean) {
                      writer.Write(" o");
                    }
                    else {
                      writer.Write("  ");
                    }
                    break;
                }
              }

              writer.Write("}");

              l++;
            }

            writer.WriteLine(string.Empty); //Enter
          }

          break;
      }

      writer.Close();
    }

    /// <summary>
    /// Walks a width by width grid in row-major order and skips the border ring, so every neighbour
    /// index stays inside the list. For each land tile, it sets an isCoast flag on each ocean or
    /// lake neighbour. Flags are only set here, never cleared.
    /// </summary>
    private void GetCoasts() {
      int w = width - 1;
      int count = 0;

      int coastWidth = width + 1;
      int t = 0;

      for (int i = 0; i <= w; i++) {
        for (int j = 0; j <= w; count++, j++) {
          // t is the row parity that shifts the neighbour columns. On even rows the neighbours
          // above and below are at columns j-1 and j, and on odd rows at j and j+1. For example,
          // with width 10, count 13 (row 1, column 3) checks 3 and 4 above and 23 and 24 below.
          t = i % 2;

          Center c = centers[count];

          if (j == 0 || j == w || i == 0 || i == w) {
            continue;
          }

          switch (c.biome) {
            case BiomeEnum.Ocean:
            case BiomeEnum.Lake:
              continue;
          }

          // The upper-left neighbour gets side 0 and the upper-right gets side 5.
          int index = count - coastWidth + t;

          switch (centers[index].biome) {
            case BiomeEnum.Ocean:
            case BiomeEnum.Lake:
              centers[index].isCoast[0] = true;
              break;
          }

          index = index + 1;

          switch (centers[index].biome) {
            case BiomeEnum.Ocean:
            case BiomeEnum.Lake:
              centers[index].isCoast[5] = true;
              break;
          }

          // The left neighbour gets side 1 and the right neighbour gets side 4.
          index = count - 1;

          switch (centers[index].biome) {
            case BiomeEnum.Ocean:
            case BiomeEnum.Lake:
              centers[index].isCoast[1] = true;
              break;
          }

          index = count + 1;

          switch (centers[index].biome) {
            case BiomeEnum.Ocean:
            case BiomeEnum.Lake:
              centers[index].isCoast[4] = true;
              break;
          }

          // count + w + t is count + width - 1 + t, the lower-left neighbour, which gets side 2.
          // The lower-right neighbour gets side 3.
          index = count + w + t;

          switch (centers[index].biome) {
            case BiomeEnum.Ocean:
            case BiomeEnum.Lake:
              centers[index].isCoast[2] = true;
              break;
          }

          index = index + 1;

          switch (centers[index].biome) {
            case BiomeEnum.Ocean:
            case BiomeEnum.Lake:
              centers[index].isCoast[3] = true;
              break;
          }
        }
      }
    }

    /// <summary>
    /// Forest, Grassland and Jungle share the grass entry, and Hill, Lake and Ocean share the hill
    /// entry. Plain, Ice and any other value fall to the plain entry. The Half and Third lookups
    /// below use the same grouping.
    /// </summary>
    private Vector2 GetUVFromBiome(BiomeEnum biome) {
      switch (biome) {
        case BiomeEnum.Desert:
          return desertUV;
        case BiomeEnum.Forest:
        case BiomeEnum.Grassland:
        case BiomeEnum.Jungle:
          return grassUV;
        case BiomeEnum.Hill:
        case BiomeEnum.Lake:
        case BiomeEnum.Ocean:
          return hillUV;
        case BiomeEnum.Marsh:
          return marshUV;
        case BiomeEnum.Mountain:
          return mountainUV;
        case BiomeEnum.Tundra:
          return tundraUV;
        default:
          return plainUV;
      }
    }

    private Vector2 GetHalfUVFromBiome(BiomeEnum biome) {
      switch (biome) {
        case BiomeEnum.Desert:
          return desertHalfUV;
        case BiomeEnum.Forest:
        case BiomeEnum.Grassland:
        case BiomeEnum.Jungle:
          return grassHalfUV;
        case BiomeEnum.Hill:
        case BiomeEnum.Lake:
        case BiomeEnum.Ocean:
          return hillHalfUV;
        case BiomeEnum.Marsh:
          return marshHalfUV;
        case BiomeEnum.Mountain:
          return mountainHalfUV;
        case BiomeEnum.Tundra:
          return tundraHalfUV;
        default:
          return plainHalfUV;
      }
    }

    /// <summary>
    /// The third-strength counterpart of the UV lookups, with the same biome grouping.
    /// </summary>
    private Vector2 GetThirdUVFromBiome(BiomeEnum biome) {
      switch (biome) {
        case BiomeEnum.Desert:
          return desertThirdUV;
        case BiomeEnum.Forest:
        case BiomeEnum.Grassland:
        case BiomeEnum.Jungle:
          return grassThirdUV;
        case BiomeEnum.Hill:
        case BiomeEnum.Lake:
        case BiomeEnum.Ocean:
          return hillThirdUV;
        case BiomeEnum.Marsh:
          return marshThirdUV;
        case BiomeEnum.Mountain:
          return mountainThirdUV;
        case BiomeEnum.Tundra:
          return tundraThirdUV;
        default:
          return plainThirdUV;
      }
    }

    /// <summary>
    /// The color counterpart of GetUVFromBiome. The entries must stay consistent with the UV tables
    /// for the same biome group.
    /// </summary>
    private Color GetColorFromBiome(BiomeEnum biome) {
      switch (biome) {
        case BiomeEnum.Desert:
          return desertColor;
        case BiomeEnum.Forest:
        case BiomeEnum.Grassland:
        case BiomeEnum.Jungle:
          return grassColor;
        case BiomeEnum.Hill:
        case BiomeEnum.Lake:
        case BiomeEnum.Ocean:
          return hillColor;
        case BiomeEnum.Marsh:
          return marshColor;
        case BiomeEnum.Mountain:
          return mountainColor;
        case BiomeEnum.Tundra:
          return tundraColor;
        default:
          return plainColor;
      }
    }

    private Color GetHalfColorFromBiome(BiomeEnum biome) {
      switch (biome) {
        case BiomeEnum.Desert:
          return desertHalfColor;
        case BiomeEnum.Forest:
        case BiomeEnum.Grassland:
        case BiomeEnum.Jungle:
          return grassHalfColor;
        case BiomeEnum.Hill:
        case BiomeEnum.Lake:
        case BiomeEnum.Ocean:
          return hillHalfColor;
        case BiomeEnum.Marsh:
          return marshHalfColor;
        case BiomeEnum.Mountain:
          return mountainHalfColor;
        case BiomeEnum.Tundra:
          return tundraHalfColor;
        default:
          return plainHalfColor;
      }
    }

    /// <summary>
    /// The third-strength color lookup, with the same biome grouping as the other lookups.
    /// </summary>
    private Color GetThirdColorFromBiome(BiomeEnum biome) {
      switch (biome) {
        case BiomeEnum.Desert:
          return desertThirdColor;
        case BiomeEnum.Forest:
        case BiomeEnum.Grassland:
        case BiomeEnum.Jungle:
          return grassThirdColor;
        case BiomeEnum.Hill:
        case BiomeEnum.Lake:
        case BiomeEnum.Ocean:
          return hillThirdColor;
        case BiomeEnum.Marsh:
          return marshThirdColor;
        case BiomeEnum.Mountain:
          return mountainThirdColor;
        case BiomeEnum.Tundra:
          return tundraThirdColor;
        default:
          return plainThirdColor;
      }
    }
    #endregion
  }
}
