using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The tutorial's message bubble in the world, above a unit or a city.
    /// </summary>
    public class UITutorial3DHelper : MonoBehaviour
    {
        public Text txtMessage;

        /// <summary>
        /// Arrow pointing down from the bubble to the object.
        /// </summary>
        public GameObject arrow;

        public void ShowAtPosition(string message, bool showArrow, Vector3 position)
        {
            txtMessage.text = message;
            arrow.SetActive(showArrow);
            transform.position = position;
            gameObject.SetActive(true);
        }
    }
}
