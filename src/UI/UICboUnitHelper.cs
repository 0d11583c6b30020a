using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// A button in the unit panel's cargo list for one transported unit; clicking it selects that
    /// unit.
    /// </summary>
    public class UICboUnitHelper : MonoBehaviour
    {
        public Unit unit;
        public Text txtName;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => HexWorld.instance.SelectUnit(unit));
        }

        public void InitFromUnit(Unit unit)
        {
            this.unit = unit;
            txtName.text = unit.type.name;
        }
    }
}
