/*
 * Drives the property panels for the selected planet. Slider handlers write tilt and orbit values
 * into the planet, ShowInfo and ShowHelp fill a panel and slide it in, and Close slides panels
 * out. visPanel remembers the panel shown last, so a new panel replaces it. All planet access goes
 * through PlanetModel.GetSelectedPlanet, so these handlers expect a planet to be selected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlanetProperties : MonoBehaviour
{
    PlanetModel model;

    GameObject visPanel;
    GameObject details;
    GameObject help;

    // Start is called before the first frame update
    void Start ()
    {
        model = GameObject.Find("Planet Model").GetComponent<PlanetModel>();

        details = GameObject.Find("Details Panel");
        help = GameObject.Find("Help Panel");
    }

    // Update is called once per frame
    void Update ()
    {

    }

    /// <summary>
    /// Each slider handler takes the slider's object and copies its value straight into the
    /// selected planet.
    /// </summary>
    public void SetAxialTilt (GameObject obj)
    {
        float f = obj.GetComponent<Slider>().value;
        model.GetSelectedPlanet().AxialTilt = f;
    }

    public void SetOrbitDistance (GameObject obj)
    {
        model.GetSelectedPlanet().RawOrbitDistance = obj.GetComponent<Slider>().value;
    }

    public void ShowHelp(string title, string details)
    {
        TextMeshProUGUI[] texts = help.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI t in texts)
        {
            // Labels are found by object name, so renaming them in the scene stops their text from
            // updating.
            if (t.gameObject.name.Equals("Help Title Label"))
            {
                t.text = title;
            }
            if (t.gameObject.name.Equals("Details Label"))
            {
                t.text = details;
            }
        }

        ShowPanel(help);
    }

    public void Timewarp ()
    {
        model.GetSelectedPlanet().Timewarp();
    }

    public void ShowInfo ()
    {
        // The sliders are set from the planet before the panel is shown, so they open at its
        // current values rather than the last values used.
        Slider[] sliders = details.GetComponentsInChildren<Slider>();
        foreach (Slider s in sliders)
        {
            if (s.gameObject.name.Equals("Tilt Slider"))
            {
                s.value = model.GetSelectedPlanet().AxialTilt;
            }
            if (s.gameObject.name.Equals("Orbit Slider"))
            {
                s.value = model.GetSelectedPlanet().RawOrbitDistance;
            }
        }

        ShowPanel(details);
    }

    /// <summary>
    /// A shown panel moves to (-75, -375) and the property panel swings aside to (300, -50). A
    /// panel without a MoveTo is still recorded as visible.
    /// </summary>
    public void ShowPanel (GameObject show)
    {
        // The panel shown before moves back out; the property panel's pose is set again below.
        if (visPanel != null && visPanel != show)
        {
            Close(false);
        }

        MoveTo m = show.GetComponent<MoveTo>();
        if (m != null)
        {
            m.TargetPosition = new Vector3(-75, -375, 0);
            m.TargetRotation = new Vector3(0, 35, 0);
            m.StartMove();
        }

        visPanel = show;

        RectTransform panel = GameObject.Find("Property Panel").GetComponent<RectTransform>();
        m = panel.gameObject.GetComponent<MoveTo>();
        m.TargetPosition = new Vector3(300, -50, 0);
        m.TargetRotation = new Vector3(0, 60, 0);
        m.StartMove();
    }

    /// <summary>
    /// The last panel shown always moves out to (100, -375). When all is true the property panel
    /// leaves too; otherwise it returns to the pose that ShowPlanet gives it. visPanel is kept, so
    /// a later Close moves that panel out again.
    /// </summary>
    public void Close (bool all)
    {
        if (visPanel != null)
        {
            MoveTo m = visPanel.gameObject.GetComponent<MoveTo>();
            m.TargetPosition = new Vector3(100, -375, 0);
            m.TargetRotation = new Vector3(0, -135, 0);
            m.StartMove();
        }

        RectTransform panel = GameObject.Find("Property Panel").GetComponent<RectTransform>();
        if (all)
        {
            MoveTo m = panel.gameObject.GetComponent<MoveTo>();
            m.TargetPosition = new Vector3(100, -50, 0);
            m.TargetRotation = new Vector3(0, 135, 0);
            m.StartMove();
        }
        else
        {
            MoveTo m = panel.gameObject.GetComponent<MoveTo>();
            m.TargetPosition = new Vector3(-50, -50, 0);
            m.TargetRotation = new Vector3(0, 35, 0);
            m.StartMove();
        }
    }
}
