using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// A button of the improvements panel for one improvement; clicking it sets the selected worker
    /// to build it.
    /// </summary>
    public class UIButtonImprovementHelper : MonoBehaviour
    {
        public TerrainImprovementType improvement;
        public Text txtName;
        public Image imgIcon;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => HexWorld.instance.ConstructImprovement(this));
        }

        public void Init(TerrainImprovementType improvement)
        {
            this.improvement = improvement;
            txtName.text = improvement.name;
            imgIcon.sprite = improvement.icon;
        }
    }
}
