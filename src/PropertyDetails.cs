/*
 * Runs one property row in the details list. Each frame it shows the selected planet's value for
 * its PropType as a percentage and writes the row's name on its button. A click opens the help
 * panel of PlanetProperties with that property's text. PlanetModel sets Name and PropertyType when
 * it builds the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PropertyDetails : MonoBehaviour
{
    PlanetModel model;

    TextMeshProUGUI buttonLabel;
    TextMeshProUGUI percentageLabel;

    string name;
    float percentage;

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public PropType PropertyType
    {
        get;
        set;
    }

    public float Percentage
    {
        get
        {
            return percentage;
        }
        set
        {
            percentage = value;
        }
    }

    // Start is called before the first frame update
    void Start ()
    {
        model = GameObject.Find("Planet Model").GetComponent<PlanetModel>();

        // A text object directly under this row becomes the percentage label; a deeper one becomes
        // the button label, and the button is that label's parent.
        TextMeshProUGUI[] text = gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI t in text)
        {
            if (t.transform.parent == transform)
            {
                percentageLabel = t;
            }
            else
            {
                buttonLabel = t;
            }
        }

        GameObject b = buttonLabel.transform.parent.gameObject;
        Button but = b.GetComponent<Button>();
        but.onClick.AddListener(() => DoClick());
    }

    // Update is called once per frame
    void Update ()
    {
        Planet p = model.GetSelectedPlanet();
        if (p != null)
        {
            // Information leaves f at 0. Biosphere counts only life not covered by ice: bio 0.5
            // with cryo 0.2 shows 40.0 %.
            float f = 0;
            switch (PropertyType)
            {
                case PropType.Information:
                    break;
                case PropType.Atmosphere:
                    f = p.atmo;
                    break;
                case PropType.Hydrosphere:
                    f = p.hydro;
                    break;
                case PropType.Cryosphere:
                    f = p.cryo;
                    break;
                case PropType.Biosphere:
                    f = p.bio * (1 - p.cryo);
                    break;
                default:
                    break;
            }
            percentageLabel.text = string.Format("{0:F1} %", f * 100);
        }

        // The name is copied every frame, so a Name set after Start still shows.
        buttonLabel.text = name;
    }

    public void DoClick ()
    {
        // Information has no text, so its help panel opens with an empty body.
        string details = string.Empty;

        switch (PropertyType)
        {
            case PropType.Information:
                break;
            case PropType.Atmosphere:
                details = "Small planets have less atmosphere. Easy to lose, but hard to add. Some asteroids contain frozen gases, and biological processes can change the atmosphere.";
                break;
            case PropType.Hydrosphere:
                details = "If a planet is too close to the sun, the water will simply boil away unless protected by a thick atmosphere.";
                break;
            case PropType.Cryosphere:
                details = "There is a very narrow range of orbits where temperatures are suitable for life and where there is liquid water.";
                break;
            case PropType.Biosphere:
                details = "The biosphere is very fragile, but when conditions are right life will return.";
                break;
            default:
                break;
        }

        model.GetComponent<PlanetProperties>().ShowHelp(Name, details);
    }
}
