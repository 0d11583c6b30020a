using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The "please wait" box shown while the other players play.
    /// </summary>
    public class WaitingHelper : MonoBehaviour
    {
        public Text txtMessage;

        public void SetText(string message)
        {
            txtMessage.text = message;
        }
    }
}
