using UnityEngine;

/// <summary>
/// One noise value.
/// </summary>
public struct NoiseSample
{
    public float value;

    public static NoiseSample operator *(NoiseSample a, float b)
    {
        a.value *= b;
        return a;
    }
}

/// <summary>
/// Value and gradient noise on an integer lattice; both give values in -1 to 1 that change
/// smoothly with the point.
/// </summary>
public static class Noise
{
    // Twelve edge directions of a cube, scaled to length 1 so gradient noise stays within -1 to 1.
    static Vector3[] gradients =
    {
        new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(1f, -1f, 0f), new Vector3(-1f, -1f, 0f),
        new Vector3(1f, 0f, 1f), new Vector3(-1f, 0f, 1f), new Vector3(1f, 0f, -1f), new Vector3(-1f, 0f, -1f),
        new Vector3(0f, 1f, 1f), new Vector3(0f, -1f, 1f), new Vector3(0f, 1f, -1f), new Vector3(0f, -1f, -1f)
    };

    static int Hash(int x, int y, int z)
    {
        int h = x * 374761393 + y * 668265263 + z * 1274126177;
        h = (h ^ (h >> 13)) * 1103515245;
        return (h ^ (h >> 16)) & 0x7fffffff;
    }

    static float Smooth(float t)
    {
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    public static NoiseSample Value3D(Vector3 point, float frequency)
    {
        return Lattice(point * frequency, (x, y, z, offset) => (Hash(x, y, z) & 0xffff) / 32767.5f - 1f);
    }

    public static NoiseSample Perlin3D(Vector3 point, float frequency)
    {
        return Lattice(point * frequency, (x, y, z, offset) => Vector3.Dot(gradients[Hash(x, y, z) % 12], offset) / Mathf.Sqrt(2f));
    }

    /// <summary>
    /// Blends the corner values of the lattice cell around the point; each corner gets its lattice
    /// coordinates and the point's offset from it.
    /// </summary>
    static NoiseSample Lattice(Vector3 point, System.Func<int, int, int, Vector3, float> corner)
    {
        int ix = Mathf.FloorToInt(point.x);
        int iy = Mathf.FloorToInt(point.y);
        int iz = Mathf.FloorToInt(point.z);
        Vector3 t = point - new Vector3(ix, iy, iz);

        float[] c = new float[8];
        for (int i = 0; i < 8; i++)
        {
            int dx = i & 1, dy = (i >> 1) & 1, dz = i >> 2;
            c[i] = corner(ix + dx, iy + dy, iz + dz, t - new Vector3(dx, dy, dz));
        }

        float sx = Smooth(t.x), sy = Smooth(t.y), sz = Smooth(t.z);
        float y0 = Mathf.Lerp(Mathf.Lerp(c[0], c[1], sx), Mathf.Lerp(c[2], c[3], sx), sy);
        float y1 = Mathf.Lerp(Mathf.Lerp(c[4], c[5], sx), Mathf.Lerp(c[6], c[7], sx), sy);

        NoiseSample sample;
        sample.value = Mathf.Lerp(y0, y1, sz);
        return sample;
    }

    /// <summary>
    /// Adds octaves of the method: each one multiplies the frequency by lacunarity and the amplitude
    /// by persistence. The sum is divided by the summed amplitudes, so it stays in one octave's range.
    /// </summary>
    public static NoiseSample Sum(NoiseMethod method, Vector3 point, float frequency, int octaves, float lacunarity, float persistence)
    {
        NoiseSample sum = method(point, frequency);
        float amplitude = 1f;
        float range = 1f;
        for (int o = 1; o < octaves; o++)
        {
            frequency *= lacunarity;
            amplitude *= persistence;
            range += amplitude;
            sum.value += method(point, frequency).value * amplitude;
        }
        return sum * (1f / range);
    }
}
