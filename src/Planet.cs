/*
 * Models a randomly generated planet whose climate values (atmo, cryo, hydro and bio) evolve
 * through Simulate every frame, scaled by a timewarp multiplier. Start looks up the model and the
 * child transforms and effects. It then randomises the name, orbit, tilt and climate, and runs
 * Simulate 1000 times with step 5 so the values settle before they are first shown. Size sets
 * scale, mass and gravity, and gravity sets the level above which the atmosphere leaks. Teleport
 * plays effects, hides the mesh and later asks the model to remove the planet.
 */
using UnityEngine;

public class Planet : MonoBehaviour
{
    public float Radius;
	[SerializeField]
	private float axialTilt = 23.5f;
	float rotationSpeed = -1.5f;
	private float size;
	private float rawOrbitDistance;
	Texture2D clouds;
	Color[] cloudPix;

	public Gradient RockColour;
	public Gradient VegColour;
	public Gradient WaterColour;
	public Gradient IceColour;

	public AnimationCurve BlendVegCurve;
	public AnimationCurve BlendIceCurve;

	PlanetModel model;
	float mass = 0f;
	public float gravity = 0f;
	public float cryo = 0f;
	public float hydro = 0f;
	public float bio = 0f;
	public float atmo = 0f;
	float speedMultiplier = 1f;
	public float grad = 0.5f;

	Texture2D texture;

	GameObject mesh;
	Transform spin;
	Transform axis;
	ParticleSystem deliver;
	ParticleSystem timewarp;

	Vector3 ori;
	public string Name;

	public float AxialTilt
	{
		set
		{
			axialTilt = value;
			// The axis is only found in Start, so an earlier set just stores the value, and Start
			// applies it.
			if (axis != null)
				axis.rotation = Quaternion.Euler(0, 100, -axialTilt);
		}
		get => axialTilt;
	}
   
	public float Size
	{
		set
		{
			size = value;

			transform.localScale = Vector3.one * size;
			// Mass grows with the cube of size, so gravity (mass over size squared) grows linearly
			// with size. Size 1 gives mass about 23.04 and gravity about 1.54.
			mass = 23.038347f * size * size * size;
			gravity = 6.674e-05f * mass / size / size * 1000f;
		}
		get => size;
	}

	public float Volume
	{
		set
		{
			// Inverts V = 4/3·π·r³, so Size becomes the radius of a sphere with the given volume.
			float sphereVol = value * 3 / (4 * Mathf.PI);
			Size = Mathf.Pow(sphereVol, 1f/3f);
		}
		
		get => 4f * Mathf.PI / 3f * size * size * size;
	}

	public float OrbitDistance
	{
		// The raw value is a base-10 exponent, so Start's range of 1–8 gives distances from 10 to
		// 10^8.
		get => Mathf.Pow(10f, rawOrbitDistance);
	}

	public float RawOrbitDistance
	{
		set => rawOrbitDistance = value;
		get => rawOrbitDistance;
	}

	// Start is called before the first frame update
	void Start()
    {
		GameObject m = GameObject.Find("Planet Model");
		if (m != null)
		{
			model = m.GetComponent<PlanetModel>();
			mesh = gameObject.GetComponentInChildren<MeshRenderer>().gameObject;
			spin = mesh.transform.parent;
			axis = spin.parent;
			axis.rotation = Quaternion.Euler(0, 100, -axialTilt);

			ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();

			foreach (ParticleSystem p in particles)
			{
				if (p.name.Equals("Teleport Delivery Particle System"))
				{
					deliver = p;
				}
				if (p.name.Equals("Accelerated Time Particle System"))
				{
					timewarp = p;
				}
			}
		}

		Name = GenerateName();

		rawOrbitDistance = Random.Range(1f, 8f);
		AxialTilt = Random.Range(0f, 45f);
		hydro = Random.Range(0f, 1f);
		atmo = Random.Range(1f, 5f);
		bio = Random.Range(0.7f, 1f);
		ori = Random.insideUnitSphere * 100f;

		for (int i = 0; i < 1000; i++)
		{
			Simulate(5f);
		}
    }

    // Update is called once per frame
    void Update()
    {
		// Timewarp sets the multiplier to 25, which speeds up both the simulation and the spin.
		float dt = speedMultiplier * Time.deltaTime;

		Simulate(dt);

		if (spin != null)
			spin.Rotate(0, rotationSpeed * dt, 0);
	}

	public void Select()
	{
		// A deselect still pending from before must not clear the priority again.
		CancelInvoke("DeselectComplete");
		PlanetRenderer r = GetComponentInChildren<PlanetRenderer>();
		r.Priority = true;
	}

	public void Deselect()
	{
		Invoke("DeselectComplete", 1.5f);
	}

	public void DeselectComplete()
	{
		PlanetRenderer r = GetComponentInChildren<PlanetRenderer>();
		r.Priority = false;
	}

	public void Simulate(float m)
	{
		//atmo
		float atmoThreshold = gravity / 10f;
		// Air leaks only above gravity/10. Size 1 gives a threshold of about 0.154.
		if (atmo > atmoThreshold)
			atmo -= m * 0.001f;

		atmo = Mathf.Clamp(atmo, 0f, 5f);

		//cryo
		float coreDistance = rawOrbitDistance / 2f - 1f;
		// A raw distance of 2 or less gives 0, and 4 or more gives 1. Raw 3 gives 0.5, which cryo
		// approaches at 0.001 per unit of step.
		coreDistance = Mathf.Clamp01(coreDistance);
		cryo = Mathf.MoveTowards(cryo, coreDistance, m * 0.001f);

		//hydro
		if (atmo < 1f)
		{
			// The frozen share (cryo) of the water is kept. The rest loses water faster the
			// thinner the air is; with cryo 0 and atmo 0, water drops by 0.0001·m.
			hydro = hydro * cryo + (hydro - m * 0.0001f * (1f - atmo)) * (1f - cryo);
		}
		hydro = Mathf.Clamp01(hydro);

		//bio
		if (atmo > 0.25f && hydro > 0.1f && cryo < 0.9f)
		{
			//0.75 optimal: climax biosphere
			float idealBio = 1 - Mathf.Abs(0.75f - Mathf.Clamp01(atmo) * hydro);
			// The target peaks at 1 when clamped atmo × hydro equals 0.75. Atmo 2 and hydro 0.5
			// give a product of 0.5 and a target of 0.75.
			bio = Mathf.MoveTowards(bio, idealBio, m * 0.0002f);
		}
		else
		{
			bio = Mathf.MoveTowards(bio, 0f, m * 0.001f);
		}

		// A 45° tilt gives a target of 0.5.
		grad = Mathf.MoveTowards(grad, axialTilt / 90f, m * 0.01f);
	}

	private void OnMouseUpAsButton()
	{
		// Clicks on the template planet are ignored.
		if (this == model.PlanetTemplate.GetComponent<Planet>())
			return;

		model.ShowPlanet(this);
	}

	public void Teleport()
	{
		model.gameObject.GetComponent<PlanetProperties>().Close(true);
		deliver.Play();
		GetComponent<AudioSource>().Play();
		// The mesh disappears while the particles play. Removal and the completion message follow
		// three seconds later.
		Invoke("HideMesh", 0.2f);
		Invoke("Remove", 3f);
	}

	public void Timewarp()
	{
		if (speedMultiplier == 1)
		{
			timewarp.Play();
			speedMultiplier = 25f;
		}
		else
		{
			timewarp.Stop();
			speedMultiplier = 1f;
		}
	}

	public void Hide()
	{
		
	}

	void HideMesh()
	{
		gameObject.GetComponentInChildren<MeshRenderer>().gameObject.SetActive(false);
	}

	void Remove()
	{
		model.RemovePlanet(this);
		model.GetComponent<PopulationCounter>().Message("Delivery complete");
	}

	string GenerateName()
	{
		string[] prefix = new string[]{ "Stav", "Pril", "Far", "Gall", "Tril", "Stan" };
		string[] suffix = new string[]{ "rom", "ul", "ous", "lyx", "tac", "gen", "cwm", "lox", "ux", "ian", "quam", "i", "a", "ii" };
		string[] greek = new string[]{ "Alpha", "Beta", "Gamma", "Delta", "Sigma", "Epsilon", "Minor" };

		string name = prefix[Random.Range(0, prefix.Length)];

		// The bound is drawn again on every check, and the loop stops at the first draw not above
		// i.
		for (int i = 0; i < Random.Range(0, 5); i++)
		{
			name += suffix[Random.Range(0,suffix.Length)];
		}
		// The integer range gives 0 or 1, so at most one Greek word is added.
		for (int i = 0; i < Random.Range(0, 2); i++)
		{
			name += " " + greek[Random.Range(0,greek.Length)];
		}
		return name;
	}
}
