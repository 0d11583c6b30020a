/*
 * Data holder pairing a race name with its race type enum value.
 */
namespace DalreLor.Shared.Game
{
    public class Race
    {
        public string name;
        public RaceTypeEnum raceType;
    }
}
