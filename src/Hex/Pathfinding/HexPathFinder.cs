/*
 * Finds routes between hex tiles with a best-first search. Each method seeds a queue with a
 * one-tile path from the start and repeatedly dequeues a path, returning it once its last tile
 * equals the destination. Otherwise it extends the path by every neighbor its rules admit, queuing
 * each extension at its accumulated cost plus the estimate helper's hex-distance guess to the
 * destination. A closed set local to each call stops any tile from being expanded twice, so a
 * search ends on a finite map and returns null once the reachable tiles run out. The methods
 * differ in which neighbors may be entered and what a step costs: biome, roads and railroads,
 * territory owner, diplomacy, cities, and boarding a friendly transport. The unit-aware land
 * searches pick one of two loops by whether the unit's type has the terrain-cost-ignoring ability,
 * and the two city-targeting searches cut the route where it first enters the target city's
 * territory.
 */
using System.Collections.Generic;
using UnityEngine;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Hex.Pathfinding {
  public static class HexPathFinder {
    /// <summary>
    /// Returns true as soon as any tile on the path has the Ocean biome; Lake tiles do not count,
    /// and a path with no tiles yields false.
    /// </summary>
    public static bool PathTraverseOcean(HexPath<HexData> path) {
      foreach(var tile in path) {
        if(tile.biome == BiomeEnum.Ocean) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Search with no terrain or ownership rules: every non-null neighbor is enterable and each
    /// step costs the same, so TotalCost counts steps.
    /// </summary>
    public static HexPath<HexData> FindPath(HexData start, HexData destination) {
      // Holds tiles already expanded; a tile can sit in the queue several times through different
      // routes, and only the first of those entries dequeued is expanded.
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      // The seed has priority 0; if start equals destination, the first dequeue returns this
      // one-tile path.
      queue.Enqueue(0, new HexPath<HexData>(start));

      while (!queue.IsEmpty) {
        var path = queue.Dequeue();
        // Stale entry: this tile was already expanded through an earlier-dequeued path, so
        // expanding it again would only add duplicate work.
        if (closed.Contains(path.LastStep))
          continue;
        // The destination test runs at dequeue rather than at enqueue, so the returned path is the
        // first one taken out of the queue, not merely the first one built that touches the
        // destination.
        if (path.LastStep.Equals(destination))
          return path;

        closed.Add(path.LastStep);

        var neighbors = path.LastStep.neighbors;
        foreach(var neighbor in neighbors) {
          // The neighbor list may hold null entries; they are skipped before any field is read.
          if(neighbor == null) continue;

          // distance returns 1 for any pair, so every step here adds exactly 1 to TotalCost.
          HexPath<HexData> newPath = path.AddStep(neighbor, distance(neighbor, destination));
          // The priority is cost so far plus estimate; for example, after 3 steps with an estimate
          // of 2 the entry is queued at 5.
          queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
        }
      }
      // Reached when the queue empties: every reachable tile was expanded without meeting the
      // destination.
      return null;
    }

    /// <summary>
    /// Land-only search with uniform step cost 1: Lake, Ocean and Mountain tiles are never entered,
    /// and no unit, ownership or diplomacy checks apply. A water or mountain destination can
    /// therefore never be reached, and the call returns null once the reachable land is exhausted.
    /// </summary>
    public static HexPath<HexData> FindLandPath(HexData start, HexData destination) {
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      while (!queue.IsEmpty) {
        var path = queue.Dequeue();
        if (closed.Contains(path.LastStep))
          continue;
        if (path.LastStep.Equals(destination))
          return path;

        closed.Add(path.LastStep);

        var neighbors = path.LastStep.neighbors;
        foreach (var neighbor in neighbors) {
          if (neighbor == null)
            continue;

          // Only entered tiles are tested, so the start tile itself may be water or mountain.
          if(neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean || neighbor.biome == BiomeEnum.Mountain) {
            continue;
          }

          HexPath<HexData> newPath = path.AddStep(neighbor, 1);
          queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
        }
      }
      return null;
    }

    /// <summary>
    /// Water search without a unit: Lake and Ocean tiles cost 1. A land tile is enterable only if
    /// it is not a Mountain and holds a city, so a city tile can link two bodies of water, while
    /// land without a city is never entered.
    /// </summary>
    public static HexPath<HexData> FindWaterPath(HexData start, HexData destination) {
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      while (!queue.IsEmpty) {
        var path = queue.Dequeue();
        if (closed.Contains(path.LastStep))
          continue;
        if (path.LastStep.Equals(destination))
          return path;

        closed.Add(path.LastStep);

        var neighbors = path.LastStep.neighbors;
        foreach (var neighbor in neighbors) {
          if (neighbor == null)
            continue;

          if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean) {
            HexPath<HexData> newPath = path.AddStep(neighbor, 1);
            queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
          } else {
            // A city on a non-mountain tile passes; from it the search continues only into water
            // or other city tiles.
            if (neighbor.biome == BiomeEnum.Mountain || neighbor.city == null)
              continue;
            HexPath<HexData> newPath = path.AddStep(neighbor, 1);
            queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns 1 for any pair of tiles, which makes FindPath's step cost uniform.
    /// </summary>
    private static double distance(HexData tile1, HexData tile2) {
      return 1;
    }

    /// <summary>
    /// Hex distance from world coordinates: x and y serve as two cube axes, the third is derived as
    /// -(x+y), and the largest absolute difference wins. Example: a tile at (0,0) and a destination
    /// at (2,-1) give xDiff 2, yDiff 1, point1 0, point2 -1 and zDiff 1, so the estimate is 2.
    /// Since it reads worldPosition rather than grid indices, its scale follows the world's units.
    /// </summary>
    private static double estimate(HexData tile, HexData destTile) {
      var xDiff = Mathf.Abs(destTile.worldPosition.x - tile.worldPosition.x);
      var yDiff = Mathf.Abs(destTile.worldPosition.y - tile.worldPosition.y);
      var point1 = -(tile.worldPosition.x + tile.worldPosition.y);
      var point2 = -(destTile.worldPosition.x + destTile.worldPosition.y);
      var zDiff = Mathf.Abs(point2 - point1);
      return Mathf.Max(xDiff, yDiff, zDiff);
    }

    /* UNIT */

    private static System.Predicate<UnitAbility> ignoresTerrainCost = delegate (UnitAbility ua) {
      // Matches abilities of type IgnoreTerrainCost; the unit searches pass it to abilities.Exists
      // to choose their cost model once per call.
      return ua.abilityType == UnitAbilityTypeEnum.IgnoreTerrainCost;
    };

    /// <summary>
    /// Unit-aware land search. Water and mountain tiles can be entered only by boarding an own
    /// transport there. Other tiles are filtered by territory owner, diplomacy and the occupying
    /// stack. Step costs follow one of two models chosen by the unit's abilities.
    /// </summary>
    public static HexPath<HexData> FindLandPath(HexData start, HexData destination, Unit unit) {
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      // With IgnoreTerrainCost every land step starts at 1 whatever the biome; otherwise the loop
      // below charges land_distance, which depends on the biome. Both apply the road and railroad
      // ratios.
      if (unit.type.abilities.Exists(ignoresTerrainCost)) {

        // Shared across neighbors, so each branch resets it to 1 before dividing; without the
        // reset a division would carry over, and with roadRatio 2 two road neighbors in a row
        // would cost 0.5 and then 0.25.
        double cost = 1;

        while (!queue.IsEmpty) {
          var path = queue.Dequeue();
          if (closed.Contains(path.LastStep))
            continue;
          if (path.LastStep.Equals(destination))
            return path;

          closed.Add(path.LastStep);

          var neighbors = path.LastStep.neighbors;
          foreach (var neighbor in neighbors) {
            if (neighbor == null)
              continue;

            // Lake, Ocean and Mountain tiles are not walked onto; the only way in is boarding a
            // transport there, which is refused if the unit already rides in one.
            if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean || neighbor.biome == BiomeEnum.Mountain) {
              if (unit.transportedInUnit == null && neighbor.units.Count > 0) {
                // The first unit stands for the whole stack's allegiance: a stack led by a unit
                // that is neither own nor allied blocks the tile even if own units follow it.
                if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                  for (int i = 0; i < neighbor.units.Count; i++) {
                    Unit u = neighbor.units[i];
                    // Only the unit's own transports may carry it; an allied lead unit merely lets
                    // the tile be considered.
                    if (u.owner == unit.owner) {
                      // Needs nonzero capacity and a free slot; for example, capacity 2 holding 1
                      // passes, and capacity 2 holding 2 fails.
                      if (u.transportCapacity > 0 && u.transportedUnits.Count < u.transportCapacity) {
                        bool exists = false;
                        // A transport accepts the unit if its type lists either the unit's
                        // dimension or the unit's exact type; the type list is scanned only when
                        // the dimension check fails.
                        for (int t = 0; t < u.type.transportUnitDimensions.Count; t++) {
                          if (u.type.transportUnitDimensions[t] == unit.type.dimension) {
                            exists = true;
                            break;
                          }
                        }
                        if (!exists) {
                          for (int t = 0; t < u.type.transportUnitTypes.Count; t++) {
                            if (u.type.transportUnitTypes[t] == unit.type.type) {
                              exists = true;
                              break;
                            }
                          }
                        }
                        if (exists) {
                          // Boarding costs 100, so in the priority one boarding step weighs as
                          // much as 100 plain land steps. The break stops at the first accepting
                          // transport so the tile is queued only once from this path.
                          HexPath<HexData> newPath = path.AddStep(neighbor, 100);
                          queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                          break;
                        }
                      }
                    }
                  }
                }
              }
            } else if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally) {
              // Unclaimed, own or allied territory: an empty tile is always entered. An occupied
              // tile that is not the destination needs an own or allied lead unit. An occupied
              // destination is entered whatever occupies it, so the route may end on an enemy
              // stack.
              if (neighbor.units.Count == 0) {
                cost = 1;
                if (neighbor.urbanImprovement != null) {
                  switch (neighbor.urbanImprovement.type) {
                    // Roads and railroads divide the base cost by the world's ratios; for example,
                    // a ratio of 3 makes the step cost one third. Other improvement types leave it
                    // at 1.
                    case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                    case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                  }
                }
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor != destination) {
                Player p = neighbor.units[0].owner;
                if (p == unit.owner || unit.owner.GetDiplomacy(p) == DiplomacyTypeEnum.Ally) {
                  cost = 1;
                  if (neighbor.urbanImprovement != null) {
                    switch (neighbor.urbanImprovement.type) {
                      case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                      case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                    }
                  }
                  HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              } else {
                // The occupied destination itself: entered regardless of who holds it, since the
                // route ends there.
                cost = 1;
                if (neighbor.urbanImprovement != null) {
                  switch (neighbor.urbanImprovement.type) {
                    case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                    case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                  }
                }
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              // Reached only for claimed territory whose owner is neither the unit's owner nor an
              // ally, so territory is non-null here; any relation other than War blocks the tile
              // entirely.
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              if (de == DiplomacyTypeEnum.War) {
                // At war, a tile without a city may be crossed when it is empty, when it is the
                // destination, or when its lead unit is allied; a city tile is admitted only as
                // the final step.
                if (neighbor.city == null) {
                  if (neighbor.units.Count == 0) {
                    cost = 1;
                    if (neighbor.urbanImprovement != null) {
                      switch (neighbor.urbanImprovement.type) {
                        case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                        case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                      }
                    }
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  } else if (neighbor == destination || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                    cost = 1;
                    if (neighbor.urbanImprovement != null) {
                      switch (neighbor.urbanImprovement.type) {
                        case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                        case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                      }
                    }
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                } else {
                  // Enemy city tiles are never passed through; they can only be the target.
                  if (neighbor == destination) {
                    cost = 1;
                    if (neighbor.urbanImprovement != null) {
                      switch (neighbor.urbanImprovement.type) {
                        case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                        case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                      }
                    }
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                }
              }
            }
          }
        }
      } else {
        // Terrain-sensitive loop: the admission rules match the branch above, but every land step
        // costs land_distance for the entered tile.
        double cost = 1;
        while (!queue.IsEmpty) {
          var path = queue.Dequeue();
          if (closed.Contains(path.LastStep))
            continue;
          if (path.LastStep.Equals(destination))
            return path;

          closed.Add(path.LastStep);

          var neighbors = path.LastStep.neighbors;
          foreach (var neighbor in neighbors) {
            if (neighbor == null)
              continue;

            if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean || neighbor.biome == BiomeEnum.Mountain) {
              if (unit.transportedInUnit == null && neighbor.units.Count > 0) {
                if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                  for (int i = 0; i < neighbor.units.Count; i++) {
                    Unit u = neighbor.units[i];
                    if (u.owner == unit.owner) {
                      if (u.transportCapacity > 0 && u.transportedUnits.Count < u.transportCapacity) {
                        bool exists = false;
                        for (int t = 0; t < u.type.transportUnitDimensions.Count; t++) {
                          if (u.type.transportUnitDimensions[t] == unit.type.dimension) {
                            exists = true;
                            break;
                          }
                        }
                        if (!exists) {
                          for (int t = 0; t < u.type.transportUnitTypes.Count; t++) {
                            if (u.type.transportUnitTypes[t] == unit.type.type) {
                              exists = true;
                              break;
                            }
                          }
                        }
                        if (exists) {
                          // Boarding still costs a flat 100 here; biome costs do not scale it.
                          HexPath<HexData> newPath = path.AddStep(neighbor, 100);
                          queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                          break;
                        }
                      }
                    }
                  }
                }
              }
            } else if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally) {
              if (neighbor.units.Count == 0) {
                // For example, a biome cost of 2 on a tile with a road and roadRatio 2 makes this
                // step cost 1.
                cost = land_distance(path.LastStep, neighbor);

                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor != destination) {
                Player p = neighbor.units[0].owner;
                if (p == unit.owner || unit.owner.GetDiplomacy(p) == DiplomacyTypeEnum.Ally) {
                  cost = land_distance(path.LastStep, neighbor);

                  HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              } else {
                cost = land_distance(path.LastStep, neighbor);

                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              if (de == DiplomacyTypeEnum.War) {
                if (neighbor.city == null) {
                  if (neighbor.units.Count == 0) {
                    cost = land_distance(path.LastStep, neighbor);

                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  } else if (neighbor == destination || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                    cost = land_distance(path.LastStep, neighbor);

                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                } else {
                  if (neighbor == destination) {
                    cost = land_distance(path.LastStep, neighbor);

                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                }
              }
            }
          }
        }
      }
      // Either loop falls through to here when its queue empties without reaching the destination.
      return null;
    }

    /// <summary>
    /// Land search toward a city that returns a tile list rather than a HexPath. The rules match
    /// the unit-aware FindLandPath, except that tiles of the target city's territory pass like
    /// friendly land, so the search can cross its outskirts up to the city tile. On success the
    /// route is cut before its first tile in that territory, and null means no route.
    /// </summary>
    public static List<HexData> FindLandPathToEnnemyCity(HexData start, City city, Unit unit) {
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      // The search aims at the city's own tile; the trimming below decides where the returned
      // route actually stops.
      HexData destination = city.cityHexData;

      if (unit.type.abilities.Exists(ignoresTerrainCost)) {

        double cost = 1;

        while (!queue.IsEmpty) {
          var path = queue.Dequeue();
          if (closed.Contains(path.LastStep))
            continue;

          if (path.LastStep.Equals(destination)) {
            // Copies GetPath's tiles in order until the first whose territory is this city, which
            // is left out together with every later tile. If the first tile already lies in that
            // territory the list is empty, and if no tile does, the whole path is returned.
            var finalPath = path.GetPath();
            List<HexData> finalFinalPath = new List<HexData>();
            for (int i = 0; i < finalPath.Count; i++) {
              if(finalPath[i].territory == city) {
                return finalFinalPath;
              }
              finalFinalPath.Add(finalPath[i]);
            }
            return finalFinalPath;
          }

          closed.Add(path.LastStep);

          var neighbors = path.LastStep.neighbors;
          foreach (var neighbor in neighbors) {
            if (neighbor == null)
              continue;

            if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean || neighbor.biome == BiomeEnum.Mountain) {
              if (unit.transportedInUnit == null && neighbor.units.Count > 0) {
                if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                  for (int i = 0; i < neighbor.units.Count; i++) {
                    Unit u = neighbor.units[i];
                    if (u.owner == unit.owner) {
                      if (u.transportCapacity > 0 && u.transportedUnits.Count < u.transportCapacity) {
                        bool exists = false;
                        for (int t = 0; t < u.type.transportUnitDimensions.Count; t++) {
                          if (u.type.transportUnitDimensions[t] == unit.type.dimension) {
                            exists = true;
                            break;
                          }
                        }
                        if (!exists) {
                          for (int t = 0; t < u.type.transportUnitTypes.Count; t++) {
                            if (u.type.transportUnitTypes[t] == unit.type.type) {
                              exists = true;
                              break;
                            }
                          }
                        }
                        if (exists) {
                          HexPath<HexData> newPath = path.AddStep(neighbor, 100);
                          queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                          break;
                        }
                      }
                    }
                  }
                }
              }
            } else if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally || neighbor.territory == city) {
              // Also reached for tiles of the target city's territory whatever the diplomacy with
              // its owner, so those tiles follow these friendly-land rules instead of the war
              // rules below.
              if (neighbor.units.Count == 0) {
                cost = 1;
                if (neighbor.urbanImprovement != null) {
                  switch (neighbor.urbanImprovement.type) {
                    case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                    case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                  }
                }
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor != destination) {
                Player p = neighbor.units[0].owner;
                if (p == unit.owner || unit.owner.GetDiplomacy(p) == DiplomacyTypeEnum.Ally) {
                  cost = 1;
                  if (neighbor.urbanImprovement != null) {
                    switch (neighbor.urbanImprovement.type) {
                      case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                      case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                    }
                  }
                  HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              } else {
                cost = 1;
                if (neighbor.urbanImprovement != null) {
                  switch (neighbor.urbanImprovement.type) {
                    case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                    case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                  }
                }
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              // Claimed territory of any other owner: only War admits a tile, with the same city
              // and stack limits as FindLandPath.
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              if (de == DiplomacyTypeEnum.War) {
                if (neighbor.city == null) {
                  if (neighbor.units.Count == 0) {
                    cost = 1;
                    if (neighbor.urbanImprovement != null) {
                      switch (neighbor.urbanImprovement.type) {
                        case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                        case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                      }
                    }
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  } else if (neighbor == destination || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                    cost = 1;
                    if (neighbor.urbanImprovement != null) {
                      switch (neighbor.urbanImprovement.type) {
                        case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                        case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                      }
                    }
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                } else {
                  if (neighbor == destination) {
                    cost = 1;
                    if (neighbor.urbanImprovement != null) {
                      switch (neighbor.urbanImprovement.type) {
                        case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                        case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                      }
                    }
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                }
              }
            }
          }
        }
      } else {
        // Terrain-sensitive variant: costs come from land_distance, while the admission rules and
        // the final trimming match the loop above.
        double cost = 1;
        while (!queue.IsEmpty) {
          var path = queue.Dequeue();
          if (closed.Contains(path.LastStep))
            continue;

          if (path.LastStep.Equals(destination)) {
            var finalPath = path.GetPath();
            List<HexData> finalFinalPath = new List<HexData>();
            for (int i = 0; i < finalPath.Count; i++) {
              if (finalPath[i].territory == city) {
                return finalFinalPath;
              }
              finalFinalPath.Add(finalPath[i]);
            }
            return finalFinalPath;
          }

          closed.Add(path.LastStep);

          var neighbors = path.LastStep.neighbors;
          foreach (var neighbor in neighbors) {
            if (neighbor == null)
              continue;

            if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean || neighbor.biome == BiomeEnum.Mountain) {
              if (unit.transportedInUnit == null && neighbor.units.Count > 0) {
                if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                  for (int i = 0; i < neighbor.units.Count; i++) {
                    Unit u = neighbor.units[i];
                    if (u.owner == unit.owner) {
                      if (u.transportCapacity > 0 && u.transportedUnits.Count < u.transportCapacity) {
                        bool exists = false;
                        for (int t = 0; t < u.type.transportUnitDimensions.Count; t++) {
                          if (u.type.transportUnitDimensions[t] == unit.type.dimension) {
                            exists = true;
                            break;
                          }
                        }
                        if (!exists) {
                          for (int t = 0; t < u.type.transportUnitTypes.Count; t++) {
                            if (u.type.transportUnitTypes[t] == unit.type.type) {
                              exists = true;
                              break;
                            }
                          }
                        }
                        if (exists) {
                          HexPath<HexData> newPath = path.AddStep(neighbor, 100);
                          queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                          break;
                        }
                      }
                    }
                  }
                }
              }
            } else if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally || neighbor.territory == city) {
              if (neighbor.units.Count == 0) {
                cost = land_distance(path.LastStep, neighbor);

                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor != destination) {
                Player p = neighbor.units[0].owner;
                if (p == unit.owner || unit.owner.GetDiplomacy(p) == DiplomacyTypeEnum.Ally) {
                  cost = land_distance(path.LastStep, neighbor);

                  HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              } else {
                cost = land_distance(path.LastStep, neighbor);

                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              if (de == DiplomacyTypeEnum.War) {
                if (neighbor.city == null) {
                  if (neighbor.units.Count == 0) {
                    cost = land_distance(path.LastStep, neighbor);

                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  } else if (neighbor == destination || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                    cost = land_distance(path.LastStep, neighbor);

                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                } else {
                  if (neighbor == destination) {
                    cost = land_distance(path.LastStep, neighbor);

                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                }
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Land search in which water tiles cost 1000 instead of needing a transport, so one water step
    /// weighs as much as 1000 plain steps and is taken only when land offers no cheaper route.
    /// Mountains are never entered. The two loops differ in admission rules as well as costs.
    /// </summary>
    public static HexPath<HexData> FindLandPathToNearestCoast(HexData start, HexData destination, Unit unit) {
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      if (unit.type.abilities.Exists(ignoresTerrainCost)) {

        while (!queue.IsEmpty) {
          var path = queue.Dequeue();
          if (closed.Contains(path.LastStep))
            continue;
          if (path.LastStep.Equals(destination))
            return path;

          closed.Add(path.LastStep);

          var neighbors = path.LastStep.neighbors;
          foreach (var neighbor in neighbors) {
            if (neighbor == null)
              continue;

            // Declared per neighbor here, so no reset is needed between iterations.
            double cost = 1;

            // Water is entered without any transport check; the high cost alone discourages it.
            if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean) {
              cost = 1000;
            } else {
              if (neighbor.biome == BiomeEnum.Mountain) {
                continue;
              } else {
                if (neighbor.urbanImprovement != null) {
                  switch (neighbor.urbanImprovement.type) {
                    case UrbanImprovementTypeEnum.Roads: cost /= HexWorld.instance.roadRatio; break;
                    case UrbanImprovementTypeEnum.Railroads: cost /= HexWorld.instance.railRoadRatio; break;
                  }
                }
              }
            }

            // Territory and stack rules as in FindLandPath, applied here to water tiles as well as
            // land.
            if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally) {
              if (neighbor.units.Count == 0) {
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor != destination) {
                if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                  HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              } else {
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              if (de == DiplomacyTypeEnum.War) {
                if (neighbor.city == null) {
                  if (neighbor.units.Count == 0) {
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  } else if (neighbor == destination || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                } else {
                  if (neighbor == destination) {
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                }
              }
            }
          }
        }
      } else {
        // Terrain-sensitive loop; besides using land_distance, it treats allies differently from
        // the loop above.
        while (!queue.IsEmpty) {
          var path = queue.Dequeue();
          if (closed.Contains(path.LastStep))
            continue;
          if (path.LastStep.Equals(destination))
            return path;

          closed.Add(path.LastStep);

          var neighbors = path.LastStep.neighbors;
          foreach (var neighbor in neighbors) {
            if (neighbor == null)
              continue;

            double cost = 1;

            if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean) {
              cost = 1000;
            } else {
              if (neighbor.biome == BiomeEnum.Mountain) {
                continue;
              } else {
                // Water keeps its cost of 1000 here too; land steps use the biome cost divided by
                // the road or railroad ratio.
                cost = land_distance(path.LastStep, neighbor);
              }
            }

            // Only unclaimed or own territory is handled here, with allied territory handled
            // below. An occupied tile that is not the destination needs a lead unit of the unit's
            // own owner; an allied stack is not enough in this loop.
            if (neighbor.territory == null || neighbor.territory.owner == unit.owner) {
              if (neighbor.units.Count == 0) {
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor != destination) {
                if (neighbor.units[0].owner == unit.owner) {
                  HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              } else {
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              // Allied territory is entered whatever units occupy it.
              if (de == DiplomacyTypeEnum.Ally) {
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (de == DiplomacyTypeEnum.War) {
                if (neighbor.city == null) {
                  if (neighbor.units.Count == 0) {
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  } else if (neighbor == destination) {
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                } else {
                  if (neighbor == destination) {
                    HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                    queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                  }
                }
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Step cost for entering tile2: the world's land cost for its biome, divided by roadRatio or
    /// railRoadRatio when it has a road or railroad. For example, a biome cost of 3 with
    /// railRoadRatio 3 gives 1, and without an improvement the biome cost stands.
    /// </summary>
    private static double land_distance(HexData tile1, HexData tile2) {
      double d = 0;
      d = HexWorld.instance.GetLandCostFromBiome(tile2.biome);

      if (tile2.urbanImprovement != null) {
        switch (tile2.urbanImprovement.type) {
          case UrbanImprovementTypeEnum.Roads: d /= HexWorld.instance.roadRatio; break;
          case UrbanImprovementTypeEnum.Railroads: d /= HexWorld.instance.railRoadRatio; break;
        }
      }

      return d;
    }

    /* WATER */
    public static HexPath<HexData> FindWaterPath(HexData start, HexData destination, Unit unit) {
      // Unit-aware water search with every step costing 1. Lake and Ocean tiles follow territory,
      // diplomacy and stack rules. A land tile is entered only if it is not a Mountain and holds a
      // city owned by the unit's owner or an ally, so friendly cities link waters. Returns null
      // when no route exists.
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      while (!queue.IsEmpty) {
        var path = queue.Dequeue();
        if (closed.Contains(path.LastStep))
          continue;
        if (path.LastStep.Equals(destination))
          return path;

        closed.Add(path.LastStep);

        var neighbors = path.LastStep.neighbors;
        foreach (var neighbor in neighbors) {
          if (neighbor == null)
            continue;

          if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean) {
            // Unclaimed, own or allied water is entered when empty or when the lead unit's owner
            // is own or allied; unlike the land searches, an occupied destination gets no
            // exemption.
            if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally) {
              if (neighbor.units.Count == 0) {
                HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if(neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              // Claimed water of any other owner is entered only at War, with the same stack rule;
              // other relations block it.
              if (de == DiplomacyTypeEnum.War) {
                if (neighbor.units.Count == 0) {
                  HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                } else if(neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                  HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              }
            }
          } else {
            // Land needs a city of the unit's owner or an ally; the tile's territory and units are
            // not consulted here.
            if (neighbor.biome != BiomeEnum.Mountain && neighbor.city != null) {
              if (neighbor.city.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.city.owner) == DiplomacyTypeEnum.Ally) {
                HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Water search toward a city. Admission matches the unit-aware FindWaterPath, except that
    /// water in the target city's territory is treated like friendly water. The found route is cut
    /// before its first tile in that territory and returned as a list, and null means no route.
    /// </summary>
    public static List<HexData> FindWaterPathToEnnemyCity(HexData start, City city, Unit unit) {
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      HexData destination = city.cityHexData;

      while (!queue.IsEmpty) {
        var path = queue.Dequeue();
        if (closed.Contains(path.LastStep))
          continue;

        if (path.LastStep.Equals(destination)) {
          // Same trimming as the land variant: tiles are copied until the first one in the target
          // city's territory, and an empty list means the first tile already lies there.
          var finalPath = path.GetPath();
          List<HexData> finalFinalPath = new List<HexData>();
          for (int i = 0; i < finalPath.Count; i++) {
            if (finalPath[i].territory == city) {
              return finalFinalPath;
            }
            finalFinalPath.Add(finalPath[i]);
          }
          return finalFinalPath;
        }

        closed.Add(path.LastStep);

        var neighbors = path.LastStep.neighbors;
        foreach (var neighbor in neighbors) {
          if (neighbor == null)
            continue;

          if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean) {
            // Water in the target city's territory is admitted regardless of diplomacy; its stacks
            // still need an own or allied lead unit.
            if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally || neighbor.territory== city) {
              if (neighbor.units.Count == 0) {
                HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            } else {
              DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
              if (de == DiplomacyTypeEnum.War) {
                if (neighbor.units.Count == 0) {
                  HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                } else if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                  HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                  queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
                }
              }
            }
          } else {
            // The city tile itself is land, so it is admitted only under this rule, which requires
            // the city's owner to be the unit's owner or an ally.
            if (neighbor.biome != BiomeEnum.Mountain && neighbor.city != null) {
              if (neighbor.city.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.city.owner) == DiplomacyTypeEnum.Ally) {
                HexPath<HexData> newPath = path.AddStep(neighbor, 1);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Water search that may step onto any non-mountain land at cost 1000 rather than only into
    /// cities, so a route goes ashore only where water offers no cheaper way. Every tile, water or
    /// land, passes the same territory and stack checks.
    /// </summary>
    public static HexPath<HexData> FindWaterPathToNearestCoast(HexData start, HexData destination, Unit unit) {
      var closed = new HashSet<HexData>();
      var queue = new PriorityQueue<double, HexPath<HexData>>();
      queue.Enqueue(0, new HexPath<HexData>(start));

      while (!queue.IsEmpty) {
        var path = queue.Dequeue();
        if (closed.Contains(path.LastStep))
          continue;
        if (path.LastStep.Equals(destination))
          return path;

        closed.Add(path.LastStep);

        var neighbors = path.LastStep.neighbors;
        foreach (var neighbor in neighbors) {
          if (neighbor == null)
            continue;

          // Declared per neighbor; it is always 1 for water or 1000 for land by the time AddStep
          // receives it.
          int cost = 1;

          if (neighbor.biome == BiomeEnum.Mountain) {
            continue;
          } else if (neighbor.biome == BiomeEnum.Lake || neighbor.biome == BiomeEnum.Ocean) {
            cost = 1;
          } else {
            cost = 1000;
          }

          // Unclaimed, own or allied territory: entered when empty or when the lead unit is own or
          // allied, with no exemption for an occupied destination.
          if (neighbor.territory == null || neighbor.territory.owner == unit.owner || unit.owner.GetDiplomacy(neighbor.territory.owner) == DiplomacyTypeEnum.Ally) {
            if (neighbor.units.Count == 0) {
              HexPath<HexData> newPath = path.AddStep(neighbor, cost);
              queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
            } else if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
              HexPath<HexData> newPath = path.AddStep(neighbor, cost);
              queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
            }
          } else {
            DiplomacyTypeEnum de = unit.owner.GetDiplomacy(neighbor.territory.owner);
            // Territory of other owners is entered only at War, with the same stack rule; any
            // other relation blocks it.
            if (de == DiplomacyTypeEnum.War) {
              if (neighbor.units.Count == 0) {
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              } else if (neighbor.units[0].owner == unit.owner || unit.owner.GetDiplomacy(neighbor.units[0].owner) == DiplomacyTypeEnum.Ally) {
                HexPath<HexData> newPath = path.AddStep(neighbor, cost);
                queue.Enqueue(newPath.TotalCost + estimate(neighbor, destination), newPath);
              }
            }
          }
        }
      }
      return null;
    }
  }
}
