/*
 * Bundles a planet renderer with mip level, priority flag and frame offset.
 */
using UnityEngine;

public struct RenderRequest{
    public PlanetRenderer p;
    public int mipLevel;
    public bool priority;
    public int frameOffset;
}
