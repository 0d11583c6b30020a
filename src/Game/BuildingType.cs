using DalreLor.Shared.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// Definisce le caratteristiche di un tipo di edificio
    /// </summary>
    [Serializable]
    public class BuildingType
    {
        /// <summary>
        /// Nome
        /// </summary>
        public string name;

        /// <summary>
        /// Tipo di edificio
        /// </summary>
        public BuildingTypeEnum type;

        /// <summary>
        /// Costo in produzione per la costruzione
        /// </summary>
        public int constructionCost;

        /// <summary>
        /// Genera gold
        /// </summary>
        public int gold;

        /// <summary>
        /// Genera ricerca
        /// </summary>
        public int search;

        /// <summary>
        /// Genera produzione
        /// </summary>
        public int production;

        /// <summary>
        /// Genera cibo
        /// </summary>
        public int food;

        /// <summary>
        /// Rilascia unhappy
        /// </summary>
        public int happy;

        /// <summary>
        /// Aumenta la difesa della città
        /// </summary>
        public int defense;

        /// <summary>
        /// Genera cultura
        /// </summary>
        public int culture;

        /// <summary>
        /// Costo di mantenimento
        /// </summary>
        public int maintenanceCost;

        /// <summary>
        /// Punti vita da guarigione all'anno
        /// </summary>
        public int hp;

        /// <summary>
        /// Punti Esperienza per unità costruita nella città
        /// </summary>
        public int expPoint;

        /// <summary>
        /// Categoria della tipologia di unità che guadagna punti Esperienza
        /// </summary>
        public UnitCombatTypeEnum expUnitCombat;

        /// <summary>
        /// La tipologia di unità che guadagna Esperienza
        /// </summary>
        public UnitDimensionEnum expUnitDimension;

        /// <summary>
        /// La tipologia di unità che guadagna Esperienza
        /// </summary>
        public UnitTypeEnum expUnitType;

        /// <summary>
        /// Risorse necessarie
        /// </summary>
        public List<ResourceTypeEnum> resourcesRequired;

        /// <summary>
        /// gold è in percentuale
        /// </summary>
        public bool goldIsPercent;

        /// <summary>
        /// search è in percentuale
        /// </summary>
        public bool searchIsPercent;

        /// <summary>
        /// production è in percentuale
        /// </summary>
        public bool productionIsPercent;

        /// <summary>
        /// food è in percentuale
        /// </summary>
        public bool foodIsPercent;

        
        /// <summary>
        /// happy è in percentuale
        /// </summary>
        public bool happyIsPercent;

        /// <summary>
        /// defense è in percentuale
        /// </summary>
        public bool defenseIsPercent;

        /// <summary>
        /// culture è in percentuale
        /// </summary>
        public bool cultureIsPercent;

        /// <summary>
        /// hp è in percentuale
        /// </summary>
        public bool hpIsPercent;

        /// <summary>
        /// Edificio unico nella civilizzazione
        /// </summary>
        public bool isUniqueInCivilization;

        /// <summary>
        /// Edificio unico per il gioco
        /// </summary>
        public bool isUniqueInWorld;

        /// <summary>
        /// Edificio obbligatorio da costruire prima
        /// </summary>
        public BuildingTypeEnum buildingRequired;

        /// <summary>
        /// Miglioria nel terreno obbligatoria da costruire prima
        /// </summary>
        public TerrainImprovementTypeEnum terrainImprovementRequired;

        /// <summary>
        /// Effetto speciale

        /// </summary>
        public String special;

        /// <summary>
        /// Icona
        /// </summary>
        public Sprite icon;

        /// <summary>
        /// Tiro di dado in più per unità di terra costruita
        /// nella cità 
        /// </summary>
        public int bonusProductionUnitLand;
        /// <summary>
        /// Tiro di dado in più per unità di mare costruita
        /// nella cità 
        /// </summary>
        public int bonusProductionUnitNaval;
        /// <summary>
        /// Tiro di dado in più per unità aerea costruita
        /// nella cità 
        /// </summary>
        public int bonusProductionUnitAir;

        /// <summary>
        /// Disponibile per default nella città
        /// </summary>
        public bool isAvailableForCity;

    }
}
