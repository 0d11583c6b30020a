/*
 * Puts terrain improvements, urban improvements and unit models onto the hex map, and updates the
 * fog-of-war mesh when hexes are revealed or hidden. Improvements either shift texture coordinates
 * on a hex's vertices in the island mesh or place a scaled prefab at the hex centre. A placed unit
 * gets a root object holding its model, an optional shadow and a tilted symbol quad, and is
 * registered with its hex. For the user's own new unit, PlaceUnit reveals the surrounding area
 * through SetMapVisibility. That method writes alpha values into the vertex colors of the shared
 * fog mesh and passes newly visible hexes to the minimap.
 */
using System.Collections.Generic;
using UnityEngine;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Hex
{
	public partial class HexWorld : MonoBehaviour {

		#region Terrain Improvement

		/// <summary>
		/// Replaces whatever improvement is on the hex with ti. It also refreshes the owning
		/// territory's resources and yields. A point for which GetHexData returns null is ignored.
		/// </summary>
		public void PlaceTerrainImprovement(HexPoint pt, TerrainImprovementTypeEnum ti) {
			HexData mapInfo = GetHexData(pt);
			if (mapInfo != null) {
				TerrainImprovementType terrainImprovementType = GetTerrainImprovement(ti);
				if (mapInfo.terrainImprovement != null) {
					if (mapInfo.terrainImprovement.type == TerrainImprovementTypeEnum.Farm) {
						// A hex owns 7 consecutive vertices of its island mesh, starting at
						// vertexIndex. The farm look comes from shifting their U coordinate by
						// half the texture width, so removing a farm shifts it back by 0.5.
						// Mesh.uv hands back a copy, so the array has to be assigned back to the
						// mesh.
						Vector2[] uv = mapInfo.island._filter.sharedMesh.uv;
						for (int x = mapInfo.vertexIndex; x < mapInfo.vertexIndex + 7; x++) {
							uv[x].x -= 0.5f;
						}
						mapInfo.island._filter.sharedMesh.uv = uv;
					}
					if (mapInfo.terrainImprovementObject != null) {
						GameObject.DestroyObject (mapInfo.terrainImprovementObject);
						mapInfo.terrainImprovementObject = null;
					}
				}
				// A farm is drawn only through the UV shift and spawns no object. Every other type
				// places its prefab, and only when the type has one.
				switch (ti) {
				case TerrainImprovementTypeEnum.Farm:
					Vector2[] uv2 = mapInfo.island._filter.sharedMesh.uv;
					for (int i = mapInfo.vertexIndex; i < mapInfo.vertexIndex + 7; i++) {
						uv2[i].x += 0.5f;
					}
					mapInfo.island._filter.sharedMesh.uv = uv2;
					break;
				default:
					if (terrainImprovementType.unityObject != null) {
						GameObject goImage = (GameObject)GameObject.Instantiate(terrainImprovementType.unityObject);
						MeshRenderer meshRenderer = goImage.GetComponentInChildren<MeshRenderer>();
						// The scale is the smallest of the three ratios, so the model fits inside
						// a hexSize cube before the type's own factor is applied. For example,
						// with hexSize 8 and bounds 2x4x1 the ratios are 4, 2 and 8; 2 is chosen,
						// and the 4-unit height becomes 8.
						float xScale = hexSize / meshRenderer.bounds.size.x;
						float yScale = hexSize / meshRenderer.bounds.size.y;
						float zScale = hexSize / meshRenderer.bounds.size.z;
						float scale;
						if (xScale < zScale) {
							scale = xScale;
						} else {
							scale = zScale;
						}
						if (scale > yScale) {
							scale = yScale;
						}
						scale *= terrainImprovementType.scale;
						// The prefab's own Y position is folded into the target height, and the
						// object is reset to the origin before scaling. It is then moved to the
						// hex centre.
						Vector3 pos = HexToPixel3(pt.x, pt.y);
						pos.y += goImage.transform.position.y;
						goImage.transform.position = Vector3.zero;
						goImage.transform.localScale = new Vector3(scale, scale, scale);
						if (terrainImprovementType.randomRotation) {
							goImage.transform.localRotation = Quaternion.Euler (new Vector3(0, UnityEngine.Random.Range (0f, 360f)));
						}
						goImage.transform.position = pos;
						// worldPositionStays is true, so the object keeps the world position it
						// was just given under the shared improvements parent.
						goImage.transform.SetParent(allImprovements.transform, true);
						mapInfo.terrainImprovementObject = goImage;
					}
					break;
				}	

				// On a hex with a resource, the stored improvement comes from the
				// resource-specific variant, otherwise from the plain type.
				if (mapInfo.resourceType != ResourceTypeEnum.None) {
					mapInfo.terrainImprovement = GetTerrainImprovementTypeWithResource(ti, mapInfo.resourceType);
				} else {
					mapInfo.terrainImprovement = GetTerrainImprovement(ti);
				}

				// Only hexes inside a territory affect city data. The resource is added to
				// resourcesAvailable when ti appears in that resource's improvements list.
				if (mapInfo.territory != null) {
					//just in case
					if (mapInfo.resourceType != ResourceTypeEnum.None) {
						bool b = false;
						Resource resource = GetResourceFromResourceType(mapInfo.resourceType);
						for (int i = 0; i < resource.improvements.Count; i++) {
							ResourceImprovement tii = resource.improvements[i];
							if (tii.improvement == ti) {
								b = true;
								break;
							}
						}
						if (b) {
							mapInfo.territory.resourcesAvailable.Add(mapInfo.resourceType);
						}
					}
					// Applying the current non-custom manage mode again lets the territory re-pick
					// its worked tiles with the new yields before UpdateNumbers recalculates its
					// totals.
					if (mapInfo.territory.manage != DalreLor.Shared.UI.CityManageEnum.Custom) {
						mapInfo.territory.SetManage(mapInfo.territory.manage);
					}
					mapInfo.territory.UpdateNumbers ();
				}
			}
		}

		#endregion

		#region Urban Improvement

		/// <summary>
		/// Any existing urban improvement is first removed from urbanHelper and then replaced, so a
		/// hex holds only one urban improvement at a time.
		/// </summary>
		public void PlaceUrbanImprovement(HexPoint pt, UrbanImprovementTypeEnum ut) {
			HexData mapInfo = GetHexData(pt);
			if (mapInfo != null) {
				UrbanImprovementType urban = GetUrbanImprovement(ut);
				if (mapInfo.urbanImprovement != null) {//remove
					urbanHelper.RemoveUrban(pt.x, pt.y);
				}
				mapInfo.urbanImprovement = urban;
				urbanHelper.AddUrban(pt.x, pt.y, urban.type);
			}
		}

		#endregion

		#region Unit
		/// <summary>
		/// Rebuilds the visuals for a Unit object that already exists and adds it to its own
		/// unitHexData. Unlike PlaceUnit, it does not add the unit to its player, a city, fog
		/// visibility or an initial rotation.
		/// </summary>
		public void PlaceUnitFromUnit(Unit unit) {
			GameObject goMain = new GameObject();
			goMain.name = unit.name;
			
			GameObject goImage = (GameObject)GameObject.Instantiate(unit.type.unitObject);
			unit.unityGameObject = goImage;
			unit.unityMainObject = goMain;

			// Animated models carry a SkinnedMeshRenderer. Static models fall back to the first
			// MeshRenderer found in the children, and their bounds size the model the same way as
			// in PlaceTerrainImprovement.
			SkinnedMeshRenderer skinnedMeshRenderer = goImage.GetComponentInChildren<SkinnedMeshRenderer>();
			MeshRenderer meshRenderer = null;
			float xScale;
			float yScale;
			float zScale;
			if (skinnedMeshRenderer == null) {
				meshRenderer = goImage.GetComponentInChildren<MeshRenderer>();
				xScale = hexSize / meshRenderer.bounds.size.x;
				yScale = hexSize / meshRenderer.bounds.size.y;
				zScale = hexSize / meshRenderer.bounds.size.z;
			} else {
				xScale = hexSize / skinnedMeshRenderer.bounds.size.x;
				yScale = hexSize / skinnedMeshRenderer.bounds.size.y;
				zScale = hexSize / skinnedMeshRenderer.bounds.size.z;
			}
			float scale;
			if (xScale < zScale) {
				scale = xScale;
			} else {
				scale = zScale;
			}
			if (scale > yScale) {
				scale = yScale;
			}
			scale *= unit.type.scale;

			// The root is placed at the hex centre plus the prefab's own Y offset. Air units are
			// raised one more _tile_s above that.
			Vector3 units = HexToPixel3(unit.position.x, unit.position.y);
			units.y += goImage.transform.position.y;
			if (unit.type.dimension == UnitDimensionEnum.Air) {
				units.y += _tile_s;
			}
			goImage.transform.position = Vector3.zero;
			goImage.transform.localScale = new Vector3(scale, scale, scale);
			goImage.transform.SetParent(goMain.transform, true);
			
			if (worldParam.shadow && shadowObject != null) {
				GameObject goShadow = (GameObject)Instantiate(shadowObject, new Vector3(0, 0.2f, 0), new Quaternion(0, 0, 0, 0));
				goShadow.transform.parent = goMain.transform;
			}
			
			//create plane with label
			GameObject plane = new GameObject();
			MeshFilter meshFilter = plane.AddComponent<MeshFilter>();
			MeshRenderer meshRend = plane.AddComponent<MeshRenderer>();
			meshRend.sharedMaterial = unit.owner.unitSymbolMaterial;
			unit.unitSymbolObject = plane;
			
			List<Vector3> verts = new List<Vector3>();
			List<int> tris = new List<int>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector3> normals = new List<Vector3>() { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
			
			Vector3 vert1 = new Vector3(-4, 0, 0);
			Vector3 vert2 = new Vector3(4, 0, 0);
			Vector3 vert3 = new Vector3(-4, 8, 0);
			Vector3 vert4 = new Vector3(4, 8, 0);
			
			verts.Add(vert1);
			verts.Add(vert2);
			verts.Add(vert3);
			verts.Add(vert4);
			
			// The two triangles 0-2-1 and 2-3-1 cover the quad. The vertex order is bottom-left,
			// bottom-right, top-left and top-right, and the UVs map the whole texture onto it.
			tris.Add((int)0);
			tris.Add((int)2);
			tris.Add((int)1);
			tris.Add((int)2);
			tris.Add((int)3);
			tris.Add((int)1);
			
			uvs.Add(new Vector2(0, 0));
			uvs.Add(new Vector2(1, 0));
			uvs.Add(new Vector2(0, 1));
			uvs.Add(new Vector2(1, 1));
			
			Mesh mesh = new Mesh();
			mesh.vertices = verts.ToArray();
			mesh.triangles = tris.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.normals = normals.ToArray();
			
			meshFilter.sharedMesh = mesh;
			// The root is still at the origin at this point, so this world position becomes a
			// local offset of 20 above the unit once parented. The quad is tilted 40 degrees about
			// X.
			plane.transform.position = new Vector3(0, 20, 0);
			plane.transform.localRotation = Quaternion.Euler(40, 0, 0);
			
			plane.transform.parent = goMain.transform;
			goMain.transform.position = units;

			unit.unitHexData.units.Add(unit);

			// A unit that was improving or defending replays that action's animation. Any other
			// action starts the None animation.
			if (worldParam.isUnitsAnimated) {
				switch (unit.currentAction) {
				case UnitActionEnum.Improve:
				case UnitActionEnum.Defend:
					PlayUnitAnimation(unit, unit.currentAction, null, null);
					break;
				default:
					PlayUnitAnimation(unit, UnitActionEnum.None, null, null);
					break;
				}
			}

			goMain.transform.parent = allUnitsObj.transform;
			
			//update layer for unit;
			int layer = Global.unitLayer;
			// The symbol, the root and the model are all moved onto Global.unitLayer in one
			// chained assignment. Child objects created inside the prefab are not included.
			unit.unitSymbolObject.layer = unit.unityMainObject.layer = unit.unityGameObject.layer = layer;

			// Only the user's units get a troop entry in the UI.
			if (unit.owner == Global.userPlayer) {
				uiTroopsHelper.AddUnitHelper(unit);
			}
		}

		/// <summary>
		/// Creates a new unit of the given type for player at pt and builds its model, shadow and
		/// symbol the same way as PlaceUnitFromUnit. It then registers the unit with its city, its
		/// player and the hex, and returns it.
		/// </summary>
		public Unit PlaceUnit(UnitTypeEnum type, HexPoint pt, Player player, City origin = null) {
			UnitType ut = GetUnitType(type);
			Unit newUnit = new Unit(ut.name, player, pt, ut, origin);
			// The unit is added to origin's unit list only when it was produced by a city.
			if (origin != null) {
				origin.units.Add(newUnit);
			}
			GameObject goMain = new GameObject();
			goMain.name = newUnit.name;

			GameObject goImage = (GameObject)GameObject.Instantiate(ut.unitObject);
			newUnit.unityGameObject = goImage;
			newUnit.unityMainObject = goMain;
			
			SkinnedMeshRenderer skinnedMeshRenderer = goImage.GetComponentInChildren<SkinnedMeshRenderer>();
			MeshRenderer meshRenderer = null;
			float xScale;
			float yScale;
			float zScale;
			if (skinnedMeshRenderer == null) {
				meshRenderer = goImage.GetComponentInChildren<MeshRenderer>();
				xScale = hexSize / meshRenderer.bounds.size.x;
				yScale = hexSize / meshRenderer.bounds.size.y;
				zScale = hexSize / meshRenderer.bounds.size.z;
			} else {
				xScale = hexSize / skinnedMeshRenderer.bounds.size.x;
				yScale = hexSize / skinnedMeshRenderer.bounds.size.y;
				zScale = hexSize / skinnedMeshRenderer.bounds.size.z;
			}
			float scale;
			if (xScale < zScale) {
				scale = xScale;
			} else {
				scale = zScale;
			}
			if (scale > yScale) {
				scale = yScale;
			}
			scale *= ut.scale;
						
			Vector3 units = HexToPixel3(pt.x, pt.y);
			units.y += goImage.transform.position.y;
			if (newUnit.type.dimension == UnitDimensionEnum.Air) {
				units.y += _tile_s;
			}
			goImage.transform.position = Vector3.zero;
			goImage.transform.localScale = new Vector3(scale, scale, scale);
			goImage.transform.SetParent(goMain.transform, true);

			if (worldParam.shadow && shadowObject != null) {
				GameObject goShadow = (GameObject)Instantiate(shadowObject, new Vector3(0, 0.2f, 0), new Quaternion(0, 0, 0, 0));
				goShadow.transform.parent = goMain.transform;
			}

			//create plane with label
			GameObject plane = new GameObject();
			MeshFilter meshFilter = plane.AddComponent<MeshFilter>();
			MeshRenderer meshRend = plane.AddComponent<MeshRenderer>();
			meshRend.sharedMaterial = player.unitSymbolMaterial;
			newUnit.unitSymbolObject = plane;

			List<Vector3> verts = new List<Vector3>();
			List<int> tris = new List<int>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector3> normals = new List<Vector3>() { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
			
			Vector3 vert1 = new Vector3(-4, 0, 0);
			Vector3 vert2 = new Vector3(4, 0, 0);
			Vector3 vert3 = new Vector3(-4, 8, 0);
			Vector3 vert4 = new Vector3(4, 8, 0);
						
			verts.Add(vert1);
			verts.Add(vert2);
			verts.Add(vert3);
			verts.Add(vert4);
			
			tris.Add((int)0);
			tris.Add((int)2);
			tris.Add((int)1);
			tris.Add((int)2);
			tris.Add((int)3);
			tris.Add((int)1);
			
			uvs.Add(new Vector2(0, 0));
			uvs.Add(new Vector2(1, 0));
			uvs.Add(new Vector2(0, 1));
			uvs.Add(new Vector2(1, 1));
			
			Mesh mesh = new Mesh();
			mesh.vertices = verts.ToArray();
			mesh.triangles = tris.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.normals = normals.ToArray();
			
			meshFilter.sharedMesh = mesh;
			plane.transform.position = new Vector3(0, 20, 0);
			plane.transform.localRotation = Quaternion.Euler(40, 0, 0);
			
			plane.transform.parent = goMain.transform;
			goMain.transform.position = units;

			player.AddUnit(newUnit);
			// The hex is read directly from _hexes, so pt must lie inside the map.
			HexData mapInfo = _hexes[pt.x, pt.y];
			mapInfo.units.Add(newUnit);

			if (worldParam.isUnitsAnimated) {
				// New units start with the Nothing animation rather than a replayed action.
				PlayUnitAnimation(newUnit, UnitActionEnum.Nothing, null, null);
			}

			goMain.transform.parent = allUnitsObj.transform;
			// Only the user's units lift the fog, over a radius equal to the type's
			// distanceVisibility.
			if (player == Global.userPlayer) {
				SetMapVisibility(pt.x, pt.y, HexVisibility.Visible, ut.distanceVisibility);
			}
			// The model is turned to a fixed heading of 90 degrees right after placement.
			RotateUnit(newUnit, 90);

			//update layer for unit;
			int layer = Global.unitLayer;
			newUnit.unitSymbolObject.layer = newUnit.unityMainObject.layer = newUnit.unityGameObject.layer = layer;
			
			if (newUnit.owner == Global.userPlayer) {
				uiTroopsHelper.AddUnitHelper(newUnit);
			}

			return newUnit;
		}

		#endregion

		#region FogOfWar
		/// <summary>
		/// Sets every hex in a hex-shaped area around (xPos, yPos) to visibility and writes the
		/// matching alpha into the fog mesh's vertex colors. When fog of war is turned off, neither
		/// hex data nor the mesh change.
		/// </summary>
		public void SetMapVisibility(int xPos, int yPos, HexVisibility visibility, int radius) {
			if (!worldParam.useFogOfWar) {
				return;
			}
			// A radius of 0 or below updates only the centre hex through the single-hex overload.
			if (radius < 1) {
				SetMapVisibility(xPos, yPos, visibility);
			} else {
				Mesh mesh = _fogFilter.sharedMesh;
				Color[] colors = mesh.colors;
				
				// Collects the hexes that become Visible here but were not Visible before, so the
				// minimap is updated once at the end.
				List<HexData> units = new List<HexData>();
				// Fog alpha is 1 for Visible, 0.5 for FogOfWar and 0 for anything else.
				float newColor = 0f;
				if (visibility == HexVisibility.Visible) {
					newColor = 1f;
				} else if (visibility == HexVisibility.FogOfWar) {
					newColor = 0.5f;
				}
				// Rows are walked from yPos downward to yPos + radius, clamped to the last row.
				// depthY walks the mirror rows yPos, yPos-1 and so on at the same time, with the
				// same x range.
				int endYPos = yPos + radius;
				if (endYPos >= _worldHexHeight) {
					endYPos = _worldHexHeight - 1;
				}				
				// Each row is one column narrower than the one before it, and halfHeight, the left
				// offset, drops every second row; the parity of yPos decides which ones. For
				// example, radius 2 at (5,4) with even yPos covers x 3-7 on row 4, x 3-6 on rows 5
				// and 3, and x 4-6 on rows 6 and 2.
				int halfHeight = radius;
				int currentHeight = 0;
				int width = radius * 2;
				int depthY = yPos;
				int isOdd = yPos % 2;
				for (int y = yPos; y <= endYPos; y++) {
					int startXPos = xPos - halfHeight;
					if (startXPos < 0) {
						startXPos = 0;
					}
					// The end column is measured from the clamped start. A row cut off at column 0
					// therefore keeps its full width and reaches further right.
					int endXPos = startXPos + width;
					if (endXPos >= _worldHexWidth) {
						endXPos = _worldHexWidth - 1;
					}
					for (int x = startXPos; x <= endXPos; x ++) {
						HexData mapInfo = _hexes[x, y];
						if (visibility == HexVisibility.Visible) {
							if (mapInfo.city != null) {
								mapInfo.city.unityCityObject.GetComponent<DalreLor.Shared.UI.CityUIHelper>().cityInfoObject.SetActive(true);
							}
							//if was Not Visible, add to UI update
							if (mapInfo.visibility != HexVisibility.Visible) {
								units.Add(mapInfo);
							}
						}
						mapInfo.visibility = visibility;
						
						//num is vertex on the block
						if (y > 1) {
							// Fog vertex index for rows above 1. For example, width 10 at (3,2):
							// 20 + 2*22 = 64, plus 8 - 0 = 72. Vertices 72 and 73 are set, then 71
							// because x > 1.
							int num = ((2 * _worldHexWidth) + (y * ((_worldHexWidth * 2) + 2)));
							num += ((int)((x + 1) * 2) - y % 2);
							colors[num].a = newColor;
							colors[num + 1].a = newColor;
							//left column
							if (x == 0) {
								colors[num + 2].a = newColor;
								// Columns 0 and 1 use other neighbouring vertices than the rest,
								// and the choice depends on row parity.
								if (y % 2 == 0) {
									colors[num + 3].a = newColor;
								}
							} else if (x == 1) {
								if (y % 2 == 0) {
									colors[num - 3].a = newColor;
								} else {
									colors[num - 2].a = newColor;
								}
							} else {
								colors[num - 1].a = newColor;
							}
							
							//update top vertex
							if (y % 2 == 0) {
								num -= ((_worldHexWidth * 2) + 4);
								colors[num].a = newColor;
								colors[num - 1].a = newColor;
								colors[num + 1].a = newColor;
							} else {
								num -= ((_worldHexWidth * 2) + 0);
								colors[num].a = newColor;
								colors[num - 1].a = newColor;
								colors[num + 1].a = newColor;
							}
						} else if (y == 1) {
							int num = ((2 * _worldHexWidth) + (y * ((_worldHexWidth * 2) + 2)));
							num += ((int)((x + 1) * 2) - y % 2);
							colors[num].a = newColor;
							colors[num + 1].a = newColor;
							//left column
							if (x == 0) {
								colors[num + 2].a = newColor;
								if (y % 2 == 0) {
									colors[num + 3].a = newColor;
								}
							} else if (x == 1) {
								if (y % 2 == 0) {
									colors[num - 3].a = newColor;
								} else {
									colors[num - 2].a = newColor;
								}
							} else {
								colors[num - 1].a = newColor;
							}
						} else {
							// Row 0 uses four vertices per column plus two. Column 0 sets vertices
							// 0-5, and x = 3 gives num 14, which sets 12-17.
							int num = (x * 4) + 2;
							if (x == 0) {
								colors[0].a = newColor;
								colors[1].a = newColor;
								colors[2].a = newColor;
								colors[3].a = newColor;
								colors[4].a = newColor;
								colors[5].a = newColor;
							} else {
								colors[num].a = newColor;
								colors[num + 1].a = newColor;
								colors[num + 2].a = newColor;
								colors[num + 3].a = newColor;
								colors[num - 2].a = newColor;
								colors[num - 1].a = newColor;
							}
						}

						//now we have to show adjacent block
						if (depthY != yPos && depthY >= 0) {
							mapInfo = _hexes[x, depthY];
							if (visibility == HexVisibility.Visible) {
								if (mapInfo.city != null) {
									mapInfo.city.unityCityObject.GetComponent<DalreLor.Shared.UI.CityUIHelper>().cityInfoObject.SetActive(true);
								}
								//if was Not Visible, add to UI update
								if (mapInfo.visibility != HexVisibility.Visible) {
									units.Add(mapInfo);
								}
							}
							mapInfo.visibility = visibility;
							
							//num is vertex on the block
							if (depthY > 1) {
								int num = ((2 * _worldHexWidth) + (depthY * ((_worldHexWidth * 2) + 2)));
								num += ((int)((x + 1) * 2) - depthY % 2);
								colors[num].a = newColor;
								colors[num + 1].a = newColor;
								//left column
								if (x == 0) {
									colors[num + 2].a = newColor;
									if (depthY % 2 == 0) {
										colors[num + 3].a = newColor;
									}
								} else if (x == 1) {
									if (depthY % 2 == 0) {
										colors[num - 3].a = newColor;
									} else {
										colors[num - 2].a = newColor;
									}
								} else {
									colors[num - 1].a = newColor;
								}
								
								//update top vertex
								if (depthY % 2 == 0) {
									num -= ((_worldHexWidth * 2) + 4);
									colors[num].a = newColor;
									colors[num - 1].a = newColor;
									colors[num + 1].a = newColor;
								} else {
									num -= ((_worldHexWidth * 2) + 0);
									colors[num].a = newColor;
									colors[num - 1].a = newColor;
									colors[num + 1].a = newColor;
								}
							} else if (depthY == 1) {
								int num = ((2 * _worldHexWidth) + (depthY * ((_worldHexWidth * 2) + 2)));
								num += ((int)((x + 1) * 2) - depthY % 2);
								colors[num].a = newColor;
								colors[num + 1].a = newColor;
								//left column
								if (x == 0) {
									colors[num + 2].a = newColor;
									if (depthY % 2 == 0) {
										colors[num + 3].a = newColor;
									}
								} else if (x == 1) {
									if (depthY % 2 == 0) {
										colors[num - 3].a = newColor;
									} else {
										colors[num - 2].a = newColor;
									}
								} else {
									colors[num - 1].a = newColor;
								}
							} else {
								int num = (x * 4) + 2;
								if (x == 0) {
									colors[0].a = newColor;
									colors[1].a = newColor;
									colors[2].a = newColor;
									colors[3].a = newColor;
									colors[4].a = newColor;
									colors[5].a = newColor;
								} else {
									colors[num].a = newColor;
									colors[num + 1].a = newColor;
									colors[num + 2].a = newColor;
									colors[num + 3].a = newColor;
									colors[num - 2].a = newColor;
									colors[num - 1].a = newColor;
								}
							}
						}
					}
					// The row shape advances after each row. isOdd picks whether halfHeight
					// shrinks after even or odd row counts, keeping the area aligned with the
					// offset hex rows.
					currentHeight++;
					width--;
					depthY--;
					if (isOdd == 0) {
						if (currentHeight % 2 == 0) {
							halfHeight--;
						}
					} else if (currentHeight % 2 == 1) {
						halfHeight--;
					}
				}
				
				// Mesh.colors returns a copy, so the edited array has to be written back for the
				// fog to change.
				mesh.colors = colors;
				if (units.Count > 0) {
					miniMapHelper.UpdateBigMap(units);
				}
			}
		}
		
		/// <summary>
		/// Sets visibility for a list of hexes one by one, using the same vertex index rules as the
		/// area version. It does not report anything to the minimap.
		/// </summary>
		private void SetMapVisibility(List<HexPoint> pts, HexVisibility visibility) {
			if (!worldParam.useFogOfWar) {
				return;
			}
			Mesh mesh = _fogFilter.sharedMesh;
			Color[] colors = mesh.colors;

			float numColor = 0f;
			if (visibility == HexVisibility.Visible) {
				numColor = 1f;
			} else if (visibility == HexVisibility.FogOfWar) {
				numColor = 0.5f;
			}
			
			// Each point is read straight from _hexes, so every point must lie inside the map.
			for (int x = 0; x < pts.Count; x++) {
				HexPoint ptOrig = pts[x];

				int railroadX = ptOrig.x;
				int railroadY = ptOrig.y;
				
				HexData mapInfo = _hexes[railroadX, railroadY];
				mapInfo.visibility = visibility;

				if (visibility == HexVisibility.Visible) {
					if (mapInfo.city != null) {
						mapInfo.city.unityCityObject.GetComponent<DalreLor.Shared.UI.CityUIHelper>().cityInfoObject.SetActive(true);
					}
				}

				//num is vertex on the block
				if (railroadY > 1) {
					int num = ((2 * _worldHexWidth) + (railroadY * ((_worldHexWidth * 2) + 2)));
					num += ((int)((railroadX + 1) * 2) - railroadY % 2);
					colors[num].a = numColor;
					colors[num + 1].a = numColor;
					//left column
					if (railroadX == 0) {
						colors[num + 2].a = numColor;
						if (railroadY % 2 == 0) {
							colors[num + 3].a = numColor;
						}
					} else if (railroadX == 1) {
						if (railroadY % 2 == 0) {
							colors[num - 3].a = numColor;
						} else {
							colors[num - 2].a = numColor;
						}
					} else {
						colors[num - 1].a = numColor;
					}
					
					//update top vertex
					if (railroadY % 2 == 0) {
						num -= ((_worldHexWidth * 2) + 4);
						colors[num].a = numColor;
						colors[num - 1].a = numColor;
						colors[num + 1].a = numColor;
					} else {
						num -= ((_worldHexWidth * 2) + 0);
						colors[num].a = numColor;
						colors[num - 1].a = numColor;
						colors[num + 1].a = numColor;
					}
				} else if (railroadY == 1) {
					int num = ((2 * worldHexWidth) + (railroadY * ((_worldHexWidth * 2) + 2)));
					num += ((int)((railroadX + 1) * 2) - railroadY % 2);
					colors[num].a = numColor;
					colors[num + 1].a = numColor;
					//left column
					if (railroadX == 0) {
						colors[num + 2].a = numColor;
						if (railroadY % 2 == 0) {
							colors[num + 3].a = numColor;
						}
					} else if (railroadX == 1) {
						if (railroadY % 2 == 0) {
							colors[num - 3].a = numColor;
						} else {
							colors[num - 2].a = numColor;
						}
					} else {
						colors[num - 1].a = numColor;
					}
				} else {
					int num = (railroadX * 4) + 2;
					if (railroadX == 0) {
						colors[0].a = numColor;
						colors[1].a = numColor;
						colors[2].a = numColor;
						colors[3].a = numColor;
						colors[4].a = numColor;
						colors[5].a = numColor;
					} else {
						colors[num].a = numColor;
						colors[num + 1].a = numColor;
						colors[num + 2].a = numColor;
						colors[num + 3].a = numColor;
						colors[num - 2].a = numColor;
						colors[num - 1].a = numColor;
					}
				}
			}
			mesh.colors = colors;
		}

		/// <summary>
		/// Sets one hex's visibility and fog alpha. This overload is used for the centre hex when
		/// the radius is below 1.
		/// </summary>
		private void SetMapVisibility(int xPos, int yPos, HexVisibility visibility) {
			if (!worldParam.useFogOfWar) {
				return;
			}
			Mesh mesh = _fogFilter.sharedMesh;
			Color[] colors = mesh.colors;

			HexData mapInfo = _hexes[xPos, yPos];
			float numColor = 0f; //unexplore
			if (visibility == HexVisibility.Visible) {
				numColor = 1f;
			} else if (visibility == HexVisibility.FogOfWar) {
				numColor = 0.5f;
			} else {
				//add this to update the minimap UI
				if (mapInfo.visibility != HexVisibility.Visible) {
					mapInfo.visibility = visibility;
					miniMapHelper.UpdateBigMap(mapInfo);
				}
			}
			// The state is written in every branch, and revealing a city's hex shows its info
			// panel.
			mapInfo.visibility = visibility;
			if (visibility == HexVisibility.Visible) {
				if (mapInfo.city != null) {
					mapInfo.city.unityCityObject.GetComponent<DalreLor.Shared.UI.CityUIHelper>().cityInfoObject.SetActive(true);
				}
			}

			//num is vertex on the block
			if (yPos > 1) {
				// The same index formula as the area version. Each branch writes the colors back
				// on its own, because the whole method ends after the branch.
				int num = ((2 * _worldHexWidth) + (yPos * ((_worldHexWidth * 2) + 2)));
				num += ((int)((xPos + 1) * 2) - yPos % 2);
				colors[num].a = numColor;
				colors[num+1].a = numColor;
				//left column
				if (xPos == 0) {
					colors[num+2].a = numColor;
					if (yPos % 2 == 0) {
						colors[num+3].a = numColor;
					}
				} else if (xPos == 1) {
					if (yPos % 2 == 0) {
						colors[num-3].a = numColor;
					} else {
						colors[num-2].a = numColor;
					}
				} else {
					colors[num-1].a = numColor;
				}

				//update top vertex
				if (yPos % 2 == 0) {
					num -= ((_worldHexWidth * 2) + 4);
					colors[num].a = numColor;
					colors[num-1].a = numColor;
					colors[num+1].a = numColor;
				} else {
					num -= ((_worldHexWidth * 2) + 0);
					colors[num].a = numColor;
					colors[num-1].a = numColor;
					colors[num+1].a = numColor;
				}
				mesh.colors = colors;
			} else if (yPos == 1) {
				int num = ((2 * worldHexWidth) + (yPos * ((_worldHexWidth * 2) + 2)));
				num += ((int)((xPos + 1) * 2) - yPos % 2);
				colors[num].a = numColor;
				colors[num+1].a = numColor;
				//left column
				if (xPos == 0) {
					colors[num+2].a = numColor;
					if (yPos % 2 == 0) {
						colors[num+3].a = numColor;
					}
				} else if (xPos == 1) {
					if (yPos % 2 == 0) {
						colors[num-3].a = numColor;
					} else {
						colors[num-2].a = numColor;
					}
				} else {
					colors[num-1].a = numColor;
				}
				mesh.colors = colors;
			} else {
				int num = (xPos * 4) + 2;
				if (xPos == 0) {
					colors[0].a = numColor;
					colors[1].a = numColor;
					colors[2].a = numColor;
					colors[3].a = numColor;
					colors[4].a = numColor;
					colors[5].a = numColor;
				} else {
					colors[num].a = numColor;
					colors[num+1].a = numColor;
					colors[num+2].a = numColor;
					colors[num+3].a = numColor;
					colors[num-2].a = numColor;
					colors[num-1].a = numColor;
				}
				mesh.colors = colors;
			}
		}
		#endregion

		#region Recalc

		/// <summary>
		/// Coordinate overloads build a HexPoint and then look up the HexData. A point with no
		/// HexData is ignored.
		/// </summary>
		public void ClearForestToPlain(int x, int y) {
			HexPoint pt = new HexPoint(x, y);
			ClearForestToPlain(pt);
		}
		
		public void ClearForestToPlain(HexPoint pt) {
			HexData mapInfo = GetHexData(pt);
			if (mapInfo != null) {
				ClearForestToPlain(mapInfo);
			}
		}
		
		/// <summary>
		/// Hides this hex's trees by lowering its vertex range in the shared forest or jungle mesh,
		/// then turns the biome into Plain. The argument must not be null.
		/// </summary>
		public void ClearForestToPlain(HexData mapInfo){
			if (mapInfo.biome == BiomeEnum.Forest || mapInfo.biome == BiomeEnum.Jungle) {
				MeshFilter meshFilter = mapInfo.forestjungleObject.GetComponent<MeshFilter>();
				Vector3[] vertices = meshFilter.sharedMesh.vertices;
				// The hex's trees take forestjungleNbVertices vertices, starting at
				// forestjungleStartVertex.
				int vertexNumEnd = mapInfo.forestjungleStartVertex + mapInfo.forestjungleNbVertices;
				for (int i = mapInfo.forestjungleStartVertex; i < vertexNumEnd; i ++) {
					Vector3 pos = vertices[i];
					// Setting Y to -1 lowers the tree vertices to a fixed height instead of
					// deleting them, so the mesh's vertex count and the other hexes' ranges stay
					// the same.
					pos.y = (float)-1;
					vertices[i] = pos;
				}
				meshFilter.sharedMesh.vertices = vertices;

				// After the biome becomes Plain, another call on this hex does nothing.
				mapInfo.biome = BiomeEnum.Plain;
			}
		}
		#endregion
	}
}
