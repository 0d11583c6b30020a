/*
 * Fills a unit-type reference card from a UnitType, for when no live unit is involved.
 * InitFromUnitType writes every label, turning enum values into translation keys and looking names
 * up through HexWorld. Each optional field is blanked when it does not apply, so the same card can
 * be refilled for another type without old text left behind. Close only hides the card, leaving it
 * ready for the next fill.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    public class UIUnitBoardInfo : MonoBehaviour
    {
        /// <summary>
        /// Holds the type most recently passed to InitFromUnitType.
        /// </summary>
        public UnitType unitType;

        public Text txtName;
        public Text txtNameShadow;
        public Text txtDimension;
        public Text txtCombatType;
        public Text txtSpecial;

        public Text txtAttack;
        public Text txtDefense;
        public Text txtRangedAttack;
        public Text txtRangedAttackDistance;
        public Text txtMovePoints;
        public Text txtHitPoints;
        public Text txtDistanceVisibility;

        public Text txtTransportCapacity;
        public Text txtTransportType;
        public Text txtResourceRequired;
        public Text txtBuildingRequired;
        public Image imgIcon;

        public void InitFromUnitType(UnitType ut)
        {
            unitType = ut;
            txtNameShadow.text = txtName.text = ut.name;
            // Enum value names serve as translation keys here and below.
            txtDimension.text = HexWorld.instance.translationManager.GetTranslation(ut.dimension.ToString());
            txtCombatType.text = HexWorld.instance.translationManager.GetTranslation(ut.combatType.ToString());

            txtAttack.text = ut.attack.ToString();
            txtDefense.text = ut.defense.ToString();               
            txtRangedAttack.text = ut.rangedAttack.ToString();
            txtRangedAttackDistance.text = ut.rangedAttackDistance.ToString();
            txtMovePoints.text = ut.mp.ToString();
            txtHitPoints.text = ut.hp.ToString();
            txtDistanceVisibility.text = ut.distanceVisibility.ToString();

            txtTransportCapacity.text = ut.transportCapacity.ToString();
            // These two types are tested first, so they always show "Missile" whatever their
            // transportUnitDimensions hold.
            if ((ut.type == UnitTypeEnum.MissileCruiser) || (ut.type == UnitTypeEnum.NuclearSubmarine))
            {
                txtTransportType.text = HexWorld.instance.translationManager.GetTranslation("Missile");
            }
            else if (ut.transportUnitDimensions.Count > 0)
            {
                // Each translated dimension gets a trailing space, so two dimensions give "A B "
                // with a space at the end.
                string msg = string.Empty;
                for (int i = 0; i < ut.transportUnitDimensions.Count; i++)
                {
                    msg += HexWorld.instance.translationManager.GetTranslation(ut.transportUnitDimensions[i].ToString()) + " ";
                }
                txtTransportType.text = msg;
            }
            else
            {
                txtTransportType.text = string.Empty;
            }

            // None means no requirement; blanking the text clears any value left by a type shown
            // earlier.
            if (ut.resourceRequired != ResourceTypeEnum.None)
            {
                txtResourceRequired.text = HexWorld.instance.GetResourceFromResourceType(ut.resourceRequired).name;
            }
            else
            {
                txtResourceRequired.text = string.Empty;
            }
            if (ut.buildingRequired != BuildingTypeEnum.None)
            {
                txtBuildingRequired.text = HexWorld.instance.GetBuildingType(ut.buildingRequired).name;
            }
            else
            {
                txtBuildingRequired.text = string.Empty;
            }
            // Reset first, because each ability below appends its own line ending in "\r\n".
            txtSpecial.text = string.Empty;
            for (int i = 0; i < ut.abilities.Count; i++)
            {
                UnitAbility ua = ut.abilities[i];
                switch(ua.abilityType)
                {
                    case UnitAbilityTypeEnum.BonusAgainstUnitType:
                        // Attack bonus wins over defense bonus; if both are zero the prefix stays
                        // empty and only the target name is written.
                        string offenseOrdefense = string.Empty;
                        if(ua.attackBonus>0)
                        {
                            offenseOrdefense = HexWorld.instance.translationManager.GetTranslation("Attack Bonus vs ");
                        }
                        else if(ua.defenseBonus>0)
                        {
                            offenseOrdefense = HexWorld.instance.translationManager.GetTranslation("Defense Bonus vs ");
                        }
                        // The target is chosen by precedence: unit type, then dimension, then
                        // combat type. If all three are None, the ability adds no line.
                        if (ua.againstUnitType != UnitTypeEnum.None)
                        {
                            txtSpecial.text = txtSpecial.text + offenseOrdefense + HexWorld.instance.GetUnitType(ua.againstUnitType).name + "\r\n";
                        }
                        else if (ua.againstDimension != UnitDimensionEnum.None)
                        {
                            txtSpecial.text = txtSpecial.text + offenseOrdefense + HexWorld.instance.translationManager.GetTranslation(ua.againstDimension.ToString()) + "\r\n";
                        }
                        else if (ua.againstCombatType != UnitCombatTypeEnum.None)
                        {
                            txtSpecial.text = txtSpecial.text + offenseOrdefense + HexWorld.instance.translationManager.GetTranslation(ua.againstCombatType.ToString()) + "\r\n";
                        }
                        break;
                    case UnitAbilityTypeEnum.CityBonus:
                        // Any attackBonus of zero or below counts as a penalty and shows "Weak vs
                        // Cities".
                        if(ua.attackBonus>0)
                        {
                            txtSpecial.text = txtSpecial.text + HexWorld.instance.translationManager.GetTranslation("Bonus vs Cities") + "\r\n";
                        }
                        else
                        {
                            txtSpecial.text = txtSpecial.text + HexWorld.instance.translationManager.GetTranslation("Weak vs Cities") + "\r\n";
                        }
                        break;
                    case UnitAbilityTypeEnum.IgnoreTerrainCost:
                        txtSpecial.text = txtSpecial.text + HexWorld.instance.translationManager.GetTranslation("Ignore Terrain Cost") + "\r\n";
                        break;
                    case UnitAbilityTypeEnum.NoDefenseBonus:
                        txtSpecial.text = txtSpecial.text + HexWorld.instance.translationManager.GetTranslation("No Defense Bonus") + "\r\n";
                        break;
                    // Ability types with no case here add nothing to the special text.
                    case UnitAbilityTypeEnum.RangedBonus:
                        txtSpecial.text = txtSpecial.text + HexWorld.instance.translationManager.GetTranslation("RangedDefense Bonus") + "\r\n";
                        break;
                }
            }
            imgIcon.sprite = ut.realIcon;
        }



        /// <summary>
        /// The card is hidden, not destroyed, so InitFromUnitType can fill it again later.
        /// </summary>
        public void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
