/*
 * Names two noise kinds and a delegate sampling noise at a point and frequency.
 */
using UnityEngine;
public enum NoiseMethodType
{
    Value,
    Perlin
};
public delegate NoiseSample NoiseMethod(Vector3 point, float frequency);
