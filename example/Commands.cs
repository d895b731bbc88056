/*
 * Reads one text command per call, splits it into words, and either runs a built-in verb (wait,
 * key, tilt, show, set) or treats the first word as a target name and the second as a public
 * method to invoke by reflection. Target resolves names to live objects of the scene Scene built,
 * or to null for static members of Level. Arg turns each word into the needed parameter type using
 * invariant culture. Any exception inside a command is caught and printed as one "error:" line, so
 * later lines still run. Show prints a text snapshot built from MainGameplay's public fields and
 * the traffic pool's private copies list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

// Executes the commands of the start, one line at a time, on the scene that Scene.Build made.
//   wait S | key NAME | tilt X | show
//   <target> <Method> [args]      target: main tutorial pause input wheel vehicle controller level photo,
//                                 or a GameObject field of MainGameplay (msg_animals SetActive true)
//   set <target> <field> <value>
public class Commands
{
	/// <summary>
	/// Invariant culture makes "0.5" parse and print the same way whatever the machine locale is.
	/// </summary>
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;
	/// <summary>
	/// Receives both error lines and Show's snapshot.
	/// </summary>
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	public void Run(string line)
	{
		line = line.Trim();
		// The check runs after trimming, so "   # note" is skipped as well, and w below always has
		// at least one word.
		if (line.Length == 0 || line.StartsWith("#")) return;
		// A null separator splits on any whitespace, and RemoveEmptyEntries collapses runs of it:
		// "wait   2" gives two words.
		string[] w = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
			case "wait":
				// Need counts the verb itself, so 2 means exactly one argument is required.
				Need(w, 2);
				Host.Run((float)Arg(w[1], typeof(float)));
				break;
			case "key":
				Need(w, 2);
				// Only an exact, case-sensitive KeyCode member name passes Arg. One Host.Frame
				// follows the press.
				Input.PressKey((KeyCode)Arg(w[1], typeof(KeyCode)));
				Host.Frame();
				break;
			case "tilt":
				Need(w, 2);
				// Only the x of the acceleration is set, and y and z are zeroed. No frame runs
				// here, so the tilt is first seen by the next command that advances frames.
				Input.acceleration = new Vector3((float)Arg(w[1], typeof(float)), 0f, 0f);
				break;
			case "show":
				Show();
				break;
			case "set":
				Need(w, 4);
				// The value words are rejoined with single spaces, so "set main f a   b" passes "a
				// b". Need 4 means target, member and at least one value word.
				Set(w[1], w[2], string.Join(" ", w, 3, w.Length - 3));
				break;
			default:
				// A lone unknown word is rejected here. Otherwise Call resolves w[0] as a target
				// and w[1] as a method.
				if (w.Length < 2) throw new System.ArgumentException("unknown command");
				Call(w);
				break;
			}
		}
		catch (System.Exception e)
		{
			// Exceptions thrown inside a reflected method arrive wrapped in
			// TargetInvocationException. Unwrapping prints the game's own message instead of the
			// wrapper's.
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			output.WriteLine("error: " + line + ": " + e.Message);
		}
	}

	static void Need(string[] w, int n)
	{
		if (w.Length < n) throw new System.ArgumentException("missing argument");
	}

	// The object a target name stands for; null for level (static methods of Level).
	public static object Target(string name)
	{
		MainGameplay m = Scene.Main;
		switch (name)
		{
		case "main": return m;
		case "tutorial": return m.tutorial;
		case "pause": return m.pause_menu;
		case "input": return Scene.Inputs;
		case "wheel": return m.steering_wheel;
		// The vehicle and controller targets index vehicles by curr_driving_vehicle at the moment
		// of the command, so they follow vehicle switches.
		case "vehicle": return m.vehicles[m.curr_driving_vehicle];
		case "controller": return m.vehicles[m.curr_driving_vehicle].vController;
		case "level": return null;
		case "photo": return Scene.Photo;
		}
		// Any other name is tried as a public MainGameplay field. Only GameObject-typed fields
		// qualify, so a UILabel field name still ends in "unknown target".
		FieldInfo f = typeof(MainGameplay).GetField(name);
		if (f != null && f.FieldType == typeof(GameObject)) return f.GetValue(m);
		throw new System.ArgumentException("unknown target " + name);
	}

	static object Arg(string s, System.Type t)
	{
		if (t == typeof(string)) return s;
		if (t == typeof(int)) return int.Parse(s, inv);
		if (t == typeof(float)) return float.Parse(s, inv);
		// Bools accept 1 and 0 besides the true and false that bool.Parse reads.
		if (t == typeof(bool)) return s == "1" ? true : s == "0" ? false : bool.Parse(s);
		// IsDefined with a string matches member names only, case-sensitively, so a numeric string
		// like "3" is rejected.
		if (t.IsEnum && System.Enum.IsDefined(t, s)) return System.Enum.Parse(t, s);
		// Any other parameter type, such as Vector3 or an object reference, cannot be given from a
		// command line.
		throw new System.ArgumentException("bad argument " + s + " for " + t.Name);
	}

	// Calls a public method by name and argument count, as a button would, then runs one frame.
	void Call(string[] w)
	{
		object target = Target(w[0]);
		// A null target (level) switches the lookup to Level's static members.
		System.Type type = target == null ? typeof(Level) : target.GetType();
		BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
		// n is the number of words after target and method: "input Gas true" gives n = 1.
		int n = w.Length - 2;
		MethodInfo method = null;
		// The first method with the right name and parameter count wins. Overloads of equal count
		// are not told apart.
		foreach (MethodInfo mi in type.GetMethods(flags))
			if (mi.Name == w[1] && mi.GetParameters().Length == n) { method = mi; break; }
		if (method == null) throw new System.ArgumentException("no method " + w[1] + " with " + n + " argument(s) on " + w[0]);
		ParameterInfo[] ps = method.GetParameters();
		object[] args = new object[n];
		for (int i = 0; i < n; i++) args[i] = Arg(w[i + 2], ps[i].ParameterType);
		try
		{
			method.Invoke(target, args);
		}
		finally
		{
			// The frame runs even when the method throws, then the exception reaches Run and is
			// printed.
			Host.Frame();
		}
	}

	// Sets a public field or property, as the inspector or a touch would.
	void Set(string name, string member, string value)
	{
		object target = Target(name);
		System.Type type = target == null ? typeof(Level) : target.GetType();
		BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
		// Fields are tried before properties. A missing or read-only property gives the same "no
		// field" message.
		FieldInfo f = type.GetField(member, flags);
		if (f != null) { f.SetValue(target, Arg(value, f.FieldType)); return; }
		PropertyInfo p = type.GetProperty(member, flags);
		if (p == null || !p.CanWrite) throw new System.ArgumentException("no field " + member + " on " + name);
		p.SetValue(target, Arg(value, p.PropertyType));
	}

	static string N(float v)
	{
		float r = (float)System.Math.Round(v, 1);
		// Rounding -0.04 gives -0.0, which compares equal to 0. Assigning 0f drops the sign, so
		// "0.0" is printed rather than "-0.0".
		if (r == 0f) r = 0f;
		return r.ToString("F1", inv);
	}

	static string P(Vector3 v) => "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")";

	// What the player sees: labels, fuel, active UI, tutorial, vehicles, traffic, hour.
	public void Show()
	{
		MainGameplay m = Scene.Main;
		// The same field list drives both the label pass and the active-object pass, in reflection
		// order.
		FieldInfo[] fields = typeof(MainGameplay).GetFields(BindingFlags.Public | BindingFlags.Instance);
		foreach (FieldInfo f in fields)
		{
			if (f.FieldType == typeof(UILabel)) output.WriteLine(f.Name + ": " + ((UILabel)f.GetValue(m)).text);
		}
		output.WriteLine("fuel_bar: " + m.fuel_bar.value.ToString("F2", inv));
		foreach (FieldInfo f in fields)
		{
			GameObject g = f.FieldType == typeof(GameObject) ? (GameObject)f.GetValue(m) : null;
			// activeInHierarchy leaves out objects whose own flag is on but whose parent is
			// inactive.
			if (g != null && g.activeInHierarchy) output.WriteLine("active: " + f.Name);
		}
		// FindIndex returns the first active panel, or -1, which prints as "none".
		int panel = System.Array.FindIndex(m.tutorial.tutorial_containers, g => g.activeSelf);
		output.WriteLine("tutorial: step " + m.tutorial.curr_tut + ", panel " + (panel < 0 ? "none" : panel.ToString()));
		int pausePanel = System.Array.FindIndex(m.pause_menu.panels, g => g.activeSelf);
		// The pause line appears only when Panel_Pause is shown and one of its panels is active.
		if (m.Panel_Pause.activeSelf && pausePanel >= 0) output.WriteLine("pause: panel " + pausePanel);

		Vehicle d = m.vehicles[m.curr_driving_vehicle];
		output.WriteLine("driving: " + m.curr_driving_vehicle + " " + m.GetVehicleByID(d.main_id) + " at " + P(d.transform.position)
			+ " gear " + d.vController.drivetrain.gear + " speed " + N(d.vController.vehicleSpeed)
			+ " trailer " + (d.trailer != null ? m.GetVehicleByID(d.trailer.main_id) : "none"));
		for (int i = 0; i < m.vehicles.Count; i++)
			output.WriteLine("vehicle " + i + ": " + m.GetVehicleByID(m.vehicles[i].main_id) + " at " + P(m.vehicles[i].transform.position));
		for (int i = 0; i < m.machineries.Count; i++)
			output.WriteLine("machine " + i + ": " + m.GetVehicleByID(m.machineries[i].main_id) + " at " + P(m.machineries[i].transform.position));

		// The pool keeps its copies private: read them to list the live cars of each route.
		List<Transform> copies = (List<Transform>)typeof(PathologicalGames.SpawnPool).GetField("copies", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene.Traffic);
		for (int r = 0; r < m.map.waypoints.Length; r++)
		{
			StringBuilder s = new StringBuilder("traffic " + r + ":");
			int count = 0;
			foreach (Transform t in copies)
			{
				AI_Car car = t != null ? t.GetComponent<AI_Car>() : null;
				// A pooled copy counts for route r only if it exists, is active, has go set, and
				// its trafficScript follows that route's waypoint container.
				if (car == null || !car.gameObject.activeSelf || !car.go || car.trafficScript == null || car.trafficScript.waypointContainer != m.map.waypoints[r].gameObject) continue;
				s.Append((count++ == 0 ? " " : ", ") + t.name + " at " + P(t.position));
			}
			// A route with no matching car prints as "traffic r: none".
			output.WriteLine(count == 0 ? s + " none" : s.ToString());
		}
		output.WriteLine("shadow: " + P(d.GetComponentInChildren<BlobShadowController>().transform.position));
		output.WriteLine("photo: " + N(Scene.Photo.left_part.localEulerAngles.z) + " " + N(Scene.Photo.right_part.localEulerAngles.z));
		output.WriteLine("hour: " + m.sky_script.Cycle.Hour.ToString("F1", inv));
	}
}
