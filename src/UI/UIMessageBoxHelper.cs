/*
 * Shows a transient message that hides itself: SetMessage sets both texts and starts a countdown,
 * and Update hides the box once the countdown reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    public class UIMessageBoxHelper : MonoBehaviour
    {
        public Text txtMessage;
        public Text txtMessageShadow;

        private bool _isVisible = false;
        private float _timeToWait;

        /// <summary>
        /// Update runs only while the object is active. It subtracts frame time each frame; with
        /// the default 2 s the box hides on the first frame after two seconds have passed.
        /// </summary>
        void Update()
        {
            if (_isVisible)
            {
                _timeToWait -= Time.deltaTime;
                if (_timeToWait <= 0)
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// A new call restarts the countdown, so a fresh message always gets its full display time.
        /// </summary>
        public void SetMessage(string message, float timeBeforeHide = 2f)
        {
            txtMessage.text = txtMessageShadow.text = message;
            _timeToWait = timeBeforeHide;
            _isVisible = true;
        }

        public void Hide()
        {
            _isVisible = false;
            this.gameObject.SetActive(false);
        }
    }
}
