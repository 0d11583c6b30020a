/*
 * Shows the live stats of one selected unit and, when the viewer may see them, the units it
 * carries. InitFromUnit must run first because it stores the unit that every other method reads.
 * It fills the name and calls UpdateNumbers for the stat lines. If the viewer may see the cargo,
 * it then sets up the transport button and rebuilds the cargo list. UpdateNumbers and
 * UpdateTransportedUnits can be called again later to refresh the display.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    public class UIUnitInfoHelper : MonoBehaviour
    {
        /// <summary>
        /// Set only by InitFromUnit; the other methods fail with a null reference if called before
        /// it.
        /// </summary>
        private Unit _unit;

        public Text txtHp;
        public Text txtHpShadow;
        public Text txtMp;
        public Text txtMpShadow;
        public Text txtAttack;
        public Text txtAttackShadow;
        public Text txtBombarde;
        public Text txtBombardeShadow;
        public Text txtDefense;
        public Text txtDefenseShadow;
        public Text txtAction;
        public Text txtActionShadow;
        public Text txtUnitName;
        public Text txtUnitNameShadow;
        public GameObject btnTransportedUnits;
        public GameObject lstTransportedUnits;
        public GameObject btnTransportedUnitPrefab;

        public void InitFromUnit(Unit unit)
        {
            _unit = unit;
            // Cargo is visible to the unit's owner when that is the local player, to the owner's
            // allies, and to anyone in debug mode.
            bool showTransportedUnits = false;
            if (unit.owner == MyCiv.Global.userPlayer)
            {
                showTransportedUnits = true;
            }
            else
            {
                if(MyCiv.Global.userPlayer.GetDiplomacy(unit.owner)==DiplomacyTypeEnum.Ally || MyCiv.Global.isDebug)
                {
                    showTransportedUnits = true;
                }
            }

            txtUnitNameShadow.text = txtUnitName.text = _unit.type.name;
            if (MyCiv.Global.isDebug)
            {
                txtUnitName.text = txtUnitNameShadow.text = txtUnitNameShadow.text + " : " + _unit.id.ToString();
            }
            UpdateNumbers();
            if (showTransportedUnits)
            {
                InitTransportedUnits();
                // The list is rebuilt even when capacity is zero; only the button is hidden then.
                UpdateTransportedUnits();
            }
            else
            {
                btnTransportedUnits.SetActive(false);
            }
        }

        public void InitTransportedUnits()
        {
            if(_unit.transportCapacity>0)
            {
                btnTransportedUnits.SetActive(true);
            }
            else
            {
                btnTransportedUnits.SetActive(false);
            }
        }



        public void UpdateTransportedUnits()
        {
            // Child 0 stays in place, and child 1 is destroyed count-1 times. With 4 children,
            // three removals leave only child 0. DestroyImmediate is needed because a deferred
            // Destroy would leave the same object at index 1 on every pass.
            int count = lstTransportedUnits.transform.childCount;
            for(int i =1;i<count;i++)
            {
                GameObject go = lstTransportedUnits.transform.GetChild(1).gameObject;
                DestroyImmediate(go);
            }
            for(int i = 0;i<_unit.transportedUnits.Count;i++)
            {
                Unit uu = _unit.transportedUnits[i];
                GameObject go = (GameObject)Instantiate(btnTransportedUnitPrefab);
                go.transform.SetParent(lstTransportedUnits.transform, false);

                UICboUnitHelper uh = go.GetComponent<UICboUnitHelper>();
                uh.InitFromUnit(uu);
                // The clone is activated explicitly, so it shows whatever the prefab's own active
                // state is.
                go.SetActive(true);
            }
        }


        public void UpdateNumbers()
        {
            txtHpShadow.text = txtHp.text = _unit.currentHitPoints + " / " + _unit.hitPoints;
            // "#0.##" shows at most two decimals: 2.5 gives "2.5", 1.333 gives "1.33", 0 gives
            // "0".
            txtMpShadow.text = txtMp.text = _unit.currentMovePoints.ToString("#0.##") + " / " + _unit.movePoints;

            txtAttackShadow.text = txtAttack.text = _unit.attack.ToString();
            txtBombardeShadow.text = txtBombarde.text = _unit.rangedAttack.ToString();
            txtDefenseShadow.text = txtDefense.text = _unit.defense.ToString();

            UnitAction ua = HexWorld.instance.GetUnitAction(_unit.currentAction);

            txtAction.text = ua.name;
            switch (ua.action)
            {
                // Clean, Improve and Repair show progress as "name : turns". Improve also inserts
                // the improvement name, as in "name : improvement 3".
                case UnitActionEnum.Clean:
                case UnitActionEnum.Improve:
                case UnitActionEnum.Repair:
                    txtAction.text = txtAction.text +" : ";
                    if (ua.action == UnitActionEnum.Improve)
                    {
                        TerrainImprovementType tt = HexWorld.instance.GetTerrainImprovement(_unit.improvement);
                        txtAction.text = txtAction.text + tt.name +" ";
                    }
                    txtAction.text = txtAction.text + _unit.turnsForEndingAction;

                    break;
            }

            // The shadow label is copied last, after the action text is complete.
            txtActionShadow.text = txtAction.text;
        }
    }
}
