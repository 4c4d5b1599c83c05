/*
 * Checks two noise methods for staying in range, repeating for the same input, changing little
 * under a small step, varying widely and scaling with frequency, then checks that Noise.Sum
 * matches one octave and weights and normalises several.
 */
using UnityEngine;
using Xunit;

public class NoiseTests
{
    static readonly NoiseMethod[] methods = { Noise.Value3D, Noise.Perlin3D };

    [Fact]
    public void StaysInRangeRepeatsAndIsContinuous()
    {
        foreach (NoiseMethod method in methods)
        {
            // Starting min above max lets the first sample set both.
            float min = 1f, max = -1f;
            for (int i = 0; i < 5000; i++)
            {
                Vector3 p = new Vector3(i * 0.37f, i * -0.21f, i * 0.13f);
                float v = method(p, 1.7f).value;
                // Clamping v to at most min keeps the running minimum, and the next line mirrors
                // this for the maximum.
                min = Mathf.Clamp(v, -1f, min);
                max = Mathf.Clamp(v, max, 1f);
                Assert.InRange(v, -1f, 1f);
                Assert.Equal(v, method(p, 1.7f).value);
                Assert.InRange(method(p + new Vector3(0.001f, 0f, 0f), 1.7f).value - v, -0.02f, 0.02f);
            }
            Assert.True(max - min > 0.8f, "the noise varies");
            // The frequency scales the point.
            Assert.Equal(method(new Vector3(1.3f, 0.4f, 2.2f), 2f).value, method(new Vector3(2.6f, 0.8f, 4.4f), 1f).value);
        }
    }

    [Fact]
    public void SumOfOneOctaveIsTheMethod()
    {
        Vector3 p = new Vector3(0.3f, 1.9f, -4.2f);
        foreach (NoiseMethod method in methods)
            Assert.Equal(method(p, 0.5f).value, Noise.Sum(method, p, 0.5f, 1, 2f, 0.5f).value, 5);
    }

    [Fact]
    public void SumStepsFrequencyAndAmplitudeAndNormalises()
    {
        // A method whose value is its frequency shows each octave's frequency and weight.
        NoiseMethod frequencyOf = (point, frequency) => new NoiseSample { value = frequency };
        // Octaves at frequencies 2, 6 and 18 with weights 1, 0.5 and 0.25 give 9.5 / 1.75 ≈ 5.43.
        float expected = (2f + 2f * 3f * 0.5f + 2f * 9f * 0.25f) / (1f + 0.5f + 0.25f);
        Assert.Equal(expected, Noise.Sum(frequencyOf, Vector3.zero, 2f, 3, 3f, 0.5f).value, 4);

        Vector3 p = new Vector3(5.1f, -2.3f, 0.7f);
        foreach (NoiseMethod method in methods)
            Assert.InRange(Noise.Sum(method, p, 1f, 6, 2f, 0.9f).value, -1f, 1f);
    }
}
