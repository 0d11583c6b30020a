/*
 * Creates notification buttons under a grid from each notification's prefab, and clears them all.
 */
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    public class UINotificationHelper : MonoBehaviour
    {
        public GameObject gridNotification;

        /// <summary>
        /// Instantiates the notification's prefab, parents it to the grid and copies the type and
        /// references onto its button. The button is returned so the caller can set more fields,
        /// such as position.
        /// </summary>
        public UINotificationButton AddNotification(NotificationType notification, Unit unit, City city = null, Player fromPlayer = null, Player toPlayer = null)
        {
            GameObject newNotification = Instantiate(notification.button);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position, so the grid's layout places it.
            newNotification.transform.SetParent(gridNotification.transform, false);
            var notificationButton = newNotification.GetComponent<UINotificationButton>();
            notificationButton.type = notification.type;
            notificationButton.unit = unit;
            notificationButton.city = city;
            notificationButton.fromPlayer = fromPlayer;
            notificationButton.toPlayer = toPlayer;
            if (unit != null)
            {
                notificationButton.position = unit.position;
            }
            // When both a unit and a city are given, the city's position wins because it is
            // assigned last.
            if (city != null)
            {
                notificationButton.position = city.position;
            }
            return notificationButton;
        }

        /// <summary>
        /// The count is read once, and child 0 is removed each pass. DestroyImmediate removes the
        /// child at once, so the next child moves to index 0; with the deferred Destroy the loop
        /// would hit the same child every time.
        /// </summary>
        public void ClearList()
        {
            int count = gridNotification.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                DestroyImmediate(gridNotification.transform.GetChild(0).gameObject);
            }
        }
    }
}
