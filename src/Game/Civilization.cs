/*
 * Holds a civilization's name, leader name, race, city names and abilities as public serializable
 * fields.
 */
using System;
using System.Collections.Generic;

namespace DalreLor.Shared.Game
{
    [Serializable]
    public class Civilization
    {
        public string name;
        public string leaderName;
        public CivilizationEnum race;
        public List<string> cities;
        public List<CivilizationAbility> abilities;

        /// <summary>
        /// Leaves every field at its default, so both lists stay null until assigned.
        /// </summary>
        public Civilization()
        {

        }


    }
}
