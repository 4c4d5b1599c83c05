/*
 * Builds in code the object tree that the game components expect, then answers Program's queries
 * about it. The tree holds one model object that carries PlanetModel, PlanetProperties and
 * PopulationCounter, a camera, a canvas with fixed and sliding panels whose buttons and sliders
 * call those three components, an Earth, a sun, and the planet and asteroid templates stored on
 * PlanetModel. Make, Panel, SlidingPanel, Label and Button build on one another: each UI piece is
 * a RectTransform panel of 200 by 60 at a local position under its parent. ScreenPoint, InView,
 * Planets, Asteroids, Orders and FindButton turn what is shown into targets that are sorted by
 * screen x or matched by name.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects the scripts look up by name or are handed in the editor, and finds
/// what the screen shows for the host.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        GameObject model = new GameObject("Planet Model");
        PlanetModel planetModel = model.AddComponent<PlanetModel>();
        // The button and slider listeners below capture these three components, so they are
        // created first.
        PlanetProperties properties = model.AddComponent<PlanetProperties>();
        PopulationCounter counter = model.AddComponent<PopulationCounter>();

        GameObject cam = Make("Main Camera", null, new Vector3(-20, -20, -150), typeof(Camera), typeof(MoveTo));
        cam.GetComponent<MoveTo>().Duration = 1.5f;
        Camera camera = cam.GetComponent<Camera>();
        planetModel.RenderCamera = camera;

        new GameObject("EventSystem", typeof(EventSystem));

        // RectTransform is in the type list, so the GameObject constructor makes it the canvas's
        // transform; ScreenPoint stops its sums when it reaches this Canvas.
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        canvas.GetComponent<Canvas>().worldCamera = camera;
        // The canvas is sized to the current screen.
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        Transform ui = canvas.transform;

        counter.counter = Label("Population Label", ui, 0, 320);
        GameObject arrow = Panel("Arrow", ui, 0, 1000, typeof(SpriteRenderer));
        // Each sprite carries only a name, and there are exactly two of them.
        planetModel.Arrows = new[] { new Sprite { name = "Accepted Arrow" }, new Sprite { name = "Refused Arrow" } };

        // The crawl starts at y -600 and has a target of (0, 900, 0) with a duration of 7.5.
        MoveTo crawl = Panel("Intro Crawl", ui, 0, -600, typeof(MoveTo)).GetComponent<MoveTo>();
        crawl.TargetPosition = new Vector3(0, 900, 0);
        crawl.Duration = 7.5f;

        // The names of the top-level panels match Program's panels list, which is how Shown finds
        // them.
        Transform menu = Panel("Main Menu Canvas", ui, 0, 0).transform;
        Button("Play Button", menu, 0, 40, planetModel.Play);
        Button("Exit Button", menu, 0, -40, planetModel.Exit);

        Transform inventory = Panel("Inventory Panel", ui, 0, -300).transform;
        Button("Mover Button", inventory, -100, 0, planetModel.ShowPlanetMover);
        Button("Inventory Button", inventory, 100, 0, () => planetModel.ShowInventory(true));

        Transform orders = Panel("Orders Panel", ui, 0, -250).transform;
        // Orders sit at x -400, 0 and 400, so Orders() sorts them as Order 1, 2 and 3, which are
        // 'order 1' to 'order 3' for Program.
        Order water = MakeOrder("Order 1", orders, -400);
        // Each order sets one extra limit here; MakeOrder has already set AtmoMax to 5 on all
        // three.
        water.HydroMin = 0.6f;
        Order ice = MakeOrder("Order 2", orders, 0);
        ice.CryoMin = 0.8f;
        Order barren = MakeOrder("Order 3", orders, 400);
        barren.BioMax = 0.1f;
        // This is the second object named 'Inventory Button'; when both are active, FindButton
        // returns whichever one FindObjectsOfType lists first.
        Button("Inventory Button", orders, 0, -80, () => planetModel.ShowInventory(true));

        // It starts turned 135° about y, so Shown reports it hidden. The Details and Help panels
        // share one position and are turned -135°.
        Transform property = SlidingPanel("Property Panel", ui, new Vector3(100, -50, 0), 135);
        Label("Name Label", property, 0, 200);
        Transform details = Panel("Details Template", property, 0, 100, typeof(PropertyDetails)).transform;
        // The label is a child of the button, so FindButton can match this button by the label's
        // text. A null onClick leaves the button without a listener.
        Label("Property Label", Button("Property Button", details, -100, 0, null), 0, 0);
        Label("Percentage Label", details, 100, 0);
        Button("Info Button", property, 0, -150, properties.ShowInfo);
        Button("Timewarp Button", property, 0, -200, properties.Timewarp);

        Transform sliders = SlidingPanel("Details Panel", ui, new Vector3(100, -375, 0), -135);
        GameObject tilt = Panel("Tilt Slider", sliders, 0, 50, typeof(Slider));
        // Both listeners ignore the new value v and pass the slider's GameObject instead.
        tilt.GetComponent<Slider>().onValueChanged.AddListener(v => properties.SetAxialTilt(tilt));
        GameObject orbit = Panel("Orbit Slider", sliders, 0, -50, typeof(Slider));
        orbit.GetComponent<Slider>().onValueChanged.AddListener(v => properties.SetOrbitDistance(orbit));

        Transform help = SlidingPanel("Help Panel", ui, new Vector3(100, -375, 0), -135);
        Label("Help Title Label", help, 0, 50);
        Label("Details Label", help, 0, -50);
        // The Close button sits directly on the canvas, outside every panel, and calls
        // Close(false).
        Button("Close Button", ui, 560, 300, () => properties.Close(false));

        // Earth shares the camera's x and y (-20, -20) and sits 150 units further along z, at a
        // scale of 10.
        GameObject earth = Make("Earth", null, new Vector3(-20, -20, 0), typeof(MoveTo), typeof(EarthIntro));
        earth.GetComponent<MoveTo>().Duration = 7.5f;
        earth.transform.localScale = Vector3.one * 10;
        // The nested calls run from the inside out: Earth Axis is made under Earth first, then
        // Earth Spin under it, then Earth Mesh.
        Make("Earth Mesh", Make("Earth Spin", Make("Earth Axis", earth.transform, Vector3.zero).transform, Vector3.zero).transform,
            Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer));

        SunLight sun = Make("Sun", null, new Vector3(0, 0, -300), typeof(Light), typeof(SunLight)).GetComponent<SunLight>();
        sun.RenderCamera = camera;
        // The curve runs from a value of 1.5 at time 1 down to 0.1 at time 8.
        sun.FalloffCurve = AnimationCurve.EaseInOut(1, 1.5f, 8, 0.1f);
        sun.Duration = 1;
        Make("Move Sound", null, Vector3.zero, typeof(Rigidbody), typeof(MoveSound));

        // The template is deactivated before any component is added, so AddComponent wakes none of
        // the behaviours put on this object itself.
        GameObject planet = new GameObject("Planet");
        planet.SetActive(false);
        Planet p = planet.AddComponent<Planet>();
        p.BlendVegCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        planet.AddComponent<Draggable>();
        planet.AddComponent<SphereCollider>().radius = 1;
        planet.AddComponent<AudioSource>();
        Transform spin = Make("Spin", Make("Axis", planet.transform, Vector3.zero).transform, Vector3.zero).transform;
        // Make adds Surface's components before parenting it under Spin, which is under Axis,
        // which is under the planet.
        PlanetRenderer surface = Make("Surface", spin, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(CubeSphere),
            typeof(PlanetRenderer)).GetComponent<PlanetRenderer>();
        // Each gradient has two keys, from a darker colour at time 0 to a lighter one at time 1.
        surface.RockColour = Gradient(new Color(0.35f, 0.3f, 0.25f), new Color(0.8f, 0.75f, 0.7f));
        surface.WaterColour = Gradient(new Color(0.02f, 0.05f, 0.3f), new Color(0.2f, 0.5f, 0.8f));
        surface.VegColour = Gradient(new Color(0.1f, 0.4f, 0.1f), new Color(0.5f, 0.6f, 0.2f));
        surface.IceColour = Gradient(new Color(0.8f, 0.85f, 0.9f), Color.white);
        // Show lists these by name whenever they are playing.
        Make("Teleport Delivery Particle System", planet.transform, Vector3.zero, typeof(ParticleSystem));
        Make("Accelerated Time Particle System", planet.transform, Vector3.zero, typeof(ParticleSystem));
        planetModel.PlanetTemplate = planet;

        // Unlike the planet template, the asteroid template stays active, so Asteroids() lists it
        // whenever it is in view.
        GameObject asteroid = Make("Asteroid", null, new Vector3(0, -20, 0), typeof(Asteroid), typeof(MeshFilter), typeof(MeshRenderer),
            typeof(CubeSphere), typeof(Draggable));
        asteroid.AddComponent<SphereCollider>().radius = 1;
        Asteroid a = asteroid.GetComponent<Asteroid>();
        a.Frequency = 1.5f;
        a.Amplitude = 0.3f;
        a.IceColour = Gradient(new Color(0.3f, 0.28f, 0.25f), new Color(0.9f, 0.95f, 1f));
        planetModel.AsteroidTemplate = asteroid;
    }

    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
    {
        // The constructor adds the components while the object has no parent yet; it is then
        // parented with its local values kept, and its local position is set.
        GameObject g = new GameObject(name, components);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    static GameObject Panel(string name, Transform parent, float x, float y, params Type[] components)
    {
        // RectTransform is put first so it becomes the transform. Every panel is 200 by 60
        // whatever it holds.
        GameObject g = Make(name, parent, new Vector3(x, y, 0), components.Prepend(typeof(RectTransform)).ToArray());
        g.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 60);
        return g;
    }

    static Transform SlidingPanel(string name, Transform parent, Vector3 position, float angle)
    {
        // Sliding panels turn only about y, which is the axis Program.Shown tests, and they move
        // with a 0.5 duration.
        GameObject g = Panel(name, parent, position.x, position.y, typeof(MoveTo));
        g.transform.localRotation = Quaternion.Euler(0, angle, 0);
        g.GetComponent<MoveTo>().Duration = 0.5f;
        return g.transform;
    }

    static TextMeshProUGUI Label(string name, Transform parent, float x, float y)
    {
        return Panel(name, parent, x, y, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }

    static Transform Button(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        GameObject g = Panel(name, parent, x, y, typeof(Button));
        if (onClick != null)
            g.GetComponent<Button>().onClick.AddListener(onClick);
        return g.transform;
    }

    static Order MakeOrder(string name, Transform parent, float x)
    {
        GameObject g = Panel(name, parent, x, 0, typeof(Button), typeof(Order), typeof(Draggable));
        // On orders, the Draggable has TargetOnly set.
        g.GetComponent<Draggable>().TargetOnly = true;
        Order order = g.GetComponent<Order>();
        order.AtmoMax = 5;
        return order;
    }

    static Gradient Gradient(Color from, Color to)
    {
        return new Gradient { colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) } };
    }

    /// <summary>Where the main camera shows a world position, in pixels.</summary>
    public static Vector3 ScreenPoint(Transform t)
    {
        // UI positions start at the screen centre and add the local position of the object and of
        // each parent up to the canvas; rotation and scale are ignored. For example, Order 1 gives
        // (w/2 - 400, h/2 - 250).
        if (t is RectTransform)
        {
            Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            for (; t.GetComponent<Canvas>() == null; t = t.parent)
                centre += t.localPosition;
            return centre;
        }
        // World objects go through the camera's viewport, 0 to 1 on each axis, which is scaled to
        // pixels; depth is dropped.
        Vector3 v = Camera.main.WorldToViewportPoint(t.position);
        return new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
    }

    static bool InView(Component c)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(c.transform.position);
        // An object is in view when it is in front of the camera and inside the viewport, edges
        // included.
        return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
    }

    /// <summary>The planets in view, left to right.</summary>
    public static Planet[] Planets()
    {
        // Sorting by screen x makes 'planet 1' the leftmost planet in view.
        return UnityEngine.Object.FindObjectsOfType<Planet>().Where(InView).OrderBy(p => ScreenPoint(p.transform).x).ToArray();
    }

    public static Asteroid[] Asteroids()
    {
        return UnityEngine.Object.FindObjectsOfType<Asteroid>().Where(InView).OrderBy(a => ScreenPoint(a.transform).x).ToArray();
    }

    public static Order[] Orders()
    {
        // Orders are UI objects, so there is no InView test; only active ones are found.
        return UnityEngine.Object.FindObjectsOfType<Order>().OrderBy(o => ScreenPoint(o.transform).x).ToArray();
    }

    /// <summary>An active button by its object's name or by its label.</summary>
    public static Button FindButton(string name)
    {
        // A button matches on its object name or on the first TextMeshProUGUI text in it or its
        // children; the first match found wins.
        return UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b =>
            b.name == name || b.GetComponentInChildren<TextMeshProUGUI>()?.text == name);
    }
}
