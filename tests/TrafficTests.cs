// Road traffic from the example's scene: spawning, following the route, red lights, the railway crossing,
// despawning, and the stop, indicator and light rules of AI_Car.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class TrafficTests
{
	// The live cars of the pool, as `show` lists them.
	static List<AI_Car> Cars() => ((List<Transform>)typeof(SpawnPool).GetField("copies", BindingFlags.NonPublic | BindingFlags.Instance)
		.GetValue(Scene.Traffic)).Select(t => t.GetComponent<AI_Car>()).Where(c => c.gameObject.activeSelf && c.go).ToList();

	static Vector3 V(float x, float z) => new Vector3(x, 0f, z);

	// A new game with its first cars spawned (t = 2.1 s).
	static List<AI_Car> Start()
	{
		Play.New();
		Play.Do("wait 2.1");
		return Cars();
	}

	// Sets a car going again from `at` toward waypoint `next` of its route, as a spawn does.
	static AI_Car Put(AI_Car c, Vector3 at, int next, bool? closed = null, Transform[] route = null)
	{
		route = route ?? c.waypoints;
		c.transform.position = at;
		c.transform.LookAt(route[next]);
		c.Initiate(c.trafficScript, closed ?? c.closed, route, next, c.player, false, false);
		return c;
	}

	static GameObject Piece(string tag, Vector3 at, bool trigger = true)
	{
		GameObject g = new GameObject(tag);
		g.tag = tag;
		g.transform.position = at;
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = new Vector3(4f, 4f, 4f);
		b.isTrigger = trigger;
		return g;
	}

	// Frames of 75 (1.5 s) with the left and the right indicators lit, and with only one side lit.
	static int[] Blink(AI_Car c)
	{
		int[] n = new int[3];
		for (int i = 0; i < 75; i++)
		{
			Host.Frame();
			bool l = c.blinkers_left[1].activeSelf, r = c.blinkers_right[1].activeSelf;
			n[0] += l ? 1 : 0;
			n[1] += r ? 1 : 0;
			n[2] += l != r ? 1 : 0;
		}
		return n;
	}

	static float Speed(AI_Car c) => c.GetComponent<Rigidbody>().velocity.magnitude;

	[Fact]
	public void SpawnsAroundTheDrivenVehicleAndFollowsTheRoute()
	{
		Play.New();
		Transform route0 = Play.main.map.waypoints[0].transform;
		for (int i = 0; i < 40; i += 2) Piece("Traffic", route0.GetChild(i).position); // no spawn within 15 of these
		Play.Do("wait 2.1");
		List<AI_Car> cars = Cars();
		Transform[] route = cars[0].waypoints;
		Assert.Equal(Play.main.map.waypoints[0].max_cars + 1, cars.Count);
		Dictionary<AI_Car, int> from = new Dictionary<AI_Car, int>();
		foreach (AI_Car c in cars)
		{
			int i = System.Array.FindIndex(route, w => Vector3.Distance(w.position, c.transform.position) < 3f);
			from[c] = i;
			Assert.Equal(1, i % 2);
			float d = Vector3.Distance(route[i].position, Play.Driven.transform.position);
			Assert.InRange(d, 150f, 250f);
			Assert.True(Vector3.Angle(c.transform.forward, route[(i + 1) % 40].position - route[i].position) < 1f);
		}
		Assert.Equal(cars.Count, cars.Select(c => c.car_color.material).Distinct().Count()); // a colour of its own
		Assert.Contains("traffic 0: " + cars[0].name + " at (", Play.Do("show"));

		// 2.8 s later every car has passed the next waypoint and heads for the one after, on the route; none more spawned
		Play.Do("wait 2.8");
		Assert.Equal(cars, Cars());
		foreach (AI_Car c in cars)
		{
			Vector3 a = route[(from[c] + 1) % 40].position, b = route[(from[c] + 2) % 40].position, p = c.transform.position;
			Assert.True(Vector3.Angle(c.transform.forward, b - p) < 2f);
			Assert.True(Vector3.Distance(a, p) + Vector3.Distance(p, b) - Vector3.Distance(a, b) < 0.1f);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StopsAtARedLightAndGoesOnAtGreen()
	{
		AI_Car c = Put(Start()[0], V(200f, -30f), 15); // the east side, toward the light at (200, 0), red until 11 s
		SemaforPart light = Play.main.map.GetComponentInChildren<Semafor>().semafoare[1];
		Play.Do("wait 4");
		Assert.False(light.isOn);
		Assert.InRange(c.transform.position.z, -6f, -2f);
		Assert.True(Speed(c) < 0.05f);
		Play.Do("wait 4.7");
		Assert.InRange(c.transform.position.z, -6f, -2f);
		Play.Do("wait 0.5");
		Assert.True(light.isOn);
		Assert.True(c.transform.position.z > 0f && Speed(c) > 5f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CrossingStartedByTheDrivenVehicleHoldsAndReleasesACar()
	{
		AI_Car c = Put(Start()[0], V(-200f, 60f), 34); // the west side, toward the crossing at (-200, 0)
		CaleFerata crossing = Play.main.map.GetComponentInChildren<CaleFerata>();
		Rigidbody train = crossing.train.GetComponent<Rigidbody>();
		Play.Driven.transform.position = V(-10f, 20f); // onto caleferata_start
		Play.Do("wait 3.2");
		Assert.False(crossing.traffic_go);
		Assert.True(crossing.bariera0.localEulerAngles.z <= 5f && crossing.bariera1.localEulerAngles.z <= 5f);
		float z = c.transform.position.z;
		Assert.InRange(z, 12f, 16f); // at the stop line (-200, 12)
		Play.Do("wait 3");
		Assert.False(crossing.traffic_go);
		Assert.True(Mathf.Abs(c.transform.position.z - z) < 0.2f); // held
		Assert.InRange(train.transform.position.x, -215f, -205f);
		Play.Do("wait 1.7");
		Assert.True(crossing.traffic_go);
		Assert.True(crossing.bariera0.localEulerAngles.z >= 85f && crossing.bariera1.localEulerAngles.z >= 85f);
		Assert.True(crossing.train == null);
		Assert.True(c.transform.position.z < 0f && Speed(c) > 5f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DespawnsWhenFarFromTheDrivenVehicleAndUnseen()
	{
		// held still; the camera is at (0, 4, -10), its far clip 225
		List<AI_Car> cars = Start();
		Vector3[] at = { V(0f, -250f), V(0f, -200f), V(0f, -115f) };
		for (int i = 0; i < 3; i++)
		{
			cars[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
			cars[i].transform.position = at[i];
		}
		Play.Do("wait 3.1");
		Assert.False(cars[0].gameObject.activeSelf); // far and beyond the far clip
		Assert.True(cars[1].gameObject.activeSelf); // far but seen
		Play.Do("wait 1");
		Assert.Equal(4, Cars().Count); // the route's count went down: one more spawned
		Camera.main.farClipPlane = 100f;
		Play.Do("wait 2");
		Assert.False(cars[1].gameObject.activeSelf);
		Assert.True(cars[2].gameObject.activeSelf); // unseen but within 120
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StopsForAnActivePedestrianCrossingAndAnOccupiedLaneAndSlowsForAnObstacle()
	{
		AI_Car c = Put(Start()[0], V(-200f, 70f), 34); // the west side, going -z
		GameObject crossing = Piece("traffic_stop_trecere", V(-200f, 56f));
		Lane lane = Piece("start_lane_check", V(-200f, 30f)).AddComponent<CheckLane>().lane = new GameObject("lane").AddComponent<Lane>();
		lane.occupied = true;
		Play.Do("wait 1.5");
		Assert.True(Speed(c) < 0.1f && c.transform.position.z > 56f);
		crossing.SetActive(false);
		Play.Do("wait 2.5");
		Assert.True(Speed(c) < 0.5f);
		Assert.InRange(c.transform.position.z, 30f, 35f);
		lane.occupied = false;
		Play.Do("wait 1");
		Assert.True(Speed(c) > 10f && !c.stop0.activeSelf);
		GameObject obstacle = Piece("obstacle", c.transform.position + c.transform.forward * 12f, false);
		obstacle.layer = 9;
		Play.Do("wait 0.3");
		Assert.True(Speed(c) < 12f && c.stop0.activeSelf && c.stop1.activeSelf);
		obstacle.SetActive(false);
		Play.Do("wait 0.5");
		Assert.True(Speed(c) > 12f && !c.stop0.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void IndicatorsHazardAndHeadlightsFollowTheirTriggersAndTheHour()
	{
		AI_Car c = Start()[0];
		c.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
		c.transform.position = V(0f, -60f); // held near the driven vehicle
		foreach ((float hour, bool on) in new[] { (0f, false), (6.9f, true), (7f, false), (19f, false), (19.1f, true) })
		{
			Play.main.sky_script.Cycle.Hour = hour;
			Host.Frame();
			Assert.Equal(on, c.lights && c.farL.activeSelf && c.farR.activeSelf && c.poz_spate0.activeSelf && c.poz_spate1.activeSelf);
		}
		foreach ((string tag, int l, int r) in new[] { ("traffic_blinkL", 1, 0), ("traffic_blinkStop", 0, 0), ("traffic_blinkR", 0, 1), ("traffic_blinkStop", 0, 0), ("Car", 1, 1), ("", 1, 1) })
		{
			if (tag.Length > 0) Piece(tag, c.transform.position, tag != "Car"); // "": the hazard lights go on after the touch
			int[] n = Blink(c);
			Assert.InRange(n[0], 36 * l, 44 * l);
			Assert.InRange(n[1], 36 * r, 44 * r);
			Assert.Equal(0, n[2] * l * r); // the hazard lights flash together
		}
		Put(c, c.transform.position, 5); // reused: the hazard lights stop
		Assert.Equal(-0.4f, c.GetComponent<Rigidbody>().centerOfMass.y, 3); // lowered once, not again
		Assert.Equal(new[] { 0, 0, 0 }, Blink(c));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LoopsAClosedRouteAndDespawnsAtTheEndOfAnOpenOne()
	{
		List<AI_Car> cars = Start();
		Transform[] route = cars[0].waypoints;
		AI_Car loop = Put(cars[0], V(-200f, -150f), 39); // closed, as spawned: after the last waypoint, the first
		AI_Car end = Put(cars[1], V(-10f, -200f), 1, false, new[] { route[4], route[5] });
		loop.player = null; // the loop goes on with no player
		Play.Do("wait 1.5");
		Assert.True(loop.gameObject.activeSelf && loop.transform.position.z < -161f && loop.transform.forward.z < -0.99f);
		Assert.False(end.gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
