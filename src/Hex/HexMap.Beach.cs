/*
 * Builds the island's terrain as one flat mesh of hex tiles. Mountains, forests and jungles go
 * into separate combined child objects, and beach strips follow the coastlines.
 * GenerateMapWithBeach walks the generator's centers row by row and creates a HexData for each
 * one. Flat land tiles append seven vertices and a six-triangle fan to shared lists, and separate
 * counters keep each combined batch below 64000 vertices. If the terrain lists overflow, it
 * discards everything, calls Generate with new seeds and retries, and lowers the map size after
 * every third failure. GenerateBeach then traces each coast edge of water centers that is not yet
 * flagged as drawn. For each one, DrawCoasts follows the coastline until it returns to its
 * starting edge, writing AllCoast meshes and recording the visited hexes in lstBorders.
 */
using System.Collections.Generic;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;
using UnityEngine.Rendering;

namespace DalreLor.Shared.Hex
{
	public partial class HexMap
	{
		/// <summary>
		/// Returns the terrain mesh of flat and hill tiles only; mountains, forests and jungles end
		/// up as child objects of parent. The grid side is the truncated square root of
		/// centers.Count (400 centers give a 20 by 20 grid), and ptHexes is indexed [column, row],
		/// so width and height must each cover that side.
		/// </summary>
		public Mesh GenerateMapWithBeach(HexIsland island)
		{
			List<Vector3> lstPoint = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<int> lstTrianglesIndex = new List<int>();
			List<Vector2> lstUVs = new List<Vector2>();
			List<Vector2> lstUV2s = new List<Vector2>();
			List<Color> lstColors = new List<Color>();
			// Counts failed passes since the last map-size reduction; see the check near the end
			// of the retry loop.
			int nbLoop = 0;
			float real_tile_s = _tile_s;
			// Recomputed at the start of every pass, because Generate can replace centers between
			// passes.
			int numberCenter = (int) Mathf.Sqrt(centers.Count);
			// First-channel UVs for the seven vertices of a flat hex, in the order they are added
			// below. The three declared as Vector3 are converted to Vector2 when added to lstUVs.
			Vector2 uvInner = new Vector2(1f/4f, 1f/2f);
			float real_tile_s_med = _tile_s_med;
			float real_tile_w = _tile_w;
			float real_tile_w_med = _tile_w_med;
			float real_tile_height = _tile_height;

			Vector2 uvNE = new Vector2(1f/2f, 3f/8f);
			Vector2 uvNW = new Vector2(1f/2f, 1f/8f);
			Vector2 uvSW = new Vector2(1f/4f, 0f);

			Vector3 uvE = new Vector3(0, 1f/8f);
			Vector3 uvSE = new Vector3(0, 3f/8f);
			Vector3 uvS = new Vector3(1f/4f, 1f/4f);

			// forestGo is the current combine target and gosToDelete holds the per-tile forest
			// objects waiting to be merged into it. nbVerticesForest is the running vertex count
			// of that batch. When a batch would reach 64000, a new AllForest object replaces
			// forestGo. The jungle trio below works the same way.
			GameObject forestGo = new GameObject("AllForest", typeof (MeshRenderer), typeof (MeshFilter));
			forestGo.transform.parent = parent.transform;
			var forestMR = forestGo.GetComponent<MeshRenderer>();
			var forestMF = forestGo.GetComponent<MeshFilter>();
			var gosToDelete = new List<GameObject>();
			int nbVerticesForest = 0;

			GameObject jungleGo = new GameObject("AllJungle", typeof (MeshRenderer), typeof (MeshFilter));
			jungleGo.transform.parent = parent.transform;
			var jungleMR = jungleGo.GetComponent<MeshRenderer>();
			var jungleMF = jungleGo.GetComponent<MeshFilter>();
			var gosToDelete2 = new List<GameObject>();
			int nbVerticesJungle = 0;

			// Mountains have a single batch and no rollover: a mountain that does not fit is
			// destroyed instead of starting a new object.
			GameObject mountainGo = new GameObject("AllMountain", typeof (MeshRenderer), typeof (MeshFilter));
			mountainGo.transform.parent = parent.transform;
			var mountainMR = mountainGo.GetComponent<MeshRenderer>();
			var mountainMF = mountainGo.GetComponent<MeshFilter>();
			var gosToDelete3 = new List<GameObject>();
			int nbVerticesMountain = 0;

			GetCoasts();
			HexData curHex = null;
			// Both are rebuilt once before the retry loop. lstHexes is also cleared on each retry,
			// while ptHexes entries are overwritten by the next pass.
			ptHexes = new HexData[width, height];
			lstHexes = new List<HexData>();
			// Leaves through the break at the bottom when the terrain fits, or through the inner
			// break when the map size has dropped to zero.
			while (true)
			{
				// centerIndex walks centers in row-major order and advances exactly once per tile
				// in both branches. index is the last vertex written to lstPoint; starting at -1
				// makes the first vertex 0.
				int centerIndex = 0;
				int index = -1;
				nbLoop++;
				numberCenter = (int) Mathf.Sqrt(centers.Count);
				for (int i = 0; i < numberCenter; i++)
				{
					for (int j = 0; j < numberCenter; j++)
					{
						Center c = centers[centerIndex];
						BiomeEnum biome = c.biome;

						// j is the column and i the row, matching ptHexes[j, i] on the next lines.
						curHex = new HexData(j, i, this, HexTypeEnum.SevenVertices, biome);
						curHex.island = island;
						lstHexes.Add(curHex);
						ptHexes[j, i] = curHex;
							
						
						// Tile center on the XZ plane. Odd rows shift right by real_tile_w_med,
						// and rows are spaced 1.5 tile sizes apart. For j = 2, i = 1 this gives x
						// = 2w + 2 w_med and z = 2.5 s.
						Vector3 posTile = new Vector3(j*real_tile_w + (i%2) * real_tile_w_med + real_tile_w_med, 0,
							i*real_tile_s*3/2 + real_tile_s);


						// A random roll against resourcesAmount decides whether this tile is
						// offered a resource from its biome.
						int randomp = (int) _random.NextIntRange(0, 100);
						if (randomp < world.worldParam.resourcesAmount)
						{
							ResourceTypeEnum typeRes = world.GetResourceFromBiome(biome, _random);
							curHex.resourceType = typeRes;
						}


						// Water tiles get no terrain geometry here, and they keep a rolled
						// resource only if at least one of their six edges is a coast.
						if (biome == BiomeEnum.Lake || biome == BiomeEnum.Ocean)
						{
							if (curHex.resourceType != ResourceTypeEnum.None)
							{
								bool hasCoast = false;
								for (int k = 0; k < 6; k++)
								{
									if (c.isCoast[k])
									{
										hasCoast = true;
										break;
									}
								}
								if (hasCoast)
								{
									world.PlaceResource(curHex);
								}
								else
								{
									curHex.resourceType = ResourceTypeEnum.None;
								}
							}
							// Water tiles advance centerIndex here; land tiles advance it at the
							// end of the else branch.
							centerIndex++;
						}
						else
						{
							if (curHex.resourceType != ResourceTypeEnum.None)
							{
								world.PlaceResource(curHex);
							}
							
							// Drawn for every land tile, not only for mountains and hills, so
							// adding or removing a land tile shifts the angles of all later
							// mountains.
							float angleRandom = _randomMountain.NextFloatRange(0, 360);
							
							if (biome == BiomeEnum.Mountain)
							{
								// Offsets the tile center back by half a width and one tile size
								// to reach the tile's corner. The forest and jungle objects below
								// use the same offset.
								Vector3 vMt = new Vector3(posTile.x - real_tile_w_med , posTile.y, posTile.z - real_tile_s);
								GameObject goMt;
								if (world.worldParam.bumpMapping)
								{
									goMt = (GameObject) Object.Instantiate(world.mountainBumpObject, vMt, new Quaternion(0, 0, 0, 0));
								}
								else
								{
									goMt = (GameObject) Object.Instantiate(world.mountainObject, vMt, new Quaternion(0, 0, 0, 0));
								}
								
								
								MeshFilter mfMt = goMt.GetComponent<MeshFilter>();
								
								Mesh mMt = GenerateMountain(posTile.y, world.tessellationLevel, world.mountainHeight, c, angleRandom);
								
								mfMt.sharedMesh = mMt;
								goMt.transform.parent = parent.transform;
								// Added after reparenting, so the object ends up offset by the
								// parent's local position.
								goMt.transform.position += parent.transform.localPosition;

								// For a mountain tile, the center's vertexIndex records the tile's
								// start offset within the combined mountain batch, not within the
								// terrain mesh.
								c.vertexIndex = nbVerticesMountain;
								// A combined mesh is kept below 64000 vertices. A mountain that
								// would overflow it is dropped, and the tile is downgraded to
								// plain in both the center and the hex data, then drawn flat below.
								if (nbVerticesMountain + mMt.vertexCount < 64000)
								{
									nbVerticesMountain += mMt.vertexCount;
									gosToDelete3.Add(goMt);
								}
								else
								{
									Object.Destroy(goMt);
									c.biome = BiomeEnum.Plain;
									curHex.biome = c.biome;
									biome = c.biome;
								}
							}
							else if (biome == BiomeEnum.Hill)
							{
								// Hill geometry goes straight into the terrain lists, and index is
								// advanced by reference so the next tile's vertices continue after
								// the hill's vertices.
								GenerateMountainHill(ref index, lstPoint, lstUVs, lstTrianglesIndex, lstUV2s, lstColors,
									posTile,
									world.tessellationLevel, world.hillHeight, c, angleRandom);
							}
							// This is tested after the possible mountain downgrade, so a dropped
							// mountain still receives a flat hex.
							if (biome != BiomeEnum.Mountain && biome != BiomeEnum.Hill)
							{
								#region Hex
								// The seven vertices are top (z + s), the two east corners, bottom
								// (z - s), the two west corners, and finally the center, all at
								// height 0. They are stored in the same order in curHex.vertices.
								Vector3 p1C = new Vector3(posTile.x, 0, posTile.z + _tile_s);
								lstUVs.Add(uvInner);
								lstPoint.Add(p1C);
								index++;
								int point1C = index;
								curHex.vertices[0] = new HexVertex(p1C, curHex);
								// The first vertex of the tile marks where its seven vertices
								// start in the terrain mesh, for both the hex and its center.
								curHex.vertexIndex = index;
								c.vertexIndex = point1C;

								Vector3 p1BL = new Vector3(posTile.x + real_tile_w_med, 0, posTile.z + real_tile_s_med);
								lstUVs.Add(uvNE);
								lstPoint.Add(p1BL);
								index++;
								int point1BL = index;
								curHex.vertices[1] = new HexVertex(p1BL, curHex);

								Vector3 p1BR = new Vector3(p1BL.x, 0, posTile.z - real_tile_s_med);
								lstUVs.Add(uvNW);
								lstPoint.Add(p1BR);
								index++;
								int point1BR = index;
								curHex.vertices[2] = new HexVertex(p1BR, curHex);

								Vector3 p1A = new Vector3(posTile.x, 0, posTile.z - _tile_s);
								lstUVs.Add(uvSW);
								lstPoint.Add(p1A);
								index++;
								int point1A = index;
								curHex.vertices[3] = new HexVertex(p1A, curHex);

								Vector3 p1ER = new Vector3(posTile.x - real_tile_w_med, 0, p1BR.z);
								lstUVs.Add(uvE);
								lstPoint.Add(p1ER);
								index++;
								int point1ER = index;
								curHex.vertices[4] = new HexVertex(p1ER, curHex);

								Vector3 p1EL = new Vector3(p1ER.x, 0, p1BL.z);
								lstUVs.Add(uvSE);
								lstPoint.Add(p1EL);
								index++;
								int point1EL = index;
								curHex.vertices[5] = new HexVertex(p1EL, curHex);

								Vector3 p1Base = posTile;
								lstUVs.Add(uvS);
								lstPoint.Add(p1Base);
								index++;
								int point1Base = index;
								curHex.vertices[6] = new HexVertex(p1Base, curHex);

								// Six triangles fan around the center vertex. Each pairs one rim
								// vertex with the next one going top, east, bottom, west and back
								// to top.
								lstTrianglesIndex.Add(point1C);
								lstTrianglesIndex.Add(point1BL);
								lstTrianglesIndex.Add(point1Base);
								lstTrianglesIndex.Add(point1BL);
								lstTrianglesIndex.Add(point1BR);
								lstTrianglesIndex.Add(point1Base);
								lstTrianglesIndex.Add(point1BR);
								lstTrianglesIndex.Add(point1A);
								lstTrianglesIndex.Add(point1Base);
								lstTrianglesIndex.Add(point1A);
								lstTrianglesIndex.Add(point1ER);
								lstTrianglesIndex.Add(point1Base);
								lstTrianglesIndex.Add(point1ER);
								lstTrianglesIndex.Add(point1EL);
								lstTrianglesIndex.Add(point1Base);
								lstTrianglesIndex.Add(point1EL);
								lstTrianglesIndex.Add(point1C);
								lstTrianglesIndex.Add(point1Base);


								// The mesh setters at the end need uv2 and colors to match the
								// vertex count, so these per-center arrays must hold one entry for
								// each vertex added for the tile.
								lstUV2s.AddRange(centers[centerIndex].uvs);

								lstColors.AddRange(centers[centerIndex].colors);
								#endregion
							}


							// Reads the same center as c, so a biome changed by the mountain
							// downgrade is already visible here.
							if (centers[centerIndex].biome == BiomeEnum.Forest)
							{
								// In debug mode no tree objects are created, and the forest batch
								// stays empty.
								if (!world.isDebug)
								{
									var posPlus = new Vector3(posTile.x - real_tile_w_med, posTile.y + 0.2f, posTile.z - real_tile_s);
									var go = (GameObject) Object.Instantiate(world.forestObject, posPlus, new Quaternion(0, 0, 0, 0));
									var treeCreator = go.GetComponent<TreeCreator>();
									treeCreator.forests = world.forests;
									treeCreator.rects = world.forestRects;
									treeCreator.forestTexture = world.forestTexture;
									treeCreator.transform.parent = parent.transform;
									treeCreator.transform.position += parent.transform.localPosition;
									// Trees are scattered over a rectangle of one tile width by
									// one tile height, in the object's local space starting at the
									// tile corner.
									treeCreator.minX = 0;
									treeCreator.minZ = 0;
									treeCreator.maxX = real_tile_w;
									treeCreator.maxZ = real_tile_height;
									treeCreator.nbTrees = world.worldParam.nbTrees;
									treeCreator.nbBillBoards = world.worldParam.nbBillBoards;
									treeCreator.createShadow = world.worldParam.shadow;
									treeCreator.shadowTexture = world.treeShadowTexture;
									// The vertex count returned here decides which batch the
									// forest joins and is stored on the hex.
									int nbVertices = treeCreator.CreateMixedForest();
									// When the forest fits, the hex records its slice, meaning its
									// start vertex and count, inside the current combined forest
									// mesh.
									if (nbVerticesForest + nbVertices < 64000)
									{
										curHex.forestjungleObject = forestGo;
										curHex.forestjungleStartVertex = nbVerticesForest;
										curHex.forestjungleNbVertices = nbVertices;
										nbVerticesForest += nbVertices;
										gosToDelete.Add(go);
									}
									else
									{
										// On overflow, the pending batch is merged into the
										// current AllForest object and its source objects are
										// destroyed. A new batch then starts with this forest as
										// its only member.
										CombineInstance[] combine = new CombineInstance[gosToDelete.Count];

										for (int k = 0; k < gosToDelete.Count; k++)
										{
											MeshFilter meshFilter = gosToDelete[k].GetComponent<MeshFilter>();
											combine[k].mesh = meshFilter.sharedMesh;
											// Each instance's world matrix is baked into the
											// combined vertices, so the merged mesh keeps every
											// forest where it was placed.
											combine[k].transform = meshFilter.transform.localToWorldMatrix;
											meshFilter.gameObject.SetActive(false);
										}

										forestMF.mesh = new Mesh();
										forestMF.mesh.CombineMeshes(combine);
										forestMF.gameObject.SetActive(true);
										forestMR.sharedMaterial = gosToDelete[0].GetComponent<MeshRenderer>().sharedMaterial;

										for (int k = 0; k < gosToDelete.Count; k++)
										{
											// DestroyImmediate frees the source objects at once,
											// rather than at the end of the frame.
											Object.DestroyImmediate(gosToDelete[k]);
										}
										gosToDelete.Clear();
										gosToDelete.Add(go);
										// The new batch starts with this forest already counted,
										// and its start vertex is 0.
										nbVerticesForest = nbVertices;
										forestGo = new GameObject("AllForest", typeof (MeshRenderer), typeof (MeshFilter));
										forestGo.transform.parent = parent.transform;
										forestMR = forestGo.GetComponent<MeshRenderer>();
										forestMF = forestGo.GetComponent<MeshFilter>();

										curHex.forestjungleObject = forestGo;
										curHex.forestjungleStartVertex = 0;
										curHex.forestjungleNbVertices = nbVertices;
									}
								}
							}
							else if (centers[centerIndex].biome == BiomeEnum.Jungle)
							{
								// Same batching as the forest branch, using jungle assets, the
								// gosToDelete2 list and the nbVerticesJungle counter.
								if (!world.isDebug)
								{
									var posPlus = new Vector3(posTile.x - real_tile_w_med, posTile.y + 0.2f, posTile.z - real_tile_s);
									var go = (GameObject) Object.Instantiate(world.jungleObject, posPlus, new Quaternion(0, 0, 0, 0));
									var treeCreator = go.GetComponent<TreeCreator>();
									treeCreator.transform.parent = parent.transform;
									treeCreator.transform.position += parent.transform.localPosition;

									treeCreator.forests = world.jungles;
									treeCreator.rects = world.jungleRects;
									treeCreator.forestTexture = world.jungleTexture;
									treeCreator.minX = 0;
									treeCreator.minZ = 0;
									treeCreator.maxX = real_tile_w;
									treeCreator.maxZ = real_tile_height;
									treeCreator.nbTrees = world.worldParam.nbTrees;
									treeCreator.nbBillBoards = world.worldParam.nbBillBoards;

									treeCreator.createShadow = world.worldParam.shadow;
									treeCreator.shadowTexture = world.treeShadowTexture;

									int nbVertices = treeCreator.CreateMixedForest();
									if (nbVerticesJungle + nbVertices < 64000)
									{
										curHex.forestjungleObject = jungleGo;
										curHex.forestjungleStartVertex = nbVerticesJungle;
										curHex.forestjungleNbVertices = nbVertices;
										nbVerticesJungle += nbVertices;
										gosToDelete2.Add(go);
									}
									else
									{
										CombineInstance[] combine = new CombineInstance[gosToDelete2.Count];

										for (int k = 0; k < gosToDelete2.Count; k++)
										{
											MeshFilter meshFilter = gosToDelete2[k].GetComponent<MeshFilter>();
											combine[k].mesh = meshFilter.sharedMesh;
											combine[k].transform = meshFilter.transform.localToWorldMatrix;
											meshFilter.gameObject.SetActive(false);
										}

										jungleMF.mesh = new Mesh();
										jungleMF.mesh.CombineMeshes(combine);
										jungleMF.gameObject.SetActive(true);
										jungleMR.sharedMaterial = gosToDelete2[0].GetComponent<MeshRenderer>().sharedMaterial;

										for (int k = 0; k < gosToDelete2.Count; k++)
										{
											Object.DestroyImmediate(gosToDelete2[k]);
										}
										gosToDelete2.Clear();
										gosToDelete2.Add(go);
										nbVerticesJungle = nbVertices;
										jungleGo = new GameObject("AllJungle", typeof (MeshRenderer), typeof (MeshFilter));
										jungleGo.transform.parent = parent.transform;
										jungleMR = jungleGo.GetComponent<MeshRenderer>();
										jungleMF = jungleGo.GetComponent<MeshFilter>();

										curHex.forestjungleObject = jungleGo;
										curHex.forestjungleStartVertex = 0;
										curHex.forestjungleNbVertices = nbVertices;
									}
								}
							}
							centerIndex++;
						}
					}
				}

				// Only the terrain lists are checked here, because tree and mountain batches
				// manage their own 64000 limits. On overflow the whole pass is discarded.
				if (lstPoint.Count >= 64000)
				{
					Debug.Log("Too big");
					lstPoint.Clear();
					lstTrianglesIndex.Clear();
					lstUVs.Clear();
					lstUV2s.Clear();
					lstColors.Clear();
					lstHexes.Clear();
					for (int k = 0; k < gosToDelete.Count; k++)
					{
						Object.DestroyImmediate(gosToDelete[k]);
					}
					for (int k = 0; k < gosToDelete2.Count; k++)
					{
						Object.DestroyImmediate(gosToDelete2[k]);
					}
					for (int k = 0; k < gosToDelete3.Count; k++)
					{
						Object.DestroyImmediate(gosToDelete3[k]);
					}
					gosToDelete.Clear();
					gosToDelete2.Clear();
					gosToDelete3.Clear();
					nbVerticesForest = 0;
					nbVerticesJungle = 0;
					nbVerticesMountain = 0;

					// The current batch objects are kept but emptied. Earlier flushed AllForest,
					// AllJungle and AllMountain objects are destroyed in the loop below.
					forestMF.mesh = null;
					jungleMF.mesh = null;
					mountainMF.mesh = null;

					// i is stepped back after each destroy, because DestroyImmediate removes the
					// child at once and shifts the later children down one index.
					for (int i = 0; i < parent.transform.childCount; i++)
					{
						GameObject go = parent.transform.GetChild(i).gameObject;
						if (go.name.Contains("AllJungle") || go.name.Contains("AllForest") || go.name.Contains("AllMountain"))
						{
							if (go == forestGo || go == jungleGo || go == mountainGo)
								continue;
							Object.DestroyImmediate(go);
							i--;
						}
					}

					// Every third failed pass lowers _mapSize by one enum step. For example, size
					// 3 becomes 2 after three failures and nbLoop restarts at 0. Reaching 0 ends
					// the loop with the terrain lists empty.
					if (nbLoop == 3)
					{
						int mapSize = (int)_mapSize;
						mapSize--;
						if (mapSize == 0)
						{
							break;
						}
						_mapSize = (HexMapSizeEnum) mapSize;
						nbLoop = 0;
					}
					// Generate is given two fresh values from _random and the next pass re-reads
					// centers.
					Generate(_random.NextInt(), _random.NextInt());
					continue;
				}
				break;
			}

			// Every normal points straight up. With bump mapping they are replaced by
			// RecalculateNormals after the tangents are built.
			for (int i = 0; i < lstPoint.Count; i++)
			{
				normals.Add(Vector3.up);
			}
			var mesh = new Mesh();
			mesh.vertices = lstPoint.ToArray();
			mesh.uv = lstUVs.ToArray();
			mesh.normals = normals.ToArray();
			mesh.triangles = lstTrianglesIndex.ToArray();
			mesh.uv2 = lstUV2s.ToArray();
			mesh.colors = lstColors.ToArray();

			if (world.worldParam.bumpMapping)
			{
				CreateTangents(mesh);
				mesh.RecalculateNormals();
			}


			// Flushes whatever forest batch is still pending into the current AllForest object.
			// The jungle and mountain blocks below do the same for their batches.
			if (gosToDelete.Count > 0)
			{
				CombineInstance[] combine = new CombineInstance[gosToDelete.Count];

				for (int i = 0; i < gosToDelete.Count; i++)
				{
					MeshFilter meshFilter = gosToDelete[i].GetComponent<MeshFilter>();
					combine[i].mesh = meshFilter.sharedMesh;
					combine[i].transform = meshFilter.transform.localToWorldMatrix;
					meshFilter.gameObject.SetActive(false);
				}

				forestMF.mesh = new Mesh();
				forestMF.mesh.CombineMeshes(combine);
				forestMF.gameObject.SetActive(true);
				forestMR.sharedMaterial = gosToDelete[0].GetComponent<MeshRenderer>().sharedMaterial;
				for (int i = 0; i < gosToDelete.Count; i++)
				{
					Object.DestroyImmediate(gosToDelete[i]);
				}
				gosToDelete.Clear();
			}
			if (gosToDelete2.Count > 0)
			{
				CombineInstance[] combine = new CombineInstance[gosToDelete2.Count];

				for (int i = 0; i < gosToDelete2.Count; i++)
				{
					GameObject go = gosToDelete2[i];
					MeshFilter meshFilter = go.GetComponent<MeshFilter>();
					combine[i].mesh = meshFilter.sharedMesh;
					combine[i].transform = meshFilter.transform.localToWorldMatrix;
					meshFilter.gameObject.SetActive(false);
				}

				jungleMF.mesh = new Mesh();
				jungleMF.mesh.CombineMeshes(combine);
				jungleMF.gameObject.SetActive(true);
				jungleMR.sharedMaterial = gosToDelete2[0].GetComponent<MeshRenderer>().sharedMaterial;
				for (int i = 0; i < gosToDelete2.Count; i++)
				{
					Object.DestroyImmediate(gosToDelete2[i]);
				}
				gosToDelete2.Clear();
			}

			if (gosToDelete3.Count > 0)
			{
				CombineInstance[] combine = new CombineInstance[gosToDelete3.Count];

				for (int i = 0; i < gosToDelete3.Count; i++)
				{
					MeshFilter meshFilter = gosToDelete3[i].GetComponent<MeshFilter>();
					combine[i].mesh = meshFilter.sharedMesh;
					combine[i].transform = meshFilter.transform.localToWorldMatrix;
					meshFilter.gameObject.SetActive(false);
				}

				mountainMF.mesh = new Mesh();
				mountainMF.mesh.CombineMeshes(combine);
				mountainMF.gameObject.SetActive(true);
				mountainMR.sharedMaterial = gosToDelete3[0].GetComponent<MeshRenderer>().sharedMaterial;

				for (int i = 0; i < gosToDelete3.Count; i++)
				{
					Object.DestroyImmediate(gosToDelete3[i]);
				}
				gosToDelete3.Clear();

				// WeldMountains runs on the combined mountain mesh only when tessellationLevel is
				// above 1.
				if (world.tessellationLevel > 1)
				{
					WeldMountains(mountainMF.mesh);
				}
			}

			// The beach is built last, after ptHexes holds every hex of the final pass.
			GenerateBeach();

			return mesh;
		}

		/// <summary>
		/// Maps a point to a UV relative to the tile's corner, which is the center minus (w_med, 0,
		/// s). The offset is divided by twice the tile width and twice the tile height. A point at
		/// the center itself gives (w_med / 2w, s / 2height).
		/// </summary>
		Vector2 GetUVFromPosition(Vector3 vCenter, Vector3 vPos)
		{
			var realTileS = _tile_s;
			var realTileW = _tile_w;
			var realTileWMed = _tile_w_med;
			var realTileHeight = _tile_height;

			Vector3 realPos = vCenter - new Vector3(realTileWMed, 0, realTileS);
			Vector3 newPos = vPos - realPos;

			Vector2 uvPos = new Vector2(newPos.x / realTileW / 2, newPos.z / realTileHeight / 2);
			return uvPos;
		}

		/// <summary>
		/// Visits water centers and checks their edges from 5 down to 0. coastIsDrawn is re-read
		/// for each edge, so an edge flagged while an earlier coastline was traced is skipped.
		/// </summary>
		public void GenerateBeach()
		{
			for (int i = 0; i < centers.Count; i++)
			{
				Center c = centers[i];
				if (c.biome == BiomeEnum.Ocean || c.biome == BiomeEnum.Lake)
				{
					for (int j = 5; j >= 0; j--)
					{
						if (c.isCoast[j] && !c.coastIsDrawn[j])
						{
							DrawCoasts(c, j);
						}
					}
				}
			}
		}

		/// <summary>
		/// Traces one coastline, starting at edge coast of center c, into one or more AllCoast
		/// objects. c.x and c.y index ptHexes as column and row.
		/// </summary>
		private void DrawCoasts(Center c, int coast)
		{
			List<HexData> lstCoasts = new List<HexData>();
			lstCoasts.Add(ptHexes[c.x, c.y]);


			GameObject beachChild = new GameObject("AllCoast", typeof (MeshRenderer), typeof (MeshFilter));
			beachChild.transform.parent = parent.transform;
			beachChild.transform.position += parent.transform.localPosition;
			MeshRenderer beachMr = beachChild.GetComponent<MeshRenderer>();
			MeshFilter beachMf = beachChild.GetComponent<MeshFilter>();

			if (world.worldParam.bumpMapping)
			{
				beachMr.sharedMaterial = world.islandBumpPrefab.GetComponent<MeshRenderer>().sharedMaterial;
			}
			else
			{
				beachMr.sharedMaterial = world.islandPrefab.GetComponent<MeshRenderer>().sharedMaterial;
			}

			// Beach meshes neither cast nor receive shadows, and their material comes from the
			// island prefab that matches the bump-mapping setting.
			beachMr.shadowCastingMode = ShadowCastingMode.Off;
			beachMr.receiveShadows = false;


			var coastPoints = new List<Vector3>();
			var coastIndices = new List<int>();
			var uvs = new List<Vector2>();
			var uvs2 = new List<Vector2>();
			var colors = new List<Color>();

			// Passed by reference through every DrawCoast call of this coastline, so its value
			// carries over from one edge to the next.
			float angleSmother = 0f;

			// The first call gets the edge returned by GetPrevCoast. After that, prevCoast is
			// overwritten with the edge just drawn, so each later call receives its predecessor.
			NextCoastInfo prevCoast = GetPrevCoast(c, coast);
			NextCoastInfo nextCoast = DrawCoast(c, coast, coastPoints, coastIndices, uvs, uvs2, colors, ref angleSmother, prevCoast);

			prevCoast.center = c;
			prevCoast.coast = coast;

			bool borderFinished = false;
			//Loop through the coasts until we return where we started
			while (true)
			{
				lstCoasts.Add(ptHexes[nextCoast.center.x, nextCoast.center.y]);
				NextCoastInfo n = DrawCoast(nextCoast.center, nextCoast.coast, coastPoints, coastIndices, uvs, uvs2, colors, ref angleSmother, prevCoast);

				prevCoast.center = nextCoast.center;
				prevCoast.coast = nextCoast.coast;

				nextCoast = n;
				// When the trace returns to the starting edge, the strip is closed. Two copies of
				// the second-to-last point are appended, with Hill uv2 and color, and triangles
				// joining them to vertices 0, 1 and 2 of the current buffer are added.
				if (nextCoast.center == c && nextCoast.coast == coast) //we are back where we started
				{
					if (!borderFinished)
					{
						Vector3 lastP = coastPoints[coastPoints.Count - 2];
						coastPoints.Add(lastP);
						// Same tile-center formula as in GenerateMapWithBeach, using 1.5f for 3/2.
						var posTile = new Vector3(c.x*_tile_w + (c.y%2)*_tile_w_med + _tile_w_med, 0, c.y*_tile_s*1.5f + _tile_s);
						uvs.Add(GetUVFromPosition(posTile, lastP));
						uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
						colors.Add(GetColorFromBiome(BiomeEnum.Hill));

						coastIndices.Add(1);
						coastIndices.Add(0);
						coastIndices.Add(coastPoints.Count - 1);
						lastP = coastPoints[coastPoints.Count - 2];
						coastPoints.Add(lastP);
						uvs.Add(GetUVFromPosition(posTile, lastP));
						uvs2.Add(GetUVFromBiome(BiomeEnum.Hill));
						colors.Add(GetColorFromBiome(BiomeEnum.Hill));
						coastIndices.Add(1);
						coastIndices.Add(coastPoints.Count - 2);
						coastIndices.Add(coastPoints.Count - 1);

						coastIndices.Add(2);
						coastIndices.Add(1);
						coastIndices.Add(coastPoints.Count - 1);
					}
					break;
				}
				// When the buffers reach 64000 points, they are written to the current object and
				// a fresh AllCoast object takes over. The lists are cleared and tracing continues
				// into the new buffers.
				if (coastPoints.Count >= 64000)
				{
					var normals = new List<Vector3>();
					for (int i = 0; i < coastPoints.Count; i++)
					{
						normals.Add(Vector3.up);
					}
					var mesh = new Mesh();
					mesh.vertices = coastPoints.ToArray();
					mesh.triangles = coastIndices.ToArray();
					mesh.uv = uvs.ToArray();
					mesh.uv2 = uvs2.ToArray();
					mesh.colors = colors.ToArray();
					mesh.normals = normals.ToArray();

					if (world.worldParam.bumpMapping)
					{
						CreateTangents(mesh);
						mesh.RecalculateNormals();
					}

					beachMf.sharedMesh = mesh;
					
					beachChild = new GameObject("AllCoast", typeof (MeshRenderer), typeof (MeshFilter));
					beachChild.transform.parent = parent.transform;
					beachChild.transform.position += parent.transform.localPosition;
					beachMr = beachChild.GetComponent<MeshRenderer>();
					beachMf = beachChild.GetComponent<MeshFilter>();

					if (world.worldParam.bumpMapping)
					{
						beachMr.sharedMaterial = world.islandBumpPrefab.GetComponent<MeshRenderer>().sharedMaterial;
					}
					else
					{
						beachMr.sharedMaterial = world.islandPrefab.GetComponent<MeshRenderer>().sharedMaterial;
					}

					beachMr.shadowCastingMode = ShadowCastingMode.Off;
					beachMr.receiveShadows = false;

					coastPoints.Clear();
					coastIndices.Clear();
					uvs.Clear();
					uvs2.Clear();
					colors.Clear();
				}
			}

			// Records the hexes visited along this coastline, starting hex first. A hex with
			// several coast edges can appear more than once.
			lstBorders.Add(lstCoasts);
			var normals2 = new List<Vector3>();
			for (int i = 0; i < coastPoints.Count; i++)
			{
				normals2.Add(Vector3.up);
			}

					// The last buffer, or the only one when no split happened, goes to the current
					// AllCoast object.
					var mesh2 = new Mesh();
					mesh2.vertices = coastPoints.ToArray();
					mesh2.triangles = coastIndices.ToArray();
					mesh2.uv = uvs.ToArray();
					mesh2.uv2 = uvs2.ToArray();
					mesh2.colors = colors.ToArray();
					mesh2.normals = normals2.ToArray();

					if (world.worldParam.bumpMapping)
					{
						CreateTangents(mesh2);
						mesh2.RecalculateNormals();
					}

					beachMf.sharedMesh = mesh2;
		}
	}
}
