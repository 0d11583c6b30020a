/*
 * Paints the explored hex world into one RGBA texture shared by a small and a large RawImage, and
 * turns clicks on the large one into camera moves. InitBigMap sizes the texture, reads the pixel
 * arrays of three hexagon sprites and draws every visible hex. The three UpdateBigMap overloads
 * repaint one hex, a list of hexes or the whole grid into the cached bigMapColors array, then
 * upload it. Each pass widens a bounding box of visible hexes, kept in grid cells and in texture
 * pixels. That box becomes the uvRect of both images, so only the explored area is shown. After a
 * failure in InitBigMap, isOnError makes every update return at once.
 */
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    public class UIMiniMapHelper : MonoBehaviour
    {
        public GameObject panelMiniMap;
        public GameObject panelBigMap;
        public RawImage miniMap;
        public RawImage bigMap;
        public Texture2D hexagon;
        /// <summary>
        /// Pixel array of the hexagon mask sprite, refilled by InitBigMap; a pixel with alpha above
        /// zero marks where a hex is painted.
        /// </summary>
        public Color32[] hexagonColors;

        public Texture2D hexagonDanger;
        /// <summary>
        /// Read with the same index as hexagonColors, so the danger and unit sprites need at least
        /// as many pixels as the hexagon sprite.
        /// </summary>
        public Color32[] dangerColors;

        public Texture2D hexagonUnit;
        public Color32[] unitColors;

        private Texture2D mapTexture;
        /// <summary>
        /// CPU copy of every texture pixel in row-major order; each draw writes here first, then
        /// the whole array is uploaded.
        /// </summary>
        private Color32[] bigMapColors;
        /// <summary>
        /// Bounding box of visible hexes in grid cells. InitBigMap starts it inverted (min at the
        /// world size, max at 0) so the first visible hex sets it, and later updates only ever
        /// widen it.
        /// </summary>
        public float minX, minY, maxX, maxY;
        /// <summary>
        /// The same box in texture pixels; these are normalised into the uvRect of both images and
        /// also drive click mapping.
        /// </summary>
        public float minUVx, minUVy, maxUVx, maxUVy;
        /// <summary>
        /// hexHeight is three quarters of the sprite height, so rows overlap and interlock;
        /// hexWidthMed is the half-width shift applied to odd rows.
        /// </summary>
        private int hexHeight, hexWidth, hexWidthMed, textWidth, textHeight;
        /// <summary>
        /// Set only at the end of a successful InitBigMap; while it is false, each update overload
        /// calls InitBigMap first.
        /// </summary>
        private bool isInitialized = false;
        public bool showEnemyUnits;
        public bool showPlayerUnits;

        private Color32 desertColor = new Color(0.9f, 0.7f, 0);
        private Color32 forestColor = new Color(0, 0.5f, 0);
        private Color32 waterColor = new Color(0, 0.5f, 1);
        private Color32 plainColor = new Color(0.9f, 0.8f, 0.1f);
        private Color32 transparentColor = new Color(0, 0, 0, 0);
        private Color32 mountainColor = Color.gray;
        private Color32 cityColor = Color.black;

        /// <summary>
        /// Half a hex width in world units: sqrt(3)/2 * hexSize, about 0.866 when hexSize is 1.
        /// </summary>
        private float tile_width_med;

        /// <summary>
        /// World units per texture pixel on each axis; ClickOnBigMap multiplies by them to turn a
        /// texture position into a world position.
        /// </summary>
        private float ratioX;
        private float ratioY;

        /// <summary>
        /// Set when InitBigMap throws; from then on every UpdateBigMap overload returns without
        /// drawing.
        /// </summary>
        public bool isOnError = false;

        /// <summary>
        /// Toggles the window, but ignores the request while the world is processing the end of a
        /// turn.
        /// </summary>
        public void ShowHide()
        {
            if (!HexWorld.instance.isEndOfTurn)
            {
                if (this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    this.gameObject.SetActive(true);
                }
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Afterwards exactly one panel is active; if the mini panel was inactive, whatever the big
        /// panel's state, the mini panel is the one shown.
        /// </summary>
        public void SwitchMap()
        {
            if (panelMiniMap.activeSelf)
            {
                panelBigMap.SetActive(true);
                panelMiniMap.SetActive(false);
            }
            else
            { 
                panelMiniMap.SetActive(true);
                panelBigMap.SetActive(false);
            }

        }

        /// <summary>
        /// Builds the texture from scratch: it sizes it to the world, computes the world-per-pixel
        /// ratios, clears it and draws every visible hex with its terrain or territory colour,
        /// without unit markers. It then sets the view rectangle and informs the world so camera
        /// limits follow.
        /// </summary>
        public void InitBigMap()
        {
            try
            {
                mapTexture = null;

                // Equals sqrt(3)/2 * hexSize; two of these make one full hex width in world space.
                tile_width_med = Mathf.Sqrt(3) / 2 * (HexWorld.instance.hexSize * 2) * 0.5f;

                // Inverted start values so that Math.Min and Math.Max below can only tighten
                // toward the first visible hex.
                minX = HexWorld.instance.worldHexWidth;
                minY = HexWorld.instance.worldHexHeight;
                maxX = 0;
                maxY = 0;

                // Example: a 32×32 sprite on a 10×8 world gives hexHeight 24, hexWidthMed 16,
                // textWidth 32*10+16 = 336 and textHeight 24*8+2 = 194. The extra half width
                // leaves room for the shifted odd rows.
                hexHeight = (int)(hexagon.height * 0.75f);
                hexWidth = hexagon.width;
                hexWidthMed = hexWidth / 2;
                textWidth = hexWidth * HexWorld.instance.worldHexWidth + hexWidthMed;
                textHeight = hexHeight * HexWorld.instance.worldHexHeight + 2;

                // World extent of the whole map: the position of the last hex plus one full hex
                // width and two hexSize. Dividing by the texture size gives world units per
                // texture pixel.
                var coord = HexWorld.instance.HexToPixel(HexWorld.instance.worldHexWidth - 1, HexWorld.instance.worldHexHeight - 1);
                coord.x += tile_width_med * 2;
                coord.y += HexWorld.instance.hexSize * 2;
                ratioX = coord.x / textWidth;
                ratioY = coord.y / textHeight;

                // Created without mipmaps.
                mapTexture = new Texture2D(textWidth, textHeight, TextureFormat.RGBA32, false);

                // Both images share one texture, so a single upload refreshes the mini map and the
                // big map together.
                bigMap.texture = mapTexture;
                miniMap.texture = mapTexture;

                // The array has textWidth*textHeight entries; filling it with transparent pixels
                // keeps unexplored parts of the map invisible.
                bigMapColors = mapTexture.GetPixels32();
                for (int i = 0; i < bigMapColors.Length; i++)
                {
                    bigMapColors[i] = transparentColor;
                }

                // GetPixels32 throws on a sprite that isn't readable, which ends up in the catch
                // below and disables the mini map.
                hexagonColors = hexagon.GetPixels32();
                dangerColors = hexagonDanger.GetPixels32();
                unitColors = hexagonUnit.GetPixels32();

                minUVx = textWidth;
                minUVy = textHeight;
                maxUVx = 0;
                maxUVy = 0;

                for (int h = 0; h < HexWorld.instance.worldHexHeight; h++)
                {
                    // Odd rows shift right by half a hex. Example with the sizes above: row 3 gets
                    // decalX 16 and startY 72.
                    int decalX = (h % 2) * hexWidthMed;
                    var startY = h * hexHeight;

                    for (int w = 0; w < HexWorld.instance.worldHexWidth; w++)
                    {
                        var hex = HexWorld.instance._hexes[w, h];
                        if (hex.visibility == HexVisibility.Visible)
                        {
                            Color color = transparentColor;
                            minX = Math.Min(minX, w);
                            maxX = Math.Max(maxX, w);
                            minY = Math.Min(minY, h);
                            maxY = Math.Max(maxY, h);

                            // Unclaimed hexes are coloured by biome: ocean and lake are water,
                            // mountain is grey and every other biome is forest green. Claimed
                            // hexes are black when they hold a city, otherwise they take the
                            // owner's colour.
                            if (hex.territory == null)
                            {
                                switch (hex.biome)
                                {
                                    case BiomeEnum.Ocean:
                                    case BiomeEnum.Lake:
                                        color = waterColor;
                                        break;
                                    case BiomeEnum.Mountain:
                                        color = mountainColor;
                                        break;
                                    default:
                                        color = forestColor;
                                        break;
                                }
                            }
                            else
                            {
                                if (hex.city != null)
                                {
                                    color = cityColor;
                                }
                                else
                                {
                                    color = hex.territory.owner.color;
                                }
                            }

                            // Index of the cell's top-left pixel in the flat array. Example:
                            // column 2 of row 3 gives startX 2*32+16 = 80 and drawPos 72*336+80 =
                            // 24272.
                            int startX = w * hexWidth + decalX;
                            int drawPos = startY * textWidth + startX;
                            int hexColorPosition = 0;
                            // The loops run hexWidth times on both axes, so they read the sprite
                            // as square (width × width pixels).
                            for (int y = 0; y < hexWidth; y++)
                            {
                                for (int x = 0; x < hexWidth; x++)
                                {
                                    Color32 hexColor = hexagonColors[hexColorPosition];
                                    // Only opaque mask pixels are written, so the transparent
                                    // corners keep the pixels neighbouring hexes drew there.
                                    if (hexColor.a > 0)
                                    {
                                        bigMapColors[drawPos + x] = color;
                                    }
                                    hexColorPosition++;
                                }
                                // Advance one texture row; x restarts at the cell's left edge.
                                drawPos += textWidth;
                            }

                            // Widens the pixel bounding box by this cell, including its overlap
                            // margin at the bottom.
                            minUVx = Math.Min(minUVx, startX);
                            minUVy = Math.Min(minUVy, startY);
                            maxUVx = Math.Max(maxUVx, startX + hexWidth);
                            maxUVy = Math.Max(maxUVy, startY + hexHeight + 2);
                        }
                    }
                }

                // One upload after the whole grid is drawn, rather than one per hex.
                mapTexture.SetPixels32(bigMapColors);
                mapTexture.Apply();

                // Converts the pixel box to 0..1 UV space. Example: minUVx 80 and maxUVx 176 on a
                // 336-wide texture give x ≈ 0.238 and width ≈ 0.286.
                Rect rect = new Rect();
                rect.x = (float)minUVx / (float)textWidth;
                rect.y = (float)minUVy / (float)textHeight;
                rect.width = (float)(maxUVx - minUVx) / (float)textWidth;
                rect.height = (float)(maxUVy - minUVy) / (float)textHeight;
                miniMap.uvRect = rect;
                bigMap.uvRect = rect;

                // The flag is set before the world is asked to refresh camera limits, so a call
                // back into UpdateBigMap won't start InitBigMap again.
                isInitialized = true;
                HexWorld.instance.UpdateCameraMinMax();
            }
            catch (Exception ex)
            {
                // Once the error flag is set, every later update returns at once. The message and
                // stack trace are logged and the world is told to disable the mini map.
                isOnError = true;
                var message = Utils.Utils.GetExceptionMessage(ex);
                message += ex.StackTrace;
                Global.WriteLog("Error InitBigMap : " + message);
                HexWorld.instance.DisableMiniMap();
            }
        }

        /// <summary>
        /// Repaints one hex with its terrain or territory colour, or with a unit marker when the
        /// matching toggle is on. It uploads the texture and widens the view box when the hex lies
        /// on or outside it.
        /// </summary>
        public void UpdateBigMap(HexData hex)
        {
            if (isOnError)
            {
                return;
            }
            if (!isInitialized)
            {
                InitBigMap();
            }

            // Same layout rules as InitBigMap: odd rows shift by half a hex, and rows step by
            // three quarters of the sprite height.
            int decalX = (hex.worldPosition.y % 2) * hexWidthMed;
            int startY = hex.worldPosition.y * hexHeight;

            int startX = hex.worldPosition.x * hexWidth + decalX;
            int drawPos = startY * textWidth + startX;

            if (hex.visibility == HexVisibility.Visible)
            {
                Color32 color;
                if (hex.territory == null)
                {
                    switch (hex.biome)
                    {
                        case BiomeEnum.Ocean:
                        case BiomeEnum.Lake:
                            color = waterColor;
                            break;
                        case BiomeEnum.Mountain:
                            color = mountainColor;
                            break;
                        default:
                            color = forestColor;
                            break;
                    }
                }
                else
                {
                    if (hex.city != null)
                    {
                        color = cityColor;
                    }
                    else
                    {
                        color = hex.territory.owner.color;
                    }
                }

                bool isEnemyTerritory = false;
                bool isPlayerTerritory = false;

                // Only the first unit on the hex decides the marker. The user's own unit gives the
                // player marker, and a unit whose owner is at war with the user gives the danger
                // marker; any other relation gives no marker.
                if (hex.units.Count > 0)
                {
                    if (hex.units[0].owner == Global.userPlayer)
                    {
                        isPlayerTerritory = true;
                    }
                    else if (Global.userPlayer.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                    {
                        isEnemyTerritory = true;
                    }
                }

                Color32 hexColor;
                int hexColorPosition = 0;
                // The sprite is read as square here too; both loops use its width.
                for (int y = 0; y < hexagon.width; y++)
                {
                    for (int x = 0; x < hexagon.width; x++)
                    {
                        hexColor = hexagonColors[hexColorPosition];
                        if (hexColor.a > 0)
                        {
                            // A marker sprite pixel replaces the territory colour only when its
                            // toggle is on; with the toggles off, the plain colour is drawn.
                            if (isEnemyTerritory && showEnemyUnits)
                            {
                                bigMapColors[drawPos + x] = dangerColors[hexColorPosition];
                            }
                            else if (isPlayerTerritory && showPlayerUnits)
                            {
                                bigMapColors[drawPos + x] = unitColors[hexColorPosition];
                            }
                            else
                            {
                                bigMapColors[drawPos + x] = color;
                            }
                        }
                        
                        hexColorPosition++;
                    }
                    drawPos += textWidth;
                }
            }
            else
            {
                bigMapColors[drawPos] = transparentColor;
            }

            // The whole array is uploaded even when only one hex changed.
            mapTexture.SetPixels32(bigMapColors);
            mapTexture.Apply();

            // Comparisons are strict, so a hex on the edge of the box also takes the update
            // branch. Example: with minX 2, a hex at x = 2 recomputes the rectangle even though
            // the bounds stay the same.
            if (hex.worldPosition.x > minX && hex.worldPosition.y > minY && hex.worldPosition.x < maxX && hex.worldPosition.y < maxY)
            {
                //NO UPDATE CAMERA MIN MAX
            }
            else
            {
                minX = Math.Min(minX, hex.worldPosition.x);
                maxX = Math.Max(maxX, hex.worldPosition.x);
                minY = Math.Min(minY, hex.worldPosition.y);
                maxY = Math.Max(maxY, hex.worldPosition.y);

                minUVx = Math.Min(minUVx, startX);
                minUVy = Math.Min(minUVy, startY);
                maxUVx = Math.Max(maxUVx, startX + hexWidth);
                maxUVy = Math.Max(maxUVy, startY + hexHeight + 2);

                // Same pixel-to-UV conversion as in InitBigMap, applied to both images.
                Rect rect = new Rect();
                rect.x = (float)minUVx / (float)textWidth;
                rect.y = (float)minUVy / (float)textHeight;
                rect.width = (float)(maxUVx - minUVx) / (float)textWidth;
                rect.height = (float)(maxUVy - minUVy) / (float)textHeight;
                miniMap.uvRect = rect;
                bigMap.uvRect = rect;
                HexWorld.instance.UpdateCameraMinMax();
            }
        }

        /// <summary>
        /// Batch form of the single-hex overload: it draws every listed hex into the array and
        /// uploads and re-frames once at the end.
        /// </summary>
        public void UpdateBigMap(List<HexData> hexes)
        {
            if (isOnError)
            {
                return;
            }
            if (!isInitialized)
            {
                InitBigMap();
            }

            foreach (var hex in hexes)
            {
                int decalX = (hex.worldPosition.y % 2) * hexWidthMed;
                int startY = hex.worldPosition.y * hexHeight;

                int startX = hex.worldPosition.x * hexWidth + decalX;
                int drawPos = startY * textWidth + startX;

                // Grid bounds widen for each listed hex before its visibility is checked; pixel
                // bounds below widen only for visible hexes.
                minX = Math.Min(minX, hex.worldPosition.x);
                maxX = Math.Max(maxX, hex.worldPosition.x);
                minY = Math.Min(minY, hex.worldPosition.y);
                maxY = Math.Max(maxY, hex.worldPosition.y);

                if (hex.visibility == HexVisibility.Visible)
                {
                    Color32 color;
                    if (hex.territory == null)
                    {
                        switch (hex.biome)
                        {
                            case BiomeEnum.Ocean:
                            case BiomeEnum.Lake:
                                color = waterColor;
                                break;
                            case BiomeEnum.Mountain:
                                color = mountainColor;
                                break;
                            default:
                                color = forestColor;
                                break;
                        }
                    }
                    else
                    {
                        if (hex.city != null)
                        {
                            color = cityColor;
                        }
                        else
                        {
                            color = hex.territory.owner.color;
                        }
                    }

                    bool isEnemyTerritory = false;
                    bool isPlayerTerritory = false;

                    if (hex.units.Count > 0)
                    {
                        if (hex.units[0].owner == Global.userPlayer)
                        {
                            isPlayerTerritory = true;
                        }
                        else if (Global.userPlayer.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                        {
                            isEnemyTerritory = true;
                        }
                    }

                    Color32 hexColor;
                    int hexColorPosition = 0;
                    for (int y = 0; y < hexagon.width; y++)
                    {
                        for (int x = 0; x < hexagon.width; x++)
                        {
                            hexColor = hexagonColors[hexColorPosition];

                            if (hexColor.a > 0)
                            {
                                if (isEnemyTerritory && showEnemyUnits)
                                {
                                    bigMapColors[drawPos + x] = dangerColors[hexColorPosition];
                                }
                                else if (isPlayerTerritory && showPlayerUnits)
                                {
                                    bigMapColors[drawPos + x] = unitColors[hexColorPosition];
                                }
                                else
                                {
                                    bigMapColors[drawPos + x] = color;
                                }
                            }

                            hexColorPosition++;
                        }
                        drawPos += textWidth;
                    }

                    minUVx = Math.Min(minUVx, startX);
                    minUVy = Math.Min(minUVy, startY);
                    maxUVx = Math.Max(maxUVx, startX + hexWidth);
                    maxUVy = Math.Max(maxUVy, startY + hexHeight + 2);
                }
                else
                {
                    bigMapColors[drawPos] = transparentColor;
                }
            }

            // A single upload covers the whole list, however many hexes changed.
            mapTexture.SetPixels32(bigMapColors);
            mapTexture.Apply();

            Rect rect = new Rect();
            rect.x = (float)minUVx / (float)textWidth;
            rect.y = (float)minUVy / (float)textHeight;
            rect.width = (float)(maxUVx - minUVx) / (float)textWidth;
            rect.height = (float)(maxUVy - minUVy) / (float)textHeight;
            miniMap.uvRect = rect;
            bigMap.uvRect = rect;

            HexWorld.instance.UpdateCameraMinMax();
        }

        /// <summary>
        /// Redraws every visible hex, with unit markers, and refreshes the view box; the unit
        /// toggles call it so markers appear or vanish at once. Cells that aren't visible are left
        /// untouched.
        /// </summary>
        public void UpdateBigMap()
        {
            if (isOnError)
            {
                return;
            }

            if (!isInitialized)
            {
                InitBigMap();
            }

            for (int h = 0; h < HexWorld.instance.worldHexHeight; h++)
            {
                int decalX = (h % 2) * hexWidthMed;
                var startY = h * hexHeight;

                for (int w = 0; w < HexWorld.instance.worldHexWidth; w++)
                {
                    var hex = HexWorld.instance._hexes[w, h];
                    if (hex.visibility == HexVisibility.Visible)
                    {
                        Color color = transparentColor;
                        minX = Math.Min(minX, w);
                        maxX = Math.Max(maxX, w);
                        minY = Math.Min(minY, h);
                        maxY = Math.Max(maxY, h);

                        if (hex.territory == null)
                        {
                            switch (hex.biome)
                            {
                                case BiomeEnum.Ocean:
                                case BiomeEnum.Lake:
                                    color = waterColor;
                                    break;
                                case BiomeEnum.Mountain:
                                    color = mountainColor;
                                    break;
                                default:
                                    color = forestColor;
                                    break;
                            }
                        }
                        else
                        {
                            if (hex.city != null)
                            {
                                color = cityColor;
                            }
                            else
                            {
                                color = hex.territory.owner.color;
                            }
                        }

                        bool isEnemyTerritory = false;
                        bool isPlayerTerritory = false;

                        if (hex.units.Count > 0)
                        {
                            if (hex.units[0].owner == Global.userPlayer)
                            {
                                isPlayerTerritory = true;
                            }
                            else if (Global.userPlayer.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                            {
                                isEnemyTerritory = true;
                            }
                        }

                        int startX = w * hexWidth + decalX;
                        int drawPos = startY * textWidth + startX;
                        int hexColorPosition = 0;
                        Color32 hexColor;
                        for (int y = 0; y < hexWidth; y++)
                        {
                            for (int x = 0; x < hexWidth; x++)
                            {
                                hexColor = hexagonColors[hexColorPosition];

                                if (hexColor.a > 0)
                                {
                                    if (isEnemyTerritory && showEnemyUnits)
                                    {
                                        bigMapColors[drawPos + x] = dangerColors[hexColorPosition];
                                    }
                                    else if (isPlayerTerritory && showPlayerUnits)
                                    {
                                        bigMapColors[drawPos + x] = unitColors[hexColorPosition];
                                    }
                                    else
                                    {
                                        bigMapColors[drawPos + x] = color;
                                    }
                                }

                                hexColorPosition++;
                            }
                            drawPos += textWidth;
                        }

                        minUVx = Math.Min(minUVx, startX);
                        minUVy = Math.Min(minUVy, startY);
                        maxUVx = Math.Max(maxUVx, startX + hexWidth);
                        maxUVy = Math.Max(maxUVy, startY + hexHeight + 2);
                    }
                }
            }

            mapTexture.SetPixels32(bigMapColors);
            mapTexture.Apply();

            Rect rect = new Rect();
            rect.x = (float)minUVx / (float)textWidth;
            rect.y = (float)minUVy / (float)textHeight;
            rect.width = (float)(maxUVx - minUVx) / (float)textWidth;
            rect.height = (float)(maxUVy - minUVy) / (float)textHeight;
            miniMap.uvRect = rect;
            bigMap.uvRect = rect;

            HexWorld.instance.UpdateCameraMinMax();
        }

        /// <summary>
        /// Maps a click on the big map to a world position: screen point to local rectangle point,
        /// then to texture pixel, then to world coordinates. It moves the camera there and toggles
        /// the window.
        /// </summary>
        public void ClickOnBigMap(BaseEventData e)
        {
            var pointerData = (PointerEventData)e;

            Vector2 localCursor;
            // A null camera is what RectTransformUtility expects for a Screen Space - Overlay
            // canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(bigMap.rectTransform, pointerData.position, null, out localCursor);

            float x = localCursor.x;
            float y = localCursor.y;

            // Local coordinates are measured from the pivot; adding half the size puts the origin
            // at the bottom-left corner, which holds when the pivot is centred.
            x += bigMap.rectTransform.rect.width / 2;
            y += bigMap.rectTransform.rect.height / 2;

            var minUV = new Vector2(minUVx, minUVy);
            var maxUV = new Vector2(maxUVx, maxUVy);

            // Displayed pixels per texture pixel of the visible UV span; these locals shadow the
            // fields, which are reached below through this.
            var ratioX = bigMap.rectTransform.rect.width / (maxUV.x - minUV.x);
            var ratioY = bigMap.rectTransform.rect.height / (maxUV.y - minUV.y);

            // Example: a 400-wide map showing a 200-pixel span gives ratio 2, so a click at x =
            // 100 lands 50 texture pixels right of minUVx. The result is then scaled to world
            // units; the map's vertical axis becomes world z.
            var target = new Vector3((minUV.x + x / ratioX) * this.ratioX, 0f, (minUV.y + y / ratioY) * this.ratioY);
            CameraHelper.instance.MoveToPosition(target);
            // Toggles the window after the jump, which closes it unless the world is at end of
            // turn.
            ShowHide();
        }

        /// <summary>
        /// Storing the flag alone changes nothing on screen; the full redraw applies it to every
        /// visible hex.
        /// </summary>
        public void ShowHideEnemyUnits(bool value)
        {
            showEnemyUnits = value;
            UpdateBigMap();
        }

        public void ShowHidePlayerUnits(bool value)
        {
            showPlayerUnits = value;
            UpdateBigMap();
        }
    }
}
