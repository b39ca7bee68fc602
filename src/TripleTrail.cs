/*
 * Keeps three trail colours in slots _Color1 to _Color3 of the first trail's material. Each
 * SetNewColor moves trailIndex to the next slot, wrapping from 2 back to 0, and colours that slot,
 * so new colours cycle through the three.
 */
using UnityEngine;

public class TripleTrail : TrailManager
{
    protected override void Awake()
    {
        base.Awake();
        trails[0].material.renderQueue = 7005;
    }

    public override Color GetTrailColor()
    {
        // trailIndex 0 reads _Color1.
        return trails[0].material.GetColor("_Color" + (trailIndex + 1));
    }

    protected override void SetTrailColor(int trailIndex, Color c)
    {
        if (!canBeColored) { return; }

        // Colours with alpha under 0.1 become white.
        if (c.a < 0.1f)
        {
            c = Color.white;
        }
        trails[0].material.SetColor("_Color" + (trailIndex + 1), c);
    }

    #region IScoreController Overrides

    public override void ResetColors()
    {
        if (!canBeColored) { return; }

        SetTrailColor(0, Colors.GetTrailColor(0));
        SetTrailColor(1, Colors.GetTrailColor(1));
        SetTrailColor(2, Colors.GetTrailColor(2));
    }

    public override void SetAllColors(Color c)
    {
        if (!canBeColored) { return; }

        SetTrailColor(0, c);
        SetTrailColor(1, c);
        SetTrailColor(2, c);
    }

    public override void SetNewColor(Color c)
    {
        if (!canBeColored) { return; }

        trailIndex += 1;
        if (trailIndex >= 3)
        {
            trailIndex = 0;
        }

        // Read after the index moves, so this is the old colour of the slot about to be replaced.
        trailPreviousColor = GetTrailColor();
        trailNextColor = c;
        if (!blendColors)
        {
            SetTrailColor(trailIndex, c);
        }
    }

    #endregion
}
