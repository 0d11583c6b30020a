using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The tutorial's screen message: a panel placed at a UI element or a screen point, with an
    /// arrow on the side given by the step's direction.
    /// </summary>
    public class UITutorial2DHelper : MonoBehaviour
    {
        /// <summary>
        /// The message box, moved to the message's place.
        /// </summary>
        public RectTransform panel;

        public Text txtMessage;

        /// <summary>
        /// One arrow per TutorialMessageDirectionEnum value, in the enum's order.
        /// </summary>
        public List<GameObject> arrows = new List<GameObject>();

        /// <summary>
        /// Button that moves on to the next step, for steps nothing else ends.
        /// </summary>
        public GameObject buttonNext;

        /// <summary>
        /// Darkens the screen behind a centred message.
        /// </summary>
        public GameObject background;

        /// <summary>
        /// Shows the message at the target UI element.
        /// </summary>
        public void Show(string message, RectTransform target, TutorialMessageDirectionEnum direction, bool showArrow, bool showNextButton, bool showBackground)
        {
            panel.position = target.position;
            Show(message, direction, showArrow, showNextButton, showBackground);
        }

        /// <summary>
        /// Shows the message at an anchored position of the screen.
        /// </summary>
        public void Show(string message, Vector2 position, TutorialMessageDirectionEnum direction, bool showArrow, bool showNextButton, bool showBackground)
        {
            panel.anchoredPosition = position;
            Show(message, direction, showArrow, showNextButton, showBackground);
        }

        private void Show(string message, TutorialMessageDirectionEnum direction, bool showArrow, bool showNextButton, bool showBackground)
        {
            txtMessage.text = message;
            for (int i = 0; i < arrows.Count; i++)
            {
                arrows[i].SetActive(showArrow && i == (int)direction);
            }
            buttonNext.SetActive(showNextButton);
            background.SetActive(showBackground);
            panel.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
    }
}
