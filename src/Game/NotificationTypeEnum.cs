/*
 * Names the kinds of notification as implicit integers from None at 0 to CityNoFood at 13, so an
 * unset or default value reads as None.
 */
namespace DalreLor.Shared.Game
{
    /// <summary>
    /// enum represent the type of notification.
    /// </summary>
    public enum NotificationTypeEnum
    {
        None,

        UnitAttacked,

        CityAttacked,

        UnitDestroyed,

        CityDestroyed,

        CityCaptured,

        UnitCaptured,

        EnemyUnitsApproaching,

        WWConstructedByOther,

        CityConstructionQueueEmpty,

        WarDeclared,

        PeaceDeclared,

        UnitNoAction,

        CityNoFood
    };
}
