// The standalone scripts on the engine stand-in: traffic lights, railway crossing, blob shadow, photo scene.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds each script's objects by hand on Host, with no scene from Play; the assembly attribute
/// above turns off parallel runs for every test class, which all share Host and static state.
/// </summary>
public class ScriptTests
{
	/// <summary>
	/// xUnit builds a new instance per test, so this reset and the cleared static pause flag come
	/// before every test.
	/// </summary>
	public ScriptTests()
	{
		Host.Reset();
		MainGameplay.paused = false;
	}

	/// <summary>
	/// Makes a named object under the parent at a world position and adds the requested component.
	/// </summary>
	static T Make<T>(string name, Vector3 position, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A VehicleLight on an object with a MeshRenderer, given its on and off materials.
	/// </summary>
	static VehicleLight Light(Transform parent, Material on, Material off)
	{
		VehicleLight l = Make<MeshRenderer>("light", Vector3.zero, parent).gameObject.AddComponent<VehicleLight>();
		l.matOn = on;
		l.matOff = off;
		return l;
	}

	[Fact]
	public void TrafficLightsCycleGreenYellowRed()
	{
		Material on = new Material(), off = new Material();
		Semafor semafor = new GameObject("semafor").AddComponent<Semafor>();
		SemaforPart[] parts = new SemaforPart[2];
		for (int i = 0; i < 2; i++)
		{
			parts[i] = Make<BoxCollider>("part" + i, Vector3.zero, semafor.transform).gameObject.AddComponent<SemaforPart>();
			parts[i].greens = new[] { Light(parts[i].transform, on, off) };
			parts[i].yellows = new[] { Light(parts[i].transform, on, off) };
			parts[i].reds = new[] { Light(parts[i].transform, on, off) };
		}
		semafor.semafoare = parts;
		// After one frame part 0 is green and tagged semaforOn, and part 1 is red and tagged
		// semaforOff.
		Host.Frame();
		Assert.True(parts[0].isOn);
		Assert.Equal("semaforOn", parts[0].tag);
		Assert.Same(on, parts[0].greens[0].GetComponent<MeshRenderer>().material);
		Assert.False(parts[1].isOn);
		Assert.Equal("semaforOff", parts[1].tag);
		Assert.Same(on, parts[1].reds[0].GetComponent<MeshRenderer>().material);
		// By 9.1 s part 0 has gone yellow; 2 s later part 1 is green and part 0 red.
		Host.Run(9.1f);
		Assert.Same(on, parts[0].yellows[0].GetComponent<MeshRenderer>().material);
		Assert.Same(off, parts[0].greens[0].GetComponent<MeshRenderer>().material);
		Host.Run(2f);
		Assert.True(parts[1].isOn);
		Assert.Same(on, parts[1].greens[0].GetComponent<MeshRenderer>().material);
		Assert.Equal("semaforOff", parts[0].tag);
		Assert.Same(on, parts[0].reds[0].GetComponent<MeshRenderer>().material);
	}

	[Fact]
	public void RailwayCrossingHoldsTrafficWhileTheTrainPasses()
	{
		CaleFerata crossing = Make<BoxCollider>("crossing", Vector3.zero).gameObject.AddComponent<CaleFerata>();
		crossing.GetComponent<BoxCollider>().isTrigger = true;
		crossing.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
		crossing.dont_cross0 = Make<BoxCollider>("stop0", new Vector3(10f, 0f, 0f), crossing.transform);
		crossing.dont_cross1 = Make<BoxCollider>("stop1", new Vector3(-10f, 0f, 0f), crossing.transform);
		crossing.bariera0 = new GameObject("bariera0").transform;
		crossing.bariera1 = new GameObject("bariera1").transform;
		// Barriers start raised at 85 degrees about z; the loop below watches barrier 1 drop to 5
		// or lower.
		crossing.bariera0.localEulerAngles = crossing.bariera1.localEulerAngles = new Vector3(0f, 0f, 85f);
		Rigidbody train = Make<Rigidbody>("train", new Vector3(0f, 0f, -60f));
		train.gameObject.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 10f);
		train.tag = "train";
		// The crossing pushes the train along its own up axis, so the train lies along the rail.
		train.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		crossing.train = train.gameObject;

		// Initiate tags both stop boxes caleferata_stop with traffic_go false; the loop runs up to
		// 400 frames until traffic may go, with the train never above 15.
		crossing.Initiate();
		Assert.Equal("caleferata_stop", crossing.dont_cross0.tag);
		Assert.Equal("caleferata_stop", crossing.dont_cross1.tag);
		Assert.False(crossing.traffic_go);
		float lowest = 90f;
		for (int i = 0; i < 400 && !crossing.traffic_go; i++)
		{
			Host.Frame();
			// A destroyed train converts to false, so the speed check stops once it is gone.
			if (crossing.train) Assert.True(train.velocity.magnitude <= 15.001f);
			lowest = Mathf.Min(lowest, crossing.bariera1.localEulerAngles.z);
		}
		Assert.True(lowest <= 5f);
		Assert.True(crossing.traffic_go);
		Assert.Equal("caleferata_go", crossing.dont_cross0.tag);
		Assert.True(crossing.bariera0.localEulerAngles.z >= 85f);
		// Three seconds on the train has been destroyed, and a later Initiate with no train leaves
		// traffic going.
		Host.Run(3f);
		Assert.True(crossing.train == null);
		crossing.Initiate();
		Assert.True(crossing.traffic_go);
		Assert.Equal("caleferata_go", crossing.dont_cross1.tag);
	}

	[Fact]
	public void BlobShadowStaysAboveItsMovingParentFacingDown()
	{
		// The body moves at 5 per second along (3, 0, 4), turned 30 degrees.
		Rigidbody body = Make<Rigidbody>("car", Vector3.zero);
		body.velocity = new Vector3(3f, 0f, 4f);
		body.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
		Transform shadow = Make<BlobShadowController>("shadow", Vector3.zero, body.transform).transform;
		Host.Run(1f);
		// The shadow stays a fixed height above the moving body and points straight down despite
		// the body's yaw.
		Assert.True(Vector3.Distance(body.transform.position + Vector3.up * 8.246965f, shadow.position) < 1e-3f);
		Assert.True(body.transform.position.x > 2f);
		Assert.True(Vector3.Distance(shadow.forward, Vector3.down) < 1e-3f);
	}

	[Fact]
	public void PhotoSceneOpensBothPartsAndStays()
	{
		PhotoScene photo = new GameObject("photo").AddComponent<PhotoScene>();
		photo.left_part = new GameObject("left").transform;
		photo.right_part = new GameObject("right").transform;
		photo.doit = true;
		// After 8 s the left part is at 90 and the right at 270 about z, and 2 s more leaves them
		// there.
		Host.Run(8f);
		Assert.Equal(90f, photo.left_part.localEulerAngles.z, 3);
		Assert.Equal(270f, photo.right_part.localEulerAngles.z, 3);
		Host.Run(2f);
		Assert.Equal(90f, photo.left_part.localEulerAngles.z, 3);
		Assert.Equal(270f, photo.right_part.localEulerAngles.z, 3);
		Assert.Empty(Host.Errors);
	}
}
