/*
 * Plays fights in a new game against one computer player. Start finds two free hexes of open
 * ground a chosen distance apart, and units and an enemy city are placed on them. Order, Tap and
 * Fight then drive the attack through the same commands and clicks a player uses. The combat
 * window's texts are read back through the command console, and Fight runs frames until the battle
 * state ends and units stop moving. Other tests call EstimateAttackToUnit or EstimateAttackToCity
 * directly and compare damage and bonuses, changing the hex's biome, its improvement, the
 * defending turns and the unit abilities in between to trace each percentage.
 */
using System;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Combat in a game started by the player with one computer player. The units (and the enemy city) are put near
	/// each other through HexWorld.PlaceUnit and PlaceCity, as the debug start and the performance test do.
	/// </summary>
	public class CombatTests
	{
		static HexWorld World => HexWorld.instance;
		static Player Me => Global.userPlayer;
		/// <summary>
		/// The one computer player comes second in the player list, after the user.
		/// </summary>
		static Player Enemy => Global.players[1];

		/// <summary>Starts a game; two empty hexes of plain or grassland (no defense bonus) at that distance, away from other units.</summary>
		static HexData[] Start(int distance)
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			// Hexes that hold units or lie inside any territory are left out, so no city or unit
			// stands there already.
			Func<HexData, bool> open = h => (h.biome == BiomeEnum.Plain || h.biome == BiomeEnum.Grassland) && h.units.Count == 0 && h.territory == null;
			// Null entries in the grid are skipped, and the first pair found in grid order is
			// used.
			foreach (HexData from in World._hexes)
			{
				// No other unit within two hexes, so only the placed enemy is a target.
				HexData to = from != null && open(from) && World.GetHexDataInRadius(from.worldPosition, 2).All(h => h.units.Count == 0) ? World.GetHexDataInRadius(from.worldPosition, distance)
					.FirstOrDefault(h => open(h) && h.worldPosition.DistanceTo(from.worldPosition) == distance) : null;
				if (to != null)
					return new[] { from, to };
			}
			// Reached only when no hex on the map has a partner like this, which fails the test.
			throw new InvalidOperationException("no open hexes");
		}

		static Unit Place(UnitTypeEnum type, HexData hex, Player owner, City city = null)
		{
			// The optional city is passed on to PlaceUnit; tests pass it for a unit placed on the
			// city's own hex.
			return World.PlaceUnit(type, hex.worldPosition, owner, city);
		}

		static City PlaceCity(HexData hex, int size)
		{
			// The city's scene position is worked out from the hex; it is named Target, the name
			// the combat window shows when the city defends.
			return World.PlaceCity(World.HexToPixel3(hex.worldPosition), hex.worldPosition, CivilizationAgeEnum.Ancien, size, "Target", Enemy);
		}

		/// <summary>A text of the combat window.</summary>
		static string Window(string text)
		{
			// Reads a member path on the combat window through the command console and returns its
			// value as text.
			return Commands.Run("get UICombatHelper." + text);
		}

		/// <summary>Selects the unit and presses its action button: the targets are marked.</summary>
		static void Order(Unit unit, string action)
		{
			World.SelectUnit(unit);
			// Presses the action button with that name: Attack or Bombarde, as the tests use them.
			TestGame.Ok("click " + action);
			Assert.True(World.hexTargetObject.activeSelf);
		}

		/// <summary>A tap on the hex, as the camera hands it on.</summary>
		static void Tap(HexData hex)
		{
			// ClickAt returns false when the tap was not taken, which fails the test here.
			Assert.True(World.ClickAt(hex.worldPosition));
		}

		static void Fight()
		{
			TestGame.Ok("call UICombatHelper.Fight");
			// The window closes as soon as Fight is called, before the battle has played out.
			Assert.False(World.combatWindowObject.activeSelf);
			// The battle plays over frames; RunUntil fails when the game stays in Battle or a unit
			// keeps moving.
			Assert.True(TestGame.RunUntil(() => Global.gameState != Global.GameStateEnum.Battle && !World.unitIsMoving));
			// The game's crash flag must still read False after the battle.
			Assert.Equal("False", Commands.Run("get HexWorld.bGameCrashed"));
		}

		[Fact]
		public void AnAttackShowsTheEstimateAndTheWinnerAdvances()
		{
			HexData[] at = Start(1);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[0], Me);
			Unit enemy = Place(UnitTypeEnum.Warrior, at[1], Enemy);
			// With one hit point left, the enemy is sure to die, so the winner advances.
			enemy.currentHitPoints = 1;
			Order(warrior, "Attack");
			// Six vertices make one hexagon: the adjacent enemy is the only hex marked as a
			// target.
			Assert.Equal(6, World.hexTargetObject.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Tap(at[1]);

			// 6 against 6 on open ground: 3 damage each way.
			Assert.True(World.combatWindowObject.activeSelf);
			Assert.Equal("Warrior", Window("txtUnitDefendName.text"));
			Assert.EndsWith(": 3", Window("txtUnitAttackDamage.text"));
			Assert.StartsWith("3 :", Window("txtUnitDefendDamage.text"));

			Fight();
			// The attack itself puts the two players at war.
			Assert.Equal(DiplomacyTypeEnum.War, Me.GetDiplomacy(Enemy));
			Assert.DoesNotContain(enemy, Enemy.units);
			// The winner took damage but lived, so its hit points are somewhere from 1 to 9 of its
			// 10.
			Assert.InRange(warrior.currentHitPoints, 1, 9);
			Assert.Equal(at[1].worldPosition, warrior.position);
			// Moving into the won hex uses up its remaining moves.
			Assert.Equal(0, warrior.currentMovePoints);
		}

		[Fact]
		public void BeatingTheLastDefenderTakesTheCity()
		{
			HexData[] at = Start(1);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[0], Me);
			City city = PlaceCity(at[1], 1);
			Unit defender = Place(UnitTypeEnum.Warrior, at[1], Enemy, city);
			// Worn down by earlier fights.
			city.hp = 0;
			defender.currentHitPoints = 1;
			Order(warrior, "Attack");
			Tap(at[1]);
			// With a unit inside the city, that unit defends and not the city.
			Assert.Equal("Warrior", Window("txtUnitDefendName.text"));

			Fight();
			Assert.DoesNotContain(defender, Enemy.units);
			// Beating the last defender while the city is at 0 hit points hands the city over, and
			// the winner moves in.
			Assert.Equal(Me, city.owner);
			Assert.Contains(city, Me.cities);
			Assert.Equal(at[1].worldPosition, warrior.position);
		}

		[Fact]
		public void CancelBacksOutOfTheFight()
		{
			HexData[] at = Start(1);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[0], Me);
			Unit enemy = Place(UnitTypeEnum.Warrior, at[1], Enemy);
			Order(warrior, "Attack");
			Tap(at[1]);
			TestGame.Ok("call UICombatHelper.Cancel");
			// Five frames let the window close and the selection clear.
			Engine.RunFrames(5);

			Assert.False(World.combatWindowObject.activeSelf);
			Assert.Null(World.unitSelected);
			Assert.NotEqual(DiplomacyTypeEnum.War, Me.GetDiplomacy(Enemy));
			// Cancelling costs nothing: the enemy keeps its 10 hit points, the warrior keeps its 2
			// move points and no war is declared.
			Assert.Equal(10, enemy.currentHitPoints);
			Assert.Equal(2, warrior.currentMovePoints);
		}

		[Fact]
		public void ABombardmentShowsTheZoneAndArrowsFlyAndExplode()
		{
			HexData[] at = Start(2);
			Unit archer = Place(UnitTypeEnum.Archer, at[0], Me);
			Unit enemy = Place(UnitTypeEnum.Warrior, at[1], Enemy);
			Order(archer, "Bombarde");
			// The zone within range 2 is outlined around the archer.
			Assert.True(World.hexZoneObject.activeSelf);
			// More than six spline points: the outline goes round the whole range-2 zone, not a
			// single hex.
			Assert.True(World.hexZoneObject.GetComponent<RageSpline>().points.Count > 6);
			Tap(at[1]);
			// Ranged 7 against 6: 3 damage, none back.
			Assert.EndsWith(": 7", Window("txtUnitAttackPower.text"));
			Assert.EndsWith(": 3", Window("txtUnitAttackDamage.text"));
			Assert.StartsWith("0 :", Window("txtUnitDefendDamage.text"));

			// Fight is called directly here, not through the Fight helper, so the arrows can be
			// checked while they fly.
			TestGame.Ok("call UICombatHelper.Fight");
			// One bombardment launches three projectiles.
			Assert.Equal(3, World.weaponsPlayed.Count);
			Vector3 start = World.weaponsPlayed[0].transform.position;
			Engine.RunFrames(5);
			// After five frames the first arrow has moved.
			Assert.NotEqual(start, World.weaponsPlayed[0].transform.position);
			Assert.True(TestGame.RunUntil(() => Global.gameState != Global.GameStateEnum.Battle));

			Assert.Empty(World.weaponsPlayed);
			// Once the battle ends, no projectiles are left and three explosion particle systems
			// are playing.
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Count(p => p.isPlaying && p.name.StartsWith("unityExplosion")));
			// The defender lost between 1 and 4 of its 10 hit points, and the archer took none.
			Assert.InRange(enemy.currentHitPoints, 6, 9);
			Assert.Equal(0, archer.currentMovePoints);
		}

		[Fact]
		public void AMissileIsUsedUpOnItsTarget()
		{
			HexData[] at = Start(3);
			Unit missile = Place(UnitTypeEnum.GuidedMissile, at[0], Me);
			Unit enemy = Place(UnitTypeEnum.Warrior, at[1], Enemy);
			Order(missile, "Bombarde");
			Tap(at[1]);
			Fight();

			Assert.True(enemy.currentHitPoints < 10);
			// The missile is spent and leaves its owner's units.
			Assert.DoesNotContain(missile, Me.units);
		}

		[Fact]
		public void AnAtomicBombKillsTheUnitsAroundAndShrinksTheCity()
		{
			HexData[] at = Start(4);
			Unit bomb = Place(UnitTypeEnum.AtomicBomb, at[0], Me);
			City city = PlaceCity(at[1], 12);
			Unit inside = Place(UnitTypeEnum.Warrior, at[1], Enemy, city);
			// A land hex within two hexes of the target, other than the city's own, for a unit
			// caught in the blast.
			HexData near = World.GetHexDataInRadius(at[1].worldPosition, 2).First(h => h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake && h != at[1]);
			Unit around = Place(UnitTypeEnum.Warrior, near, Enemy);
			Order(bomb, "Bombarde");
			Tap(at[1]);
			Fight();

			Assert.DoesNotContain(inside, Enemy.units);
			Assert.DoesNotContain(around, Enemy.units);
			// The city is halved and then loses 4 more, 12 / 2 - 4 = 2, yet it stays the enemy's.
			Assert.Equal(12 / 2 - 4, city.size);
			Assert.Contains(city, Enemy.cities);
			Assert.DoesNotContain(bomb, Me.units);
		}

		[Fact]
		public void TheAttackedPlayerIsNotified()
		{
			HexData[] at = Start(1);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[0], Me);
			Place(UnitTypeEnum.Warrior, at[1], Enemy);
			Order(warrior, "Attack");
			Tap(at[1]);
			Fight();

			// At war, the computer strikes back during its turn.
			TestGame.Ok("call HexWorld.DoEndOfTurn");
			// Turn 2 with no end of turn running means the computer has played its turn.
			Assert.True(TestGame.RunUntil(() => Global.turnNumber == 2 && !World.isEndOfTurn));
			UINotificationButton notice = World.notificationHelper.gridNotification.GetComponentsInChildren<UINotificationButton>()
				.First(n => n.type == NotificationTypeEnum.UnitAttacked || n.type == NotificationTypeEnum.UnitDestroyed);
			Assert.Equal(warrior, notice.unit);
		}

		static void Estimate(CombatInfo info, int toDefender, int toAttacker, int attackBonus, int defenseBonus)
		{
			// All four numbers are compared as one array, so a failure shows them side by side.
			Assert.Equal(new[] { toDefender, toAttacker, attackBonus, defenseBonus },
				new[] { info.damageToDefender, info.damageToAttacker, info.bonusToAttacker, info.bonusToDefender });
		}

		[Fact]
		public void TerrainFortAndDefendingTurnsRaiseTheDefense()
		{
			HexData[] at = Start(1);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[0], Me);
			Unit archer = Place(UnitTypeEnum.Archer, at[1], Enemy);
			// 6 against 4: 4 damage, 2 back.
			Estimate(warrior.EstimateAttackToUnit(archer, UnitActionEnum.Attack), 4, 2, 0, 0);
			// Hill 25 %, two turns defending 20 %, a fort 50 %: 4 x 1.95 = 7.8.
			at[1].biome = BiomeEnum.Hill;
			// The hex's biome and improvement are changed in place, so the later estimates in this
			// test see the hill and the fort.
			at[1].terrainImprovement = World.GetTerrainImprovement(TerrainImprovementTypeEnum.Fort);
			archer.nbTurnDefending = 2;
			// The defense bonus is 7.8 - 4 rounded down to 3; against 7.8 the warrior does 2 and
			// takes 3.
			Estimate(warrior.EstimateAttackToUnit(archer, UnitActionEnum.Attack), 2, 3, 0, 3);
			// Defending turns count up to 30 %: 4 x 2.05 = 8.2; a bombardment takes nothing back.
			archer.nbTurnDefending = 9;
			// 8.2 - 4 gives a bonus of 4, and the warrior now takes 4 back.
			Estimate(warrior.EstimateAttackToUnit(archer, UnitActionEnum.Attack), 2, 4, 0, 4);
			// The archer bombards the warrior on its open plain: 7 against 6 does 3, with nothing
			// taken back.
			Estimate(archer.EstimateAttackToUnit(warrior, UnitActionEnum.Bombarde), 3, 0, 0, 0);
		}

		[Fact]
		public void AbilitiesChangeAttackAndDefense()
		{
			HexData[] at = Start(2);
			Unit archer = Place(UnitTypeEnum.Archer, at[0], Me);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[1], Enemy);
			at[1].biome = BiomeEnum.Hill;
			// Against ranged attacks +50 %, with the hill's 25 %: 6 x 1.75 = 10.5 against 7.
			warrior.type.abilities.Add(new UnitAbility { abilityType = UnitAbilityTypeEnum.RangedBonus, againstCombatType = UnitCombatTypeEnum.Ranged, defenseBonus = 50, defenseBonusIsPercent = true });
			// 10.5 - 6 rounds down to a defense bonus of 4, and 7 against 10.5 does 2.
			Estimate(archer.EstimateAttackToUnit(warrior, UnitActionEnum.Bombarde), 2, 0, 0, 4);
			// Without terrain bonus: 6 x 1.5 = 9; +2 against warriors: 9 against 9.
			warrior.type.abilities.Add(new UnitAbility { abilityType = UnitAbilityTypeEnum.NoDefenseBonus });
			archer.type.abilities.Add(new UnitAbility { abilityType = UnitAbilityTypeEnum.BonusAgainstUnitType, againstUnitType = UnitTypeEnum.Warrior, attackBonus = 2 });
			// The attack bonus of 2 shows on the archer's side; the remaining 50 % gives the
			// defender 3.
			Estimate(archer.EstimateAttackToUnit(warrior, UnitActionEnum.Bombarde), 3, 0, 2, 3);
			// The ranged bonus holds against the archer's melee too: 3 + 2 = 5 against 9.
			Estimate(archer.EstimateAttackToUnit(warrior, UnitActionEnum.Attack), 1, 5, 2, 3);
		}

		[Fact]
		public void ACityWithoutDefendersFallsWhenItsHitPointsRunOut()
		{
			HexData[] at = Start(1);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[0], Me);
			City city = PlaceCity(at[1], 1);
			at[1].biome = BiomeEnum.Hill;
			// A size 1 capital defends with 3 + 5 (palace), on a hill 10; +50 % and +2 against cities give 6 + 3 + 2 = 11.
			Estimate(warrior.EstimateAttackToCity(city, UnitActionEnum.Attack), 1, 0, 0, 2);
			warrior.type.abilities.Add(new UnitAbility { abilityType = UnitAbilityTypeEnum.CityBonus, attackBonus = 50, attackBonusIsPercent = true });
			warrior.type.abilities.Add(new UnitAbility { abilityType = UnitAbilityTypeEnum.CityBonus, attackBonus = 2 });
			// Before the abilities the hill gave the city a bonus of 2, and 6 against 10 did 1;
			// the two city bonuses raise the attack by 5, to 11, which does 3, and the city
			// strikes nothing back.
			Estimate(warrior.EstimateAttackToCity(city, UnitActionEnum.Attack), 3, 0, 5, 2);

			// With one hit point left and no unit inside, the attack takes the city, and the
			// window names the city as the defender.
			city.hp = 1;
			Order(warrior, "Attack");
			Tap(at[1]);
			Assert.Equal("Target", Window("txtUnitDefendName.text"));
			Fight();
			Assert.Equal(Me, city.owner);
			// The taken city becomes the world's selected city.
			Assert.Equal(city, World.citySelected);
			Assert.Equal(at[1].worldPosition, warrior.position);
		}

		[Fact]
		public void TheBestDefenderAnswersAndKeepsItsHitPointsWhenTheAttackerFalls()
		{
			HexData[] at = Start(1);
			Unit warrior = Place(UnitTypeEnum.Warrior, at[0], Me);
			// A settler and a warrior share the target hex; the warrior is chosen to defend, as
			// the window shows.
			Place(UnitTypeEnum.Settler, at[1], Enemy);
			Unit defender = Place(UnitTypeEnum.Warrior, at[1], Enemy);
			// With one hit point, the attacker dies.
			warrior.currentHitPoints = 1;
			Order(warrior, "Attack");
			Tap(at[1]);
			Assert.Equal("Warrior", Window("txtUnitDefendName.text"));
			Fight();

			Assert.DoesNotContain(warrior, Me.units);
			// The defender keeps from 6 to 9 of its 10 hit points.
			Assert.InRange(defender.currentHitPoints, 6, 9);
		}

		[Fact]
		public void WithoutAnimationsAMissileIsStillUsedUp()
		{
			HexData[] at = Start(3);
			// Unit animations are turned off before any unit is placed, so the fight is played
			// without them.
			World.worldParam.isUnitsAnimated = false;
			Unit missile = Place(UnitTypeEnum.GuidedMissile, at[0], Me);
			Unit enemy = Place(UnitTypeEnum.Warrior, at[1], Enemy);
			Order(missile, "Bombarde");
			Tap(at[1]);
			Fight();

			Assert.True(enemy.currentHitPoints < 10);
			Assert.DoesNotContain(missile, Me.units);
		}
	}
}
