/*
 * Paints a planet's surface texture on the GPU. A cloned material reads a noise height map and
 * colour tables, and Render draws it as a quad filling a RenderTexture that the mesh uses as its
 * main texture. Start builds the height map and the fixed colour tables once. Each Render sends
 * the planet's current air, water, ice and temperature values and rebuilds the vegetation table.
 * RenderManager decides each frame whether to render again, and Priority swaps the target
 * resolution.
 */
using Unity.Collections;
using UnityEngine;

public class PlanetRenderer : MonoBehaviour
{
    RenderTexture renderTarget;
    Material renderMaterial;

    public Gradient RockColour;
    public Gradient WaterColour;
    public Gradient VegColour;
    public Gradient IceColour;

    Texture2D heightTexture;

    Planet planet;

    Vector3 ori;

    bool priority;

    /// <summary>
    /// Setting Priority picks a 2048x1024 or a 512x256 target, releases the old one, renders into
    /// the new one at once and rebinds the mesh texture. It relies on Start having created
    /// renderTarget and found the planet.
    /// </summary>
    public bool Priority
    {
        get
        {
            return priority;
        }
        set
        {
            priority = value;

            RenderTexture rt;
            if (priority)
            {
                rt = new RenderTexture(2048, 1024, 0, RenderTextureFormat.ARGB32);
            }
            else
            {
                rt = new RenderTexture(512, 256, 0, RenderTextureFormat.ARGB32);
            }
            rt.useMipMap = true;
            rt.autoGenerateMips = true;

            renderTarget.Release();
            renderTarget = rt;
            Render();

            Material mat = GetComponent<MeshRenderer>().material;
            mat.SetTexture("_MainTex", rt);
        }
    }

    // Start is called before the first frame update
    void Start ()
    {
        planet = GetComponentInParent<Planet>();

        renderTarget = new RenderTexture(512, 256, 0, RenderTextureFormat.ARGB32);
        renderTarget.useMipMap = true;
        renderTarget.autoGenerateMips = true;

        // The material is cloned so each planet's settings and textures stay apart from other
        // planets.
        renderMaterial = Instantiate(Resources.Load<Material>("Planet Render Material"));

        Material m = GetComponent<MeshRenderer>().material;
        m.SetTexture("_MainTex", renderTarget);

        // A random offset of up to 100 units moves each planet to a different region of the noise
        // field.
        ori = Random.insideUnitSphere * 100;

        // Mip level 2 gives a 512x256 height map (2048 >> 2 and 1024 >> 2).
        GenerateNoiseTexture(2);

        renderMaterial.SetTexture("_HeightTex", heightTexture);

        SetGradient(renderMaterial, "_RockColour", RockColour);
        SetGradient(renderMaterial, "_WaterColour", WaterColour);
        SetGradient(renderMaterial, "_IceColour", IceColour);
    }

    void SetGradient (Material mat, string name, Gradient grad)
    {
        // Samples the gradient at 128 evenly spaced points, c / 128 from 0 to 127/128, in linear
        // colour for the shader's colour array.
        Color[] colours = new Color[128];
        for (int c = 0; c < colours.Length; c++)
        {
            colours[c] = grad.Evaluate((float)c / colours.Length).linear;
        }
        mat.SetColorArray(name, colours);
    }

    /// <summary>
    /// Replaces the _RockColour table set in Start with rock blended toward vegetation. hp rescales
    /// height so the water line maps to 0: with hydro 0.4, p = 0.7 gives hp = 0.5. Life is reduced
    /// by ice cover, and the blend weight is BlendVegCurve read at bio + 0.5 - hp, so an effective
    /// bio of 0.8 with hp 0.5 reads the curve at 0.8. A weight of 0 gives vegetation and 1 gives
    /// rock.
    /// </summary>
    void BuildBioGradient (Material mat)
    {
        Color[] colours = new Color[128];
        for (int c = 0; c < colours.Length; c++)
        {
            float p = (float)c / colours.Length;
            float hp = (p - planet.hydro) / (1 - planet.hydro);
            Color vc = VegColour.Evaluate(hp).linear;
            Color rc = RockColour.Evaluate(p).linear;
            float bio = planet.bio * (1 - planet.cryo);
            colours[c] = Color.Lerp(vc, rc, planet.BlendVegCurve.Evaluate(1 - (1-bio - 0.5f + hp)));
        }
        mat.SetColorArray("_RockColour", colours);
    }

    // Update is called once per frame
    void Update ()
    {
        if (RenderManager.NeedsUpdate(this, priority))
        {
            Render();
        }
    }

    void Render ()
    {
        // Planet values are clamped to 0..1 before the shader sees them, since collisions can push
        // them past 1.
        renderMaterial.SetFloat("_Atmo", Mathf.Clamp01(planet.atmo));
        renderMaterial.SetFloat("_Hydro", Mathf.Clamp01(planet.hydro));
        renderMaterial.SetFloat("_Cryo", Mathf.Clamp01(planet.cryo));
        renderMaterial.SetFloat("_TempGradient", Mathf.Clamp01(planet.grad));
        BuildBioGradient(renderMaterial);

        // The active target is saved and restored around the draw, so other rendering keeps its
        // own target.
        RenderTexture old = RenderTexture.active;
        RenderTexture.active = renderTarget;

        // Render the quad
        GL.PushMatrix();
        {
            renderMaterial.SetPass(0);

            // LoadOrtho maps 0..1 to the whole target, so this unit quad with matching UVs covers
            // every texel.
            GL.LoadOrtho();
            GL.Begin(GL.QUADS);
            {
                GL.Color(new Color(1, 0.2f, 0.2f, 1));
                GL.TexCoord2(0, 0); GL.Vertex3(0, 0, 0);
                GL.TexCoord2(0, 1); GL.Vertex3(0, 1, 0);
                GL.TexCoord2(1, 1); GL.Vertex3(1, 1, 0);
                GL.TexCoord2(1, 0); GL.Vertex3(1, 0, 0);
            }
            GL.End();
        }
        GL.PopMatrix();
        RenderTexture.active = old;
    }

    public void GenerateNoiseTexture (int mipLevel)
    {
        // Each texel's column is longitude (0 to 2π) and its row is colatitude (0 to π). The
        // matching point on a unit sphere is sampled in 3D, so the map has no seam where u wraps
        // around.
        Vector2Int res = new Vector2Int(2048, 1024);
        res = new Vector2Int(res.x >> mipLevel, res.y >> mipLevel);
        heightTexture = new Texture2D(res.x, res.y, TextureFormat.RFloat, false);

        NativeArray<float> data = heightTexture.GetRawTextureData<float>();

        NoiseMethod method = Noise.Perlin3D;

        float frequency = 0.5f;
        float normalise = 1f / frequency;
        int octaves = 5;
        float lacunarity = 2f;
        float persistence = 0.5f;

        for (int v = 0; v < res.y; v++)
        {
            float r = 1f;
            float phi = (float)v / res.y * Mathf.PI;

            float z = r * Mathf.Cos(phi);

            for (int u = 0; u < res.x; u++)
            {
                float theta = (float)u / res.x * Mathf.PI * 2;

                Vector3 q = new Vector3(
                    r * Mathf.Cos(theta) * Mathf.Sin(phi),
                    z,
                    r * Mathf.Sin(theta) * Mathf.Sin(phi));

                NoiseSample n = Noise.Sum(method, q + ori, frequency, octaves, lacunarity, persistence);
                // normalise is 1 / frequency = 2 here, so the sample is multiplied by 1 and then
                // shifted up by 0.5.
                n *= normalise * 0.5f;
                float value = n.value + 0.5f;

                // Rows are stored one after another, matching the raw RFloat layout; Apply uploads
                // the written data.
                int index = v * res.x + u;
                data[index] = value;
            }
        }
        heightTexture.Apply();
    }
}
