/*
 * Sets up the world view's loading and turn-ending steps and reports the user player's statistics
 * to Unity Analytics. The coast and loading-progress prefab fields are each replaced by a scene
 * instance of themselves, so later code works on the instance. When the progress display signals
 * completion, the game starts. Ending a turn hides the open panels and then runs the end-of-turn
 * coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using DalreLor.MyCiv;
using DalreLor.Shared.Anim;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        private void ResizeCoast()
        {
            // The field now holds the instance rather than the prefab, so calling this twice would
            // clone the clone.
            coast = (GameObject)Instantiate(coast, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0.0f));
            MeshRenderer coast_mr = coast.GetComponent<MeshRenderer>();
            float coast_s = coast_mr.bounds.size.x / _tile_s;
            // Scales uniformly so the coast's width matches one tile: bounds 4 wide with _tile_s 2
            // gives coast_s 2 and scale 0.5, assuming the instance starts at unit scale.
            coast_mr.transform.localScale = new Vector3((1.0f / coast_s), (1.0f / coast_s), (1.0f / coast_s));
        }

        private void InitProgressLoading()
        {
            progressLoading = (GameObject)Instantiate(progressLoading, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0.0f));
            _progress = progressLoading.GetComponent<ProgressLoading>();
            _progress.SetPercent(0.0f, null);
            _progress.Show(0.0f, string.Empty);
            // Completion of the progress display is what starts the game, so StartGame is not
            // called directly here.
            _progress.ProgressCompleted += new ProgressLoading.ProgressCompletedEvent(_progress_ProgressCompleted);
        }

        void _progress_ProgressCompleted(object sender)
        {
            StartGame();
        }

        public void DoEndOfTurn()
        {
            // A new end of turn is ignored while one is running or a unit is still moving.
            if (!isEndOfTurn && !unitIsMoving)
            {
                switch (Global.gameState)
                {
                    case Global.GameStateEnum.World:
                    case Global.GameStateEnum.UnitSelected:
                        HideUnitActionPanel();
                        HideUICities();
                        HideUIPlayers();
                        HideUITroops();
                        HideUICommBoard();

                        // The big map is closed before the turn ends, but only when a human player
                        // exists.
                        if (!worldParam.onlyAI && miniMapHelper.gameObject.activeSelf && miniMapHelper.panelBigMap.gameObject.activeSelf)
                        {
                            miniMapHelper.SwitchMap();
                        }

                        StartCoroutine(EndOfTurn_New ());
                        break;

                }

            }
        }

        void SendPlayerStatistics()
        {
            string logName = "EndOfTurn";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("TurnNumber", Global.turnNumber);
            parameters.Add("NbCities", Global.userPlayer.cities.Count);
            parameters.Add("NbUnits", Global.userPlayer.units.Count);
            parameters.Add("UniqueBuildings", Global.userPlayer.uniqueBuildings.Count);
            parameters.Add("Population", Global.userPlayer.population);
            parameters.Add("CivilizationAge", Global.userPlayer.civilizationAge.age.ToString());
            parameters.Add("Technologies", Global.userPlayer.technologies.Count);
            parameters.Add("GoldPerTurn", Global.userPlayer.goldPerTurn);
            parameters.Add("SearchPerTurn", Global.userPlayer.searchPointPerTurn);
            parameters.Add("IsAtWar", Global.userPlayer.isAtWar);

            // Sends every value above as one "EndOfTurn" analytics event.
            Analytics.CustomEvent(logName, parameters);
        }
    }
}
