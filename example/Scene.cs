/*
 * Creates the whole game world in code. RegisterAssets makes prefab GameObjects for the map, the
 * minimap and vehicle ids 0 to 20, and registers them under Resources paths. BuildScene then
 * assembles traffic cars, menus, cameras, input and MainGameplay under an inactive Root and
 * activates it at the end. Fill plugs every still-unset public reference of each prefab or the
 * scene with a blank child or an empty collection, except the keepNull links. The static fields
 * keep the objects that Commands reaches by name, and Build must run before any command.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using PathologicalGames;

// The host's part: placeholder assets and the scene of the farm game. A flat map, metres, y = 0.
public static class Scene
{
	/// <summary>
	/// Set by BuildScene. Main, Inputs, Traffic and Photo are what Commands reads as main, input,
	/// the traffic pool and photo.
	/// </summary>
	public static GameObject Root;
	public static MainGameplay Main;
	public static InputController Inputs;
	public static SpawnPool Traffic;
	public static PhotoScene Photo;

	/// <summary>
	/// Shared by every VehicleLight made by Lights. They are created in RegisterAssets, before any
	/// prefab that uses them.
	/// </summary>
	static Material on, off;

	// Fields the placeholder filler leaves null (runtime links).
	static readonly HashSet<string> keepNull = new HashSet<string> { "AI_Car.trailer", "AI_Car.trecere_pietoni", "AI_Car.player", "Vehicle.trailer", "Trailer.attached_to_vehicle" };

	// Resets the engine, registers the assets, builds and wakes the scene, runs the first frame.
	// PlayerPrefs are left as they are: no saved game = a new game.
	public static MainGameplay Build()
	{
		// Sets the current and future threads to invariant culture, so the game's own number
		// formatting and parsing do not depend on the machine locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Host.Reset();
		// The paused flag and the pressed-pedal statics outlive a previous scene, so they are
		// cleared before the new one is built.
		MainGameplay.paused = false;
		InputController.RestartPressed();
		RegisterAssets();
		BuildScene();
		Host.Frame();
		return Main;
	}

	public static void RegisterAssets()
	{
		on = new Material { name = "light_on" };
		off = new Material { name = "light_off" };
		Resources.Register("Maps/map0", MakeMap());
		Resources.Register("Minimaps/map_0", MakeMinimap());
		// This instance is created only to read the id-to-name table of GetVehicleByID.
		MainGameplay names = new MainGameplay();
		// Ids run from 0 to 20 inclusive: 21 prefabs.
		for (int id = 0; id <= 20; id++)
		{
			string name = names.GetVehicleByID(id);
			GameObject prefab;
			// The name prefix picks the prefab kind. The trailer kinds 0 to 4 become Trailer.id,
			// and any name matching no earlier prefix gets kind 4.
			if (name.StartsWith("tractor") || name.StartsWith("truck")) prefab = MakeVehicle(id, name, false);
			else if (name.StartsWith("combina")) prefab = MakeVehicle(id, name, true);
			else if (name.StartsWith("cap_combina_grau")) prefab = MakeTrailer(id, name, 0);
			else if (name.StartsWith("plug")) prefab = MakeTrailer(id, name, 1);
			else if (name.StartsWith("semanatoare")) prefab = MakeTrailer(id, name, 2);
			else if (name.StartsWith("remorca")) prefab = MakeTrailer(id, name, 3);
			else prefab = MakeTrailer(id, name, 4);
			// The registered path uses the same name that GetVehicleByID returns for the id.
			Resources.Register("Vehicles/" + name, prefab);
		}
	}

	// ---- helpers ----

	static Vector3 V(float x, float z) => new Vector3(x, 0f, z);

	/// <summary>
	/// Every prefab, map and icon root starts here and is passed to Host.MakeAsset.
	/// </summary>
	static GameObject Asset(string name)
	{
		GameObject g = new GameObject(name);
		Host.MakeAsset(g);
		return g;
	}

	static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject g = new GameObject(name);
		// worldPositionStays false makes x, y, z local to the parent: under caleferata at (-200,
		// 0, 0), local (190, 0, 20) is world (-10, 0, 20).
		g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static BoxCollider Box(GameObject g, float sx, float sy, float sz, bool trigger, string tag = null)
	{
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = new Vector3(sx, sy, sz);
		b.isTrigger = trigger;
		if (tag != null) g.tag = tag;
		return b;
	}

	static VehicleLight[] Lights(GameObject parent, string name, int n, float z)
	{
		VehicleLight[] a = new VehicleLight[n];
		for (int i = 0; i < n; i++)
		{
			// With one light it sits on the centre line. With two, they sit at x -1 and +1, all 1
			// m up at the given z.
			GameObject g = Child(parent, name + i, n == 1 ? 0f : (i == 0 ? -1f : 1f), 1f, z);
			g.AddComponent<MeshRenderer>();
			a[i] = g.AddComponent<VehicleLight>();
			a[i].matOn = on;
			a[i].matOff = off;
		}
		return a;
	}

	// n blank panels, inactive, numbered after name.
	static GameObject[] Hidden(GameObject parent, string name, int n)
	{
		GameObject[] g = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			// Named name plus index, for example tutorial_step0 to tutorial_step9 for ten panels.
			g[i] = Child(parent, name + i);
			g[i].SetActive(false);
		}
		return g;
	}

	static Transform[] Points(GameObject parent, string name, params Vector3[] at)
	{
		Transform[] t = new Transform[at.Length];
		// Each point is a child named name plus index at the given local position.
		for (int i = 0; i < at.Length; i++) t[i] = Child(parent, name + i, at[i].x, at[i].y, at[i].z).transform;
		return t;
	}

	// The placeholder filler: every null inspector field of the scripts under root that is a GameObject,
	// Transform or engine/UI component gets a blank child named after it; arrays and lists become empty.
	static void Fill(GameObject root)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>())
		{
			foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				// HideInInspector fields are skipped, and so are the keepNull links, whose key is
				// "TypeName.fieldName".
				if (f.IsDefined(typeof(HideInInspector), false) || keepNull.Contains(mb.GetType().Name + "." + f.Name)) continue;
				object v = f.GetValue(mb);
				// The second test catches engine objects that compare equal to null through
				// UnityEngine.Object's overloaded == without being C# null, so they are filled as
				// well.
				if (v != null && !(v is Object o && o == null)) continue;
				object blank = Blank(mb.gameObject, f.Name, f.FieldType);
				// For types Blank will not make, it returns null and the field stays unset.
				if (blank != null) f.SetValue(mb, blank);
			}
		}
	}

	static object Blank(GameObject owner, string name, System.Type t)
	{
		if (t == typeof(GameObject)) return Child(owner, name);
		if (t == typeof(Transform)) return Child(owner, name).transform;
		if (t == typeof(RenderTexture)) return new RenderTexture(256, 256, 16);
		if (t == typeof(Material)) return new Material();
		// Arrays whose elements are GameObject or any Component type, game scripts included,
		// become empty arrays. A float[] field stays null.
		if (t.IsArray && (t.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(t.GetElementType())))
			return System.Array.CreateInstance(t.GetElementType(), 0);
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return System.Activator.CreateInstance(t);
		// Beyond the cases above, only concrete components from the engine assembly are created,
		// so a null game-script reference stays null.
		if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.Assembly != typeof(GameObject).Assembly) return null;
		// Colliders and Rigidbodies are never blanked, so filling adds no physics objects.
		if (typeof(Collider).IsAssignableFrom(t) || t == typeof(Rigidbody)) return null;
		// A field declared as Renderer gets a MeshRenderer.
		if (t == typeof(Renderer)) t = typeof(MeshRenderer);
		// The component sits on a new child named after the field.
		return Child(owner, name).AddComponent(t);
	}

	// ---- prefabs ----

	// Tractor, truck or combine: 2.5 x 3 x 5 body on layer 9, trailer hitch 4 m behind.
	static GameObject MakeVehicle(int id, string name, bool combine)
	{
		GameObject root = Asset(name);
		root.tag = "Vehicle";
		// Layer 9 is in the traffic cars' ray mask (layers 8 and 9), so their rays detect these
		// vehicles.
		root.layer = 9;
		// This point is 4 m up and 10 m behind, pitched 15 degrees down. It becomes cameras[0],
		// the point CameraController follows.
		GameObject cam = Child(root, "camera_point", 0f, 4f, -10f);
		cam.transform.localEulerAngles = new Vector3(15f, 0f, 0f);
		// The hitch sits 4 m behind the origin.
		GameObject hitch = Child(root, "trailer_attach", 0f, 0f, -4f);
		Rigidbody body = root.AddComponent<Rigidbody>();
		body.mass = 1000f;
		Box(root, 2.5f, 3f, 5f, false);
		Drivetrain dt = root.AddComponent<Drivetrain>();
		dt.gearRatios = new float[] { -3f, 0f, 3f, 2f, 1.5f };
		dt.maxPower = 100f;
		dt.maxRPM = 2500f;
		root.AddComponent<CarDynamics>();
		root.AddComponent<CarDamage>();
		root.AddComponent<AerodynamicResistance>();
		Vehicle v = root.AddComponent<Vehicle>();
		VehicleController vc = root.AddComponent<VehicleController>();
		// Vehicle and VehicleController are linked both ways. The drivetrain set here is what Show
		// reads as the gear.
		v.vController = vc;
		vc.vehicle = v;
		vc.drivetrain = dt;
		v.main_id = id;
		// The value is 1 for a combine and 0 for a tractor or truck.
		v.tractor_or_combine = combine ? 1 : 0;
		v.fuel_tank_capacity = 200f;
		// The tank starts full at its 200 capacity, which is also Level's default saved fuel.
		v.current_fuel_left = 200f;
		v.combine_capacity = 100f;
		v.cameras = new[] { cam.transform };
		v.trailer_attach = hitch.transform;
		v.low_beams = Lights(root, "low_beam", 2, 2.5f);
		v.high_beams = Lights(root, "high_beam", 2, 2.5f);
		v.reverse_lights = Lights(root, "reverse_light", 2, -2.5f);
		// The blob shadow object sits 8.25 m above the origin.
		Child(root, "blob_shadow", 0f, 8.25f, 0f).AddComponent<BlobShadowController>();
		if (combine)
		{
			// Trailer reads the Vehicle two levels above the unload trigger.
			GameObject point = Child(root, "combine_unload_point", -4f, 0f, 0f);
			// The trigger is a child of point, and point is a child of root.
			Box(Child(point, "unload_trigger"), 2f, 3f, 4f, true, "unload_combine");
			v.combine_unload_point = point;
			v.unload_particles = Child(root, "unload_particles", -3f, 2f, 0f).AddComponent<ParticleEmitter>();
			v.unload_particles.emit = false;
		}
		// Fill runs last, so it only blanks what the explicit setup above left unset.
		Fill(root);
		return root;
	}

	// Implement or trailer: the origin is the hitch, a trigger just in front; the body behind it.
	static GameObject MakeTrailer(int id, string name, int kind)
	{
		GameObject root = Asset(name);
		root.layer = 9;
		// The hitch trigger is 0.5 m in front of the origin, and the body box is centred 3 m
		// behind it.
		GameObject hitch = Child(root, "trailer_attach", 0f, 0f, 0.5f);
		Rigidbody body = root.AddComponent<Rigidbody>();
		body.mass = 500f;
		BoxCollider box = Box(root, 2.5f, 2.5f, 5f, false);
		box.center = new Vector3(0f, 0f, -3f);
		Box(hitch, 1.5f, 1.5f, 1f, true);
		Trailer t = root.AddComponent<Trailer>();
		// id holds the kind from RegisterAssets (0 to 4), and main_id holds the vehicle id 0 to
		// 20.
		t.id = kind;
		t.main_id = id;
		t.trailer_attach = hitch;
		t.coll = box;
		t.center_of_action = Child(root, "center_of_action", 0f, 0f, -3f).transform;
		t.rotable_wheels_L = new Transform[0];
		t.rotable_wheels_R = new Transform[0];
		// Only kind 3, the remorca names, gets load models (both inactive), tipping pivots,
		// particles and a capacity of 100.
		if (kind == 3)
		{
			t.remorca_grau = Child(root, "remorca_grau", 0f, 0f, -3f);
			t.remorca_porumb = Child(root, "remorca_porumb", 0f, 0f, -3f);
			t.remorca_grau.SetActive(false);
			t.remorca_porumb.SetActive(false);
			t.remorca_pivot_bena = Child(root, "remorca_pivot_bena", 0f, 1f, -5f).transform;
			t.remorca_pivot_usa = Child(root, "remorca_pivot_usa", 0f, 1f, -5.5f).transform;
			t.remorca_particles = Child(root, "remorca_particles", 0f, 1f, -6f).AddComponent<ParticleEmitter>();
			t.remorca_particles.emit = false;
			t.trailer_load_capacity = 100f;
			t.trailer_id = 0;
		}
		Fill(root);
		return root;
	}

	// Traffic car: layer 8, tagged Traffic, three rays at the front.
	static GameObject MakeCar(int i)
	{
		GameObject root = Asset("traffic" + i);
		root.tag = "Traffic";
		root.layer = 8;
		// There are three ray origins 2.4 m ahead. The side ones are 0.8 m out and turned 20
		// degrees outwards.
		GameObject f = Child(root, "ray_F", 0f, 0f, 2.4f), fl = Child(root, "ray_FL", -0.8f, 0f, 2.4f), fr = Child(root, "ray_FR", 0.8f, 0f, 2.4f);
		fl.transform.localEulerAngles = new Vector3(0f, -20f, 0f);
		fr.transform.localEulerAngles = new Vector3(0f, 20f, 0f);
		MeshRenderer paint = Child(root, "body").AddComponent<MeshRenderer>();
		GameObject[] left = { Child(root, "blinker_l0"), Child(root, "blinker_l1") }, right = { Child(root, "blinker_r0"), Child(root, "blinker_r1") };
		root.AddComponent<Rigidbody>().mass = 1200f;
		Box(root, 2f, 1.5f, 4.5f, false);
		AI_Car car = root.AddComponent<AI_Car>();
		car.ray_F = f.transform;
		car.ray_FL = fl.transform;
		car.ray_FR = fr.transform;
		// The mask covers layer 8 (other traffic cars) and layer 9 (the vehicle and implement
		// prefabs).
		car.myLayerMask = (1 << 8) | (1 << 9);
		car.car_color = paint;
		// A single MeshRenderer serves as both car_color and main_renderer.
		car.main_renderer = paint;
		car.blinkers_left = left;
		car.blinkers_right = right;
		Fill(root);
		return root;
	}

	static GameObject MakeMinimap()
	{
		GameObject root = Asset("map_0");
		GameObject parent = Child(root, "vehicles_parent");
		MinimapFarm[] farms = new MinimapFarm[2];
		// There are two markers, matching the two farms MakeMap builds, with ids 0 and 1.
		for (int i = 0; i < 2; i++)
		{
			GameObject f = Child(root, "minimap_farm" + i);
			GameObject mark = Child(f, "lock_mark");
			farms[i] = f.AddComponent<MinimapFarm>();
			farms[i].lock_mark = mark;
		}
		Minimap m = root.AddComponent<Minimap>();
		m.vehicles_parent = parent.transform;
		m.minimap_farms = farms;
		return root;
	}

	static GameObject MakeMap()
	{
		GameObject root = Asset("map0");
		// Seven spawn points. The last one, (0, -8), coincides with tutorial_trigger1.
		Transform[] spawn = Points(root, "spawnpoint", V(0, 0), V(15, 0), V(30, 0), V(40, 0), V(50, 0), V(60, 0), V(0, -8));
		Transform[] bought = Points(root, "spawnpoint_new", V(-20, -40), V(-30, -40));
		Transform[] rescue = Points(root, "rescue_point", V(-20, -20), V(-30, -20));
		// Four tutorial triggers. The third sits on the factory sale point at (40, -30), and the
		// fourth on spawnpoint1 at (15, 0).
		Transform[] tut = Points(root, "tutorial_trigger", V(0, 40), V(0, -8), V(40, -30), V(15, 0));
		GameObject[] triggers = new GameObject[tut.Length];
		for (int i = 0; i < tut.Length; i++)
		{
			triggers[i] = tut[i].gameObject;
			Box(triggers[i], 6f, 4f, 6f, true);
			// Every tutorial trigger starts inactive.
			triggers[i].SetActive(false);
		}
		// farm0 is centred at (0, 50) and farm1 at (-80, 50).
		Farm[] farms = { MakeFarm(root, 0, 0f, 50f), MakeFarm(root, 1, -80f, 50f) };

		// the factory's sale point
		GameObject sale = Child(root, "factory_point", 40f, 0f, -30f);
		Box(sale, 6f, 4f, 6f, true, "point_unload");
		sale.AddComponent<Point>();

		// the traffic route: a square ring of side 400 around the origin, 40 m between waypoints, anticlockwise
		GameObject route = Child(root, "route0");
		Vector3[] corner = { V(-200, -200), V(200, -200), V(200, 200), V(-200, 200) };
		Vector3[] dir = { V(1, 0), V(0, 1), V(-1, 0), V(0, -1) };
		for (int s = 0; s < 4; s++)
		{
			for (int k = 0; k < 10; k++)
			{
				// Example: s = 1, k = 3 gives (200, -200) + (0, 1) * 120 = (200, -80), named
				// waypoint13. That makes 40 waypoints, and the last one of each side stops 40 m
				// short of the next corner.
				Vector3 p = corner[s] + dir[s] * (40f * k);
				Child(route, "waypoint" + (s * 10 + k), p.x, 0f, p.z);
			}
		}
		Waypoints wp = route.AddComponent<Waypoints>();
		wp.closed = true;
		// The route is closed, with at most 3 cars.
		wp.max_cars = 3;

		// traffic lights on the south side (cars go +x) and on the east side (cars go +z)
		GameObject sem = Child(root, "semafor");
		// semafor0 is at the middle of the south side and semafor1 at the middle of the east side.
		// Their trigger extents are swapped so the long side of each lies along the lane.
		SemaforPart[] parts = { Part(sem, "semafor0", 0f, -200f, 4f, 8f), Part(sem, "semafor1", 200f, 0f, 8f, 4f) };
		sem.AddComponent<Semafor>().semafoare = parts;

		// the railway crossing on the west side (cars go -z); the rail runs along x
		GameObject cf = Child(root, "caleferata", -200f, 0f, 0f);
		// The dont_cross triggers lie 12 m on either side of the crossing along z, the direction
		// cars drive on the west side.
		GameObject d0 = Child(cf, "dont_cross0", 0f, 0f, 12f), d1 = Child(cf, "dont_cross1", 0f, 0f, -12f);
		GameObject b0 = Child(cf, "bariera0", -5f, 1f, 8f), b1 = Child(cf, "bariera1", 5f, 1f, -8f);
		b0.transform.localEulerAngles = new Vector3(0f, 0f, 85f);
		b1.transform.localEulerAngles = new Vector3(0f, 0f, 85f);
		GameObject train = Child(cf, "train", -100f, 0f, 0f);
		train.transform.localEulerAngles = new Vector3(0f, 0f, -90f); // local up = +x, towards the crossing
		train.tag = "train";
		GameObject start = Child(cf, "caleferata_start", 190f, 0f, 20f); // world (-10, 0, 20)
		Box(cf, 12f, 4f, 4f, true);
		CaleFerata c = cf.AddComponent<CaleFerata>();
		// The dont_cross boxes are tagged caleferata_go and handed to CaleFerata as colliders.
		c.dont_cross0 = Box(d0, 8f, 4f, 3f, true, "caleferata_go");
		c.dont_cross1 = Box(d1, 8f, 4f, 3f, true, "caleferata_go");
		c.bariera0 = b0.transform;
		c.bariera1 = b1.transform;
		c.train = train;
		train.AddComponent<Rigidbody>().mass = 50000f;
		// The box is 20 m along local y. With the -90 degree roll, that length lies along x, the
		// rail.
		Box(train, 3f, 20f, 4f, false);
		Box(start, 4f, 4f, 4f, true, "caleferata_start");

		Map map = root.AddComponent<Map>();
		map.farms = farms;
		map.spawnpoints_by_id = spawn;
		map.spawnpoints_new_purchased = bought;
		map.rescue_points = rescue;
		map.tutorial_triggers = triggers;
		// This is the only route, so Show lists traffic 0 alone.
		map.waypoints = new[] { wp };
		Fill(root);
		return root;
	}

	// A field 40 x 40 with four plants; a plant's stage is a trigger tagged cut_plant.
	static Farm MakeFarm(GameObject map, int id, float x, float z)
	{
		GameObject g = Child(map, "farm" + id, x, 0f, z);
		Plant[] plants = new Plant[4];
		for (int i = 0; i < 4; i++)
		{
			// Plants are placed at (plus or minus 10, plus or minus 10): i = 0 at (-10, -10), 1 at
			// (10, -10), 2 at (-10, 10), 3 at (10, 10).
			GameObject p = Child(g, "plant" + i, i % 2 == 0 ? -10f : 10f, 0f, i < 2 ? -10f : 10f);
			GameObject stage = Child(p, "stage0");
			Box(stage, 1f, 2f, 1f, true, "cut_plant");
			plants[i] = p.AddComponent<Plant>();
			plants[i].stages = new[] { stage };
		}
		// This 40 x 40 trigger is the box Farm.Paint maps onto its 32 x 32 grid, so one cell is
		// 1.25 m square.
		Box(g, 40f, 4f, 40f, true);
		Farm f = g.AddComponent<Farm>();
		f.id = id;
		f.plants = plants;
		return f;
	}

	static SemaforPart Part(GameObject parent, string name, float x, float z, float sx, float sz)
	{
		GameObject g = Child(parent, name, x, 0f, z);
		// Each part starts tagged semaforOff.
		Box(g, sx, 4f, sz, true, "semaforOff");
		SemaforPart p = g.AddComponent<SemaforPart>();
		// One green, one yellow and one red light, all on the part's centre line.
		p.greens = Lights(g, "green", 1, 0f);
		p.yellows = Lights(g, "yellow", 1, 0f);
		p.reds = Lights(g, "red", 1, 0f);
		return p;
	}

	// ---- the scene ----

	static readonly string[] startInactive = { "Panel_Pause", "Panel_choose_drivingmode", "Panel_Saving", "minimap_big", "btn_auto_save",
		"gear_reverse", "sprite_low_beam", "sprite_high_beam" };

	static void BuildScene()
	{
		GameObject[] cars = new GameObject[8];
		// Eight traffic prefabs, traffic0 to traffic7, become the pool's prefabs.
		for (int i = 0; i < 8; i++) cars[i] = MakeCar(i);
		GameObject[] icons = new GameObject[7];
		// The order here matches the minimap_ fields assigned below.
		string[] iconNames = { "minimap_tractor", "minimap_combine", "minimap_capcombina0", "minimap_capcombina1", "minimap_plow", "minimap_seed", "minimap_remorca" };
		for (int i = 0; i < 7; i++) icons[i] = Asset(iconNames[i]);

		Root = new GameObject("Scene");
		// Components added under an inactive Root do not Awake until Root is activated at the end.
		Root.SetActive(false);

		Traffic = Child(Root, "Traffic").AddComponent<SpawnPool>();
		Traffic.poolName = "Traffic";
		foreach (GameObject car in cars) Traffic.prefabs.Add(car.transform);

		Animals animals = Child(Root, "Animals").AddComponent<Animals>();

		GameObject tg = Child(Root, "Tutorial");
		Tutorial tutorial = tg.AddComponent<Tutorial>();
		tutorial.tutorial_containers = Hidden(tg, "tutorial_step", 10);

		GameObject pg = Child(Root, "PauseMenu");
		PauseMenu pause = pg.AddComponent<PauseMenu>();
		pause.panels = Hidden(pg, "pause_panel", 4);

		GameObject cg = Child(Root, "MainCamera");
		cg.tag = "MainCamera";
		cg.AddComponent<Camera>();
		CameraController camera = cg.AddComponent<CameraController>();

		GameObject mc = Child(Root, "MinimapCamera", 0f, 150f, 0f);
		mc.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		// A top-down camera 150 m up with orthographic size 85.
		mc.AddComponent<Camera>().orthographicSize = 85f;
		GameObject mp = Child(Root, "Minimap_parent", 0f, 100f, 0f);

		Inputs = Child(Root, "InputController").AddComponent<InputController>();
		TouchSteeringWheel wheel = Child(Root, "TouchSteeringWheel").AddComponent<TouchSteeringWheel>();
		Photo = Child(Root, "PhotoScene").AddComponent<PhotoScene>(); // its two parts: blank, from Fill

		// last, so that everything above has woken before its Awake
		GameObject mg = Child(Root, "MainGameplay");
		MainGameplay m = mg.AddComponent<MainGameplay>();
		Main = m;
		m.pause_menu = pause;
		m.animals = animals;
		m.tutorial = tutorial;
		m.main_camera = camera;
		m.steering_wheel = wheel;
		m.Minimap_camera = mc.transform;
		m.Minimap_parent = mp.transform;
		// Both lists start empty.
		m.vehicles = new List<Vehicle>();
		m.machineries = new List<Trailer>();
		m.minimap_tractor = icons[0];
		m.minimap_combine = icons[1];
		m.minimap_capcombina0 = icons[2];
		m.minimap_capcombina1 = icons[3];
		m.minimap_plow = icons[4];
		m.minimap_seed = icons[5];
		m.minimap_remorca = icons[6];
		pause.main = m;
		Inputs.main = m;
		wheel.main = m;
		// Fill runs after the explicit links, so only MainGameplay's remaining UI fields and other
		// unset references get blanks.
		Fill(Root);

		// blank UI: messages, pause, popups and the unlit sprites start hidden
		foreach (FieldInfo f in typeof(MainGameplay).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// && binds tighter than ||: fields that are not GameObjects are skipped, and so are
			// minimap_ icon assets, except minimap_big.
			if (f.FieldType != typeof(GameObject) || f.Name.StartsWith("minimap_") && f.Name != "minimap_big") continue;
			// Blank UI objects are hidden by prefix or by the startInactive list. Everything else
			// stays active.
			if (f.Name.StartsWith("msg_") || f.Name.StartsWith("sprite_work_") || f.Name.StartsWith("sprite_autodrive_") || System.Array.IndexOf(startInactive, f.Name) >= 0)
				((GameObject)f.GetValue(m)).SetActive(false);
		}

		// This single activation wakes every component under Root.
		Root.SetActive(true);
	}
}
