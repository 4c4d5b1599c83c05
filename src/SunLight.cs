/*
 * Sets the attached light's intensity from a falloff curve, keyed by a distance that eases each
 * frame toward the selected planet's orbit distance, or 2.2 when none is selected.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class SunLight : MonoBehaviour
{
    private PlanetModel model;
    private Light light;
    public Camera RenderCamera;
    public AnimationCurve FalloffCurve;
    private float targetDistance;
    private float distance;
    private float defaultDistance;
    public float Duration;
    private float startTime;
    // Start is called before the first frame update
    void Start()
    {
        model = GameObject.Find("Planet Model").GetComponent<PlanetModel>();
        light = GetComponent<Light>();
        defaultDistance = 2.2f;
        distance = defaultDistance;
    }

    // Update is called once per frame
    void Update()
    {
        Planet p = model.GetSelectedPlanet();
        if (p != null)
        {
            targetDistance = p.RawOrbitDistance;
        }
        else
        {
            targetDistance = defaultDistance;
        }

        // Intensity changes only while moving, so it keeps its scene value until the first target
        // differs from 2.2.
        if (distance != targetDistance)
        {
            // Speed is 10/Duration per second: with Duration 2, distance 2.2 reaches 7.2 in one
            // second.
            distance = Mathf.MoveTowards(distance, targetDistance, 10 * Time.deltaTime/Duration);
            light.intensity = FalloffCurve.Evaluate(distance);
        }
    }
}
