/*
 * Builds the world-generation data and the scene objects for cities and map resources. Forest and
 * jungle tile textures are packed into atlases, with an optional tree-shadow texture appended as
 * the last rect. The 2D array _mapSizes of map-size categories is filled by one of several
 * generators: all Small, a debug 2x2 block, random, or fixed counts per size. The last two draw
 * cells from _freeMap, a list of linear cell indices that shrinks as blocks are claimed. City
 * methods create a house model scaled to the hex size and attach it, with labels, a territory
 * outline and an optional shadow, under a city object, then link the City to its hex and owner.
 * Resource methods place or tear down a resource model and any improvement on a hex, then refresh
 * the owning city's numbers.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;

namespace DalreLor.Shared.Hex
{ 
  public partial class HexWorld : MonoBehaviour
  {
    /// <summary>
    /// Packs forest and jungle tile textures into two 2048-px atlases, and forestRects and
    /// jungleRects hold each source texture's UV rect in input order. When shadows are on and a
    /// shadow texture exists, it is appended last, so its rect is at index forests.Length (or
    /// jungles.Length). Otherwise the shadow option is switched off, so the placement methods below
    /// skip shadows too.
    /// </summary>
    private void PrepareForestAndJungleTextures()
    {
      // optimised texture pouvant avoir jusqu'a 2048px
      if (this.worldParam.shadow && this.treeShadowTexture != null)
      {
        // Copy into an array one slot longer so the shadow texture is packed into the same atlas
        // as the tiles.
        var ftemp = new Texture2D[forests.Length + 1];
        forests.CopyTo(ftemp, 0);
        ftemp[forests.Length] = this.treeShadowTexture;
        forestTexture = new Texture2D(2048, 2048); // optimized for Unity mobile 2048 étendu! 1024 otherwise
        // Padding 0 and max size 2048; the final true makes the atlas no longer readable from
        // scripts.
        forestRects = forestTexture.PackTextures(ftemp, 0, 2048, true);

        var jtemp = new Texture2D[jungles.Length + 1];
        jungles.CopyTo(jtemp, 0);
        jtemp[jungles.Length] = this.treeShadowTexture;
        jungleTexture = new Texture2D(2048, 2048);
        jungleRects = jungleTexture.PackTextures(jtemp, 0, 2048, true);
      }
      else
      {
        this.worldParam.shadow = false;
        forestTexture = new Texture2D(2048, 2048); // optimized for Unity mobile 2048 étendu! 1024 otherwise
        forestRects = forestTexture.PackTextures(forests, 0, 2048, true);
        jungleTexture = new Texture2D(2048, 2048);
        jungleRects = jungleTexture.PackTextures(jungles, 0, 2048, true);
      }
    }

    /// <summary>
    /// Fills every cell of _mapSizes with Small, one small map per cell, and returns the cell
    /// count; a 10x8 world returns 80.
    /// </summary>
    private int GenerateGrid()
    {
      int nb = this.worldWidth * this.worldHeight;
      for (int y = 0; y < this.worldHeight; y++)
      {
        for (int x = 0; x < this.worldWidth; x++)
        {
          _mapSizes[x, y] = HexMapSizeEnum.Small;
        }
      }
      return nb;
    }

    /// <summary>
    /// Lists every cell by linear index i = y * worldWidth + x, which the generators decode as x =
    /// i % worldWidth and y = i / worldWidth. Each generator removes indices as it claims cells.
    /// </summary>
    private void InitFreeMap()
    {
      this._freeMap = new List<int>();
      int nb = this.worldWidth * this.worldHeight;
      for (int i = 0; i < nb; i++)
      {
        this._freeMap.Add(i);
      }
    }

    /// <summary>
    /// Marks the 2x2 block at the origin as one Medium map and reports a count of 1; other cells
    /// keep whatever value they held.
    /// </summary>
    private int GenerateDebug()
    {
      this._mapSizes[0, 0] = HexMapSizeEnum.Medium;
      this._mapSizes[1, 0] = HexMapSizeEnum.Medium;
      this._mapSizes[0, 1] = HexMapSizeEnum.Medium;
      this._mapSizes[1, 1] = HexMapSizeEnum.Medium;
      return 1;
    }

    /// <summary>
    /// Each iteration draws a random size category and a random free cell, until no free cell is
    /// left, and returns how many maps were placed; Nothing cells are not counted. A Nothing or
    /// Small draw always consumes the cell. A Medium, Large or ExtraLarge draw does so only when
    /// its block fits in the world and the checked cells hold Nothing; otherwise the cell stays in
    /// _freeMap and can be drawn again.
    /// </summary>
    private int GenerateRandom()
    {
      this.InitFreeMap();
      int nb = 0;
      int nbSmall = 0;
      while (_freeMap.Count > 0)
      {
        nb++;
        uint value = _random.NextIntRange(0, 5);
        HexMapSizeEnum type = (HexMapSizeEnum)value;
        // index is a position in _freeMap, not a cell; i is the linear index of the cell stored
        // there.
        int index = (int)_random.NextIntRange(0, _freeMap.Count - 1);
        int i = _freeMap[index];
        // With worldWidth 10, i 23 gives x 3 and y 2.
        int x = i % this.worldWidth;
        int y = i / this.worldWidth;
        switch (type)
        {
          case HexMapSizeEnum.Nothing:
            _mapSizes[x, y] = type;
            _freeMap.RemoveAt(index);
            break;
          case HexMapSizeEnum.Small:
            _mapSizes[x, y] = type;
            _freeMap.RemoveAt(index);
            nbSmall++;
            break;

          case HexMapSizeEnum.Medium:
            // The 2x2 block covers x..x+1 and y..y+1, so the drawn cell must not sit on the last
            // column or row.
            if ((x < worldWidth - 1) && (y < worldHeight - 1))
            {
              // Only the three other cells are tested, since any cell still in _freeMap has not
              // been assigned during this run.
              if (_mapSizes[x + 1, y] == HexMapSizeEnum.Nothing &&
                  _mapSizes[x, y + 1] == HexMapSizeEnum.Nothing &&
                  _mapSizes[x + 1, y + 1] == HexMapSizeEnum.Nothing)
              {
                _mapSizes[x, y] = _mapSizes[x + 1, y] = _mapSizes[x, y + 1] = _mapSizes[x + 1, y + 1] = HexMapSizeEnum.Medium;

                // RemoveAt drops the drawn entry by position. The three neighbours are removed by
                // value because their positions in the list are unknown, and Remove does nothing
                // for a value not in the list.
                _freeMap.RemoveAt(index);
                _freeMap.Remove(i + 1);
                _freeMap.Remove(i + worldWidth);
                _freeMap.Remove(i + worldWidth + 1);
                // nbSmall counts every placed map, whatever its size.
                nbSmall++;
              }
            }
            break;

          case HexMapSizeEnum.Large:
            // x < worldWidth - 3 keeps x+3, the last column of the 4x4 block, inside the world; a
            // width of 10 allows x up to 6.
            if ((x < worldWidth - 3) && (y < worldHeight - 3))
            {
              // Scans the whole 4x4 block, drawn cell included, and stops at the first cell that
              // does not hold Nothing.
              bool ok = true;
              for (int j = x; j < x + 4; j++)
              {
                for (int k = y; k < y + 4; k++)
                {
                  if (this._mapSizes[j, k] != HexMapSizeEnum.Nothing)
                  {
                    ok = false;
                    break;
                  }
                }
                if (!ok)
                {
                  break;
                }
              }
              if (ok)
              {
                for (int j = x; j < x + 4; j++)
                {
                  for (int k = y; k < y + 4; k++)
                  {
                    _mapSizes[j, k] = HexMapSizeEnum.Large;
                    // i is reused for each block cell's linear index, so the drawn entry is
                    // removed along with the rest.
                    i = k * worldWidth + j;
                    _freeMap.Remove(i);
                  }
                }
                nbSmall++;
              }
            }
            break;

          case HexMapSizeEnum.ExtraLarge:
            // Same as Large but with an 8x8 block, so x may be at most worldWidth - 8 and y at
            // most worldHeight - 8.
            if ((x < worldWidth - 7) && (y < worldHeight - 7))
            {
              bool ok = true;
              for (int j = x; j < x + 8; j++)
              {
                for (int k = y; k < y + 8; k++)
                {
                  if (this._mapSizes[j, k] != HexMapSizeEnum.Nothing)
                  {
                    ok = false;
                    break;
                  }
                }
                if (!ok)
                {
                  break;
                }
              }
              if (ok)
              {
                for (int j = x; j < x + 8; j++)
                {
                  for (int k = y; k < y + 8; k++)
                  {
                    _mapSizes[j, k] = HexMapSizeEnum.ExtraLarge;
                    i = k * worldWidth + j;
                    _freeMap.Remove(i);
                  }
                }
                nbSmall++;
              }
            }
            break;
        }
      }
      return nbSmall;
    }

    /// <summary>
    /// Places fixed counts of maps, largest first: nbExtraLarge 8x8 blocks, nbLarge 4x4, nbMedium
    /// 2x2, then this.nbSmall single cells, and returns how many were placed. The local nbSmall is
    /// that counter, separate from the field used as the last phase's target. Cells never claimed
    /// keep their previous _mapSizes value.
    /// </summary>
    private int GenerateCustom()
    {
      this.InitFreeMap();
      // retry is the number of attempts one requested block gets when its drawn spot is in bounds
      // but overlaps claimed cells.
      int retry = this.nbRetry;
      int nbSmall = 0;

      for (int i = 0; i < this.nbExtraLarge; i++)
      {
        int index = (int)_random.NextIntRange(0, _freeMap.Count - 1);
        int it = _freeMap[index];
        int ix = it % this.worldWidth;
        int iy = it / this.worldWidth;
        // A spot too close to the right or bottom edge uses up the attempt with no retry and no
        // placement.
        if ((ix < worldWidth - 7) && (iy < worldHeight - 7))
        {
          bool ok = true;
          for (int j = ix; j < ix + 8; j++)
          {
            for (int k = iy; k < iy + 8; k++)
            {
              if (this._mapSizes[j, k] != HexMapSizeEnum.Nothing)
              {
                ok = false;
                break;
              }
            }
            if (!ok)
            {
              break;
            }
          }
          if (ok)
          {
            for (int j = ix; j < ix + 8; j++)
            {
              for (int k = iy; k < iy + 8; k++)
              {
                _mapSizes[j, k] = HexMapSizeEnum.ExtraLarge;
                it = k * worldWidth + j;
                _freeMap.Remove(it);
              }
            }
            // A success restores the full budget for the next block.
            retry = this.nbRetry;
            nbSmall++;
          }
          else
          {
            // With nbRetry 3, the first overlap leaves retry at 2 and repeats this i, and the
            // second leaves 1 and repeats. The third reaches 0, resets to 3 and moves on, so the
            // block is given up after 3 tries.
            retry--;
            if (retry > 0)
            {
              i--;
            }
            else
            {
              retry = this.nbRetry;
              // try another free place
            }
          }
        }
        // Checked after every attempt so no later iteration draws from an empty list; the
        // remaining phases are skipped.
        if (this._freeMap.Count == 0)
        {
          return nbSmall;
        }
      }
      // Each phase starts with a full retry budget.
      retry = this.nbRetry;

      for (int i = 0; i < this.nbLarge; i++)
      {
        int index = (int)_random.NextIntRange(0, _freeMap.Count - 1);
        int it = _freeMap[index];
        int ix = it % this.worldWidth;
        int iy = it / this.worldWidth;
        // Same overlap test and retry rule as the ExtraLarge phase, with a 4x4 block.
        if ((ix < worldWidth - 3) && (iy < worldHeight - 3))
        {
          bool ok = true;
          for (int j = ix; j < ix + 4; j++)
          {
            for (int k = iy; k < iy + 4; k++)
            {
              if (this._mapSizes[j, k] != HexMapSizeEnum.Nothing)
              {
                ok = false;
                break;
              }
            }
            if (!ok)
            {
              break;
            }
          }
          if (ok)
          {
            for (int j = ix; j < ix + 4; j++)
            {
              for (int k = iy; k < iy + 4; k++)
              {
                _mapSizes[j, k] = HexMapSizeEnum.Large;
                it = k * worldWidth + j;
                _freeMap.Remove(it);
              }
            }
            nbSmall++;
          }
          else
          {
            retry--;
            if (retry > 0)
            {
              i--;
            }
            else
            {
              retry = this.nbRetry;
              // try another free place
            }
          }
        }
        if (this._freeMap.Count == 0)
        {
          return nbSmall;
        }
      }
      retry = this.nbRetry;

      for (int i = 0; i < this.nbMedium; i++)
      {
        int index = (int)_random.NextIntRange(0, _freeMap.Count - 1);
        int it = _freeMap[index];
        int ix = it % this.worldWidth;
        int iy = it / this.worldWidth;
        // Same retry rule; only the three neighbours are tested because the drawn cell comes from
        // _freeMap.
        if ((ix < worldWidth - 1) && (iy < worldHeight - 1))
        {
          if (_mapSizes[ix + 1, iy] == HexMapSizeEnum.Nothing &&
              _mapSizes[ix, iy + 1] == HexMapSizeEnum.Nothing &&
              _mapSizes[ix + 1, iy + 1] == HexMapSizeEnum.Nothing)
          {
            _mapSizes[ix, iy] = _mapSizes[ix + 1, iy] = _mapSizes[ix, iy + 1] = _mapSizes[ix + 1, iy + 1] = HexMapSizeEnum.Medium;
            _freeMap.RemoveAt(index);
            _freeMap.Remove(it + 1);
            _freeMap.Remove(it + worldWidth);
            _freeMap.Remove(it + worldWidth + 1);
            retry = this.nbRetry;
            nbSmall++;
          }
          else
          {
            retry--;
            if (retry > 0)
            {
              i--;
            }
            else
            {
              retry = this.nbRetry;
              // try another free place
            }
          }
        }
        if (this._freeMap.Count == 0)
        {
          return nbSmall;
        }
      }

      // Small cells need no space test, so each iteration claims one free cell; the loop stops
      // early once none remain.
      for (int i = 0; i < this.nbSmall; i++)
      {
        int index = (int)_random.NextIntRange(0, _freeMap.Count - 1);
        int it = _freeMap[index];
        int ix = it % this.worldWidth;
        int iy = it / this.worldWidth;
        this._mapSizes[ix, iy] = HexMapSizeEnum.Small;
        _freeMap.RemoveAt(index);
        nbSmall++;
        if (this._freeMap.Count == 0)
        {
          break;
        }
      }

      return nbSmall;
    }

    /// <summary>
    /// Refreshes the size shown on the city's label from city.size, looking up the CityUIHelper
    /// under the city object on each call.
    /// </summary>
    public void UpdateCitySize(City city)
    {
      CityUIHelper uiHelper = city.unityCityObject.GetComponentInChildren<CityUIHelper>();
      uiHelper.SetCitySize(city.size);
    }

    /// <summary>
    /// Rebuilds the territory outline from the world positions of the owned hexes; _hexGrid turns
    /// that list into outline points for the zone helper. The outline reflects ownedTerrains only
    /// as of this call.
    /// </summary>
    public void UpdateCityBorders(City city)
    {
      List<HexPoint> pts = new List<HexPoint>();
      foreach (var t in city.ownedTerrains)
      {
        pts.Add(t.worldPosition);
      }
      HexZoneHelper territoryHelper = city.unityCityObject.GetComponentInChildren<HexZoneHelper>();
      List<Vector3> pos = _hexGrid.GetTerritoryForRageSpline(pts);
      territoryHelper.SetPoints(pos);
    }

    /// <summary>
    /// Returns null for a null list; otherwise it returns world positions in the same order, and an
    /// empty list gives an empty list.
    /// </summary>
    public List<HexPoint> GetHexPointsFromHexData(List<HexData> hexData)
    {
      if (hexData == null)
      {
        return null;
      }
      List<HexPoint> points = new List<HexPoint>();
      for (int i = 0; i < hexData.Count; i++)
      {
        points.Add(hexData[i].worldPosition);
      }
      return points;
    }

    /// <summary>
    /// Passes each city's current size as both old and new, with force true, so every model is
    /// rebuilt from the CitySize for the owner's current age.
    /// </summary>
    public void UpdateAllCitiesObject(Player player)
    {
      for (int i = 0; i < player.cities.Count; i++)
      {
        City city = player.cities[i];
        this.UpdateCityObject(city, city.size, city.size, true);
      }
    }

    /// <summary>
    /// Looks up the CitySize entry for the owner's age at both sizes. It rebuilds the house model
    /// only when the entry differs or force is set; if newSize has no entry, nothing changes.
    /// </summary>
    public void UpdateCityObject(City city, int oldSize, int newSize, bool force = false)
    {
      CitySize oldCitySize = GetCityFromAge(city.owner.civilizationAge.age, oldSize);
      CitySize newCitySize = GetCityFromAge(city.owner.civilizationAge.age, newSize);
      if (newCitySize == null)
      {
        return;
      }

      if ((oldCitySize != newCitySize) || force)
      {
        // DestroyImmediate removes the old model at once, unlike Destroy, which waits for the end
        // of the frame.
        UnityEngine.Object.DestroyImmediate(city.unityHouseObject);
        city.unityHouseObject = null;

        GameObject cityObj = (GameObject)GameObject.Instantiate(newCitySize.cityObject);
        MeshRenderer render = cityObj.GetComponent<MeshRenderer>();
        // Uniform scale that fits the model's horizontal footprint into one hex, with the smaller
        // ratio winning. With hexSize 1 and bounds 2 by 4, rx is 0.5 and rz 0.25, so r is 0.25
        // before the per-size scale factor.
        float rx = hexSize / render.bounds.size.x;
        float rz = hexSize / render.bounds.size.z;
        float r;
        if (rx < rz)
        {
          r = rx;
        }
        else
        {
          r = rz;
        }

        r *= newCitySize.scale;
        render.transform.localPosition = newCitySize.position;
        render.transform.localScale = new Vector3(r, r, r);
        // Setting transform.parent keeps the world position, so the local offset is assigned again
        // afterwards to place the model relative to the city object.
        render.transform.parent = city.unityCityObject.transform;
        render.transform.localPosition = newCitySize.position;
        // A zero rotation in the CitySize entry means a random rotation around the vertical axis.
        if (newCitySize.rotation == Vector3.zero)
        {
          render.transform.localRotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f)));
        }
        else
        {
          render.transform.localRotation = Quaternion.Euler(newCitySize.rotation);
        }
        // Stored before the shield is rebuilt because PlaceCityShield sizes the shield from
        // unityHouseObject.
        city.unityHouseObject = cityObj;
        // A shield is recreated only if the city already had one.
        if (city.unityShieldObject != null)
        {
          UnityEngine.Object.DestroyImmediate(city.unityShieldObject);
          this.PlaceCityShield(city);
        }
      }
    }

    /// <summary>
    /// Creates a shield centred on the city object and sets its uniform scale to the largest
    /// per-axis ratio of house size to shield size, with the house height doubled. unityHouseObject
    /// must already be set. A 1x0.5x1 house against a 2x2x2 shield gives ratios 0.5, 0.5 and 0.5,
    /// so the scale is 0.5.
    /// </summary>
    public void PlaceCityShield(City city)
    {
      GameObject shieldObj = (GameObject)GameObject.Instantiate(this.cityShieldObject);
      // false for worldPositionStays, so the shield takes local coordinates under the city object.
      shieldObj.transform.SetParent(city.unityCityObject.transform, false);
      shieldObj.transform.localPosition = Vector3.zero;
      MeshRenderer render = city.unityHouseObject.GetComponent<MeshRenderer>();
      Vector3 size = render.bounds.size;
      MeshRenderer shieldRender = shieldObj.GetComponent<MeshRenderer>();
      Vector3 shieldSize = shieldRender.bounds.size;

      float x = size.x / shieldSize.x;
      float y = size.y*2 / shieldSize.y;
      float z = size.z / shieldSize.z;
      float big = x;
      if (y > big)
      {
        big = y;
      }
      if (z > big)
      {
        big = z;
      }
      shieldObj.transform.localScale = new Vector3(big, big, big);

      city.unityShieldObject = shieldObj;
    }

    /// <summary>
    /// Builds the scene objects for an existing City rather than creating one: city object, house
    /// model, optional shadow, labels and territory outline. It then links the city to its hex and
    /// to the parent objects. It returns without creating anything when the owner's age has no
    /// CitySize for the city's size.
    /// </summary>
    public void PlaceCityFromCity(City playerCity)
    {
      CitySize citySize = GetCityFromAge(playerCity.owner.civilizationAge.age, playerCity.size);
      if (citySize == null)
      {
        return;
      }
      var cityGameObject = (GameObject)Instantiate(this.city);
      GameObject cityObj = (GameObject)GameObject.Instantiate(citySize.cityObject);
      MeshRenderer render = cityObj.GetComponent<MeshRenderer>();
      // Same fit-to-hex scaling as UpdateCityObject.
      float rx = this.hexSize / render.bounds.size.x;
      float rz = this.hexSize / render.bounds.size.z;
      float r;
      if (rx < rz)
      {
        r = rx;
      }
      else
      {
        r = rz;
      }

      r *= citySize.scale;
      render.transform.position = Vector3.zero;
      render.transform.localPosition = citySize.position;
      render.transform.localScale = new Vector3(r, r, r);
      // The model and shadow are parented while the city object is still at its instantiated
      // position; the whole group is moved to the hex centre further down.
      render.transform.parent = cityGameObject.transform;
      if (citySize.rotation == Vector3.zero)
      {
        render.transform.localRotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f)));
      }
      else
      {
        render.transform.localRotation = Quaternion.Euler(citySize.rotation);
      }

      // A shadow is added only when the shadow option survived PrepareForestAndJungleTextures and
      // a shadow prefab is set.
      if (worldParam.shadow && shadowObject != null)
      {
        GameObject shadoww = (GameObject)Instantiate(shadowObject, new Vector3(0f, 0.2f, 0f), new Quaternion(0f, 0f, 0f, 0f));
        shadoww.transform.parent = cityGameObject.transform;
      }

      CityUIHelper uiHelper = cityGameObject.GetComponentInChildren<CityUIHelper>();
      uiHelper.SetCityName(playerCity.name);
      uiHelper.SetCitySize(playerCity.size);
      Color cityCol = playerCity.owner.color;
      uiHelper.SetColor(cityCol);

      HexZoneHelper territoryHelper = cityGameObject.GetComponentInChildren<HexZoneHelper>();
      Vector3 position = this.HexToPixel3(playerCity.position.x, playerCity.position.y);
      cityGameObject.transform.position = position;
      territoryHelper.SetPosition(position);
      // The outline uses the owner's colour at 70% opacity, while the labels above got the owner's
      // colour unchanged.
      cityCol.a = .7f;
      territoryHelper.SetOutlineColor(cityCol);

      uiHelper.city = playerCity;

      List<Vector3> territoryPoints = _hexGrid.GetTerritoryForRageSpline(GetHexPointsFromHexData(playerCity.ownedTerrains));
      territoryHelper.SetPoints(territoryPoints);

      // The hex is linked to the city before its forest and resource are cleared and the city's
      // numbers recomputed.
      HexData hex = _hexes[playerCity.position.x, playerCity.position.y];
      hex.city = playerCity;
      ClearForestToPlain(hex);
      RemoveResource(hex);
      playerCity.UpdateNumbers();
      cityGameObject.transform.parent = allCitiesObj.transform;
      playerCity.unityCityObject = cityGameObject;
      playerCity.unityHouseObject = cityObj;
      playerCity.cityUIHelper = cityGameObject.GetComponent<CityUIHelper>();
      playerCity.cityUIHelper.UpdateHealthBar();
      playerCity.cityUIHelper.UpdateDefense();
      // Only the user's cities get an entry in the cities UI list.
      if (playerCity.owner == Global.userPlayer)
      {
        this.uiCitiesHelper.AddCityHelper(playerCity);
      }
    } // PlaceCityFromCity

    /// <summary>
    /// Creates a new city on hex pt, with place as its scene position, using the same model and
    /// label setup as PlaceCityFromCity. It then claims territory, builds the City, grants start
    /// buildings and registers the city with its owner. It returns null, having created nothing,
    /// when the age has no CitySize for citySize.
    /// </summary>
    public City PlaceCity(Vector3 place, HexPoint pt, CivilizationAgeEnum age, int citySize, string cityName, Player owner)
    {
      CitySize city = GetCityFromAge(age, citySize);
      if (city == null)
      {
        return null;
      }

      GameObject cityGameObject = (GameObject)Instantiate(this.city);
      GameObject cityObj = (GameObject)GameObject.Instantiate(city.cityObject);
      MeshRenderer render = cityObj.GetComponent<MeshRenderer>();
      float rx = hexSize / render.bounds.size.x;
      float rz = hexSize / render.bounds.size.z;
      float r;
      if (rx < rz)
      {
        r = rx;
      }
      else
      {
        r = rz;
      }

      r *= city.scale;
      render.transform.position = Vector3.zero;
      render.transform.localPosition = city.position;
      render.transform.localScale = new Vector3(r, r, r);
      render.transform.parent = cityGameObject.transform;
      if (city.rotation == Vector3.zero)
      {
        render.transform.localRotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f)));
      }
      else
      {
        render.transform.localRotation = Quaternion.Euler(city.rotation);
      }

      if (worldParam.shadow && shadowObject != null)
      {
        GameObject shadoww = (GameObject)Instantiate(shadowObject, new Vector3(0f, 0.2f, 0f), new Quaternion(0f, 0f, 0f, 0f));
        shadoww.transform.parent = cityGameObject.transform;
      }

      CityUIHelper uiHelper = cityGameObject.GetComponentInChildren<CityUIHelper>();
      uiHelper.SetCityName(cityName);
      uiHelper.SetCitySize(citySize);
      Color cityCol = owner.color;
      uiHelper.SetColor(cityCol);

      HexZoneHelper territoryHelper = cityGameObject.GetComponentInChildren<HexZoneHelper>();
      cityGameObject.transform.position = place;
      territoryHelper.SetPosition(place);
      cityCol.a = .7f;
      territoryHelper.SetOutlineColor(cityCol);

      // Territory starts as the hexes within radius 1 of pt. Hexes missing from the map or already
      // held by a city are dropped, except pt itself, which is kept and taken from its old owner
      // below.
      List<HexPoint> territory = this.GetHexPointInRadius(pt, 1, true);
      for (int i = 0; i < territory.Count; i++)
      {
        HexData hexd = this.GetHexData(territory[i]);
        if ((hexd == null) || (hexd.territory != null))
        {
          // can't because already taken
          if ((hexd == null) || (hexd.worldPosition != pt))
          {
            territory.RemoveAt(i);
            // Steps back so the element shifted into slot i is checked too.
            i--;
          }
        }
      }
      HexData tmp = _hexes[pt.x, pt.y];
      this.ClearForestToPlain(tmp);
      this.RemoveResource(tmp);
      // The old owner loses the hex from both its owned and working lists and recomputes its
      // numbers before the new city is built.
      if (tmp.territory != null)
      {
        City oldCity = tmp.territory;
        tmp.territory = null;
        oldCity.ownedTerrains.Remove(tmp);
        oldCity.workingTerrains.Remove(tmp);
        oldCity.UpdateNumbers();
      }

      City c = new City(cityName, owner, citySize, pt, cityGameObject, territory, cityObj);
      uiHelper.SetCityName(c.name);
      owner.AddCity(c);
      // A count of 1 right after AddCity means this is the owner's first city, which gets a
      // Palace. A management mode other than Custom is then applied again, with the palace in
      // place.
      if (owner.cities.Count == 1)
      {
        //first city with palace!
        c.AddBuilding(new Building(c, GetBuildingType(BuildingTypeEnum.Palace)));
        if (c.manage != CityManageEnum.Custom)
        {
          c.SetManage(c.manage);
        }
      }
      // Owners with MilitaryTradition get a Barracks on founding; the building type's maintenance
      // cost is set to 0 before the building is made.
      if (owner.abilities.Exists(ab => ab.ability == CivilizationAbilityEnum.MilitaryTradition))
      {
        var bType = GetBuildingType(BuildingTypeEnum.Barracks);
        bType.maintenanceCost = 0;
        c.AddBuilding(new Building(c, bType));
      }
      uiHelper.city = c;
      List<Vector3> territoryPoints = this._hexGrid.GetTerritoryForRageSpline(territory);
      territoryHelper.SetPoints(territoryPoints);

      tmp.city = c;
      c.UpdateNumbers();

      cityGameObject.transform.parent = allCitiesObj.transform;
      // For the user only, this reveals radius 1 around the city and updates the big minimap with
      // the new territory. When hackProduction is set, it also gives the city 1,000,000
      // production.
      if (owner == Global.userPlayer)
      {
        SetMapVisibility(pt.x, pt.y, HexVisibility.Visible, 1);
        if (this.hackProduction)
        {
          c.totalProduction = 1000000;
        }
        this.miniMapHelper.UpdateBigMap(c.ownedTerrains);
      }

      c.cityUIHelper.UpdateHealthBar();
      c.cityUIHelper.UpdateDefense();
      if (c.owner == Global.userPlayer)
      {
        this.uiCitiesHelper.AddCityHelper(c);
      }
      return c;
    } // PlaceCity

    /// <summary>
    /// Creates the model for a hex's resource, scales it to fit inside a hexSize cube, places it at
    /// the hex centre and keeps it in hex.resourceObject. It returns without change for
    /// ResourceTypeEnum.None or a type with no prefab.
    /// </summary>
    public void PlaceResource(HexData hex)
    {
      if (hex.resourceType == ResourceTypeEnum.None)
      {
        return;
      }

      Resource resource = GetResourceFromResourceType(hex.resourceType);
      GameObject resourceObj = GetResourceGameObject(hex.resourceType);
      if (resourceObj == null)
      {
        return;
      }
      GameObject newResourceObj = (GameObject)GameObject.Instantiate(resourceObj);
      SkinnedMeshRenderer skinRenderer = newResourceObj.GetComponentInChildren<SkinnedMeshRenderer>();
      MeshRenderer render = null;
      float rx, ry, rz;

      // Skinned models are measured through their SkinnedMeshRenderer; otherwise the first
      // MeshRenderer in the hierarchy is used.
      if (skinRenderer == null)
      {
        render = newResourceObj.GetComponentInChildren<MeshRenderer>();
        rx = hexSize / render.bounds.size.x;
        ry = hexSize / render.bounds.size.y;
        rz = hexSize / render.bounds.size.z;
      }
      else
      {
        rx = hexSize / skinRenderer.bounds.size.x;
        ry = hexSize / skinRenderer.bounds.size.y;
        rz = hexSize / skinRenderer.bounds.size.z;
      }

      // r becomes the smallest of the three ratios; with hexSize 2 and bounds 1x4x2, rx is 2, ry
      // 0.5 and rz 1, so r is 0.5.
      float r;
      if (rx < rz)
      {
        r = rx;
      }
      else
      {
        r = rz;
      }

      if (r > ry)
      {
        r = ry;
      }
      Vector3 newPos = this.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y);
      // Adds the prefab's own instantiated height to the hex centre, keeping any vertical offset
      // built into the prefab.
      newPos.y += newResourceObj.transform.position.y;
      // The object stays at the origin during setup. Because parenting keeps world position, the
      // shadow attached below ends up 0.2 above the resource's pivot once the object moves to
      // newPos.
      newResourceObj.transform.position = Vector3.zero;
      newResourceObj.transform.localScale = new Vector3(r, r, r);
      if (resource.randomRotation)
      {
        newResourceObj.transform.localRotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f)));
      }

      if (worldParam.shadow && shadowObject != null)
      {
        GameObject shadoww = (GameObject)Instantiate(shadowObject, new Vector3(0f, 0.2f, 0f), new Quaternion(0f, 0f, 0f, 0f));
        shadoww.transform.parent = newResourceObj.transform;
      }
      // When resource animation is off, Animator and Animation components on the root object are
      // removed, while those on child objects stay; Destroy takes effect at the end of the frame.
      if (!worldParam.isResourceAnimated)
      {
        var anim = newResourceObj.GetComponent<Animator>();
        if (anim != null)
        {
          Destroy(anim);
        }
        var animation = newResourceObj.GetComponent<Animation>();
        if (animation != null)
        {
          Destroy(animation);
        }
      }
      newResourceObj.transform.position = newPos;
      newResourceObj.transform.parent = allResourcesObj.transform;
      hex.resourceObject = newResourceObj;

    } // PlaceResource

    /// <summary>
    /// Destroys the hex's resource model. If the hex has a resource type and an improvement, it
    /// also undoes the improvement; it then sets the type to None and recomputes the owning city's
    /// numbers. For a hex with no resource type, only the model is destroyed.
    /// </summary>
    public void RemoveResource(HexData hex)
    {
      if (hex.resourceObject != null)
      {
        DestroyObject(hex.resourceObject);
      }
      if (hex.resourceType == ResourceTypeEnum.None)
      {
        return;
      }
      if (hex.terrainImprovement != null)
      {
        if (hex.terrainImprovement.type == TerrainImprovementTypeEnum.Farm)
        {
          // A farm shifts the U coordinate of the hex's seven consecutive vertices, starting at
          // vertexIndex, back by half the texture width. Mesh.uv returns a copy, so the edited
          // array must be assigned back, and the change applies to the shared mesh of the whole
          // island.
          Vector2[] uvs = hex.island._filter.sharedMesh.uv;
          for (int i = hex.vertexIndex; i < hex.vertexIndex + 7; i++)
          {
            uvs[i].x -= 0.5f;
          }
          hex.island._filter.sharedMesh.uv = uvs;
        }
        else
        {
          // For other improvements, the owning city loses the resource from resourcesAvailable
          // only if this improvement type is listed for the resource.
          bool removeResource = false;
          var resource = GetResourceFromResourceType(hex.resourceType);
          for (int i = 0; i < resource.improvements.Count; i++)
          {
            ResourceImprovement improv = resource.improvements[i];
            if (improv.improvement == hex.terrainImprovement.type)
            {
              removeResource = true;
              break;
            }
          }
          if (removeResource)
          {
            hex.territory.resourcesAvailable.Remove(hex.resourceType);
          }
        }
        // The improvement and its model are removed in both cases.
        if (hex.terrainImprovementObject != null)
        {
          DestroyObject(hex.terrainImprovementObject);
          hex.terrainImprovementObject = null;
        }
        hex.terrainImprovement = null;
      }
      hex.resourceType = ResourceTypeEnum.None;
      if (hex.territory != null)
      {
        hex.territory.UpdateNumbers();
      }
    } // RemoveResource
  }
}
