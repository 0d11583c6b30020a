/*
 * Builds the hex world as a coroutine: it creates the island tiles, copies their hexes into one
 * world array, and fills every remaining cell with ocean. It then links neighbours, turns lakes
 * that touch biome value 0 into ocean, builds the grid and draws the shore-foam texture, reporting
 * progress and yielding a frame between stages. `_mapSizes` gives the size of each island cell,
 * and `_mapDone` stops one multi-cell island from being placed twice. `CreateFogOfWar` builds one
 * mesh for the whole map that covers every hex. `AddIsland` creates each island object and sets it
 * up, with random settings or, in debug mode, with fixed ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalreLor.Shared.Geom;
using DalreLor.Shared.Anim;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;
using DalreLor.MyCiv;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine;

namespace DalreLor.Shared.Hex {
	public partial class HexWorld : MonoBehaviour {
		#region GenerateWorld

		/// <summary>
		/// Coroutine that runs the whole pipeline in order. Each stage depends on the one before
		/// it: islands, then ocean fill, then fog or visibility, then neighbours, then the lake
		/// pass, then the grid, then foam. Progress is reported through `_progress`, with a
		/// `WaitForEndOfFrame` yield so the display can refresh.
		/// </summary>
		public IEnumerator GenerateWorld() {
			DateTime d = DateTime.Now;
            // The seed comes from the clock ticks, so islands differ on every run unless debug
            // mode makes `AddIsland` use fixed seeds.
            _random.seed = (uint)d.Ticks;

			ResizeCoast();
			// Side length, in hexes, of one Small island cell; the island cells are square, so the
			// side is the square root of the point count.
			int nbPoints = (int)Mathf.Sqrt(Hex.GetNumPointsFromHexMapSize(HexMapSizeEnum.Small));

            float smallIslandSizeWidth = nbPoints * _tile_w;
			// This simplifies to 1.5 × nbPoints × _tile_s, the world-space depth of one island
			// cell, because hex rows are spaced 1.5 × size apart.
			float smallIslandSizeHeight = (nbPoints * 3 + 1) * _tile_s * 0.5f - _tile_s * 0.5f;

			// World size in hexes is the island-cell grid size times the hexes per cell; every
			// later loop over `_hexes` uses these bounds.
			_worldHexWidth = nbPoints * worldWidth;
			_worldHexHeight = nbPoints * worldHeight;

			// ajuster la camera...
			SetMinMaxCamera();
			HideEverything();


			// Every cell starts as null. Island hexes are copied in below, and whatever is still
			// null afterwards becomes ocean.
			_hexes = new HexData[_worldHexWidth, _worldHexHeight];

            _mapDone = new bool[worldWidth, worldHeight];
			_mapSizes = new HexMapSizeEnum[worldWidth, worldHeight];
			PrepareForestAndJungleTextures();

			int nbSteps = 0;
			int nbIslands = 0;

			// Only one generator runs, and it returns the island count that is used to size the
			// progress steps. Grid mode also switches on `isDebug`, which makes `AddIsland` use
			// fixed seeds and the Radial shape.
			if (isGrid) {
				nbIslands = GenerateGrid();
				isDebug = true;
			} else if (isDebug) {
				nbIslands = GenerateDebug();
			} else if (isRandom) {
				nbIslands = GenerateRandom();
			} else {
				nbIslands = GenerateCustom();
			}

			// Progress budget: one step per island, one for fog, two blocks of `_worldHexWidth`
			// steps, and three final steps. The neighbour and lake loops below advance once per
			// row, so the last check at the end forces the bar to 100.
			nbSteps += nbIslands;
			if (worldParam.useFogOfWar) {
				nbSteps += 1;
			}

			nbSteps += _worldHexWidth;
			nbSteps += _worldHexWidth;

			nbSteps += 1;
			nbSteps += 1;
			nbSteps += 1;

			// Percent added per step; for example, 2 islands and a width of 32 with fog on give
			// 2+1+64+3 = 70 steps, about 1.43 % each.
			float stepPercent = 100.0f/nbSteps;
			float currentPercent = 0.0f;

			// Visits island cells in row-major order. A multi-cell island is anchored at its
			// lowest x and y cell and marks the cells it covers, so the skip check below passes
			// over them.
			for (int y = 0; y<worldHeight; y++) {
				for (int x = 0; x<worldWidth; x++) {
					HexMapSizeEnum size = _mapSizes[x, y];

					// il se peut qu'on a déjà placé cette tuile? Si c'est le cas, on skip cette tuile

					if (_mapDone[x, y])
						continue;
					
					// The world-space origin uses the Small cell size even for larger islands, so
					// an island at cell (x, y) starts exactly where that small cell would.
					float xPos = x * smallIslandSizeWidth;
					float zPos = y * smallIslandSizeHeight;
					// The matching hex offset in `_hexes`; for example, cell (2, 1) with nbPoints
					// 16 starts at hex (32, 16).
					int xStart = x * nbPoints;
					int yStart = y * nbPoints;

					switch (size) {
					case (HexMapSizeEnum.Nothing):
						_mapDone[x, y] = true;
						break;

					case (HexMapSizeEnum.Small):
						// Each size branch follows the same order: create the island, yield a
						// frame, register its `hexMap`, mark the covered cells, then copy its
						// `ptHexes` into the world array at the hex offset.
						GameObject smallIsland = AddIsland(xPos, zPos, xStart, yStart, size);
						HexIsland smallMap = smallIsland.GetComponent<HexIsland>();

						currentPercent += stepPercent;
						_progress.SetPercent(currentPercent);
						// The island's `hexMap` and `ptHexes` are read only after this frame has
						// passed.
						yield return new WaitForEndOfFrame();

						maps.Add(smallMap.hexMap);
						_mapDone[x, y] = true;

						// Copies the island's local grid into `_hexes`, shifting by the cell's hex
						// offset, so the world array and the island map refer to the same HexData
						// objects.
						for (int iy = yStart, yEnd = yStart + nbPoints; iy<yEnd; iy++) {
							for (int ix = xStart, xEnd = xStart + nbPoints; ix<xEnd; ix++) {
								_hexes[ix, iy] = smallMap.hexMap.ptHexes[ix-xStart, iy-yStart];
							}
						}

						break;

					case (HexMapSizeEnum.Medium):
						GameObject mediumIsland = AddIsland(xPos, zPos, xStart, yStart, size);
						HexIsland mediumMap = mediumIsland.GetComponent<HexIsland>();

						currentPercent += stepPercent;
						_progress.SetPercent(currentPercent);
						yield return new WaitForEndOfFrame();

						maps.Add(mediumMap.hexMap);

						// A Medium island covers a 2×2 block of cells, and all four are marked so
						// the outer loop skips them.
						_mapDone[x, y] = _mapDone[x+1, y] = _mapDone[x, y+1] = _mapDone[x+1, y+1] = true;

						// Hex side length of this island size. The copy loop uses it, not
						// nbPoints, because the island spans more than one cell.
						int islandNbPoints = (int)Math.Sqrt(Hex.GetNumPointsFromHexMapSize(size));

						for (int iy = yStart, yEnd = yStart + islandNbPoints; iy<yEnd; iy++) {
							for (int ix = xStart, xEnd = xStart + islandNbPoints; ix<xEnd; ix++) {
								_hexes[ix, iy] = mediumMap.hexMap.ptHexes[ix-xStart, iy-yStart];
							}
						}

						break;

					case (HexMapSizeEnum.Large):
						GameObject largeIsland = AddIsland(xPos, zPos, xStart, yStart, size);
						HexIsland largeMap = largeIsland.GetComponent<HexIsland>();

						currentPercent += stepPercent;
						_progress.SetPercent(currentPercent);
						yield return new WaitForEndOfFrame();

						maps.Add(largeMap.hexMap);

						// A Large island marks a 4×4 block of cells, starting from the anchor
						// cell.
						for (int ix = x; ix<x+4; ix++) {
							for (int iy = y; iy<y+4; iy++) {
								_mapDone[ix, iy] = true;
							}
						}

						islandNbPoints = (int)Math.Sqrt(Hex.GetNumPointsFromHexMapSize(size));

						for (int iy = yStart, yEnd = yStart + islandNbPoints; iy<yEnd; iy++) {
							for (int ix = xStart, xEnd = xStart + islandNbPoints; ix<xEnd; ix++) {
								_hexes[ix, iy] = largeMap.hexMap.ptHexes[ix-xStart, iy-yStart];
							}
						}

						break;

					case (HexMapSizeEnum.ExtraLarge):
                        GameObject exLargeIsland = AddIsland(xPos, zPos, xStart, yStart, size);
                        HexIsland exLargeMap = exLargeIsland.GetComponent<HexIsland>();

						currentPercent += stepPercent;
						_progress.SetPercent(currentPercent);
						yield return new WaitForEndOfFrame();							
						
						maps.Add(exLargeMap.hexMap);

						// An ExtraLarge island marks an 8×8 block of cells.
						for (int ix = x; ix<x+8; ix++) {
							for (int iy = y; iy<y+8; iy++) {
								_mapDone[ix, iy] = true;
							}
						}

						islandNbPoints = (int)Math.Sqrt(Hex.GetNumPointsFromHexMapSize(size));

						for (int iy = yStart, yEnd = yStart + islandNbPoints; iy<yEnd; iy++) {
							for (int ix = xStart, xEnd = xStart + islandNbPoints; ix<xEnd; ix++) {
								_hexes[ix, iy] = exLargeMap.hexMap.ptHexes[ix-xStart, iy-yStart];
							}
						}

						break;

					}
				}
			}

			// on va générer toutes les "oceans"
			HexMap ocean = new HexMap(_tile_s, new Vector2(), new HexPoint(0, 0), this, 0, 0, HexMapShapeEnum.Square, 0, HexMapSizeEnum.Nothing, null, false);
			// One square HexMap owns every ocean hex created below, so cells outside the islands
			// still have an owning map.
			ocean.ptHexes = new HexData[_worldHexWidth, _worldHexHeight];

			for (int y = 0; y<_worldHexHeight; y++) {
				for (int x = 0; x<_worldHexWidth; x++) {
					HexPoint pt = new HexPoint(x, y);
					HexData hex = GetHexData(pt);
					// Cells that `GetHexData` reports as null get a new ocean hex. The hex is
					// stored both in the ocean map and in the world array, so after this loop the
					// later passes find no null cells.
					if (hex == null) {
						HexData data = new HexData(x, y, ocean, HexTypeEnum.SevenVertices, BiomeEnum.Ocean);
						ocean.ptHexes[x, y] = data;
						_hexes[x, y] = data;
					}
				}
			}

			// With fog enabled, visibility is left to the fog mesh; without fog, every hex is
			// marked Visible straight away.
			if (worldParam.useFogOfWar) {
				CreateFogOfWar();
				currentPercent += stepPercent;
				_progress.SetPercent(currentPercent);
				yield return new WaitForEndOfFrame();
			} else {
				for (int y = 0; y<_worldHexHeight; y++) {
					for (int x = 0; x<_worldHexWidth; x++) {
						// toutes les tuiles sont visibles!
						_hexes[x, y].visibility = HexVisibility.Visible;
					}
				}
			}

			// Links each hex to its neighbours. This runs after the ocean fill so every cell
			// exists, and it must run before the lake pass, which reads `neighbors`.
			for (int y = 0; y<_worldHexHeight; y++) {
				for (int x = 0; x<_worldHexWidth; x++) {
					HexData hex = _hexes[x, y];

                    hex.SetNeightbors();
				}

				// Progress advances once per row here, not once per hex.
				currentPercent += stepPercent;
				_progress.SetPercent(currentPercent);
				yield return new WaitForEndOfFrame();
			}

			// ajuster ocean et lake
			for (int y = 0; y<_worldHexHeight; y++) {
				for (int x = 0; x<_worldHexWidth; x++) {
					HexData hex = _hexes[x, y];

					// Any lake with at least one neighbour whose biome has the underlying value 0
					// is turned into Ocean. Null entries at the map edge are skipped, and the
					// first match ends the search for that hex.
					if (hex.biome == BiomeEnum.Lake) {
						for (int n = 0; n<hex.neighbors.Length; n++) {
							HexData nei = hex.neighbors[n];
                            if (nei != null && (int)nei.biome == 0) {
								hex.biome = BiomeEnum.Ocean;
								break;
							}
						}
					}
				}
					
				currentPercent += stepPercent;
				_progress.SetPercent(currentPercent);
				yield return new WaitForEndOfFrame();
			}

			// Builds the world HexGrid from the final width and height, after all hexes and biomes
			// are settled.
			_hexGrid = new HexGrid(_worldHexWidth, _worldHexHeight, 15, true, hexSize);

			currentPercent += stepPercent;
			_progress.SetPercent(currentPercent);
            yield return new WaitForEndOfFrame();

			// finalement, on place les "frontières"..
			GenerateMapFoam();

			currentPercent += stepPercent;
			_progress.SetPercent(currentPercent);
			yield return new WaitForEndOfFrame();

			// Consumes the last of the three final progress steps.
			currentPercent += stepPercent;
			_progress.SetPercent(currentPercent);
			yield return new WaitForEndOfFrame();

			// Fixes any shortfall caused by rounding or by the per-row steps, so the bar finishes
			// at 100.
			if (_progress.percent < 100) {
				_progress.SetPercent(100);
			}

			yield return new WaitForEndOfFrame();

			// The fog camera is switched on only after the fog mesh exists and the whole map is
			// built.
			if (worldParam.useFogOfWar) {
				_camHelper.fogOfWarCamera.SetActive(true);
			}

            // Places one unit of each type from hex (10, 10) along x up to 17, then wraps to the
            // next row. For example, the 9th type lands on (10, 11). Each unit's symbol object is
            // then destroyed.
            if (debugUnits) {
			    // en cache, afficher le symbole des unités du jeu...
			    HexPoint p = new HexPoint(10, 10);
			    for (int i = 0; i<unitTypes.Count; i++) {
				    Unit unit = PlaceUnit(unitTypes[i].type, p, Global.userPlayer);
				    p.x += 1;
				    if (p.x == 18) {
					    p.y += 1;
					    p.x = 10;
				    }
				    DestroyObject(unit.unitSymbolObject);
			    }
			}

			// Frees assets that nothing references any more once generation has finished.
			Resources.UnloadUnusedAssets();
		}

        /// <summary>
        /// Paints the shore-foam mask: a 1024×1024 alpha texture that starts transparent. Closed
        /// Bézier loops are drawn in white through the border hexes of each island map, and the
        /// result is set as `_ShoreGray` on the water's shared material.
        /// </summary>
        void GenerateMapFoam() {
			// Pixels per hex, using integer division; for example, 1024 / 64 = 16, but 1024 / 96 =
			// 10 with the fraction dropped.
			int cellWidth = 1024 / _worldHexWidth;
			int cellHeight = 1024 / _worldHexHeight;
			float extraX = 0.0f;
			float extraY = 0.0f;

			// For a width or height of 96 hexes, an extra 0.66 px per hex makes up for the
			// truncation. Hex 95 then maps to 950 + 4 + 62 = 1016 instead of 954.
			if (_worldHexWidth == 96) {
				extraX = 0.66f;
			}
			if (_worldHexHeight == 96) {
				extraY = 0.66f;
			}

			MeshRenderer mr = _waterObj.GetComponent<MeshRenderer>();

			// Alpha8 keeps only the alpha channel, so the background below is alpha 0 and the
			// white strokes are alpha 1.
			Texture2D tex = new Texture2D(1024, 1024, TextureFormat.Alpha8, false, true);
			Color bg = new Color(0, 0, 0, 0);

			// Clears every pixel explicitly before drawing.
			for (int y = 0; y<1024; y++) {
				for (int x = 0; x<1024; x++) {
					tex.SetPixel(x, y, bg);
				}
			}

			for (int m = 0; m<maps.Count; m++) {
				HexMap map = maps[m];
				// Each border is an ordered list of hexes; every hex is joined to the next one.
				foreach (List<HexData> border in map.lstBorders) {
					for (int n = 0; n<border.Count; n++) {
						HexData hex = border[n];
						// Pixel position of a hex: its world index times cellWidth, plus a 4 px
						// margin, plus the correction; for example, x = 10 with a width of 64
						// gives 164.
						int startX = hex.worldPosition.x * cellWidth + 4 + (int)(hex.worldPosition.x * extraX);
						int startY = hex.worldPosition.y * cellHeight + 4 + (int)(hex.worldPosition.y * extraY);

						// The last hex joins back to the first, which closes the loop.
						HexData next = n < border.Count - 1 ? border[n + 1] : border[0];
						int endX = next.worldPosition.x * cellWidth + 4 + (int)(next.worldPosition.x * extraX);
						int endY = next.worldPosition.y * cellHeight + 4 + (int)(next.worldPosition.y * extraY);

						Vector2 control1 = new Vector2();
						Vector2 control2 = new Vector2();

						// Both control points sit 2 px from the end's y level, one near the
						// start's x and one near the end's x, so each segment bows toward the
						// corner (startX, endY). For example, start (100, 100) and end (90, 90)
						// give controls (98, 88) and (92, 92).
						if (endX < startX) {
							if (endY <= startY) {
								control1 = new Vector2(startX - 2, endY - 2);
								control2 = new Vector2(endX + 2, endY + 2);
							} else {
								control1 = new Vector2(startX - 2, endY + 2);
								control2 = new Vector2(endX + 2, endY - 2);
							}
						} else if (endX > startX) {
							if (endY <= startY) {
								control1 = new Vector2(startX + 2, endY - 2);
								control2 = new Vector2(endX - 2, endY + 2);
							} else {
								control1 = new Vector2(startX + 2, endY + 2);
								control2 = new Vector2(endX - 2, endY - 2);
							}
						} else if (endY <= startY) {
							control1 = new Vector2(startX - 2, endY - 2);
							control2 = new Vector2(endX + 2, endY + 2);
						} else {
							control1 = new Vector2(startX - 2, endY + 2);
							control2 = new Vector2(endX + 2, endY - 2);
						}

						Vector2 start = new Vector2(startX, startY);
						Vector2 end = new Vector2(endX, endY);
						// Draws the curve for this segment into `tex`.
						Bezier.DrawBezier(3, tex, start, control1, control2, end, Color.white, 16);
					}
				}
			}

			// Uploads the pixel changes to the GPU; without this call, the SetPixel writes would
			// not reach the GPU texture.
			tex.Apply();

			// Because this is the shared material, every renderer that uses it sees the new mask.
			mr.sharedMaterial.SetTexture("_ShoreGray", tex);
		}

		/// <summary>
		/// Builds a 2048×2048 alpha mask directly from `_hexes`, at 16 px per hex, and sets it as
		/// `_ShoreGray`.
		/// </summary>
		void GenerateMapFoam_old() {
			MeshRenderer mr = _waterObj.GetComponent<MeshRenderer>();

			Texture2D tex = new Texture2D(2048, 2048, TextureFormat.Alpha8, false, true);
			Color fg = new Color(0.0f, 0f, 0f, 0.5f);
			Color fg2 = new Color(0.0f, 0f, 0f, 1.0f);
			Color bg = new Color(0, 0, 0, 0);

			for (int y = 0; y<2048; y++) {
				for (int x = 0; x<2048; x++) {
					// Pixel (33, 47) maps to hex (2, 2), at offset (1, 15) inside the cell.
					int restX = x % 16;
					int restY = y % 16;
					int gridX = x / 16;
					int gridY = y / 16;
					
					// Inside a cell, a coast hex gets half alpha. Only the corner pixel of each
					// cell, where both offsets are 0, takes the else branch below, where coast is
					// full alpha.
					if (restX != 0 || restY != 0) {
						HexData hex = _hexes[gridX, gridY];
						if (hex.hasCoast) {
							tex.SetPixel(x, y, fg);
						} else if (hex.biome != BiomeEnum.Lake && (int)hex.biome != 0) {
							tex.SetPixel(x, y, fg2);
						} else {
							tex.SetPixel(x, y, bg);
						}
					} else {
						HexData hex = _hexes[gridX, gridY];
						if (hex.hasCoast) {
							tex.SetPixel(x, y, fg2);
						} else if (hex.biome != BiomeEnum.Lake && (int)hex.biome != 0) {
							tex.SetPixel(x, y, fg2);
						} else {
							tex.SetPixel(x, y, bg);
						}						
					}
				}
			}

			tex.Apply();

			mr.sharedMaterial.SetTexture("_ShoreGray", tex);
		}

		/// <summary>
		/// Limits the scene CameraHelper to the world extent: the width is the columns times the
		/// tile width, and the depth is `_tile_h_75` per row after the first plus one full
		/// `_tile_h`.
		/// </summary>
		void SetMinMaxCamera() {
			CameraHelper camera = GameObject.FindObjectOfType<CameraHelper>();
			camera.maxX = _tile_w * _worldHexWidth;
			camera.maxZ = _tile_h_75 * (worldHexHeight-1) + _tile_h;
		}

		/// <summary>
		/// Same limits as `SetMinMaxCamera`, applied to the `cameraTutorial` field instead of a
		/// scene search.
		/// </summary>
		void SetMinMaxCameraTutorial() {

			cameraTutorial.maxX = _tile_w * _worldHexWidth;
			cameraTutorial.maxZ = _tile_h_75 * (worldHexHeight - 1) + _tile_h;
		}

		#endregion

		#region FogOfWar

		/// <summary>
		/// Builds one flat mesh of six-corner hexes covering the whole map, for the fog of war.
		/// Corners shared with hexes already built are reused by index instead of added again.
		/// `_fOWVertices` records the top-edge corner indices of the previous row, so the next row
		/// can take its lower corners from it.
		/// </summary>
		void CreateFogOfWar() {
            #region FogOfWar

            // The fog object is put on layer 8 and parented to the world object.
            _fogObj = new GameObject("FogOfWar", typeof(MeshRenderer), typeof(MeshFilter));
            _fogObj.layer = 8;
            _fogObj.transform.parent = transform;

            MeshRenderer mr = _fogObj.GetComponent<MeshRenderer>();
            _fogFilter = _fogObj.GetComponent<MeshFilter>();

            // Simple fog gets a new material built from `simpleFogShader`; any other mode uses
            // `fogMaterial` as it is.
            if (worldParam.fogOfWar == HexWorldParam.FogOfWarEnum.Simple) {
                mr.sharedMaterial = new Material(simpleFogShader);
            } else {
                mr.sharedMaterial = fogMaterial;
            }
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;

            List<Vector3> meshVertices = new List<Vector3>();
            List<Vector3> meshNormals = new List<Vector3>();
            List<int> meshIndices = new List<int>();
            List<Color> meshColors = new List<Color>();
            List<Vector2> meshUvs0 = new List<Vector2>();
            int nextMeshIndice = -1;

            // Row cache of 2 × width + 1 vertex indices. Slot 0 is the row's leftmost corner, and
            // for hex x, slot 2x+1 holds its top corner (a) and slot 2x+2 its upper-right corner
            // (b).
            int[] _fOWVertices = new int[_worldHexWidth * 2 + 1];
            // Staging buffer for even rows. Those rows read slots 2x+1 and 2x, and writing in
            // place would overwrite slot 2x+2 before hex x+1 reads it.
            int[] _fOWVerticesTemp3 = new int[_worldHexWidth * 2 + 1];

            // UVs are each vertex position divided by the pixel position of the last hex, so they
            // run from about 0 to 1 across the map.
            Vector2 wUv = HexToPixel(_worldHexWidth - 1, worldHexHeight - 1);

            for (int y = 0; y < _worldHexHeight; y++) {
                for (int x = 0; x < _worldHexWidth; x++) {

                    // Odd rows are shifted right by half a tile. Rows are 1.5 × hexSize apart, and
                    // y grows upward in z.
                    float xpos = x * _tile_w + ((y % 2) * _tile_w_med) + _tile_w_med;
                    float ypos = y * hexSize * 1.5f + hexSize;

                    // Corner names a to f go clockwise from the top: a top, b upper-right, c
                    // lower-right, d bottom, e lower-left, f upper-left. Each hex is made of
                    // triangles (a,b,c), (a,c,f), (f,c,d) and (f,d,e).
                    if (y == 0) {
                        // première rangée!
                        if (x == 0) {
                            // première premier!
                            //a
                            Vector3 pa1 = new Vector3(xpos, 0, ypos + hexSize);
                            meshVertices.Add(pa1);
                            nextMeshIndice += 1;
                            int a1 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pa1.x / wUv.x, pa1.z / wUv.y));

                            //b
                            Vector3 pb1 = new Vector3(xpos + _tile_w_med, 0, ypos + _tile_s_med);
                            meshVertices.Add(pb1);
                            nextMeshIndice += 1;
                            int b1 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pb1.x / wUv.x, pb1.z / wUv.y));

                            //c
                            Vector3 pc1 = new Vector3(pb1.x, 0, ypos - _tile_s_med);
                            meshVertices.Add(pc1);
                            nextMeshIndice += 1;
                            int c1 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pc1.x / wUv.x, pc1.z / wUv.y));

                            //d
                            Vector3 pd1 = new Vector3(xpos, 0, ypos - hexSize);
                            meshVertices.Add(pd1);
                            nextMeshIndice += 1;
                            int d1 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pd1.x / wUv.x, pd1.z / wUv.y));

                            //e
                            Vector3 pe1 = new Vector3(xpos - _tile_w_med, 0, pc1.z);
                            meshVertices.Add(pe1);
                            nextMeshIndice += 1;
                            int e1 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pe1.x / wUv.x, pe1.z / wUv.y));

                            //f
                            Vector3 pf1 = new Vector3(pe1.x, 0, pb1.z);
                            meshVertices.Add(pf1);
                            nextMeshIndice += 1;
                            int f1 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pf1.x / wUv.x, pf1.z / wUv.y));

                            // The first hex creates all six corners, at indices 0 to 5.
                            meshIndices.Add(a1);
                            meshIndices.Add(b1);
                            meshIndices.Add(c1);
                            meshIndices.Add(a1);
                            meshIndices.Add(c1);
                            meshIndices.Add(f1);

                            meshIndices.Add(f1);
                            meshIndices.Add(c1);
                            meshIndices.Add(d1);
                            meshIndices.Add(f1);
                            meshIndices.Add(d1);
                            meshIndices.Add(e1);

                            // For the first hex, the cache gets f = 5, a = 0 and b = 1.
                            _fOWVertices[0] = 5;
                            _fOWVertices[1] = 0;
                            _fOWVertices[2] = 1;
                        } else {
                            //a
                            Vector3 pa2 = new Vector3(xpos, 0, ypos + hexSize);
                            meshVertices.Add(pa2);
                            nextMeshIndice += 1;
                            int a2 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pa2.x / wUv.x, pa2.z / wUv.y));

                            //b
                            Vector3 pb2 = new Vector3(xpos + _tile_w_med, 0, ypos + _tile_s_med);
                            meshVertices.Add(pb2);
                            nextMeshIndice += 1;
                            int b2 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pb2.x / wUv.x, pb2.z / wUv.y));

                            //c
                            Vector3 pc2 = new Vector3(pb2.x, 0, ypos - _tile_s_med);
                            meshVertices.Add(pc2);
                            nextMeshIndice += 1;
                            int c2 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pc2.x / wUv.x, pc2.z / wUv.y));

                            //d
                            Vector3 pd2 = new Vector3(xpos, 0, ypos - hexSize);
                            meshVertices.Add(pd2);
                            nextMeshIndice += 1;
                            int d2 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pd2.x / wUv.x, pd2.z / wUv.y));

                            //e
                            Vector3 pe2;
                            int e2;

                            // Lower-left comes from the previous hex's c. For x = 1 that is index
                            // 2: d2 is 9, and 9 − 7 = 2. Later hexes add only four corners each,
                            // so the offset becomes 5.
                            if (x == 1) {
                                pe2 = meshVertices[nextMeshIndice - 7];
                                e2 = nextMeshIndice - 7;
                            } else {
                                pe2 = meshVertices[nextMeshIndice - 5];
                                e2 = nextMeshIndice - 5;
                            }

                            //f
                            Vector3 pf2;
                            int f2;
                            // Upper-left is the previous hex's b, which was stored just before its
                            // c.
                            f2 = e2 - 1;
                            pf2 = meshVertices[f2];

                            meshIndices.Add(a2);
                            meshIndices.Add(b2);
                            meshIndices.Add(c2);
                            meshIndices.Add(a2);
                            meshIndices.Add(c2);
                            meshIndices.Add(f2);

                            meshIndices.Add(f2);
                            meshIndices.Add(c2);
                            meshIndices.Add(d2);
                            meshIndices.Add(f2);
                            meshIndices.Add(d2);
                            meshIndices.Add(e2);

                            // Row 0 writes straight into the cache, since nothing in this row
                            // reads the cache.
                            _fOWVertices[(x + 1) * 2 - 1] = a2;
                            _fOWVertices[(x + 1) * 2] = b2;
                        }
                    } else {
                        // The first hex of each later row reuses its lower corners from the cache
                        // and adds the missing left-side corners.
                        if (x == 0) {
                            // première premier (rangée > 0)
                            if (y % 2 > 0) {
                                //a
                                Vector3 pa3 = new Vector3(xpos, 0, ypos + hexSize);
                                meshVertices.Add(pa3);
                                nextMeshIndice += 1;
                                int a3 = nextMeshIndice;
                                meshUvs0.Add(new Vector3(pa3.x / wUv.x, pa3.z / wUv.y));

                                //b
                                Vector3 pb3 = new Vector3(xpos + _tile_w_med, 0, ypos + _tile_s_med);
                                meshVertices.Add(pb3);
                                nextMeshIndice += 1;
                                int b3 = nextMeshIndice;
                                meshUvs0.Add(new Vector3(pb3.x / wUv.x, pb3.z / wUv.y));

                                //e
                                int e3 = _fOWVertices[3];
                                // In a shifted odd row, the lower-right comes from slot 3, the
                                // bottom from slot 2 and the lower-left from slot 1. Only a, b and
                                // a new upper-left corner are added.
                                Vector3 pe3 = meshVertices[e3];

                                //c
                                int c3 = _fOWVertices[2];
                                Vector3 pc3 = meshVertices[c3];

                                //d
                                int d3 = _fOWVertices[1];
                                Vector3 pd3 = meshVertices[d3];

                                //f
                                Vector3 pf3 = new Vector3(pd3.x, 0, pb3.z);
                                meshVertices.Add(pf3);
                                nextMeshIndice += 1;
                                int f3 = nextMeshIndice;
                                meshUvs0.Add(new Vector3(pf3.x / wUv.x, pf3.z / wUv.y));

                                meshIndices.Add(a3);
                                meshIndices.Add(b3);
                                meshIndices.Add(e3);
                                meshIndices.Add(a3);
                                meshIndices.Add(e3);
                                meshIndices.Add(f3);

                                meshIndices.Add(f3);
                                meshIndices.Add(e3);
                                meshIndices.Add(c3);
                                meshIndices.Add(f3);
                                meshIndices.Add(c3);
                                meshIndices.Add(d3);

                                // Odd rows update the cache in place; slots 1 to 3 have already
                                // been read for this hex.
                                _fOWVertices[0] = f3;
                                _fOWVertices[1] = a3;
                                _fOWVertices[2] = b3;
                            } else {
                                //a
                                Vector3 pa4 = new Vector3(xpos, 0, ypos + hexSize);
                                meshVertices.Add(pa4);
                                nextMeshIndice += 1;
                                int a4 = nextMeshIndice;
                                meshUvs0.Add(new Vector3(pa4.x / wUv.x, pa4.z / wUv.y));

                                //b
                                Vector3 pb4 = new Vector3(xpos + _tile_w_med, 0, ypos + _tile_s_med);
                                meshVertices.Add(pb4);
                                nextMeshIndice += 1;
                                int b4 = nextMeshIndice;
                                meshUvs0.Add(new Vector3(pb4.x / wUv.x, pb4.z / wUv.y));

                                //c
                                int c4 = _fOWVertices[1];
                                // In an unshifted even row, the lower-right is slot 1 and the
                                // bottom is slot 0; a new lower-left and upper-left are added.
                                Vector3 pc4 = meshVertices[c4];

                                //d
                                int d4 = _fOWVertices[0];
                                Vector3 pd4 = meshVertices[d4];

                                //e
                                Vector3 pe4 = new Vector3(xpos - _tile_w_med, 0, pc4.z);
                                meshVertices.Add(pe4);
                                nextMeshIndice += 1;
                                int e4 = nextMeshIndice;
                                meshUvs0.Add(new Vector3(pe4.x / wUv.x, pe4.z / wUv.y));

                                //f
                                Vector3 pf4 = new Vector3(pe4.x, 0, pb4.z);
                                meshVertices.Add(pf4);
                                nextMeshIndice += 1;
                                int f4 = nextMeshIndice;
                                meshUvs0.Add(new Vector3(pf4.x / wUv.x, pf4.z / wUv.y));

                                meshIndices.Add(a4);
                                meshIndices.Add(b4);
                                meshIndices.Add(c4);
                                meshIndices.Add(a4);
                                meshIndices.Add(c4);
                                meshIndices.Add(f4);

                                meshIndices.Add(f4);
                                meshIndices.Add(c4);
                                meshIndices.Add(d4);
                                meshIndices.Add(f4);
                                meshIndices.Add(d4);
                                meshIndices.Add(e4);

                                // Stored in the staging buffer; it is copied into the cache once
                                // the row is finished.
                                _fOWVerticesTemp3[0] = f4;
                                _fOWVerticesTemp3[1] = a4;
                                _fOWVerticesTemp3[2] = b4;
                            }
                        } else if (x == _worldHexWidth - 1 && y % 2 == 1) {
                            //a
                            Vector3 pa5 = new Vector3(xpos, 0, ypos + hexSize);
                            // The last hex of an odd row has no right neighbour in its row, so it
                            // creates b and c itself.
                            meshVertices.Add(pa5);
                            nextMeshIndice += 1;
                            int a5 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pa5.x / wUv.x, pa5.z / wUv.y));

                            // b
                            Vector3 pb5 = new Vector3(xpos + _tile_w_med, 0, ypos + _tile_s_med);
                            meshVertices.Add(pb5);
                            nextMeshIndice += 1;
                            int b5 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pb5.x / wUv.x, pb5.z / wUv.y));

                            // c
                            Vector3 pc5 = new Vector3(pb5.x, 0, ypos - _tile_s_med);
                            meshVertices.Add(pc5);
                            nextMeshIndice += 1;
                            int c5 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pc5.x / wUv.x, pc5.z / wUv.y));

                            // d
                            int d5 = _fOWVertices[_fOWVertices.Length - 1];
                            // Bottom is the previous row's last b, and lower-left is the vertex
                            // just before it, that hex's a. Each hex adds a and b one after the
                            // other.
                            Vector3 pd5 = meshVertices[d5];

                            // e
                            int e5 = d5 - 1;
                            Vector3 pe5 = meshVertices[e5];

                            // f
                            int f5 = a5 - 1;
                            // Upper-left is the b of the previous hex in this row, which is the
                            // vertex added just before a5.
                            Vector3 pf5 = meshVertices[f5];

                            meshIndices.Add(a5);
                            meshIndices.Add(b5);
                            meshIndices.Add(c5);
                            meshIndices.Add(a5);
                            meshIndices.Add(c5);
                            meshIndices.Add(f5);

                            meshIndices.Add(f5);
                            meshIndices.Add(c5);
                            meshIndices.Add(d5);
                            meshIndices.Add(f5);
                            meshIndices.Add(d5);
                            meshIndices.Add(e5);

                            _fOWVertices[(x + 1) * 2 - 1] = a5;
                            _fOWVertices[(x + 1) * 2] = b5;

                        } else {
                            //a
                            Vector3 pa6 = new Vector3(xpos, 0, ypos + hexSize);
                            // A general hex adds only a and b. Every other corner comes from the
                            // cache or from the hex to its left.
                            meshVertices.Add(pa6);
                            nextMeshIndice += 1;
                            int a6 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pa6.x / wUv.x, pa6.z / wUv.y));

                            //b
                            Vector3 pb6 = new Vector3(xpos + _tile_w_med, 0, ypos + _tile_s_med);
                            meshVertices.Add(pb6);
                            nextMeshIndice += 1;
                            int b6 = nextMeshIndice;
                            meshUvs0.Add(new Vector3(pb6.x / wUv.x, pb6.z / wUv.y));

                            // Cache slot of the lower-right corner: 2x + 1 for even rows and 2x +
                            // 3 for shifted odd rows. The slot just before it holds the bottom
                            // corner, a previous-row b.
                            int ii = x * 2 + 1 + ((y % 2) * 2);

                            //f
                            int f6 = _fOWVertices[ii];
                            Vector3 pf6 = meshVertices[f6];

                            --ii;
                            //d
                            int d6 = _fOWVertices[ii];
                            Vector3 pd6 = meshVertices[d6];

                            //c
                            int c6 = d6 - 1;
                            // Lower-left is the vertex just before that b, which is the same
                            // previous-row hex's a.
                            Vector3 pc6 = meshVertices[c6];

                            //e
                            Vector3 pe6;
                            int e6;

                            // Upper-left is the previous hex's b. After the first hex, which adds
                            // 4 corners in even rows and 3 in odd rows, that is a6 − 3 or a6 − 2.
                            // After any other hex it is a6 − 1.
                            if (x == 1) {
                                e6 = a6 - 3 + (y % 2);
                            } else {
                                e6 = a6 - 1;
                            }
                            pe6 = meshVertices[e6];

                            meshIndices.Add(a6);
                            meshIndices.Add(b6);
                            meshIndices.Add(f6);
                            meshIndices.Add(a6);
                            meshIndices.Add(f6);
                            meshIndices.Add(e6);

                            meshIndices.Add(e6);
                            meshIndices.Add(f6);
                            meshIndices.Add(d6);
                            meshIndices.Add(e6);
                            meshIndices.Add(d6);
                            meshIndices.Add(c6);

                            // Even rows stage their a and b so that reads later in the row still
                            // see the previous row.
                            if (y % 2 == 0) {
                                _fOWVerticesTemp3[(x + 1) * 2 - 1] = a6;
                                _fOWVerticesTemp3[(x + 1) * 2] = b6;
                            } else {
                                _fOWVertices[(x + 1) * 2 - 1] = a6;
                                _fOWVertices[(x + 1) * 2] = b6;
                            }


                        }
                    }
                }

                // Makes the staged even row the cache for the next row; row 0 already wrote to the
                // cache directly.
                if (y % 2 == 0 && y > 1) {
                    System.Array.Copy(_fOWVerticesTemp3, _fOWVertices, _fOWVerticesTemp3.Length);
                }
            }

            #region Normals

            // Every normal points up because the mesh is flat.
            for (int i = 0; i < meshVertices.Count; i++) {
                meshNormals.Add(Vector3.up);
            }

            #endregion

            #region Colors

            // Simple fog uses black vertex colours, and other modes use white, all at full alpha.
            if (worldParam.fogOfWar == HexWorldParam.FogOfWarEnum.Simple) {
                for (int i = 0; i < meshVertices.Count; i++) {
                    meshColors.Add(new Color(0, 0, 0, 1));
                }
            } else {
                for (int i = 0; i < meshVertices.Count; i++) {
                    meshColors.Add(new Color(1, 1, 1, 1));
                }
            }


            #endregion

            Mesh mesh = new Mesh();

            mesh.vertices = (meshVertices.ToArray());
            mesh.normals = (meshNormals.ToArray());
            mesh.triangles = (meshIndices.ToArray());
            mesh.colors = (meshColors.ToArray());
            mesh.uv = (meshUvs0.ToArray());

            _fogFilter.sharedMesh = mesh;

            // Raises the mesh by hexSize and shifts it back by a quarter hex along z.
            _fogObj.transform.position = new Vector3(0, hexSize, -(hexSize/4));

            #endregion
        }

        #endregion

        #region AddIsland

        /// <summary>
        /// Creates an island prefab at (x, 0, z) under the world object and sets up its HexIsland
        /// with size, world and hex offsets and seeds. It returns the object; the caller reads the
        /// generated map after a frame.
        /// </summary>
        GameObject AddIsland(float x, float z, int xOffset, int yOffset, HexMapSizeEnum mapSize) {

            // Outside debug mode, seeds and shape come from `_random`, so they follow the clock
            // seed set in `GenerateWorld`.
            if (!isDebug) {
                GameObject t = null;
                if (worldParam.bumpMapping) {
                    // With bump mapping on, the bump prefab is used instead of the plain one.
                    t = (GameObject)Instantiate(islandBumpPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));
                } else {
                    t = (GameObject)Instantiate(islandPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));
                }
                t.transform.parent = transform;

                HexIsland script = t.GetComponent<HexIsland>();

                script.hexSize = _tile_s;
				script.offset = new Vector2(x, z);
				script.hexOffset = new HexPoint(xOffset, yOffset);
				
				script.hexWorld = this;
				script.seed = _random.NextInt();
				script.islandSeed = _random.NextInt();

                script.randiomBiome = this.randomBiome;

				// The shape is an enum value drawn from 1 to 2. Perlin gets factor 0.35, and any
				// other drawn shape gets 1.07.
				script.islandShape = (HexMapShapeEnum)(int)_random.NextIntRange(1, 2);
				if (script.islandShape == HexMapShapeEnum.Perlin) {
					script.islandFactor = 0.35;
				} else {
					script.islandFactor = 1.07;
				}
				script.islandSize = mapSize;

                return t;
            } else {
                GameObject t = null;
                if (worldParam.bumpMapping) {
                    t = (GameObject)Instantiate(islandBumpPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));
                } else {
                    t = (GameObject)Instantiate(islandPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));
                }
                t.transform.parent = transform;

                HexIsland script = t.GetComponent<HexIsland>();

                script.hexSize = _tile_s;
				script.offset = new Vector2(x, z);
				script.hexOffset = new HexPoint(xOffset, yOffset);
				
				script.hexWorld = this;
				// Debug mode uses seed 1 and the Radial shape, so every debug island comes out the
				// same; `randiomBiome` is not set on this path.
				script.seed = 1;
				script.islandSeed = 1;

                script.islandShape = HexMapShapeEnum.Radial;
                script.islandFactor = 1.07;
                script.islandSize = mapSize;

                return t;
            }
        }

        #endregion


	}
}
