/*
 * Shows a terrain tooltip for the hex under a screen point and provides switches that turn debug
 * layers on and off. ShowHexTooltip turns a screen position, or a raycast hit it is given, into a
 * world point. It maps that point to a hex with PixelToHex and reads the hex's HexData. For a
 * visible hex it passes the translated biome name, food and production yields and resource icon to
 * _hexToolTipHelper, which HideTooltipHelper hides again. Each Debug_ method inverts the active
 * state of a scene object, or of each map's parent.
 */
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        /// <summary>
        /// Generic callback that receives one value of type T.
        /// </summary>
        public delegate void CallBack<T> (T value);

        /// <summary>
        /// x and y are screen coordinates: they drive the raycast when hit is null and are always
        /// used as the tooltip position. A caller that already has a hit can pass it to skip the
        /// raycast.
        /// </summary>
        public void ShowHexTooltip (float x, float y, RaycastHit? hit)
        {
            if (hit == null)
            {
                // Casts from the main camera through the screen point. If nothing with a collider
                // is hit, the method returns without touching the tooltip.
                Ray ray = UnityEngine.Camera.main.ScreenPointToRay (new Vector3 (x, y, 0));
                RaycastHit hitt;
                if (Physics.Raycast (ray, out hitt))
                {
                    hit = hitt;
                }
                else
                {
                    return;
                }
            }
            // Only the hit's world x and z are used, so the hex is found on the horizontal plane
            // and height plays no part.
            HexPoint point = PixelToHex (hit.Value.point.x, hit.Value.point.z);
            HexData data = GetHexData (point);
            // A point with no data, or a hex that is not currently Visible, shows nothing and
            // leaves any tooltip already on screen as it is.
            if (data != null)
            {
                if (data.visibility == HexVisibility.Visible)
                {
                    string name = string.Empty;
                    int foodAmount = 0;
                    int productionAmount = 0;
                    // Each biome sets a translated name and its yields: for example Forest gives
                    // food 1 and production 1, and Marsh gives food -1. A biome not listed here
                    // keeps an empty name and zero yields.
                    switch (data.biome)
                    {
                        case BiomeEnum.Desert:
                            name = translationManager.GetTranslation ("Desert");
                            break;
                        case BiomeEnum.Forest:
                            name = translationManager.GetTranslation ("Forest");
                            foodAmount = 1;
                            productionAmount = 1;
                            break;
                        case BiomeEnum.Grassland:
                            name = translationManager.GetTranslation ("Grassland");
                            foodAmount = 2;
                            break;
                        case BiomeEnum.Hill:
                            name = translationManager.GetTranslation ("Hill");
                            productionAmount = 2;
                            break;
                        case BiomeEnum.Ice:
                            name = translationManager.GetTranslation ("Ice");
                            break;
                        case BiomeEnum.Jungle:
                            name = translationManager.GetTranslation ("Jungle");
                            foodAmount = 2;
                            break;
                        case BiomeEnum.Lake:
                            name = translationManager.GetTranslation ("Lake");
                            foodAmount = 2;
                            break;
                        case BiomeEnum.Marsh:
                            name = translationManager.GetTranslation ("Marsh");
                            foodAmount = -1;
                            break;
                        case BiomeEnum.Mountain:
                            name = translationManager.GetTranslation ("Mountain");
                            break;
                        case BiomeEnum.Ocean:
                            name = translationManager.GetTranslation ("Ocean");
                            foodAmount = 1;
                            break;
                        case BiomeEnum.Plain:
                            name = translationManager.GetTranslation ("Plain");
                            foodAmount = 1;
                            productionAmount = 1;
                            break;
                        case BiomeEnum.Tundra:
                            name = translationManager.GetTranslation ("Tundra");
                            foodAmount = 1;
                            break;
                    }
                    _hexToolTipHelper.DisplayAt (x, y, name, foodAmount, productionAmount, GetResourceIcon(data.resourceType));
                }
            }
        }

        public void HideTooltipHelper ()
        {
            _hexToolTipHelper.Hide ();
        }


        public void Debug_Water ()
        {
            if (_waterObj.activeSelf)
                _waterObj.SetActive (false);
            else
                _waterObj.SetActive (true);
        }

        public void Debug_Cities ()
        {
            if (allCitiesObj.activeSelf)
                allCitiesObj.SetActive (false);
            else
                allCitiesObj.SetActive (true);
        }

        public void Debug_World ()
        {
            // Flips each map's parent separately, so maps that start in different states stay out
            // of step with each other.
            foreach (HexMap map in maps)
            {
                if (map.parent.gameObject.activeSelf)
                    map.parent.gameObject.SetActive (false);
                else
                    map.parent.gameObject.SetActive (true);
            }

        }

        public void Debug_Fog ()
        {
            if (_fogObj.activeSelf)
                _fogObj.SetActive (false);
            else
                _fogObj.SetActive (true);
        }

        public void Debug_Units ()
        {
            if (allUnitsObj.activeSelf)
                allUnitsObj.SetActive (false);
            else
                allUnitsObj.SetActive (true);
        }
    }

}
