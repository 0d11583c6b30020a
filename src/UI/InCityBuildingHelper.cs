/*
 * Backs one existing building's row in the city screen: InitFromBuilding removes the row's button
 * for types unique in their civilization or world, and Delete removes the building from its city,
 * rebuilds the construction list and numbers, then destroys the row.
 */
using DalreLor.Shared.Game;
using UnityEngine;

namespace DalreLor.Shared.UI
{

    public class InCityBuildingHelper : MonoBehaviour
    {
        public InCityUIHelper cityUIHelper;
        public GameObject buttonObject;
        public Building building;

        public void InitFromBuilding(Building building)
        {
            this.building = building;
            if (building.type.isUniqueInCivilization || building.type.isUniqueInWorld)
            {
                Destroy(this.buttonObject);
            }
        }

        public void Delete()
        {
            this.building.city.DeleteBuilding(this.building);
            this.cityUIHelper.ClearConstructionList();
            this.cityUIHelper.InitConstructionList();
            this.cityUIHelper.UpdateNumbers();
            Destroy(gameObject);
        }
    }
}
