/*
 * Drives the per-unit action UI, converts between hex grid coordinates and world positions, and
 * sets up world parameters, scene objects and tile geometry. InitHexWorld fills the _tile_* sizes,
 * which HexToPixel, PixelToHex, InitWater, InitSelector and the mesh builders all read, so it has
 * to run before any of them. ShowUnitActionPanel and ShowUnitActionCircular both match UI buttons
 * to actions by comparing each button's GameObject name with the UnitActionEnum member name. The
 * war and delete confirmation handlers remove their cached delegates from inputBoxHelper and then
 * reset gameState and unitSelected, so one answer closes the dialog flow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.UI;
using DalreLor.Shared.Game;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        #region Utilities Methods

        /// <summary>
        /// Lays out the action buttons for unitSelected. Each child of unitActionPanel is one
        /// button. A child is shown when its name matches one of the unit type's actions and that
        /// action passes the move-point and per-action checks. The child named "Cancel" is always
        /// shown. Visible buttons are stacked upward in child order, so changing the sibling order
        /// in the hierarchy changes the on-screen order.
        /// </summary>
        public void ShowUnitActionPanel()
        {
            // With no selected unit the panel and selector keep whatever state they had.
            if (unitSelected == null)
            {
                return;
            }

            // If the panel has no children, the whole block below is skipped, so neither the panel
            // nor the selector is shown.
            int nbButtons = unitActionPanel.transform.childCount;
            int initHeight = 90; 
            //We take 90 because there is always two line of 2 button per column, which is the max anyway.
            if (nbButtons > 0) 
            {
                // All buttons are assumed to be as tall as the first child. Example: with
                // tileHeight 40 and visible children A, B and Cancel, they land at y 90, 130 and
                // 170.
                float tileHeight = unitActionPanel.transform.GetChild(0).GetComponent<RectTransform>().rect.height;
                float nextHeight = initHeight;
                for (int i = 0; i < nbButtons; i++)
                {
                    GameObject btnChild = unitActionPanel.transform.GetChild(i).gameObject;

                    bool bFound = false;
                    UnitActionEnum actionFound = UnitActionEnum.Nothing;
                    // Linear search of the unit type's action list by enum name. A child whose
                    // name matches no action falls through to the else branch and is hidden.
                    foreach (UnitActionEnum action in unitSelected.type.actions)
                    {
                        if (btnChild.name == Enum.GetName(typeof(UnitActionEnum), action))
                        {
                            actionFound = action;
                            bFound = true;
                            break;
                        }
                    }
                    if (bFound)
                    {
                        UnitAction unitAction = GetUnitAction(actionFound);

                        bool bShowAction = false;

                        bool bUnavailable = false;
                        // A moveCost of 0 means the action needs no move points, so it stays
                        // available even when currentMovePoints is 0.
                        if (unitAction.moveCost > 0 && unitSelected.currentMovePoints < unitAction.moveCost)
                        {
                            // not enough MP
                            bUnavailable = true;
                        }

                        // button not disabled
                        if (!bUnavailable)
                        {
                            // Even when move points suffice, each action still needs its own rule
                            // to set bShowAction. An action with no case here, or a case that
                            // never sets it, leaves the button hidden.
                            switch (unitAction.action)
                            {
                                case UnitActionEnum.Attack:
                                    // Attack is offered as soon as any adjacent hex holds an enemy
                                    // unit or an enemy city. Null entries in neighbors, such as
                                    // hexes off the map edge, are skipped.
                                    for (int idx = 0; idx < unitSelected.unitHexData.neighbors.Length; idx++)
                                    {
                                        HexData neighbors = unitSelected.unitHexData.neighbors[idx];
                                        if (neighbors != null)
                                        {
                                            if (neighbors.units.Count > 0)
                                            {
                                                // Only the first unit on the hex is checked, so the
                                                // hex is treated as owned by that unit's owner.
                                                if (neighbors.units[0].owner != unitSelected.owner)
                                                {
                                                    bShowAction = true;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // A city is only checked when the hex has no units,
                                                // so a foreign city guarded by a unit counts through
                                                // that unit's owner instead.
                                                if (neighbors.city != null)
                                                {
                                                    if (neighbors.city.owner != unitSelected.owner)
                                                    {
                                                        bShowAction = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;

                                case UnitActionEnum.Bombarde:
                                    bShowAction = true;
                                    break;

                                case UnitActionEnum.City:
                                    // The owner decides whether a city can be founded on the
                                    // unit's current position.
                                    if (unitSelected.owner.SettlerCanBuild(unitSelected.position))
                                    {
                                        bShowAction = true;
                                    }
                                    break;

                                case UnitActionEnum.Clean:

                                    break;

                                case UnitActionEnum.Disband:
                                    bShowAction = true;
                                    break;
                                case UnitActionEnum.Improve:
                                    bShowAction = true;
                                    break;
                                case UnitActionEnum.Move:
                                    bShowAction = true;
                                    break;
                                case UnitActionEnum.Nothing:
                                    bShowAction = true;
                                    break;
                                case UnitActionEnum.Repair:

                                    break;
                                case UnitActionEnum.Rest:
                                    bShowAction = true;
                                    break;
                                case UnitActionEnum.Trade:
                                    bShowAction = true;
                                    break;
                                case UnitActionEnum.Defend:
                                    bShowAction = true;
                                    break;
                                case UnitActionEnum.Alert:
                                    bShowAction = true;
                                    break;
                            }
                        }

                        // A button of the unit type's actions that the rules do not allow here is
                        // hidden, or it would keep the state an earlier selection left.
                        btnChild.SetActive(bShowAction);
                        // Only shown buttons take a slot and advance nextHeight, so hidden actions
                        // leave no gaps in the stack.
                        if (bShowAction)
                        {
                            RectTransform tileRect = btnChild.GetComponent<RectTransform>();
                            btnChild.SetActive(true);
                            tileRect.anchoredPosition = new Vector3(0, nextHeight, 0);
                            nextHeight += tileHeight;
                        }
                    }
                    else
                    {
                        // Buttons for actions the unit type does not have are hidden. This
                        // includes Cancel, which is turned back on just below.
                        btnChild.SetActive(false);
                    }

                    // Cancel is placed after the check above, so it takes the next free slot at
                    // its own position in the child order.
                    if (btnChild.name == "Cancel")
                    {
                        RectTransform tileRect = btnChild.GetComponent<RectTransform>();
                        btnChild.SetActive(true);
                        tileRect.anchoredPosition = new Vector3(0, nextHeight, 0);
                        nextHeight += tileHeight;
                    }
                }

                // The selector is drawn under the unit's main object to mark which unit the panel
                // belongs to.
                unitActionPanel.SetActive(true);
                ShowSelector(unitSelected.unityMainObject.transform.position);
            }

        }

        public void ShowSelector(Vector3 position)
        {
            // The selector is always placed at height 0.5, whatever y the caller passes. position
            // is a struct copy, so the caller's vector is unchanged.
            position.y = 0.5f;
            selectorObject.transform.position = position;
            selectorObject.SetActive(true);
        }

        public void HideSelector()
        {
            selectorObject.SetActive(false);
        }

        public void HideSelector(Vector3 position)
        {
        }

        /// <summary>
        /// Clears every piece of selection UI in one call: the panel, selector, unit info, target
        /// hexes, zone and path. The cancel and delete handlers rely on this.
        /// </summary>
        public void HideUnitActionPanel()
        {
            unitActionPanel.SetActive(false);
            HideSelector();
            HideUnitInfo();

            HideHexTarget();
            HideHexZone();
            HideUnitPath();
        }

        /// <summary>
        /// Reparents the shared circular menu under the given unit and shows only the buttons for
        /// that unit's type.
        /// </summary>
        public void ShowUnitActionCircular(Unit unit)
        {
            // Setting transform.parent keeps the world position, so the local transform is reset
            // right after to centre the menu on the unit with unit scale.
            unitActionMenu.transform.parent = unit.unityGameObject.transform;
            unitActionMenu.transform.localPosition = new Vector3(0, 0, 0);
            unitActionMenu.transform.localScale = new Vector3(1, 1, 1);
            unitActionMenu.transform.localRotation = new Quaternion(0, 0, 0, 0);


            // All buttons are hidden first, so buttons left visible by a previously selected unit
            // do not carry over.
            _unityActionCircularMenu.menuCategories[0].HideAllButtons();

            List<CircularMenuButton> lstCMBtns = _unityActionCircularMenu.menuCategories[0].GetAllButtons();
            // A button becomes visible when its name equals the enum name of one of the unit's
            // actions. Names with no matching action stay hidden.
            foreach (UnitActionEnum action in unit.type.actions)
            {
                foreach (CircularMenuButton cmBtn in lstCMBtns)
                {
                    if (cmBtn.name == Enum.GetName(typeof(UnitActionEnum), action))
                    {
                        cmBtn.isVisible = true;
                    }
                }
            }

            // The button count is refreshed after visibility changes and before ShowMenu, so the
            // menu lays out only the visible buttons.
            _unityActionCircularMenu.UpdateButtonsNumber();

            _unityActionCircularMenu.ShowMenu(false);
        }

        public void HideUnitActionCircular()
        {
            _unityActionCircularMenu.HideMenu(false);
        }

        /// <summary>
        /// Returns null for any point outside 0..width-1 by 0..height-1, so callers such as
        /// PixelToHexData must handle null for clicks off the map.
        /// </summary>
        public HexData GetHexData(HexPoint pt)
        {
            if (pt.x < 0 || pt.y < 0 || pt.x >= _worldHexWidth || pt.y >= _worldHexHeight)
            {
                return null;
            }

            return _hexes[pt.x, pt.y];
        }

        public HexData GetHexData(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _worldHexWidth || y >= _worldHexHeight)
            {
                return null;
            }

            return _hexes[x, y];
        }

        #endregion

        #region Initialization Methods

        /**
         * Init Methods
         * */

        private void InitWorldParam()
        {
            // A default HexWorldParam is created and stored in Global when none was set, so the
            // world can start without a setup screen and later readers share the same instance.
            if (Global.worldParam == null)
            {
                Global.worldParam = new HexWorldParam();
            }

            worldParam = Global.worldParam;

            // Random biomes are used for every world that is not an island world.
            randomBiome = !worldParam.isIsland;

            nbExtraLarge = worldParam.numExtraBigIslands;
            nbLarge = worldParam.numBigIslands;
            nbMedium = worldParam.numMedIslands;
            nbSmall = worldParam.numSmallIslands;

            worldWidth = worldParam.worldWidth;
            worldHeight = worldParam.worldHeight;

            // Island sizes are weighted 64, 16, 4 and 1 to give a rough land total. Example: 0
            // extra-large, 1 large, 2 medium and 3 small give 16 + 8 + 3 = 27.
            int e_number = (nbExtraLarge * 4 * 4 * 4)
                            + (nbLarge * 4 * 4)
                            + (nbMedium * 4)
                            + (nbSmall); // small == 1 unit

            // With no islands requested the map is marked random, and the counts are left
            // unchanged.
            if (e_number == 0)
            {
                isRandom = true;
            }
            else if (e_number < 32)
            {
                // Below 32 units, one large, two medium and four small islands are added, both to
                // the shared worldParam and to the local counts. The 27 example becomes 2 large, 4
                // medium and 7 small, which is 32 + 16 + 7 = 55. nbExtraLarge is not raised.
                worldParam.numBigIslands++;
                worldParam.numMedIslands += 2;
                worldParam.numSmallIslands += 4;

                nbLarge = worldParam.numBigIslands;
                nbMedium = worldParam.numMedIslands;
                nbSmall = worldParam.numSmallIslands;
            }

            // Without unit animations the moving speed is doubled.
            if (!worldParam.isUnitsAnimated)
            {
                _unitMovingSpeed *= 2;
            }

            // The side length of a Small hex map, taken as the truncated square root of its point
            // count, is the size of one map block. The world is worldWidth by worldHeight such
            // blocks.
            int size = (int)Mathf.Sqrt(Hex.GetNumPointsFromHexMapSize(HexMapSizeEnum.Small));
            _worldHexWidth = size * worldWidth;
            _worldHexHeight = size * worldHeight;
        }

        private void InitWater()
        {
            // The ocean prefab is placed at y = -2, below the tiles drawn at height 0.
            _waterObj = (GameObject)Instantiate(lowQualityOcean, new Vector3(0, -2, 0), new Quaternion());
            MeshFilter meshFilter = _waterObj.GetComponent<MeshFilter>();
            MeshRenderer meshRenderer = meshFilter.GetComponent<MeshRenderer>();

            // The mesh's z extent is compared with the map's y extent, because board y maps to
            // world z.
            Vector3 meshSize = meshFilter.sharedMesh.bounds.size;
            // The centre of the last hex, plus half a tile width and one side length, gives the
            // far edge of the map, so the stretched mesh covers every tile.
            Vector2 hexSize = HexToPixel(_worldHexWidth - 1, _worldHexHeight - 1);
            hexSize.x += _tile_w_med;
            hexSize.y += _tile_s;
            float scaleX = hexSize.x / meshSize.x;
            float scaleY = hexSize.y / meshSize.z;

            Vector3 scale = new Vector3(scaleX, 1, scaleY);

            _waterObj.transform.localScale = scale;

            // The reciprocal map size is written to the shared material, so the change applies to
            // every renderer that uses that material.
            meshRenderer.sharedMaterial.SetFloat("_OceanWidth", (1 / hexSize.x));
            meshRenderer.sharedMaterial.SetFloat("_OceanHeight", (1 / hexSize.y));
        }

        private void InitObjects()
        {
            // The camera is looked up by its scene name "WorldCamera". If no object has that name,
            // the GetComponent call on the next line fails.
            _camObj = GameObject.Find("WorldCamera");
            _camHelper = _camObj.GetComponent<CameraHelper>();

            // The prefab reference is replaced with its instance, so later uses of hexTooltip act
            // on the scene copy.
            GameObject obj = UnityEngine.Object.Instantiate(hexTooltip);
            obj.name = "HexTooltip";
            hexTooltip = obj;
            _hexToolTipHelper = hexTooltip.GetComponent<HexTooltipHelper>();

            maps = new List<HexMap>();

            _unityActionCircularMenu = unitActionMenu.GetComponent<CircularMenu>();

            _unitPathFilter = unitPathObject.GetComponent<MeshFilter>();
            _waitingHelper = waitingObject.GetComponent<WaitingHelper>();

            _inCityUIHelper = inCityUIObject.GetComponent<InCityUIHelper>();
            _uiResourcePanelCaster = uiResourcePanel.GetComponent<GraphicRaycaster>();
            _inCityUICaster = inCityUIObject.GetComponent<GraphicRaycaster>();
            _hexTargetFilter = hexTargetObject.GetComponent<MeshFilter>();

            roadRatio = GetUrbanImprovement(UrbanImprovementTypeEnum.Roads).ratio;
            railRoadRatio = GetUrbanImprovement(UrbanImprovementTypeEnum.Railroads).ratio;

            // The lambdas are stored in fields so that the same delegate instances can be passed
            // to RemoveListener later. A new lambda would not match and would stay registered.
            usernameentered = () => UserNameEntered();
            declarewarconfirmed = () => DeclareWarConfirmed();
            declarewarcanceled = () => DeclareWarCanceled();
            deleteunitconfirmed = () => DeleteUnitConfirmed();
            deleteunitcanceled = () => DeleteUnitCanceled();
            sendErrorLogConfirmed = () => Global.CallMyCivAPIErrorLog();
            sendErrorLogCanceled = () => Global.DontCallMyCivAPI();

            // FIND MINIMAP HELPER
            if (miniMapHelper == null)
            {
                Global.WriteLog("MiniMapHelper is null");
                // When neither the helper nor its object is assigned, FindObjectsOfTypeAll also
                // searches inactive objects, and the first result found is taken. If none is
                // found, miniMapHelper stays null.
                if (miniMapObject == null)
                {
                    Global.WriteLog("MiniMapObject is null");
                    UIMiniMapHelper[] mapObjects = Resources.FindObjectsOfTypeAll<UIMiniMapHelper>();
                    if (mapObjects.Length > 0)
                    {
                        miniMapHelper = mapObjects[0];
                    }
                }
                else
                {
                    miniMapHelper = miniMapObject.GetComponent<UIMiniMapHelper>();
                }
            }
        }

        /// <summary>
        /// Runs when the player confirms attacking into foreign territory. Both listeners are
        /// removed first so the shared input box does not fire this handler on its next use.
        /// </summary>
        private void DeclareWarConfirmed()
        {
            inputBoxHelper.btnNo.onClick.RemoveListener(declarewarcanceled);
            inputBoxHelper.btnYes.onClick.RemoveListener(declarewarconfirmed);

            Global.gameState = Global.GameStateEnum.UnitSelected;
            // War is declared on the owner of the target hex's territory before the path is built,
            // so the diplomacy is already War when UnitAction_Move_GeneratePath runs.
            unitSelected.owner.SetDiplomacy(hexSelectedForWar.territory.owner, DiplomacyTypeEnum.War);
            UnitAction_Move_GeneratePath(hexSelectedForWar.worldPosition);
            bMoveStart = false;
        }

        private void DeclareWarCanceled()
        {
            inputBoxHelper.btnNo.onClick.RemoveListener(declarewarcanceled);
            inputBoxHelper.btnYes.onClick.RemoveListener(declarewarconfirmed);

            bMoveStart = false;
            HideUnitActionPanel();
            Global.gameState = Global.GameStateEnum.World;
            unitSelected = null;
        }

        /// <summary>
        /// The unit is removed from the no-action list before CheckUnitsNoAction runs, so the check
        /// no longer counts the deleted unit.
        /// </summary>
        private void DeleteUnitConfirmed()
        {
            inputBoxHelper.btnYes.onClick.RemoveListener(deleteunitconfirmed);
            inputBoxHelper.btnNo.onClick.RemoveListener(deleteunitcanceled);

            lstUnitsNoAction.Remove(unitSelected);
            CheckUnitsNoAction();
            // unitSelected is still set while DeleteUnit runs and the panel is hidden. It is only
            // cleared afterwards.
            DeleteUnit(unitSelected);

            HideUnitActionPanel();

            Global.gameState = Global.GameStateEnum.World;
            unitSelected = null;
        }

        private void DeleteUnitCanceled()
        {
            inputBoxHelper.btnYes.onClick.RemoveListener(deleteunitconfirmed);
            inputBoxHelper.btnNo.onClick.RemoveListener(deleteunitcanceled);

            HideUnitActionPanel();
            Global.gameState = Global.GameStateEnum.World;
            unitSelected = null;
        }

        public void ShowHexTarget()
        {
            hexTargetObject.SetActive(true);
        }

        public void HideHexTarget()
        {
            hexTargetObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the target overlay from hexTargets as a single mesh, then makes it visible. An
        /// empty list yields an empty mesh that is still shown.
        /// </summary>
        public void UpdateHexTarget()
        {
            List<Vector3> vectorList = new List<Vector3>();
            foreach (HexData hex in hexTargets)
            {
                vectorList.Add(HexToPixel3(hex.worldPosition.x, hex.worldPosition.y, 0));
            }

            #region Init Local Hexagon

            // The UVs map each hexagon's six corners onto the unit square: top and bottom at u
            // 0.5, and the sides at v 0.25 and 0.75.
            Vector2 p1uv = new Vector2(0.5f, 1.0f);
            Vector2 p2uv = new Vector2(1.0f, 0.75f);
            Vector2 p3uv = new Vector2(1.0f, 0.25f);
            Vector2 p4uv = new Vector2(0.5f, 0.0f);
            Vector3 p5uv = new Vector3(0.0f, 0.25f);
            Vector3 p6uv = new Vector3(0.0f, 0.75f);

            #endregion

            #region Hexagon Targets

            // Each hex adds six vertices and four triangles. Example: three target hexes give 18
            // vertices and 36 triangle indices, and the second hex's first corner gets index 6.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            // Starts at -1 and is incremented before each use, so the first vertex gets index 0.
            int currentVertexCount = -1;
            foreach (Vector3 point in vectorList)
            {
                // 6 Points around point
                Vector3 p1 = new Vector3(point.x, 0.1f, (point.z + _tile_s));
                uvs.Add(p1uv);
                vertices.Add(p1);
                currentVertexCount++;
                int idx1 = currentVertexCount;

                Vector3 p2 = new Vector3(point.x + _tile_w_med, 0.1f, (point.z + _tile_s_med));
                uvs.Add(p2uv);
                vertices.Add(p2);
                currentVertexCount++;
                int idx2 = currentVertexCount;

                Vector3 p3 = new Vector3(p2.x, 0.1f, point.z - _tile_s_med);
                uvs.Add(p3uv);
                vertices.Add(p3);
                currentVertexCount++;
                int idx3 = currentVertexCount;

                Vector3 p4 = new Vector3(point.x, 0.1f, point.z - _tile_s);
                uvs.Add(p4uv);
                vertices.Add(p4);
                currentVertexCount++;
                int idx4 = currentVertexCount;

                Vector3 p5 = new Vector3(point.x - _tile_w_med, 0.1f, p3.z);
                uvs.Add(p5uv);
                vertices.Add(p5);
                currentVertexCount++;
                int idx5 = currentVertexCount;

                Vector3 p6 = new Vector3(p5.x, 0.1f, p2.z);
                uvs.Add(p6uv);
                vertices.Add(p6);
                currentVertexCount++;
                int idx6 = currentVertexCount;

                // 4 triangles to make surface
                // {1,2,3}, {1,3,6}, {6,3,4}, {6,4,5}
                triangles.Add(idx1); triangles.Add(idx2); triangles.Add(idx3);
                // Seen from above, the corners run clockwise: top, upper right, lower right,
                // bottom, lower left, upper left. The fan keeps the same winding, so the faces
                // point up.
                triangles.Add(idx1); triangles.Add(idx3); triangles.Add(idx6);
                triangles.Add(idx6); triangles.Add(idx3); triangles.Add(idx4);
                triangles.Add(idx6); triangles.Add(idx4); triangles.Add(idx5);
            }

            List<Vector3> normals = new List<Vector3>();
            for (int i = 0; i < vertices.Count; i++)
            {
                normals.Add(Vector3.up);
            }

            // Create and return mesh
            Mesh goMesh = new Mesh();
            // The vertices are set before the triangles, so every index in the triangle list
            // refers to an existing vertex.
            goMesh.vertices = vertices.ToArray();
            goMesh.triangles = triangles.ToArray();
            goMesh.normals = normals.ToArray();
            goMesh.uv = uvs.ToArray();

            // Each call creates a new Mesh and assigns it, replacing the previous overlay.
            _hexTargetFilter.sharedMesh = goMesh;

            #endregion

            ShowHexTarget();
        }

        /// <summary>
        /// Builds the unit path overlay from _unitPath with the same hexagon construction as
        /// UpdateHexTarget, writing into the path's mesh filter instead.
        /// </summary>
        public void UpdateUnitPath()
        {
            List<Vector3> vectorList = new List<Vector3>();
            foreach (HexData hex in _unitPath)
            {
                vectorList.Add(HexToPixel3(hex.worldPosition.x, hex.worldPosition.y, 0));
            }

            #region Init Local Hexagon

            Vector2 p1uv = new Vector2(0.5f, 1.0f);
            Vector2 p2uv = new Vector2(1.0f, 0.75f);
            Vector2 p3uv = new Vector2(1.0f, 0.25f);
            Vector2 p4uv = new Vector2(0.5f, 0.0f);
            Vector3 p5uv = new Vector3(0.0f, 0.25f);
            Vector3 p6uv = new Vector3(0.0f, 0.75f);

            #endregion

            #region Unit Path

            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            int currentVertexCount = -1;
            foreach (Vector3 point in vectorList)
            {
                // 6 Points around point
                Vector3 p1 = new Vector3(point.x, 0.1f, (point.z + _tile_s));
                uvs.Add(p1uv);
                vertices.Add(p1);
                currentVertexCount++;
                int idx1 = currentVertexCount;

                Vector3 p2 = new Vector3(point.x + _tile_w_med, 0.1f, (point.z + _tile_s_med));
                uvs.Add(p2uv);
                vertices.Add(p2);
                currentVertexCount++;
                int idx2 = currentVertexCount;

                Vector3 p3 = new Vector3(p2.x, 0.1f, point.z - _tile_s_med);
                uvs.Add(p3uv);
                vertices.Add(p3);
                currentVertexCount++;
                int idx3 = currentVertexCount;

                Vector3 p4 = new Vector3(point.x, 0.1f, point.z - _tile_s);
                uvs.Add(p4uv);
                vertices.Add(p4);
                currentVertexCount++;
                int idx4 = currentVertexCount;

                Vector3 p5 = new Vector3(point.x - _tile_w_med, 0.1f, p3.z);
                uvs.Add(p5uv);
                vertices.Add(p5);
                currentVertexCount++;
                int idx5 = currentVertexCount;

                Vector3 p6 = new Vector3(p5.x, 0.1f, p2.z);
                uvs.Add(p6uv);
                vertices.Add(p6);
                currentVertexCount++;
                int idx6 = currentVertexCount;

                // 4 triangles to make surface
                // {1,2,3}, {1,3,6}, {6,3,4}, {6,4,5}
                triangles.Add(idx1); triangles.Add(idx2); triangles.Add(idx3);
                triangles.Add(idx1); triangles.Add(idx3); triangles.Add(idx6);
                triangles.Add(idx6); triangles.Add(idx3); triangles.Add(idx4);
                triangles.Add(idx6); triangles.Add(idx4); triangles.Add(idx5);
            }

            List<Vector3> normals = new List<Vector3>();
            for (int i = 0; i < vertices.Count; i++)
            {
                normals.Add(Vector3.up);
            }

            // Create and return mesh
            Mesh goMesh = new Mesh();
            goMesh.vertices = vertices.ToArray();
            goMesh.triangles = triangles.ToArray();
            goMesh.normals = normals.ToArray();
            goMesh.uv = uvs.ToArray();
            _unitPathFilter.sharedMesh = goMesh;

            #endregion

            ShowUnitPath();
        }

        public void ShowUnitPath()
        {
            unitPathObject.SetActive(true);
        }

        public void HideUnitPath()
        {
            unitPathObject.SetActive(false);
        }

        /// <summary>
        /// Moves the world camera far off to x = -10000 with its helper disabled, so none of the
        /// world is in view.
        /// </summary>
        private void HideEverything()
        {
            _camHelper.enabled = false;
            _camObj.transform.position = new Vector3(-10000, 0, 0);
        }

        /// <summary>
        /// Replaces the prefab reference with a scene instance, then scales it so its footprint
        /// fits inside one tile.
        /// </summary>
        private void InitSelector()
        {
            selectorObject = (GameObject)Instantiate(selectorObject, new Vector3(0, 0, 0), new Quaternion());

            MeshRenderer meshRenderer = selectorObject.GetComponent<MeshRenderer>();
            // These are ratios of mesh size to tile size. Example: a 2 by 2 mesh with _tile_w
            // 1.732 and _tile_height 2 gives 1.155 and 1.0.
            float scaleX = (meshRenderer.bounds.size.x) / _tile_w;
            float scaleZ = (meshRenderer.bounds.size.z) / _tile_height;
            float minScale = scaleX;
            if (scaleZ > scaleX)
            {
                minScale = scaleZ;
            }
            // minScale holds the larger ratio, so dividing by it makes the tighter axis fit
            // exactly. In the example the mesh becomes 1.732 by 1.732, which fits within 1.732 by
            // 2.
            meshRenderer.transform.localScale = new Vector3(1f/minScale, 1, 1f/minScale);
        }

        /// <summary>
        /// Number of vertices per mountain.
        /// </summary>
        private void InitNumVerticesPerMountain()
        {
            // Counts the vertices in a hexagonal grid whose rows grow by one up to the middle row
            // and then shrink by one.
            tessellationLevel = worldParam.tessellationLevel;

            // Example: at tessellation level 2 there are 9 rows. The first row has 5 vertices.
            int numHexaPerLine = (int)Math.Pow(2, tessellationLevel) * 2 + 1;
            int numVerticesPerLine = (int)Math.Pow(2, tessellationLevel);     //2^2 = 4
            int numVerticesCurLine = (int)Math.Pow(2, tessellationLevel) + 1; //2^2 + 1 = 5

            int mountainsNumVertices = 0;
            for (int lineCount = 0; lineCount < numHexaPerLine; lineCount++)
            {
                for (int vertexCount = 0; vertexCount < numVerticesCurLine; vertexCount++)
                {
                    mountainsNumVertices += 1;
                }

                // Rows grow while lineCount is below 2^level and shrink after that. At level 2 the
                // rows hold 5, 6, 7, 8, 9, 8, 7, 6 and 5 vertices, a total of 61.
                if (lineCount < numVerticesPerLine)
                {
                    numVerticesCurLine += 1;
                }
                else
                {
                    numVerticesCurLine -= 1;
                }
            }

            numVerticesPerMountain = mountainsNumVertices;
        }

        /// <summary>
        /// Args given in unit.
        /// </summary>
        /// <param name="tile_size"> aka the side length of a tile. </param>
        private void InitHexWorld(float tile_size)
        {
            // Tiles are pointy-topped with side s. Example for s = 1: _tile_s_med 0.5, _tile_h
            // 0.5, _tile_height 2, _tile_r ≈ 0.866 and _tile_m ≈ 0.577.
            _tile_s = tile_size;
            _tile_s_med = _tile_s * 0.5f;

            _tile_h = Mathf.Sin(Mathf.PI / 6f) * _tile_s;
            _tile_height = _tile_s * 2f;

            _tile_r = Mathf.Cos(Mathf.PI / 6f) * _tile_s;
            _tile_m = _tile_h / _tile_r;

            // The width of a pointy-top hex is √3·s, which is ≈ 1.732 for s = 1. Half of that,
            // 0.866, equals _tile_r.
            _tile_w = Mathf.Sqrt(3f) / 2f * _tile_height;
            _tile_w_med = _tile_w * 0.5f;

            // The vertical distance between row centres is three quarters of the tile height, 1.5
            // for s = 1.
            _tile_h_75 = _tile_height * 0.75f;
        }

        /// <summary>
        /// Maps a planar position to a hex by first finding a rectangular cell that is one hex wide
        /// (2·_tile_r) and one row tall (_tile_h + _tile_s). Sloped edges of slope _tile_m then
        /// move corner points into neighbouring hexes.
        /// </summary>
        public HexPoint PixelToHex(float x, float y)
        {
            HexPoint ht = new HexPoint(0, 0);

            // The cell column and row are truncated toward zero. xg and yg are the offsets inside
            // that cell.
            float xc = (int)(x / (2f * _tile_r));
            float yc = (int)(y / (_tile_h + _tile_s));

            float xg = x % (2f * _tile_r);
            float yg = y % (_tile_h + _tile_s);
            // Even and odd rows are split differently because odd rows are shifted by half a hex.
            if (((int)yc & 1) == 0)
            {
                ht.x = (int)xc;
                ht.y = (int)yc;

                // Below the falling line from (0, _tile_h), a point belongs to the hex one column
                // left and one row down. Example for s = 1 at (1.0, 1.0): the cell is (0, 0) with
                // offsets (1.0, 1.0), and since 1.0 is not below -0.077 or 0.077, the result stays
                // (0, 0).
                if (yg < _tile_h - xg * _tile_m)
                {
                    ht.x = (int)xc - 1;
                    ht.y = (int)yc - 1;
                }
                // Above the line rising from (0,-_tile_h) the point is in the upper-right
                // neighbour, in the row above with the same column.
                if (yg < -_tile_h + xg * _tile_m)
                {
                    ht.x = (int)xc;
                    ht.y = (int)yc - 1;
                }
            }
            else
            {
                // In odd rows the cell is split at its middle. Each half has one sloped edge that
                // separates the row below from this row. Example: (1.0, 2.0) gives cell (0, 1)
                // with yg 0.5, which is not below 0.423, so the result is (0, 1).
                if (xg >= _tile_r)
                {
                    if (yg < 2 * _tile_h - xg * _tile_m)
                    {
                        ht.x = (int)xc;
                        ht.y = (int)yc - 1;
                    }
                    else
                    {
                        ht.x = (int)xc;
                        ht.y = (int)yc;
                    }
                }
                else
                {
                    if (yg < xg * _tile_m)
                    {
                        ht.x = (int)xc;
                        ht.y = (int)yc - 1;
                    }
                    else
                    {
                        ht.x = (int)xc - 1;
                        ht.y = (int)yc;
                    }
                }
            }

            return ht;
        }


        public Vector2 HexToPixel(int x, int y)
        {
            // Odd rows are shifted right by half a tile width. Every hex centre is offset by half
            // a width and one side length, so hex (0, 0) sits at (_tile_w_med, _tile_s). Example
            // for s = 1: hex (2, 1) maps to (5.196, 2.5).
            float pixelX = _tile_w * x + _tile_w_med + (y % 2) * _tile_w_med;
            // Board y becomes the planar second coordinate. The Vector3 overloads below put it
            // into world z.
            float pixelY = ((y) * _tile_h_75) + _tile_s;

            Vector2 pixel = new Vector2(pixelX, pixelY);
            return pixel;
        }

        /// <summary>
        /// Same formula as HexToPixel, with the board's second axis placed in world z and the
        /// height set to 0.
        /// </summary>
        public Vector3 HexToPixel3(int x, int y)
        {
            float pixelX = _tile_w * x + _tile_w_med + (y % 2) * _tile_w_med;
            float pixelY = ((y) * _tile_h_75) + _tile_s;

            Vector3 pixel = new Vector3(pixelX, 0, pixelY);
            return pixel;
        }

        public Vector3 HexToPixel3(HexPoint pt)
        {
            float pixelX = _tile_w * pt.x + _tile_w_med + (pt.y % 2) * _tile_w_med;
            float pixelY = ((pt.y) * _tile_h_75) + _tile_s;

            Vector3 pixel = new Vector3(pixelX, 0, pixelY);
            return pixel;
        }

        /// <summary>
        /// Same as the plain overload, but the given height is used as world y.
        /// </summary>
        public Vector3 HexToPixel3(HexPoint pt, float height)
        {
            float pixelX = _tile_w * pt.x + _tile_w_med + (pt.y % 2) * _tile_w_med;
            float pixelY = ((pt.y) * _tile_h_75) + _tile_s;

            Vector3 pixel = new Vector3(pixelX, height, pixelY);
            return pixel;
        }

        public Vector3 HexToPixel3(int x, int y, float height)
        {
            float pixelX = _tile_w * x + _tile_w_med + (y % 2) * _tile_w_med;
            float pixelY = ((y) * _tile_h_75) + _tile_s;

            Vector3 pixel = new Vector3(pixelX, height, pixelY);
            return pixel;
        }

        #endregion

        /// <summary>
        /// Combines PixelToHex with the bounds-checked lookup, so a position that falls outside the
        /// map returns null instead of throwing.
        /// </summary>
        public HexData PixelToHexData(float x, float y)
        {
            HexPoint pt = PixelToHex(x, y);
            HexData hexData = GetHexData(pt);

            return hexData;
        }
    }
}
