/*
 * Drives the game end to end through the stub Player: each test's constructor builds the scene
 * with Scene.Build and runs 1.1 s of frames, then the test clicks buttons by invoking their
 * onClick, presses, moves and releases the pointer at screen points of scene objects, steps time
 * in 1/60 s frames, and asserts on names, positions, counter text and planet values. Player, Time
 * and the object list are static and shared by every test, so the assembly attribute turns off
 * parallel runs, which would let one test's Load clear another's scene. Load resets the objects
 * but never Time.time or Time.frameCount, which keep counting across tests.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job run from the start, through the scene and the player as the example joins them.</summary>
public class JobTests
{
    public JobTests()
    {
        // Load destroys every root object left by the previous test before building; the 1.1 s
        // that follow are 66 frames, so every behaviour gets Start and its first Updates before
        // the test acts.
        Player.Load(Scene.Build);
        Player.Step(1.1f);
    }

    /// <summary>
    /// These look objects up again on each use rather than caching them, so after a reload they
    /// follow the rebuilt objects.
    /// </summary>
    static PlanetModel Model => GameObject.Find("Planet Model").GetComponent<PlanetModel>();
    static string Counter => Model.GetComponent<PopulationCounter>().counter.text;
    static string Label(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    static Vector3 Position(string name) => GameObject.Find(name).transform.localPosition;
    static Vector3 CameraPosition => Camera.main.transform.position;
    static Material Surface(Planet p) => p.GetComponentInChildren<MeshRenderer>().material;

    /// <summary>
    /// Runs the button's listeners directly, with no pointer hit test, so the click happens
    /// wherever the button sits on screen.
    /// </summary>
    static void Click(string button) => Scene.FindButton(button).onClick.Invoke();

    static void Click(Component target)
    {
        // Press and Release at the same point: Press raycasts from Camera.main against sphere
        // colliders and sends OnMouseDown, and Release sends OnMouseUp and then OnMouseUpAsButton
        // because the pointer is still over the same object. No frame runs in between, so no
        // OnMouseDrag is sent.
        Player.Press(Scene.ScreenPoint(target.transform));
        Player.Release();
    }

    static void Drop(Component from, Component to)
    {
        Player.Press(Scene.ScreenPoint(from.transform));
        // Move only sets Input.mousePosition and runs no frame, so the pressed object gets no
        // OnMouseDrag here. OnMouseUpAsButton follows only if the raycast at the target point
        // still hits the pressed object.
        Player.Move(Scene.ScreenPoint(to.transform));
        Player.Release();
    }

    static void Play()
    {
        Click("Play Button");
        // Together with the click, this 9.1 s runs past the point where
        // PlayRunsTheIntroThenShowsTheInventory finds the inventory shown, 9.05 s after Play.
        Player.Step(9.1f);
    }

    static Planet Select()
    {
        Play();
        Planet p = Scene.Planets()[0];
        Click(p);
        // The 2 s let the selection finish before callers check the camera and panels.
        Player.Step(2);
        return p;
    }

    /// <summary>
    /// Strips the prefix and the separators, so "Earth Population: 7,590,233,280" gives 7590233280.
    /// Any other counter text makes Substring or long.Parse throw.
    /// </summary>
    static long Population => long.Parse(Counter.Substring("Earth Population: ".Length).Replace(",", ""));

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        // Checks distance rather than each component, so float drift under 0.01 units passes.
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
    }

    static void AssertReloadsAfter(float seconds)
    {
        // The model is held before stepping. After the reload it compares equal to null because it
        // was destroyed, and a new main menu shows that Load ran again.
        PlanetModel model = Model;
        Player.Step(seconds);
        Assert.True(model == null, "the scene reloaded");
        Assert.NotNull(GameObject.Find("Main Menu Canvas"));
    }

    [Fact]
    public void StartUp()
    {
        Assert.NotNull(GameObject.Find("Main Menu Canvas"));
        // The expected population grows by 2.7 per second from 7.59 billion at the instant in the
        // code, within ±100. For example, 86,400 s after that instant gives 7,590,233,280.
        double seconds = (DateTime.UtcNow - new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        Assert.InRange(Population, 7590000000 + (long)(seconds * 2.7) - 100, 7590000000 + (long)(seconds * 2.7) + 100);

        Planet p = Assert.Single(Scene.Planets());
        Assert.NotEmpty(p.Name);
        // Pre-aged: the cryosphere has settled on the orbit's value.
        Assert.Equal(Mathf.Clamp01(p.RawOrbitDistance / 2f - 1f), p.cryo, 1e-3f);
        Assert.Equal(2, Scene.Asteroids().Length);
        Assert.Equal(new[] { "Atmosphere", "Hydrosphere", "Cryosphere", "Biosphere" },
            UnityEngine.Object.FindObjectsOfType<PropertyDetails>().Select(d => d.Name));
    }

    [Fact]
    public void PlayRunsTheIntroThenShowsTheInventory()
    {
        long before = Population;
        Click("Play Button");
        // 1.05 s is 63 frames, mid-intro: the menu is gone, while the crawl and Earth are expected
        // to be only part of the way through their moves.
        Player.Step(1.05f);
        Assert.Null(GameObject.Find("Main Menu Canvas"));
        Assert.True(Position("Intro Crawl").y > -600);
        Assert.True(Position("Earth").x > -20);
        Assert.True(Math.Abs(Population - before) > 100000, "the population runs fast");

        // This brings the total to 9.05 s after Play, past the end of the intro.
        Player.Step(8);
        Assert.Null(GameObject.Find("Earth"));
        Assert.NotNull(GameObject.Find("Inventory Panel"));
        AssertNear(new Vector3(-20, -20, -150), CameraPosition);
        AssertNear(new Vector3(-40, 0, 0), Scene.Planets()[0].transform.position);
        Assert.Equal(new[] { -40f, -20f }, Scene.Asteroids().Select(a => a.transform.position.x));
    }

    [Fact]
    public void AMoveStartedByAnEndingMoveBeginsAtItsTarget()
    {
        MoveTo m = GameObject.Find("Earth").GetComponent<MoveTo>();
        // Ends between two frames, so the frame before its end is still short of the target.
        m.Duration = 0.99f;
        Vector3 start = Vector3.zero;
        // The callback runs when the first move ends. It records where the object sits at that
        // moment and chains a second move, which must start from the exact target rather than from
        // the last in-between frame.
        m.StartMove(new Vector3(10, 0, 0), () =>
        {
            start = m.transform.localPosition;
            m.StartMove(new Vector3(10, 50, 0));
        });
        Player.Step(1.1f);
        AssertNear(new Vector3(10, 0, 0), start);
    }

    [Fact]
    public void PlanetsAndAsteroidsSpawnIntoTheirSlots()
    {
        Play();
        // The intro ended 1.6 s ago: the first asteroid comes at 8 s, the first planet at 38 s.
        Player.Step(8);
        Assert.Equal(3, Scene.Asteroids().Length);
        Assert.Single(Scene.Planets());
        Player.Step(30);
        Assert.Equal(2, Scene.Planets().Length);

        // 164 s more; by then all five slots of each kind are expected filled, and the object
        // counts show that nothing was created beyond them.
        Player.Step(41 * 4);
        float[] slots = { -40, -20, 0, 20, 40 };
        Assert.Equal(slots, Scene.Planets().Select(p => p.transform.position.x));
        Assert.Equal(slots, Scene.Asteroids().Select(a => a.transform.position.x));
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<Planet>().Length);
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<Asteroid>().Length);
    }

    [Fact]
    public void SelectingAPlanetFocusesItAndTheInventoryButtonReturns()
    {
        Planet p = Select();
        Assert.Same(p, Model.GetSelectedPlanet());
        Assert.Equal(p.Name, Label("Name Label"));
        AssertNear(new Vector3(0, 0, -32), CameraPosition);
        AssertNear(new Vector3(-50, -50, 0), Position("Property Panel"));
        // The hydrosphere is shown as a percentage with one decimal: hydro 0.4567 shows "45.7 %".
        Assert.Contains($"{p.hydro * 100:F1} %", UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text));
        // Surface goes through MeshRenderer.material, which in the stub copies the material per
        // renderer on first access. The same copy is read again after returning, when its texture
        // is expected back at width 512.
        RenderTexture surface = (RenderTexture)Surface(p).GetTexture("_MainTex");
        Assert.Equal((2048, 1024), (surface.width, surface.height));
        SunLight sun = UnityEngine.Object.FindObjectsOfType<SunLight>()[0];
        // The light's intensity is expected to equal the sun's falloff curve evaluated at the
        // selected planet's orbit distance.
        Assert.Equal(sun.FalloffCurve.Evaluate(p.RawOrbitDistance), sun.GetComponent<Light>().intensity, 1e-4f);

        Click("Inventory Button");
        Player.Step(2);
        Assert.Null(Model.GetSelectedPlanet());
        AssertNear(new Vector3(-20, -20, -150), CameraPosition);
        Assert.NotNull(GameObject.Find("Inventory Panel"));
        Assert.Equal(512, Surface(p).GetTexture("_MainTex").width);
    }

    [Fact]
    public void PropertyRowShowsItsHelp()
    {
        Select();
        Click("Hydrosphere");
        Player.Step(1);
        Assert.Equal("Hydrosphere", Label("Help Title Label"));
        Assert.StartsWith("If a planet is too close to the sun", Label("Details Label"));
        AssertNear(new Vector3(-75, -375, 0), Position("Help Panel"));
    }

    [Fact]
    public void InfoShowsTiltAndOrbitAndSlidersSetThem()
    {
        Planet p = Select();
        Click("Info Button");
        Player.Step(1);
        Slider tilt = GameObject.Find("Tilt Slider").GetComponent<Slider>();
        Slider orbit = GameObject.Find("Orbit Slider").GetComponent<Slider>();
        Assert.Equal(p.AxialTilt, tilt.value);
        Assert.Equal(p.RawOrbitDistance, orbit.value);
        AssertNear(new Vector3(-75, -375, 0), Position("Details Panel"));

        tilt.value = 12;
        Assert.Equal(12, p.AxialTilt);
        // Picks an orbit that pushes cryo away from the side it is on: above 0.5 it uses orbit 1
        // with target 0, otherwise orbit 8 with target 1.
        float target = p.cryo > 0.5f ? 0f : 1f;
        orbit.value = target == 0f ? 1f : 8f;
        Assert.Equal(orbit.value, p.RawOrbitDistance);
        float cryo = p.cryo;
        Player.Step(2);
        // 2 s at 0.001 per second moves cryo 0.002 towards the target; MoveTowards stops at the
        // target if it is closer than that.
        Assert.Equal(Mathf.MoveTowards(cryo, target, 0.002f), p.cryo, 1e-3f);
    }

    [Fact]
    public void TimewarpRunsThePlanet25TimesFaster()
    {
        Planet p = Select();
        ParticleSystem effect = p.GetComponentsInChildren<ParticleSystem>().Single(s => s.name == "Accelerated Time Particle System");
        p.RawOrbitDistance = p.cryo > 0.5f ? 1f : 8f;
        float cryo = p.cryo;
        Click("Timewarp Button");
        Player.Step(1);
        Assert.True(effect.isPlaying);
        // Timewarp multiplies the normal 0.001 per second by 25, giving 0.025 over 1 s. After the
        // second click turns it off, the change drops back to 0.001.
        Assert.Equal(0.025f, Mathf.Abs(p.cryo - cryo), 1e-3f);

        Click("Timewarp Button");
        cryo = p.cryo;
        Player.Step(1);
        Assert.False(effect.isPlaying);
        Assert.Equal(0.001f, Mathf.Abs(p.cryo - cryo), 1e-4f);
    }

    [Fact]
    public void AsteroidDroppedOnAPlanetAddsWaterAndAir()
    {
        Play();
        Planet p = Scene.Planets()[0];
        Asteroid a = Scene.Asteroids()[1];
        float hydro = p.hydro, atmo = p.atmo, ice = a.ice, rock = a.rock;
        Drop(a, p);
        // The asteroid's ice is added straight onto water and its rock onto air, so hydro 0.3 with
        // ice 0.1 gives 0.4.
        Assert.Equal(hydro + ice, p.hydro, 1e-5f);
        Assert.Equal(atmo + rock, p.atmo, 1e-5f);
        Assert.Equal(0, p.bio);
        Assert.Equal($"Gained +{ice * 100:F1} % Water, +{rock * 100:F1} % Air", Counter);
        Assert.True(a == null);
        Assert.Single(Scene.Asteroids());
        Assert.Same(p, Model.GetSelectedPlanet());
    }

    [Fact]
    public void PlanetDroppedOnAPlanetMergesThem()
    {
        Play();
        Player.Step(38);
        Planet target = Scene.Planets()[0], dragged = Scene.Planets()[1];
        // A merge is expected to average water and air and to sum the two volumes, which are
        // checked only to within 0.1.
        float hydro = (target.hydro + dragged.hydro) / 2, atmo = (target.atmo + dragged.atmo) / 2;
        float volume = target.Volume + dragged.Volume;
        Drop(dragged, target);
        Assert.Equal(hydro, target.hydro, 1e-5f);
        Assert.Equal(atmo, target.atmo, 1e-5f);
        Assert.Equal(volume, target.Volume, 1e-1f);
        Assert.Equal(0, target.bio);
        Assert.Equal("Biosphere destroyed", Counter);
        Assert.True(dragged == null);
    }

    [Fact]
    public void DeliveryIsAcceptedOrRefusedByTheOrder()
    {
        Planet p = Select();
        Order water = Scene.Orders()[0];
        // Bounds are inclusive.
        p.hydro = water.HydroMin - 0.001f;
        Assert.False(water.Accept(p));
        p.hydro = water.HydroMin;
        Assert.True(water.Accept(p));

        // With bio at 1, clicking the third order is expected to be refused, and all three orders
        // remain.
        p.bio = 1;
        Click(Scene.Orders()[2].name);
        Assert.Equal("Planet is not to specification", Counter);
        Assert.Equal(3, Scene.Orders().Length);

        p.hydro = 0.9f;
        // At hydro 0.9 the planet meets the first order. Dropping it there removes the order and
        // starts the teleport effect, and 3.1 s later the planet is gone.
        Drop(p, water);
        Assert.Equal(2, Scene.Orders().Length);
        Assert.True(p.GetComponentsInChildren<ParticleSystem>().Single(s => s.name == "Teleport Delivery Particle System").isPlaying);
        Player.Step(3.1f);
        Assert.True(p == null);
        Assert.Equal("Delivery complete", Counter);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Planet>());
    }

    [Fact]
    public void DragArrowShowsPast50UnitsWithTheDropVerdict()
    {
        Play();
        Asteroid a = Scene.Asteroids()[0];
        Planet p = Scene.Planets()[0];
        GameObject arrow = GameObject.Find("Arrow");
        Vector3 start = Scene.ScreenPoint(a.transform);
        Player.Press(start);
        // A 40-pixel drag keeps the arrow parked at (0, 1000, 0), off view. Past 50 it sits midway
        // between the press and the pointer, in pixels from the screen centre: on 1280×720, a
        // press at (640, 360) and a pointer at (840, 360) put it at (100, 0, 0).
        Player.Move(start + new Vector3(40, 0, 0));
        // A frame is needed after each Move, because only Frame sends OnMouseDrag to the pressed
        // asteroid.
        Player.Step(1 / 60f);
        AssertNear(new Vector3(0, 1000, 0), arrow.transform.localPosition);

        Player.Move(Scene.ScreenPoint(p.transform));
        Player.Step(1 / 60f);
        Vector3 middle = (start + Scene.ScreenPoint(p.transform)) / 2 - new Vector3(Screen.width / 2, Screen.height / 2, 0);
        AssertNear(middle, arrow.transform.localPosition);
        Assert.Equal("Accepted Arrow", arrow.GetComponent<SpriteRenderer>().sprite.name);

        // The corner point is expected to hit no planet, so the verdict turns to refused.
        Player.Move(new Vector3(1200, 700, 0));
        Player.Step(1 / 60f);
        Assert.Equal("Refused Arrow", arrow.GetComponent<SpriteRenderer>().sprite.name);
        Player.Release();
        AssertNear(new Vector3(0, 1000, 0), arrow.transform.localPosition);
    }

    [Fact]
    public void ThreeDeliveriesSaveThePopulationAndReload()
    {
        Planet p = Select();
        // Each pass forces values that meet order 0, delivers by clicking it and waits out the
        // teleport. It then returns to the inventory and selects the first planet again, since the
        // delivered one is destroyed.
        for (int delivery = 0; delivery < 3; delivery++)
        {
            p.hydro = 0.9f;
            p.cryo = 0.9f;
            p.bio = 0;
            Click(Scene.Orders()[0].name);
            Player.Step(3.5f);
            if (delivery < 2)
            {
                Click("Inventory Button");
                Player.Step(2);
                p = Scene.Planets()[0];
                Click(p);
                Player.Step(2);
            }
        }
        // "Delivery complete" shows for 4 s, then the counter; the scene reloads 10 s after the win.
        Player.Step(4);
        Assert.Equal("Population Saved!", Counter);
        AssertReloadsAfter(3);
    }

    [Fact]
    public void MoreThan11BillionIsGameOverAndReloads()
    {
        Play();
        // Steps one second at a time for at most 600 s, stopping as soon as the counter reads Game
        // Over.
        for (int s = 0; s < 600 && Counter != "Game Over"; s++)
            Player.Step(1);
        Assert.Equal("Game Over", Counter);
        AssertReloadsAfter(10.1f);
    }

    [Fact]
    public void PlanetLifeFollowsItsRules()
    {
        // No Play and no Step: Simulate is called directly, so only its rules change these values.
        Planet p = Scene.Planets()[0];
        p.Size = 5;
        p.RawOrbitDistance = 1;
        // Thick air leaks, ice melts towards the orbit's value, water stays, life moves to its ideal.
        p.atmo = 3; p.cryo = 0.5f; p.hydro = 0.5f; p.bio = 0.2f;
        // Over Simulate(10), atmo 3 loses 0.01 to reach 2.99, cryo moves 0.01 towards Clamp01(1 /
        // 2 − 1) = 0, and bio gains 0.002.
        p.Simulate(10);
        Assert.Equal(2.99f, p.atmo, 1e-5f);
        Assert.Equal(0.49f, p.cryo, 1e-5f);
        Assert.Equal(0.5f, p.hydro, 1e-5f);
        Assert.Equal(0.202f, p.bio, 1e-5f);

        // Air at the gravity's threshold stays; thin air loses the unfrozen share of the water.
        p.atmo = 0.5f; p.cryo = 0.5f; p.hydro = 0.5f;
        p.Simulate(10);
        Assert.Equal(0.5f, p.atmo, 1e-5f);
        // The frozen share (cryo, now 0.49) keeps its 0.5, and the unfrozen 0.51 loses 10 × 0.0001
        // × 0.5 = 0.0005: 0.245 + 0.4995 × 0.51 = 0.499745.
        Assert.Equal(0.5f * 0.49f + (0.5f - 10 * 0.0001f * 0.5f) * 0.51f, p.hydro, 1e-5f);

        // Frozen or dry worlds lose their life.
        p.atmo = 3; p.cryo = 0.95f; p.bio = 0.5f; p.RawOrbitDistance = 8;
        p.Simulate(10);
        // bio falls from 0.5 by 0.01 over Simulate(10).
        Assert.Equal(0.49f, p.bio, 1e-5f);
    }

    [Fact]
    public void SurfaceRendersFromTheHeightMapAndThePlanetsValues()
    {
        Planet p = Scene.Planets()[0];
        PlanetRenderer renderer = p.GetComponentInChildren<PlanetRenderer>();
        // The private renderMaterial field is read through reflection, so renaming it breaks this
        // test only at run time.
        Material material = (Material)typeof(PlanetRenderer).GetField("renderMaterial", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(renderer);
        Texture2D height = (Texture2D)material.GetTexture("_HeightTex");
        Assert.Equal((512, 256), (height.width, height.height));
        // The stub keeps one float per texel, 512 × 256 = 131,072 values. The mean must lie
        // between 0.3 and 0.7 and the spread must exceed 0.1.
        var data = height.GetRawTextureData<float>();
        float min = 1, max = 0, sum = 0;
        for (int i = 0; i < data.Length; i++)
        {
            min = Math.Min(min, data[i]);
            max = Math.Max(max, data[i]);
            sum += data[i];
        }
        Assert.InRange(sum / data.Length, 0.3f, 0.7f);
        Assert.True(max - min > 0.1f);

        p.hydro = 0.25f;
        p.atmo = 3;
        // Two frames include one odd frame, so the non-priority renderer updates at least once.
        Player.Step(2 / 60f);
        // An atmo of 3 is expected to reach the shader capped at 1.
        Assert.Equal(1, material.GetFloat("_Atmo"));
        Assert.Equal(p.hydro, material.GetFloat("_Hydro"), 1e-3f);
        Assert.Equal(128, material.GetColorArray("_RockColour").Length);
        Assert.Equal(128, material.GetColorArray("_WaterColour").Length);

        // Priority renderers redraw every frame, the others on odd frames.
        Assert.True(RenderManager.NeedsUpdate(renderer, true));
        // Time.frameCount is never reset between tests, so the parity is read from it rather than
        // assumed.
        Assert.Equal(Time.frameCount % 2 == 1, RenderManager.NeedsUpdate(renderer, false));
        Player.Step(1 / 60f);
        Assert.True(RenderManager.NeedsUpdate(renderer, true));
        Assert.Equal(Time.frameCount % 2 == 1, RenderManager.NeedsUpdate(renderer, false));
    }

    [Fact]
    public void AsteroidsAreColouredByIceAndWarped()
    {
        Asteroid a = Scene.Asteroids()[0];
        // The tint is expected from the IceColour gradient at twice the asteroid's ice, so ice
        // 0.25 samples the gradient at 0.5.
        Assert.Equal(a.IceColour.Evaluate(a.ice * 2f), a.GetComponent<MeshRenderer>().material.color);
        Mesh mesh = a.GetComponent<MeshFilter>().mesh;
        Assert.Equal(452, mesh.vertexCount);
        float[] radii = mesh.vertices.Select(v => v.magnitude).ToArray();
        Assert.All(radii, r => Assert.InRange(r, 0.7f, 1.3f));
        Assert.True(radii.Max() - radii.Min() > 0.05f, "the noise warps the sphere");
        Assert.InRange(a.transform.localScale.x, 0.5f, 1.7f);
        Assert.NotEqual(Quaternion.identity, a.transform.rotation);
    }

    [Fact]
    public void EarthSpinsImpulseMoverViewAndExit()
    {
        Transform spin = GameObject.Find("Earth Spin").transform;
        Quaternion before = spin.localRotation;
        Player.Step(1);
        Assert.NotEqual(before, spin.localRotation);
        // Earth's rigidbody is expected to spin at 0.2 about y after 1 s.
        AssertNear(new Vector3(0, 0.2f, 0), UnityEngine.Object.FindObjectsOfType<Rigidbody>()[0].angularVelocity);

        Play();
        Click("Mover Button");
        Player.Step(2);
        AssertNear(new Vector3(-300, 0, 0), CameraPosition);

        // Reloads so the main menu and its Exit Button exist again; the 6 frames run Start on the
        // new objects.
        Player.Load(Scene.Build);
        Player.Step(0.1f);
        Click("Exit Button");
        Assert.True(Player.Ended);
        // In the stub, Application.Quit only sets Player.Ended, and the exit is also expected to
        // have turned full screen off.
        Assert.False(Screen.fullScreen);
    }
}
