/*
 * Holds entity and trail colour palettes supplied by InitColors and hands out colours from them.
 * GetNext, GetRandom and GetSteppedRandom share one lastIndex, so each moves on from where the
 * previous call left off; only GetNext checks for a missing palette.
 */
using UnityEngine;

public static class Colors
{
    static Color[] EntityColors;
    static Color[] TrailColors;
    public static Color Xmas2015Text = new Color(45f / 255f, 189f / 255f, 114f / 255f);
    public static Color Xmas2015TextAlternate = new Color(189f / 255f, 45f / 255f, 45f / 255f);
    public static Color Xmas2015TextLight = new Color(185f / 255f, 215f / 255f, 244f / 255f);
    public static Color Xmas2015TextDark = new Color(84f / 255f, 30f / 255f, 30f / 255f);

    public static void InitColors(Color[] entityColors, Color[] trailColors)
    {        
        EntityColors = entityColors;
        TrailColors = trailColors;
        // Starts the shared index at a random entry, so GetNext does not always begin at the same
        // colour.
        lastIndex = Random.Range(0, EntityColors.Length);
    }

    public static Color GetTrailColor(int index)
    {
        // Falls back to the entity palette, then to white; an index past the end gives entry 0.
        if (TrailColors != null && TrailColors.Length > 0)
        {
            if (TrailColors.Length > index)
            {
                return TrailColors[index];
            }
            return TrailColors[0];
        }
        else if (EntityColors != null && EntityColors.Length > 0)
        {
            if (EntityColors.Length > index)
            {
                return EntityColors[index];
            }
            return EntityColors[0];
        }
        return Color.white;
    }

    static int lastIndex = 0;
    public static Color GetNext()
    {
        if (EntityColors == null) { return Color.white; }
        lastIndex = (lastIndex + 1) % EntityColors.Length;
        return EntityColors[lastIndex];
    }

    public static Color GetRandom(bool notSameTwice)
    {
        int index;
        if (notSameTwice)
        {
            // Adding 1 to Length-1 cannot land back on lastIndex when Length exceeds 1; with four
            // colours, lastIndex 2 and a draw of 3, (2+3)%4 gives 1.
            index = (lastIndex + Random.Range(1, EntityColors.Length)) % EntityColors.Length;
        }
        else
        {
            index = Random.Range(0, EntityColors.Length);
        }
        lastIndex = index;
        return EntityColors[index];
    }

    public static Color GetSteppedRandom(int minStep, int maxStep)
    {
        // maxStep is exclusive, so minStep 1 and maxStep 3 step on by one or two entries.
        lastIndex = (lastIndex + Random.Range(minStep, maxStep)) % EntityColors.Length;
        return EntityColors[lastIndex];
    }
}
