using UnityEngine;

// A field: the trigger BoxCollider on this object. Its control texture is a GRID x GRID grid of
// cells over the box's x/z extent; a cell is painted once.
public class Farm : MonoBehaviour
{
	const int GRID = 32;

	[HideInInspector]
	public MainGameplay main;
	public int id;
	public Plant[] plants;

	[HideInInspector]
	public float grow_plants_time;
	[HideInInspector]
	public int paintedPixels;
	[HideInInspector]
	public int tot_cu_plants;

	private char[] control_texture;
	private BoxCollider box;

	void Awake()
	{
		box = GetComponent<BoxCollider>();
		control_texture = new string('0', GRID * GRID).ToCharArray();
	}

	void Start()
	{
		for(int i=0; i<plants.Length; i++)
		{
			plants[i].farm = this;
		}
		paintedPixels = Level.GetFarmPaintedPixels(id);
		string tex = Level.GetFarmControlTexture(id);
		if(tex.Length == GRID * GRID)
		{
			control_texture = tex.ToCharArray();
		}
		grow_plants_time = Level.GetSmallPlantGrowProgress(id);

		// cut plants are saved only at farm level 4 (MainGameplay.SaveGame)
		if(Level.GetFarmLevel(id) == 4)
		{
			string cut = Level.GetFarmCutPlants(id);
			for(int i=0; i<plants.Length && i<cut.Length; i++)
			{
				if(cut[i] == '1')
				{
					plants[i].SetActivePlant(-1);
				}
			}
		}
		tot_cu_plants = Level.GetFarmTotCutPlants(id);
	}

	// true when the cell there was newly painted
	public bool Paint(Vector3 position)
	{
		Vector3 p = transform.InverseTransformPoint(position);
		int x = Mathf.FloorToInt((p.x - box.center.x) / box.size.x * GRID + GRID / 2f);
		int z = Mathf.FloorToInt((p.z - box.center.z) / box.size.z * GRID + GRID / 2f);
		if(x < 0 || x >= GRID || z < 0 || z >= GRID || control_texture[z * GRID + x] != '0')
		{
			return false;
		}
		control_texture[z * GRID + x] = '1';
		paintedPixels++;
		return true;
	}

	public int GetProgressBar()
	{
		return paintedPixels * 100 / (GRID * GRID);
	}

	public void SaveControlTexture()
	{
		Level.SetFarmControlTexture(id, new string(control_texture));
	}

	public void SaveCutPlants()
	{
		char[] cut = new char[plants.Length];
		for(int i=0; i<plants.Length; i++)
		{
			cut[i] = (plants[i].current_stage == -1) ? '1' : '0';
		}
		Level.SetFarmCutPlants(id, new string(cut));
	}

	// only a vehicle's body collider counts, not its child triggers
	private Vehicle VehicleBody(Collider col)
	{
		return col.isTrigger ? null : col.GetComponentInParent<Vehicle>();
	}

	void OnTriggerEnter(Collider col)
	{
		Vehicle v = VehicleBody(col);
		if(v == null)
		{
			return;
		}
		v.current_farm = System.Array.IndexOf(main.farms, this);
		bool driven = main.curr_driving_vehicle == v.runtime_id;
		if(Level.GetOwnedFarm(id) == 1)
		{
			v.entered_farm = true;
			main.EnteredFarm(true);
			if(driven)
			{
				main.SetFarmWarning();
			}
		}
		else if(driven)
		{
			main.CloseMsgPanel();
			main.msg_purchase_field.SetActive(true);
		}
	}

	void OnTriggerExit(Collider col)
	{
		Vehicle v = VehicleBody(col);
		if(v == null)
		{
			return;
		}
		v.current_farm = -1;
		v.entered_farm = false;
		main.EnteredFarm(false);
	}
}
