/*
 * Paces planet rendering by frame count, using static state shared by all renderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderManager
{
    static float totalUpdatesPerSecond;

    public int currentOffset;
    static int lastFrame;
    static float microPeriod;

    List<RenderRequest> nextRenderGroup;
    List<RenderRequest> renderGroup;

    public static bool NeedsUpdate(PlanetRenderer r, bool priority)
    {
        int frame = Time.frameCount;
        if (Time.frameCount != lastFrame)
        {
            lastFrame = Time.frameCount;
            totalUpdatesPerSecond = 0;
        }

        // Priority renderers pass on even frames and all renderers pass on odd frames, so priority
        // planets render every frame and the rest every other frame.
        if (priority && (frame % 2 == 0))
        {
            return true;
        }

        if (frame % 2 == 1)
        {
            return true;
        }


        return false;
    }
}
