/*
 * Shows a combat estimate between an attacking unit and either a defending unit or a city, and
 * lets the player confirm or cancel it. Init stores the participants and writes the names, then
 * calls UpdateNumbers. UpdateNumbers asks the attacker for a CombatInfo estimate and writes power,
 * bonus, damage and hit points into paired text fields, always setting a field and its shadow copy
 * to the same string. Fight hides the panel, records the targets on the attacker, passes the fight
 * to HexWorld and sets war with the defender's owner. Cancel unselects the unit and hides the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using System;
namespace DalreLor.Shared.UI
{
    public class UICombatHelper : MonoBehaviour
    {
        public Unit attacker;
        public Unit defender;
        public City city;
        public HexData targetHex;
        public UnitActionEnum action;
        public Text txtUnitAttackName;
        public Text txtUnitAttackNameShadow;
        public Text txtUnitAttackPower;
        public Text txtUnitAttackPowerShadow;
        public Text txtUnitAttackBonus;
        public Text txtUnitAttackBonusShadow;
        public Text txtUnitAttackDamage;
        public Text txtUnitAttackDamageShadow;
        public Text txtUnitAttackHp;
        public Text txtUnitAttackHpShadow;
        public Text txtUnitDefendName;
        public Text txtUnitDefendNameShadow;
        public Text txtUnitDefendPower;
        public Text txtUnitDefendPowerShadow;
        public Text txtUnitDefendBonus;
        public Text txtUnitDefendBonusShadow;
        public Text txtUnitDefendDamage;
        public Text txtUnitDefendDamageShadow;
        public Text txtUnitDefendHp;
        public Text txtUnitDefendHpShadow;
        /// <summary>
        /// Holds the estimate from the latest UpdateNumbers call. It is replaced on each call and
        /// is only read here to fill texts.
        /// </summary>
        public CombatInfo combatInfo;

        /// <summary>
        /// Needs a non-null city or a non-null defender. With a null city the defender's type name
        /// is read, so a null defender throws there. UpdateNumbers and Fight read the fields stored
        /// here, so Init must run first.
        /// </summary>
        public void Init(Unit attacker, Unit defender, City city, UnitActionEnum action, HexData targetHex)
        {

            this.attacker = attacker;
            this.defender = defender;
            this.city = city;
            this.action = action;
            this.targetHex = targetHex;

            txtUnitAttackName.text = txtUnitAttackNameShadow.text = attacker.type.name;
            // A non-null city takes precedence: the right-hand name comes from the city even when
            // a defender unit was also passed.
            if (city != null)
            {
                txtUnitDefendName.text = txtUnitDefendNameShadow.text = city.name;
            }
            else
            {
                txtUnitDefendName.text = txtUnitDefendNameShadow.text = defender.type.name;
            }
            UpdateNumbers();
        }

        /// <summary>
        /// Recomputes the estimate on every call, so calling it again refreshes every number from
        /// the units' and city's current stats.
        /// </summary>
        public void UpdateNumbers()
        {
            if (city != null)
            {
                // The action is passed to the estimate, so the figures can differ for a melee
                // Attack and for other actions.
                combatInfo = this.attacker.EstimateAttackToCity(city, action);
            }
            else
            {
                combatInfo = attacker.EstimateAttackToUnit(defender, action);
            }

            // A melee Attack shows the attacker's attack stat, and every other action shows
            // rangedAttack. The label and the value use the same Power wording in both cases.
            if (action == UnitActionEnum.Attack)
            {
                txtUnitAttackPower.text = txtUnitAttackPowerShadow.text = HexWorld.instance.translationManager.GetTranslation("Power") + " : " + Convert.ToString(attacker.attack);
            }
            else
            {
                txtUnitAttackPower.text = txtUnitAttackPowerShadow.text = HexWorld.instance.translationManager.GetTranslation("Power") + " : " + Convert.ToString(attacker.rangedAttack);
            }

            txtUnitAttackBonus.text = txtUnitAttackBonusShadow.text = HexWorld.instance.translationManager.GetTranslation("Bonus") + " : " + Convert.ToString(combatInfo.bonusToAttacker);
            txtUnitAttackDamage.text = txtUnitAttackDamageShadow.text = HexWorld.instance.translationManager.GetTranslation("Approximate Damage Inflicted") + " : " + Convert.ToString(combatInfo.damageToDefender);
            txtUnitAttackHp.text = txtUnitAttackHpShadow.text = HexWorld.instance.translationManager.GetTranslation("Current HitPoints") + " : " + Convert.ToString(attacker.currentHitPoints);

            // The defender column puts the value first ("12 : Power"), while the attacker column
            // puts the label first.
            if (city == null)
            {
                txtUnitDefendPower.text = txtUnitDefendPowerShadow.text = Convert.ToString(defender.defense) + " : " + HexWorld.instance.translationManager.GetTranslation("Power");
                txtUnitDefendBonus.text = txtUnitDefendBonusShadow.text = Convert.ToString(combatInfo.bonusToDefender) + " : " + HexWorld.instance.translationManager.GetTranslation("Bonus");
                txtUnitDefendHp.text = txtUnitDefendHpShadow.text = Convert.ToString(defender.currentHitPoints) + " : " + HexWorld.instance.translationManager.GetTranslation("Current HitPoints");

                // Only a melee Attack shows the defending unit's return damage from combatInfo.
                // Any other action shows a fixed 0.
                if (action == UnitActionEnum.Attack)
                {
                    txtUnitDefendDamage.text = txtUnitDefendDamageShadow.text = Convert.ToString(combatInfo.damageToAttacker) + " : " + HexWorld.instance.translationManager.GetTranslation("Approximate Damage Inflicted");
                }
                else
                {
                    txtUnitDefendDamage.text = txtUnitDefendDamageShadow.text = "0 : " + HexWorld.instance.translationManager.GetTranslation("Approximate Damage Inflicted");
                }
            }
            else
            {
                txtUnitDefendPower.text = txtUnitDefendPowerShadow.text = Convert.ToString(city.defense) + " : " + HexWorld.instance.translationManager.GetTranslation("Power");
                txtUnitDefendBonus.text = txtUnitDefendBonusShadow.text = Convert.ToString(combatInfo.bonusToDefender) + " : " + HexWorld.instance.translationManager.GetTranslation("Bonus");
                txtUnitDefendHp.text = txtUnitDefendHpShadow.text = Convert.ToString(city.hp) + " : " + HexWorld.instance.translationManager.GetTranslation("Current HitPoints");
                // Against a city, the damage dealt back to the attacker is always shown as 0,
                // whatever combatInfo.damageToAttacker holds.
                txtUnitDefendDamage.text = txtUnitDefendDamageShadow.text = "0 : " + HexWorld.instance.translationManager.GetTranslation("Approximate Damage Inflicted");

            }
        }

        /// <summary>
        /// Hides the panel first, then sets targetCity and targetUnit on the attacker before
        /// HexWorld.instance.Fight is called with the same participants.
        /// </summary>
        public void Fight()
        {
            this.gameObject.SetActive(false);
            attacker.targetCity = city;
            attacker.targetUnit = defender;
            HexWorld.instance.Fight(attacker, defender, city, targetHex, action);
            // War is declared on the defender unit's owner when a defender is set, even if a city
            // was also given. Otherwise it is declared on the city's owner. Diplomacy stays
            // unchanged when both are null.
            if (defender != null)
            {
                attacker.owner.SetDiplomacy(defender.owner, DiplomacyTypeEnum.War);
            }
            else if (city != null)
            {
                attacker.owner.SetDiplomacy(city.owner, DiplomacyTypeEnum.War);
            }
        }
        /// <summary>
        /// Unselects the unit in HexWorld and hides the panel, without starting a fight or changing
        /// diplomacy.
        /// </summary>
        public void Cancel()
        {
            HexWorld.instance.UnSelectUnit();
            this.gameObject.SetActive(false);
        }
    }
}
