/*
 * Resolves attacks and bombardments between the selected unit and a target unit or city, then
 * handles what follows: deleting losers, moving winners into the hex, capturing or destroying
 * cities and refreshing the minimap. Combat reads shared fields set before the call: unitSelected,
 * _unitActionSelected, targetBattleUnit or targetBattleCity, and hexBattle. It also builds one
 * mesh of resource icons over the map, looks up type definitions by enum, and handles unit
 * selection. Selection covers cycling through the player's units or a hex's stack, switching
 * between transports and their cargo, and laying out the action panel for a transported unit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DalreLor.MyCiv;
using DalreLor.Shared.Utils;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Camera;
using DalreLor.Shared.UI;
using DalreLor.Shared.Game;
namespace DalreLor.Shared.Hex
{
	public partial class HexWorld : MonoBehaviour {
		/// <summary>
		/// Attack trades damage both ways, and the attacker moves in only when the target hex ends
		/// up empty. Bombarde hurts only the target, except for nuclear types, which wipe an area.
		/// </summary>
		public void Combat()
		{
			// Holds the attacker so that its hex can be sent to the minimap refresh at the end of
			// the attack branch.
			unitSelectedForBattle=unitSelected;
			
			if (_unitActionSelected == UnitActionEnum.Attack) 
			{
				CombatInfo info;
				// A non-null targetBattleUnit means a unit fight; otherwise the target is a city,
				// though the damage is later applied to hexBattle.city.
				if(targetBattleUnit!=null)
					info=unitSelected.AttackUnit(targetBattleUnit, UnitActionEnum.Attack);
				else
					info=unitSelected.AttackCity(targetBattleCity, UnitActionEnum.Attack);
				
				// The attacker's damage is applied before any outcome is judged, so the both-dead
				// case below can compare the two final totals.
				unitSelected.currentHitPoints-=info.damageToAttacker;
				if(targetBattleUnit!=null)
				{
					targetBattleUnit.currentHitPoints-=info.damageToDefender;
					if(targetBattleUnit.currentHitPoints<=0)			//win
					{
						// When both drop to zero or below, the one left with more hit points wins
						// and is set back to 1. Example: attacker at -3 and defender at -1 means
						// the attacker is deleted and the defender keeps the hex with 1 hit point.
						if(unitSelected.currentHitPoints<=0)			// both died
						{
							if(unitSelected.currentHitPoints<targetBattleUnit.currentHitPoints)
							{
								DeleteUnit(unitSelected);
								targetBattleUnit.currentHitPoints=1;
							}else if(targetBattleUnit.currentHitPoints<unitSelected.currentHitPoints)
							{
								DeleteUnit(targetBattleUnit);
								// The winner only advances if no other defenders are left stacked
								// on the hex.
								if(hexBattle.units.Count==0)
								{
									if(hexBattle.city==null)
									{
										// With no city on the hex, land units enter only non-water
										// biomes and naval units only Sea or Lake, so a land unit
										// that wins against a ship stays where it is.
										if(unitSelected.type.dimension==UnitDimensionEnum.Land)
										{
											if(hexBattle.biome!=BiomeEnum.Sea && hexBattle.biome!=BiomeEnum.Lake)
												MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
										}else if(unitSelected.type.dimension==UnitDimensionEnum.Naval)
										{
											if(hexBattle.biome==BiomeEnum.Sea || hexBattle.biome==BiomeEnum.Lake)
												MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
										}
										// The survivor of a mutual kill is revived at 1 hit point
										// whether or not it moved.
										unitSelected.currentHitPoints=1;
									}else if(hexBattle.city.hp<=0)
									{
										// A city already at zero hit points is taken over. The
										// attacker moves in, ownership passes to the attacker's
										// owner, and the city's current construction is cleared.
										MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
										unitSelected.currentHitPoints=1;
										SetCityOwner(hexBattle.city, unitSelected.owner);
										hexBattle.city.constructType=ConstructTypeEnum.Nothing;
									}
								}
							}else
							{
								// Unity's integer Random.Range excludes its upper bound, so this
								// gives 0 or 1. Equal negative totals are settled by a coin flip.
								if(UnityEngine.Random.Range(0, 2)==0)
								{
									DeleteUnit(unitSelected);
									targetBattleUnit.currentHitPoints=1;
								}else
								{
									DeleteUnit(targetBattleUnit);
									if(hexBattle.units.Count==0)
									{
										if(hexBattle.city==null)
										{
											if(unitSelected.type.dimension==UnitDimensionEnum.Land)
											{
												if(hexBattle.biome!=BiomeEnum.Sea && hexBattle.biome!=BiomeEnum.Lake)
													MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
											}else if(unitSelected.type.dimension==UnitDimensionEnum.Naval)
											{
												if(hexBattle.biome==BiomeEnum.Sea || hexBattle.biome==BiomeEnum.Lake)
													MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
											}
											unitSelected.currentHitPoints=1;
										}else if(hexBattle.city.hp<=0)
										{
											MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
											unitSelected.currentHitPoints=1;
											SetCityOwner(hexBattle.city, unitSelected.owner);
											hexBattle.city.constructType=ConstructTypeEnum.Nothing;
										}
									}
								}
							}
						}else
						{
							// Here the attacker survived with positive hit points, so its health
							// is left unchanged. Taking a city also selects it for the player.
							DeleteUnit(targetBattleUnit);								// win
							if(hexBattle.units.Count==0)
							{
								if(hexBattle.city==null)
								{
									if(unitSelected.type.dimension==UnitDimensionEnum.Land)
									{
										if(hexBattle.biome!=BiomeEnum.Sea && hexBattle.biome!=BiomeEnum.Lake)
											MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
									}else if(unitSelected.type.dimension==UnitDimensionEnum.Naval)
									{
										if(hexBattle.biome==BiomeEnum.Sea || hexBattle.biome==BiomeEnum.Lake)
											MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
									}
								}else if(hexBattle.city.hp<=0)
								{
									MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
									SetCityOwner(hexBattle.city, unitSelected.owner);
									SelectCity(hexBattle.city);
									hexBattle.city.constructType=ConstructTypeEnum.Nothing;
								}
							}
						}
					}else
					{
						// The defender survived. If the attacker fell to zero it dies; the defender
						// keeps the hit points it has left.
						if(unitSelected.currentHitPoints<=0)			//lose
						{
							DeleteUnit(unitSelected);
						}
					}
				}else
				{
					// City attacks always deal at least 1 point, so a city under siege keeps
					// losing hit points even against weak attackers.
					if(info.damageToDefender<1) info.damageToDefender=1;
					hexBattle.city.hp-=info.damageToDefender;
					if(hexBattle.city.hp<=0)
					{
						MoveUnitToHex(unitSelected, hexBattle, !worldParam.isUnitsAnimated);
						SetCityOwner(hexBattle.city, unitSelected.owner);
						SelectCity(hexBattle.city);
						hexBattle.city.constructType=ConstructTypeEnum.Nothing;
					}
				}
				
				// Both the attacker's hex and the battle hex are refreshed, because either may
				// have lost or gained a unit or a city owner.
				List<HexData> tmpList=new List<HexData>();
				tmpList.Add(unitSelectedForBattle.unitHexData);
				tmpList.Add(hexBattle);
				miniMapHelper.UpdateBigMap(tmpList);
				
			}else if(_unitActionSelected == UnitActionEnum.Bombarde)
			{
				// Nuclear types ignore the combat formulas and damage every hex returned for
				// radius 2 around the target.
				if(unitSelected.type.type==UnitTypeEnum.NuclearMissile || unitSelected.type.type==UnitTypeEnum.AtomicBomb)
				{
					HexPoint posMissile;
					if(targetBattleUnit!=null)
						posMissile=targetBattleUnit.position;
					else posMissile=targetBattleCity.position;
						
					List<HexData> hexDestroyed=GetHexDataInRadius(posMissile, 2);
					for(int i=0; i<hexDestroyed.Count; i++)
					{
						HexData tmpHex=hexDestroyed[i];
						// Index 0 is read again on every pass because j is stepped back after each
						// deletion. The loop ends only as DeleteUnit takes units out of
						// tmpHex.units.
						for(int j=0; j<tmpHex.units.Count; j++)
						{
							Unit tmpUnit=tmpHex.units[j];
							DeleteUnit(tmpUnit);
							j--;
						}
						if(tmpHex.city!=null)
						{
							// The city's size is halved with integer division and then reduced by
							// 4, clamped at 0. Size 10 becomes 1, while size 9 becomes 4 and then
							// 0, so that city is destroyed.
							tmpHex.city.size=tmpHex.city.size/2;
							tmpHex.city.size-=4;
							if(tmpHex.city.size<0) tmpHex.city.size=0;
							tmpHex.city.UpdateNumbers();
							if(tmpHex.city.size==0)
								DestroyCity(tmpHex.city);
						}
					}
					
					miniMapHelper.UpdateBigMap(unitSelected.unitHexData);
					miniMapHelper.UpdateBigMap(hexDestroyed);
					
				}else
				{
					// A conventional bombardment applies no damage to the attacker, and a defender
					// killed this way leaves its hex empty without the bomber moving in.
					if(targetBattleUnit!=null)
					{
						CombatInfo info=unitSelected.AttackUnit(targetBattleUnit, UnitActionEnum.Bombarde);
						targetBattleUnit.currentHitPoints-=info.damageToDefender;
						if(targetBattleUnit.currentHitPoints<=0)
						{
							DeleteUnit(targetBattleUnit);
							
							miniMapHelper.UpdateBigMap(targetBattleUnit.unitHexData);
						}
						
					}else
					{
						// Bombarding a city uses the same minimum of 1 damage as an attack, but it
						// never triggers a capture.
						CombatInfo info=unitSelected.AttackCity(targetBattleCity, UnitActionEnum.Bombarde);
						if(info.damageToDefender<1) info.damageToDefender=1;
						targetBattleCity.hp-=info.damageToDefender;
					}
				}
			}
		}
		
		/// <summary>
		/// Unhooks a city from trade, from its owner's per-turn totals and from the map, then
		/// removes its scene objects.
		/// </summary>
		public void DestroyCity(City city)
		{
			// The index is stepped back after each removal so that the loop does not skip an entry
			// when RemoveCommercialExchange shortens allCommExchanges.
			for(int i=0; i<allCommExchanges.Count; i++)
			{
				CommercialExchange comm=allCommExchanges[i];
				if(comm.fromCity.city==city || comm.toCity.city==city)
				{
					RemoveCommercialExchange(comm);
					i--;
				}
			}
			
			// The owner's per-turn gold and research figures are reduced by what this city
			// contributed, so these fields must still hold the city's current output.
			Player player=city.owner;
			player.goldPerTurn-=city.gold;
			player.searchPointPerTurn-=city.search;
			// Every hex the city owned loses both its territory and its city link, which frees the
			// land for other cities.
			for(int i=0; i<city.ownedTerrains.Count; i++)
			{
				HexData hex=city.ownedTerrains[i];
				hex.territory=null;
				hex.city=null;
			}
			player.population-=city.size;
			player.cities.Remove(city);
			
			// The info helper may be absent, but the main city object is always destroyed.
			if(city.cityInfoHelper!=null)
			{
				UnityEngine.Object.Destroy(city.cityInfoHelper.transform.gameObject);
			}
			UnityEngine.Object.DestroyObject(city.unityCityObject);
		}
		
		/// <summary>
		/// The overlay mesh is rebuilt every time it is shown, so it reflects the resources present
		/// at that moment.
		/// </summary>
		public void ShowUIResources()
		{
			LoadAllUIResources();
			allUIResources.SetActive(true);
			showUIResources=true;
		}
		public void HideUIResources()
		{
			allUIResources.SetActive(false);
			showUIResources=false;
		}
		/// <summary>
		/// Builds a single mesh with two quads for each hex that has a resource: a 20-by-20
		/// background and an 8-by-8 icon. Hexes whose resource has no icon are skipped.
		/// </summary>
		public void LoadAllUIResources()
		{
			List<Vector3> vertices=new List<Vector3>();
			List<int> indexes=new List<int>();
			List<Vector2> uvs=new List<Vector2>();
			int varIndexes=0;
			
			// UVs divide sprite pixel rectangles by 1024, which assumes every sprite sits on a
			// 1024-pixel atlas.
			Vector2 p1=new Vector2(resourceUIBackground.rect.x/1024.0f, resourceUIBackground.rect.y/1024.0f);
			Vector2 p2=new Vector2((resourceUIBackground.rect.x+resourceUIBackground.rect.width)/1024.0f,
				resourceUIBackground.rect.y/1024.0f);
			Vector2 p3=new Vector2(resourceUIBackground.rect.x/1024.0f,
				(resourceUIBackground.rect.y+resourceUIBackground.rect.height)/1024.0f);
			Vector2 p4=new Vector2(p2.x,p3.y);
			
			// Both quads are tilted 45 degrees about X around their centre, matching the map's
			// tilted view.
			Vector3 rotation=new Vector3(45, 0, 0);
			
			for(int j=0; j<worldHexHeight; j++)
			{
				for(int i=0; i<worldHexWidth; i++)
				{
					HexData hex=_hexes[i, j];
					if(hex.resourceType!=ResourceTypeEnum.None)
					{
						Sprite resourceIcon=GetResourceIcon(hex.resourceType);
						if(resourceIcon!=null)
						{
							// The background is pushed 0.1 further along Z, and the icon then
							// moves back by that amount, so the two quads do not lie in the same
							// plane.
							Vector3 pt=HexToPixel3(hex.worldPosition.x, hex.worldPosition.y, 20.0f); pt.z+=0.1f;
							Vector3 pt1=new Vector3(pt.x-10, pt.y-10, pt.z);
							Vector3 pt2=new Vector3(pt.x+10, pt.y-10, pt.z);
							Vector3 pt3=new Vector3(pt.x-10, pt.y+10, pt.z);
							Vector3 pt4=new Vector3(pt.x+10, pt.y+10, pt.z);
							pt1=Utils.Utils.RotateAroundPivot(pt1, pt, rotation);
							pt2=Utils.Utils.RotateAroundPivot(pt2, pt, rotation);
							pt3=Utils.Utils.RotateAroundPivot(pt3, pt, rotation);
							pt4=Utils.Utils.RotateAroundPivot(pt4, pt, rotation);
							
							vertices.Add(pt1);
							vertices.Add(pt2);
							vertices.Add(pt3);
							vertices.Add(pt4);
							// Each quad is split into triangles (0,2,3) and (1,0,3) relative to
							// its first vertex. varIndexes advances by 4 after each quad so that
							// the indices track the vertex count.
							indexes.Add(varIndexes+0);
							indexes.Add(varIndexes+2);
							indexes.Add(varIndexes+3);
							indexes.Add(varIndexes+1);
							indexes.Add(varIndexes+0);
							indexes.Add(varIndexes+3);
							uvs.Add(p1);
							uvs.Add(p2);
							uvs.Add(p3);
							uvs.Add(p4);
							// The icon is raised 3 units on Y within the background frame.
							pt.z-=0.1f;
							pt.y+=3.0f;
							pt1=new Vector3(pt.x-4, pt.y-4, pt.z);
							pt2=new Vector3(pt.x+4, pt.y-4, pt.z);
							pt3=new Vector3(pt.x-4, pt.y+4, pt.z);
							pt4=new Vector3(pt.x+4, pt.y+4, pt.z);
							pt1=Utils.Utils.RotateAroundPivot(pt1, pt, rotation);
							pt2=Utils.Utils.RotateAroundPivot(pt2, pt, rotation);
							pt3=Utils.Utils.RotateAroundPivot(pt3, pt, rotation);
							pt4=Utils.Utils.RotateAroundPivot(pt4, pt, rotation);
							
							vertices.Add(pt1);
							vertices.Add(pt2);
							vertices.Add(pt3);
							vertices.Add(pt4);
							varIndexes+=4;
							indexes.Add(varIndexes+0);
							indexes.Add(varIndexes+2);
							indexes.Add(varIndexes+3);
							indexes.Add(varIndexes+1);
							indexes.Add(varIndexes+0);
							indexes.Add(varIndexes+3);
							
							Vector2 pp1=new Vector2(resourceIcon.rect.x/1024.0f, resourceIcon.rect.y/1024.0f);
							Vector2 pp2=new Vector2((resourceIcon.rect.x+resourceIcon.rect.width)/1024.0f,
								resourceIcon.rect.y/1024.0f);
							Vector2 pp3=new Vector2(resourceIcon.rect.x/1024.0f,
								(resourceIcon.rect.y+resourceIcon.rect.height)/1024.0f);
							Vector2 pp4=new Vector2(pp2.x,pp3.y);
							uvs.Add(pp1);
							uvs.Add(pp2);
							uvs.Add(pp3);
							uvs.Add(pp4);
							varIndexes+=4;
						}
					}
				}
			}
			
			// Every normal points straight up.
			List<Vector3> normals=new List<Vector3>();
			for(int i=0; i<vertices.Count; i++)
				normals.Add(new Vector3(0,1,0));
			
			Mesh mesh=new Mesh();
			mesh.vertices=vertices.ToArray();
			mesh.triangles=indexes.ToArray();
			mesh.uv=uvs.ToArray();
			mesh.normals=normals.ToArray();
			
			// A new mesh replaces the previous one on the shared filter each time this runs.
			allUIResources.GetComponent<MeshFilter>().sharedMesh=mesh;
		}
		
		/// <summary>
		/// These lookups do a linear search with List.Find and return null when no entry matches.
		/// </summary>
		public UnitAction GetUnitAction(UnitActionEnum unitAction)
		{
			return unitActions.Find(delegate(UnitAction a) {
			  	return a.action == unitAction;
			});
		}
		
		public TechnologyType GetTechnologyType(TechnologyTypeEnum technologyType)
		{
			return technologies.Find(delegate(TechnologyType t) {
			  	return t.type == technologyType;
			});
		}
		
		public UnitType GetUnitType(UnitTypeEnum unitType)
		{
			return unitTypes.Find(delegate(UnitType u) {
			  	return u.type == unitType;
			});
		}
		
		public BuildingType GetBuildingType(BuildingTypeEnum buildingType)
		{
			return buildingTypes.Find(delegate(BuildingType b) {
			  	return b.type == buildingType;
			});
		}
		
		public Resource GetResourceFromResourceType(ResourceTypeEnum resourceType)
		{
			Resource rr=resources.Find(delegate(Resource r) {
			  	return r.resourceType == resourceType;
			});
			return rr;
		}
		
		public GameObject GetResourceGameObject(ResourceTypeEnum resourceType)
		{
			Resource rr=resources.Find(delegate(Resource r)
			{
			  	return r.resourceType == resourceType;
			});
			
			if(rr!=null)
				return rr.mapObject;
			return null;
		}
		
		public Sprite GetResourceIcon(ResourceTypeEnum resourceType)
		{
			Resource rr=resources.Find(delegate(Resource r)
			{
			  	return r.resourceType == resourceType;
			});
			
			if(rr!=null)
				return rr.icon;
			return null;
		}
		
		/// <summary>
		/// Picks a random resource from those listed for the biome. It returns None for an unknown
		/// biome or one with an empty list.
		/// </summary>
		public ResourceTypeEnum GetResourceFromBiome(BiomeEnum biome, DalreLor.Shared.Utils.Random random)
		{
			TerrainResources rr=terrains.Find(delegate(TerrainResources t)
			{
			  	return t.biome == biome;
			});
			
			if(rr!=null)
			{
				if(rr.resources.Count==0) return ResourceTypeEnum.None;
				
				int rand=(int)random.NextIntRange(0, rr.resources.Count-1);
				return rr.resources[rand];
			}
			return ResourceTypeEnum.None;
		}
		
		/// <summary>
		/// Relies on the age's city list being in ascending size order. It returns the last entry
		/// whose size is at most citySize and stops at the first larger one. For sizes 1, 5 and 10,
		/// a citySize of 7 gives the size-5 entry, and a citySize of 0 gives null.
		/// </summary>
		public CitySize GetCityFromAge(CivilizationAgeEnum age, int citySize)
		{
			CivilizationAge a=ages.Find(delegate(CivilizationAge _a)
			{
			  	return _a.age==age;
			});
			
			if(a==null) return null;
			
			CitySize s=null;
			for(int i=0; i<a.cities.Count; i++)
			{
				if(a.cities[i].size<=citySize)
				{
					s=a.cities[i];
				}else return s;
			}
			return s;
		}
		
		/// <summary>
		/// Advances to the next unit in the player's list and wraps to 0. If the current unit is
		/// not in the list, IndexOf returns -1 and selection starts at index 0.
		/// </summary>
		public void GoToNextUnit()
		{
			if(unitSelected!=null)
			{
				if(Global.userPlayer.units.Count>0)
				{
					int i=Global.userPlayer.units.IndexOf(unitSelected);
					i++;
					if(i>=Global.userPlayer.units.Count) i=0;
					
					unitSelected=Global.userPlayer.units[i];
				}else unitSelected=null;
			}else if(Global.userPlayer.units.Count>0)
			{
				unitSelected=Global.userPlayer.units[0];
			}
			if(unitSelected!=null) SelectUnitAndSeeIt(unitSelected);
		}
		/// <summary>
		/// Searches forward from the current unit, wrapping around, for the first idle unit that is
		/// not being carried. With none found, it falls back to the current unit if that unit is
		/// idle; otherwise the game returns to the World state.
		/// </summary>
		public void GoToNextUnitWithoutAction()
		{
			HideUnitActionPanel();
			
			if(unitSelected!=null)
			{
				if(Global.userPlayer.units.Count>0)
				{
					int cur=Global.userPlayer.units.IndexOf(unitSelected);
					// An unlisted current unit is treated as the last one, so the search begins at
					// index 0 and covers the whole list.
					if(cur<0) cur=Global.userPlayer.units.Count-1;
					int i=cur+1;
					unitSelected=null;
					bMoveStart=false;
					bBombardeStart=false;
					if(i>=Global.userPlayer.units.Count) i=0;
					// A break always leaves i different from cur, so the check after the loop
					// passes only when the full cycle found nothing. With a single unit, the loop
					// is skipped and only that fallback applies.
					while(i!=cur)
					{
						Unit u=Global.userPlayer.units[i];
						if(u.currentAction==UnitActionEnum.None && u.transportedInUnit==null)
						{
							unitSelected=u;
							break;
						}
						i++;
						if(i>=Global.userPlayer.units.Count) i=0;
					}
					
					if(i==cur && Global.userPlayer.units[cur].currentAction==UnitActionEnum.None)
						unitSelected=Global.userPlayer.units[cur];
				}else unitSelected=null;
			}else if(Global.userPlayer.units.Count>0)
			{
				for(int i=0; i<Global.userPlayer.units.Count; i++)
				{
					Unit u=Global.userPlayer.units[i];
					if(u.currentAction==UnitActionEnum.None && u.transportedInUnit==null)
					{
						unitSelected=u;
						break;
					}
				}
			}else unitSelected=null;
			
			if(unitSelected!=null) SelectUnitAndSeeIt(unitSelected);
			else Global.gameState=Global.GameStateEnum.World;
		}
		
		/// <summary>
		/// A previously selected cargo unit is hidden again and its transport shown, undoing what
		/// SelectTransportedUnit made visible.
		/// </summary>
		public void SelectUnit(Unit unit)
		{
			if(unitSelected!=null)
			{
				if(unitSelected.transportedInUnit!=null)
				{
					unitSelected.transportedInUnit.unityMainObject.SetActive(true);
					unitSelected.unityMainObject.SetActive(false);
				}
			}
			if(unit.transportedInUnit!=null)
			{
				SelectTransportedUnit(unit);
			}else
			{
				unitSelected=unit;
				lastUnitSelected=unitSelected.id;
				ShowUnitActionPanel();
				Global.gameState=Global.GameStateEnum.UnitSelected;
				if(unitSelected.currentAction==UnitActionEnum.Move)
				{
					_unitPath=unitSelected.owner.GetUnitPath(unit);
					UpdateUnitPath();
				}
				ShowUnitInfo(unit);
				
			}
		}
		
		public void SelectTransportedUnit(Unit unit)
		{
			HideUnitActionPanel();
			unitSelected=unit;
			unitSelected.transportedInUnit.unityMainObject.SetActive(false);
			unitSelected.unityMainObject.SetActive(true);
			
			ShowTransportedUnitActionPanel();
			
			ShowUnitInfo(unitSelected);
			
			Global.gameState=Global.GameStateEnum.UnitSelected;
		}
		
		/// <summary>
		/// Same as SelectUnit(Unit), but the camera is also moved to the unit with an argument of
		/// 0.3.
		/// </summary>
		public void SelectUnitAndSeeIt(Unit unit)
		{
			if(unitSelected!=null)
			{
				if(unitSelected.transportedInUnit!=null)
				{
					unitSelected.transportedInUnit.unityMainObject.SetActive(true);
					unitSelected.unityMainObject.SetActive(false);
				}
			}
			if(unit.transportedInUnit!=null)
			{
				_camHelper.MovePositionToGameObjectSlowly(unit.unityGameObject, 0.3f);
				SelectTransportedUnit(unit);
			}else
			{
				unitSelected=unit;
				lastUnitSelected=unitSelected.id;
				_camHelper.MovePositionToGameObjectSlowly(unit.unityGameObject, 0.3f);
				ShowUnitActionPanel();
				Global.gameState=Global.GameStateEnum.UnitSelected;
				if(unitSelected.currentAction==UnitActionEnum.Move)
				{
					_unitPath=unitSelected.owner.GetUnitPath(unit);
					UpdateUnitPath();
				}
				ShowUnitInfo(unit);
				
			}
		}
		
		/// <summary>
		/// Repeated calls on the same hex step through its stacked units. With 3 units and the one
		/// at index 2 selected, the next call selects index 0. A selection from another hex starts
		/// at index 0.
		/// </summary>
		public bool SelectUnit(HexData hex)
		{
			if(hex.units.Count>0)
			{
				int indexUnit=hex.units.IndexOf(unitSelected);
				if(indexUnit>=0)
				{
					indexUnit++;
					if(indexUnit>=hex.units.Count) indexUnit=0;
				}else indexUnit=0;
				unitSelected=hex.units[indexUnit];
			}else unitSelected=null;
			
			
			if(unitSelected!=null)
			{
				lastUnitSelected=unitSelected.id;
				ShowUnitActionPanel();
				Global.gameState=Global.GameStateEnum.UnitSelected;
				// A path is requested for several ongoing orders, and it is drawn only if the
				// owner returns one. An empty hex clears the selection and returns false.
				if(unitSelected.currentAction==UnitActionEnum.Move || unitSelected.currentAction==UnitActionEnum.Defend
					|| unitSelected.currentAction==UnitActionEnum.GoForEmbark || unitSelected.currentAction==UnitActionEnum.GoForDesembark
					|| unitSelected.currentAction==UnitActionEnum.Sentry)
				{
					_unitPath=unitSelected.owner.GetUnitPath(unitSelected);
					if(_unitPath!=null)
					{
						UpdateUnitPath();
					}
				}
				ShowUnitInfo(unitSelected);
				return true;
			}else
			{
				unitSelected=null;
				Global.gameState=Global.GameStateEnum.World;
				HideUnitActionPanel();
				
				return false;
			}
		}
		
		public void SelectUnit(HexPoint pt)
		{
			HexData hex=_hexes[pt.x, pt.y];
			SelectUnit(hex);
		}
		
		/// <summary>
		/// Lays out the action buttons for a carried unit. Buttons are matched to actions by
		/// comparing each child's name with the enum name, and only Move, Nothing, Disband and, for
		/// air units, Bombarde are shown.
		/// </summary>
		public void ShowTransportedUnitActionPanel()
		{
			int actionsCount=unitActionPanel.transform.childCount;
			int actionSize=90;
			if(actionsCount>0)
			{
				// Buttons stack upward from y equal to 90, spaced by the height of the first
				// child. With a 40-pixel height, they sit at 90, 130, 170 and so on, in child
				// order.
				float space=unitActionPanel.transform.GetChild(0).GetComponent<RectTransform>().rect.height;
				float ypos=actionSize;
				for(int i=0; i<actionsCount; i++)
				{
					
					GameObject uiObj=unitActionPanel.transform.GetChild(i).gameObject;
					bool isInList=false;
					UnitActionEnum a=UnitActionEnum.Nothing;
					foreach(UnitActionEnum action in unitSelected.type.actions)
					{
						if(uiObj.name==Enum.GetName(typeof(UnitActionEnum), action))
						{
							a=action;
							isInList=true;
							break;
						}
					}
					if(isInList)
					{
						UnitAction action=GetUnitAction(a);
						// An action whose cost is more than the remaining move points is hidden.
						// The continue also skips the Cancel check, but that check only matters
						// for the child named Cancel.
						if(action.moveCost>0)
						{
							if(unitSelected.currentMovePoints-action.moveCost<0)
							{
								uiObj.SetActive(false);
								continue;
							}
						}
						
						bool isNeeded=false;
						switch(action.action)
						{
							case UnitActionEnum.Bombarde:
								if(unitSelected.type.dimension==UnitDimensionEnum.Air)
									isNeeded=true;
							break;
							case UnitActionEnum.Disband:
								isNeeded=true;
							break;
							case UnitActionEnum.Nothing:
								isNeeded=true;
							break;
							case UnitActionEnum.Move:
								isNeeded=true;
							break;
						}
					
						if(isNeeded)
						{
							RectTransform rt=uiObj.GetComponent<RectTransform>();
							uiObj.SetActive(true);
							rt.anchoredPosition=new Vector3(0, ypos, 0);
							ypos+=space;
						}else uiObj.SetActive(false);
					}else uiObj.SetActive(false);
					
					// Cancel is always shown, in its child position within the stack.
					if(uiObj.name=="Cancel")
					{
						RectTransform rt=uiObj.GetComponent<RectTransform>();
						uiObj.SetActive(true);
						rt.anchoredPosition=new Vector3(0, ypos, 0);
						ypos+=space;
					}
				}
			
				unitActionPanel.SetActive(true);
				ShowSelector(unitSelected.unityMainObject.transform.position);
			}
		}
	}
}
