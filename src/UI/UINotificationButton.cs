/*
 * Handles a click on one notification: it pans the camera to the related city, unit or stored
 * position, or selects a city, or jumps to the next idle unit, depending on the type. It then
 * destroys its own button. For the idle-unit type the button stays, so it can be pressed again to
 * cycle through idle units.
 */
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    public class UINotificationButton : MonoBehaviour
    {
        /// <summary>
        /// The type and the references are filled in by UINotificationHelper.AddNotification when
        /// the button is created.
        /// </summary>
        public NotificationTypeEnum type;
        public Unit unit = null;
        public City city = null;
        public Player fromPlayer = null;
        public Player toPlayer = null;
        public HexPoint position;

        public void GoAndDelete()
        {
            switch (type)
            {
                // Attacked and captured cities are followed through the live city object, so the
                // camera goes to where the city is now. It pans over 0.3 s.
                case NotificationTypeEnum.CityAttacked:
                case NotificationTypeEnum.CityCaptured:
                    {
                        Vector3 cityPosition = HexWorld.instance.HexToPixel3(city.position.x, city.position.y);
                        CameraHelper.instance.MoveToPositionSlowly(cityPosition, 0.3f);
                    }
                    break;
                // A destroyed city uses the position field copied at creation rather than the city
                // reference.
                case NotificationTypeEnum.CityDestroyed:
                    {
                        Vector3 cityPosition = HexWorld.instance.HexToPixel3(position.x, position.y);
                        CameraHelper.instance.MoveToPositionSlowly(cityPosition, 0.3f);
                    }
                    break;
                // These types follow the unit's current position, so the camera reaches the unit
                // even if it has moved since the notification.
                case NotificationTypeEnum.UnitAttacked:
                case NotificationTypeEnum.UnitCaptured:
                case NotificationTypeEnum.EnemyUnitsApproaching:
                    {
                        Vector3 unitPosition = HexWorld.instance.HexToPixel3(unit.position.x, unit.position.y);
                        CameraHelper.instance.MoveToPositionSlowly(unitPosition, 0.3f);
                    }
                    break;
                case NotificationTypeEnum.UnitDestroyed:
                    {
                        Vector3 unitPosition = HexWorld.instance.HexToPixel3(position.x, position.y);
                        CameraHelper.instance.MoveToPositionSlowly(unitPosition, 0.3f);
                    }
                    break;
                // These types select the city instead of moving the camera.
                case NotificationTypeEnum.WWConstructedByOther:
                case NotificationTypeEnum.CityConstructionQueueEmpty:
                    HexWorld.instance.SelectCity(city);
                    break;
                // War and peace notices have no target; clicking only removes them.
                case NotificationTypeEnum.WarDeclared:
                case NotificationTypeEnum.PeaceDeclared:
                    break;
                case NotificationTypeEnum.UnitNoAction:
                    HexWorld.instance.GoToNextUnitWithoutAction();
                    break;
                default:
                    break;
            }
            // Destroy is deferred to the end of the frame, so the rest of this call still runs.
            if (type != NotificationTypeEnum.UnitNoAction)
            {
                GameObject.DestroyObject(this.gameObject);
            }
        }
    }
}
