/*
 * An order button with min/max bounds for a planet's hydro, atmo, bio and cryo. Clicking it passes
 * the model's selected planet, if there is one, to the model's delivery method along with this
 * order. Start must run before any click because it looks up the model.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class Order : MonoBehaviour
{
	public float HydroMin = 0f;
	public float HydroMax = 1f;
	public float AtmoMin = 0f;
	public float AtmoMax = 1f;
	public float BioMin = 0f;
	public float BioMax = 1f;
	public float CryoMin = 0f;
	public float CryoMax = 1f;

	PlanetModel model;

	// Start is called before the first frame update
	void Start()
	{
		model = GameObject.Find("Planet Model").GetComponent<PlanetModel>();
		Button b = GetComponent<Button>();
		b.onClick.AddListener(OnClick);
	}

	// Update is called once per frame
	void Update()
    {
		
	}

	/// <summary>
	/// Bounds are inclusive, and any one value outside its pair rejects the planet. For example,
	/// atmo 2 fails the default 0–1 range even though Simulate allows atmo up to 5.
	/// </summary>
	public bool Accept(Planet p)
	{
		if (p.hydro < HydroMin || p.hydro > HydroMax)
			return false;

		if (p.cryo < CryoMin || p.cryo > CryoMax)
			return false;

		if (p.bio < BioMin || p.bio > BioMax)
			return false;

		if (p.atmo < AtmoMin || p.atmo > AtmoMax)
			return false;

		return true;
	}

	public void OnClick()
	{
		Planet p = model.GetSelectedPlanet();
		if (p != null)
		{
			model.DeliverPlanet(p, this);
		}
	}
}
