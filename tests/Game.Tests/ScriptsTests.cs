using System.Collections.Generic;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The small scripts put on an object as in the editor: inspector fields set, then frames or the button's call.
	/// </summary>
	public class ScriptsTests
	{
		[Fact]
		public void CityTerritoryOutlinesTheHexesOfTheFile()
		{
			// The hexes of the TestTerritory.txt shipped beside Assets/ (the working folder): 10;10, 11;10 and 10;11.
			Engine.Reset();
			GameObject zone = new GameObject("Zone", typeof(RageSpline), typeof(HexZoneHelper));
			TestCityTerritory territory = (TestCityTerritory)Engine.AddComponentInEditor(new GameObject("Territory"), typeof(TestCityTerritory));
			territory.helper = zone.GetComponent<HexZoneHelper>();
			Engine.RunFrame();
			territory.UpdateTerritory();
			Assert.Equal(3, territory.pts.Count);

			// Three hexes in a triangle: 12 outer corners (the one they share is inside), around their common corner.
			List<RageSpline.SplinePoint> points = zone.GetComponent<RageSpline>().points;
			Assert.Equal(12, points.Count);
			float w = Mathf.Sqrt(3f) / 2f * 20f;
			Vector3 centre = new Vector3((21 + 23 + 22) * w, (32 + 32 + 35) * 10f, 0) / 3f;
			Vector3 mean = points.Aggregate(Vector3.zero, (s, p) => s + p.position) / points.Count;
			Assert.True(Vector3.Distance(centre, mean) < 0.01f, mean.ToString());
		}

		[Fact]
		public void RoadsMeshTakesItsUVsFromTheRoadValues()
		{
			Engine.Reset();
			GameObject go = new GameObject("Roads", typeof(MeshFilter));
			TestRoads roads = go.AddComponent<TestRoads>();
			roads.roads = new List<HexRoad> { new HexRoad { x = 1, y = 0, value = 19 } };
			roads.Generate();

			Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(12, mesh.vertexCount);
			Assert.Equal(24, mesh.triangles.Length);
			// Cell (1,0): tile (3,2) of the 8x8 atlas; its top corner at the top of the tile's hex. Cell (0,0) has no road: tile (0,0).
			Assert.Equal(new Vector2(0.4375f, 0.375f), mesh.uv[6]);
			Assert.Equal(new Vector2(0.0625f, 0.125f), mesh.uv[0]);
			Assert.True(Vector3.Distance(new Vector3(1.5f * Mathf.Sqrt(3f) * 20f, 0, 40f), mesh.vertices[6]) < 0.01f);
		}

		[Fact]
		public void UnitControllerSetsTheAnimatorFlagsAndIdleClearsAllButDie()
		{
			TestGame.LoadMenu();
			TestGame.Ok("add Unit Animator");
			TestGame.Ok("add Unit UnitController");
			Engine.RunFrame();
			TestGame.Ok("call Unit/UnitController.Move");
			TestGame.Ok("call Unit/UnitController.Die");
			Assert.Equal("Count 2: [Move, Die]", Commands.Run("get Unit/Animator.boolsOn"));
			TestGame.Ok("call Unit/UnitController.Idle");
			Assert.Equal("Count 1: [Die]", Commands.Run("get Unit/Animator.boolsOn"));
		}

		[Fact]
		public void MissileLandsOnItsTarget()
		{
			Engine.Reset();
			GameObject target = new GameObject("Target");
			target.transform.position = new Vector3(3, 0, 0);
			GameObject missile = new GameObject("Missile", typeof(Rigidbody));
			missile.transform.position = new Vector3(0, 0, -4);
			TestMissileLauncher launcher = missile.AddComponent<TestMissileLauncher>();
			launcher.targetTransform = target.transform;
			launcher.rigidBody = missile.GetComponent<Rigidbody>();
			launcher.angle = 45;

			Input.PressKey(KeyCode.Space);
			Engine.RunFrame();
			Assert.True(missile.transform.position.y > 0);
			Assert.True(TestGame.RunUntil(() => missile.transform.position.y <= 0, 60));
			Vector3 landed = missile.transform.position;
			Assert.True(new Vector2(landed.x - 3, landed.z).magnitude < 0.2f, landed.ToString());

			// The next press takes a new target on the grid around the origin instead of launching again.
			launcher.targetRange = 2;
			Input.PressKey(KeyCode.Space);
			Engine.RunFrame();
			Assert.Equal(0, target.transform.position.x % 2);
			Assert.True(missile.transform.position.y <= 0);
		}
	}
}
