/*
 * Runs the game scene. It builds the property rows and the first bodies, plays the intro, then
 * spawns planets and asteroids on timers and lays them out in an inventory row. ShowPlanet moves
 * the camera, panels and other planets so only the chosen planet stays in view, and
 * ShowInventory(true) undoes this. Drag checks and drops arrive through AcceptDrag and Drag, which
 * route to a collision or an order delivery; each of these changes planet values and then selects
 * a planet. selectedPlanet is the shared state: it decides whether new bodies re-lay the row, and
 * it is the planet that PlanetProperties edits through GetSelectedPlanet.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;

public class PlanetModel : MonoBehaviour
{
    public Camera RenderCamera;
    public GameObject PlanetTemplate;
    public GameObject AsteroidTemplate;

    public Sprite[] Arrows;

    List<Planet> planets;
    List<Asteroid> asteroids;

    Planet selectedPlanet;

    Queue<RenderRequest> renderQueue;

    GameObject ord, inv;

    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find only returns active objects, so both panels are found and cached before
        // they are hidden; later code toggles them through these references.
        ord = GameObject.Find("Orders Panel");
        inv = GameObject.Find("Inventory Panel");
        inv.SetActive(false);
        ord.SetActive(false);

        // The scene's template row becomes the Atmosphere row, and three copies under the same
        // parent become the other rows; Name and PropertyType are set before the copies' own Start
        // runs.
        GameObject templ = GameObject.Find("Details Template");
        PropertyDetails dets;
        dets = templ.GetComponent<PropertyDetails>();
        dets.Name = "Atmosphere";
        dets.PropertyType = PropType.Atmosphere;
        dets = Instantiate(templ, templ.transform.parent).GetComponent<PropertyDetails>();
        dets.Name = "Hydrosphere";
        dets.PropertyType = PropType.Hydrosphere;
        dets = Instantiate(templ, templ.transform.parent).GetComponent<PropertyDetails>();
        dets.Name = "Cryosphere";
        dets.PropertyType = PropType.Cryosphere;
        dets = Instantiate(templ, templ.transform.parent).GetComponent<PropertyDetails>();
        dets.Name = "Biosphere";
        dets.PropertyType = PropType.Biosphere;

        planets = new List<Planet>();

        // The first planet starts at x = -40, which is slot 0 of PositionInventory's row, with a
        // random size from 3 to 8.
        GameObject g = Instantiate(PlanetTemplate);
        Planet p = g.GetComponent<Planet>();
        p.Size = Random.Range(3f, 8f);
        g.transform.Translate(-40, 0, 0);
        g.SetActive(true);

        planets.Add(p);

        asteroids = new List<Asteroid>();

        // The two asteroids start at x = -40 and -20, matching slots 0 and 1; they stay at y = 0
        // until PositionInventory moves them down to the asteroid row at y = -20.
        for (int c = 0; c < 2; c++)
        {
            GameObject o = Instantiate(AsteroidTemplate);
            Asteroid a = o.GetComponent<Asteroid>();
            o.transform.Translate(20 * (c - 2), 0, 0);
            asteroids.Add(a);
        }

        // The template is hidden after these copies are made, so every later copy starts inactive,
        // which is why NewAsteroid activates each one.
        AsteroidTemplate.SetActive(false);
    }


    // Update is called once per frame
    void Update()
    {

    }

    public void Play()
    {
        // The crawl moves with no callback; the Earth move below carries IntroEnd, so the game
        // proper starts only when Earth reaches (10, 0, 0).
        MoveTo cm = GameObject.Find("Intro Crawl").GetComponent<MoveTo>();
        cm.Duration = 7.5f;
        cm.StartMove(null);

        GameObject menu = GameObject.Find("Main Menu Canvas");
        menu.SetActive(false);

        GetComponent<PopulationCounter>().SpeedUp();

        cm = GameObject.Find("Earth").GetComponent<MoveTo>();
        cm.StartMove(new Vector3(10, 0, 0), IntroEnd);
    }

    public void IntroEnd()
    {
        GameObject.Find("Earth").SetActive(false);

        ShowInventory(true);

        // The timers call methods by name, so renaming NewPlanet or NewAsteroid stops spawning.
        // Planets first come after 38 s and then every 41 s; asteroids first come after 8 s and
        // then every 19 s.
        InvokeRepeating("NewPlanet", 38, 41);
        InvokeRepeating("NewAsteroid", 8, 19);
    }

    public void NewPlanet()
    {
        // No planet is spawned while five exist, which keeps PositionInventory's slots between x =
        // -40 and 40. New bodies enter at x = 200 and slide into the row only when no planet is
        // selected; otherwise they wait there until the next layout.
        if (planets.Count < 5)
        {
            GameObject g = Instantiate(PlanetTemplate);
            Planet p = g.GetComponent<Planet>();
            p.Size = Random.Range(3f, 8f);
            g.transform.Translate(200, 0, 0);
            g.SetActive(true);

            planets.Add(p);

            if (selectedPlanet == null)
            {
                PositionInventory();
            }
        }
    }

    public void NewAsteroid()
    {
        if (asteroids.Count < 5)
        {
            GameObject g = Instantiate(AsteroidTemplate);
            Asteroid a = g.GetComponent<Asteroid>();
            g.transform.Translate(200, 0, 0);
            g.SetActive(true);

            asteroids.Add(a);
            if (selectedPlanet == null)
                PositionInventory();
        }
    }

    public void Exit()
    {
        Application.Quit();
        Screen.fullScreen = false;
    }

    /// <summary>
    /// Passing true returns to the overview: it clears the selection, closes all property panels,
    /// moves the camera back to (-20, -20, -150) and re-lays the row. Passing false only swaps
    /// which of the two panels is active.
    /// </summary>
    public void ShowInventory(bool show)
    {
        ord.SetActive(!show);
        inv.SetActive(show);

        if (show)
        {
            // Clearing the selection here lets NewPlanet and NewAsteroid re-lay the row again.
            if (selectedPlanet != null)
            {
                selectedPlanet.Deselect();
                selectedPlanet = null;
            }
            gameObject.GetComponent<PlanetProperties>().Close(true);

            MoveTo m = RenderCamera.GetComponent<MoveTo>();
            m.TargetPosition = new Vector3(-20, -20, -150);
            m.TargetRotation = new Vector3(0, 0, 0);
            m.StartMove();

            PositionInventory();
        }
        else
        {

        }
    }
    
    /// <summary>
    /// Slot x is 20 * (index - 2), so index 0 sits at -40, index 2 at 0 and index 4 at 40. Planets
    /// use y = 0 and asteroids use y = -20. A MoveTo is added on first use, so bodies without one
    /// still animate.
    /// </summary>
    public void PositionInventory()
    {
        int mid = 2;
        for (int c = 0; c < planets.Count; c++)
        {
            float x = 20 * (c - mid);
            Planet p = planets[c];
            MoveTo m = p.GetComponent<MoveTo>();
            if (m == null)
            {
                m = p.gameObject.AddComponent<MoveTo>();
            }
            m.Duration = 1.5f;
            m.StartMove(new Vector3(x, 0, 0));
        }
        for (int c = 0; c < asteroids.Count; c++)
        {
            float x = 20 * (c - mid);
            Asteroid a = asteroids[c];
            MoveTo m = a.GetComponent<MoveTo>();
            if (m == null)
            {
                m = a.gameObject.AddComponent<MoveTo>();
            }
            m.Duration = 1.5f;
            m.StartMove(new Vector3(x, -20, 0));
        }
    }

    /// <summary>
    /// A repeated call for the planet already selected returns at once, so the camera and panels
    /// are not moved again. Otherwise the old selection is deselected, the orders panel is shown,
    /// the property panel and camera move to their close-up poses, and the name label is updated.
    /// </summary>
    public void ShowPlanet(Planet p)
    {
        if (selectedPlanet == p)
        {
            return;
        }
        if (selectedPlanet != null)
        {
            selectedPlanet.Deselect();
        }
        selectedPlanet = p;
        p.Select();

        ShowInventory(false);
        RectTransform panel = GameObject.Find("Property Panel").GetComponent<RectTransform>();
        MoveTo m = panel.gameObject.GetComponent<MoveTo>();
        m.TargetPosition = new Vector3(-50, -50, 0);
        m.TargetRotation = new Vector3(0, 35, 0);
        m.StartMove();
        m = RenderCamera.GetComponent<MoveTo>();
        m.TargetPosition = new Vector3(0, 0, -32);
        m.TargetRotation = new Vector3(0, 0, 0);
        m.StartMove();

        // Planets are spread 50 apart around the selected one. With ind = 1, planet 0 goes to -50,
        // planet 1 to 0 and planet 2 to 50. Every other planet hides when its move ends.
        int ind = planets.IndexOf(p);

        for (int c = 0; c < planets.Count; c++)
        {
            float d = 50 * (c - ind);
            Planet b = planets[c];
            m = b.GetComponent<MoveTo>();
            if (m == null)
            {
                m = b.gameObject.AddComponent<MoveTo>();
            }
            m.TargetPosition = new Vector3(d, 0, 0);
            m.Duration = 1.5f;
            if (b == p)
            {
                m.StartMove();
            }
            else
            {
                m.StartMove(b.Hide);
            }
        }

        TextMeshProUGUI nameLabel = GameObject.Find("Name Label").GetComponent<TextMeshProUGUI>();
        nameLabel.text = p.Name;
    }
    
    public void ShowPlanetMover ()
    {
        MoveTo m = RenderCamera.GetComponent<MoveTo>();
        m.TargetPosition = new Vector3(-300, 0, 0);
        m.TargetRotation = new Vector3(0, 107, 0);
        m.StartMove();
    }

    public Planet GetSelectedPlanet()
    {
        return selectedPlanet;
    }

    public void AddRenderQueue(RenderRequest r, bool flush)
    {
        
    }

    /// <summary>
    /// This follows the same routing as Drag: a planet may be dropped on an order-only target or on
    /// another planet, and an asteroid only on a planet. Anything else is refused.
    /// </summary>
    public bool AcceptDrag (Draggable from, Draggable target)
    {
        Planet f = from.gameObject.GetComponent<Planet>();
        if (f != null)
        {
            if (target.TargetOnly)
            {
                return true;
            }
            else if (target.gameObject.GetComponent<Planet>() != null)
            {
                return true;
            }
        }
        Asteroid a = from.gameObject.GetComponent<Asteroid>();
        if (a != null)
        {
            if (target.gameObject.GetComponent<Planet>() != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A drop of a planet on a TargetOnly target passes that target's Order component, which may be
    /// null; DeliverPlanet treats null as a rejected delivery.
    /// </summary>
    public void Drag (Draggable from, Draggable target)
    {
        Planet f = from.gameObject.GetComponent<Planet>();
        if (f != null)
        {
            if (target.TargetOnly)
            {
                DeliverPlanet(f, target.gameObject.GetComponent<Order>());
            }
            if (target.gameObject.GetComponent<Planet>() != null)
            {
                CollidePlanets(f, target.gameObject.GetComponent<Planet>());
            }
        }

        Asteroid a = from.gameObject.GetComponent<Asteroid>();
        if (a != null)
        {
            if (target.gameObject.GetComponent<Planet>() != null)
            {
                CollideAsteroid(target.gameObject.GetComponent<Planet>(), a);
            }
        }
    }

    /// <summary>
    /// The planet leaves the list before it is destroyed, so the layout loops no longer see it.
    /// </summary>
    public void RemovePlanet(Planet p)
    {
        planets.Remove(p);
        Destroy(p.gameObject);
    }

    /// <summary>
    /// Ice adds to water and rock adds to air, and all life is wiped. With ice = 0.05 and rock =
    /// 0.1 the message reads "+5.0 % Water, +10.0 % Air". The asteroid is removed from the list and
    /// destroyed, and then the planet it hit is shown.
    /// </summary>
    void CollideAsteroid (Planet p, Asteroid a)
    {
        p.hydro += a.ice;

        GetComponent<PopulationCounter>().Message(string.Format("Gained +{0:F1} % Water, +{1:F1} % Air", a.ice * 100, a.rock * 100));
        
        p.atmo += a.rock;
        p.bio = 0;

        asteroids.Remove(a);
        Destroy(a.gameObject);

        ShowPlanet(p);
    }

    /// <summary>
    /// The dragged planet merges into the target. Water and air become the average of the two
    /// planets (0.2 and 0.6 give 0.4), volumes add, life on the target is cleared, and the dragged
    /// planet is removed.
    /// </summary>
    void CollidePlanets (Planet planet, Planet p)
    {
        p.hydro = Mathf.Lerp(p.hydro, planet.hydro, 0.5f);
        p.atmo = Mathf.Lerp(p.atmo, planet.atmo, 0.5f);
        p.Volume += planet.Volume;
        p.bio = 0;

        GetComponent<PopulationCounter>().Message("Biosphere destroyed");

        RemovePlanet(planet);

        ShowPlanet(p);
    }

    public void DeliverPlanet(Planet p, Order order)
    {
        // The planet is selected first, so it is in view whether or not the order accepts it.
        ShowPlanet(p);

        if (order != null && order.Accept(p))
        {
            GetComponent<PopulationCounter>().Win();
            p.Teleport();
            Destroy(order.gameObject);
            // Each delivery frees a slot, so a replacement is spawned at once rather than waiting
            // for the timer; the delivered planet leaves the list now and is destroyed after its
            // effect.
            planets.Remove(p);
            NewPlanet();
        }
        else
        {
            GetComponent<PopulationCounter>().Message("Planet is not to specification");
        }
    }

    /// <summary>
    /// Closes all property panels, then after 10 s calls Reload by name, which reloads the current
    /// scene by build index and so resets all state here.
    /// </summary>
    public void EndGame()
    {
        gameObject.GetComponent<PlanetProperties>().Close(true);

        Invoke("Reload", 10);
    }

    public void Reload()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
