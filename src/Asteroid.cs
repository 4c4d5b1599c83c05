/*
 * Picks a random ice value that sets the object's colour from a gradient. It then roughens the
 * mesh by scaling each vertex along its position vector by an amount taken from summed 3D noise,
 * and gives the object a random rotation and size.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour {
    public float Frequency;
    public float Amplitude;
    Vector3[] vertices;

    public float ice, rock;

    public Gradient IceColour;

    static NoiseMethod noiseMethod;

    // Use this for initialization
    void Start () {
        ice = UnityEngine.Random.Range(0f, 0.5f);
        rock = UnityEngine.Random.Range(0f, 0.5f);

        // ice lies in [0, 0.5), so doubling it covers the gradient's whole [0, 1) range.
        gameObject.GetComponent<MeshRenderer>().material.color = IceColour.Evaluate(ice * 2f);
        Reshape();
    }
    
    // Update is called once per frame
    void Update () {
    }
 
    public void Reshape () {
        NoiseMethod method = Noise.Value3D;
        float frequency = Frequency;
        float amplitude = Amplitude;
        int octaves = 3;
        float lacunarity = 4f;
        float persistence = 0.5f;
        // A fresh random offset on each call samples a different patch of the noise field, so
        // every asteroid gets its own shape.
        var offset = UnityEngine.Random.insideUnitSphere * 100f;

        // Get vertex positions
        var mesh = GetComponent<MeshFilter>().mesh;
        vertices = new Vector3[ mesh.vertexCount ];
        mesh.vertices.CopyTo(vertices, 0);

        // Transform vertices based on noise
        var transVerts = new Vector3[ mesh.vertexCount ];
        vertices.CopyTo(transVerts, 0);
        for (int i = 0; i < mesh.vertexCount; i++) {
            NoiseSample sample = Noise.Sum(method, transVerts[i] + offset, frequency, octaves, lacunarity, persistence);
            sample *= amplitude;
            // Multiplying by value + 1 moves the vertex along the line from the mesh origin; a
            // sample of 0 leaves it in place.
            transVerts[i] *= (sample.value + 1);
        }

        // Set new mesh vertices
        mesh.vertices = transVerts;
        // Set random rotation + scale
        transform.rotation = UnityEngine.Random.rotation;
        transform.localScale = Vector3.one * UnityEngine.Random.Range(0.5f, 1.7f);
    }

}
