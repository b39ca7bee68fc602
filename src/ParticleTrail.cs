/*
 * Shows the trail colour as the particle system's start colour, switching at once or blending
 * through SetColorBlend, and stops emission while paused.
 */
using UnityEngine;
using System.Collections;

public class ParticleTrail : TrailManager
{
    [SerializeField]
    private ParticleSystem particles;

    public override Color GetTrailColor()
    {
        return particles.startColor;
    }

    public override void Pause(bool pause)
    {
        base.Pause(pause);
        // Particles already emitted keep playing; only new emission stops.
        particles.enableEmission = !pause;
    }

    protected override IEnumerator ResetTrailRenderers()
    {
        // Clears live particles and pauses emission before the base reset runs.
        particles.Clear();
        Pause(true);
        yield return StartCoroutine(base.ResetTrailRenderers());
    }

    #region IScoreController overrides

    public override void ResetColors()
    {
		if(!canBeColored) { return; }        
        particles.startColor = Colors.GetTrailColor(0);
    }

    public override void SetNewColor(Color c)
    {
		if(!canBeColored) { return; }

        // Colours with alpha under 0.1 become white.
        if (c.a < 0.1f)
        {
            c = Color.white;
        }
        // The colour now on screen becomes the starting point of the blend.
        trailPreviousColor = particles.startColor;
        trailNextColor = c;
        if (!blendColors)
        {
            particles.startColor = c;
        }
    }

    public override void SetColorBlend(float blend)
    {
		if(!canBeColored) { return; }

        if (blendColors)
        {
            // blend 1 gives the previous colour and 0 the next, so the blend moves toward the
            // new colour as blend falls.
            particles.startColor = Color.Lerp(trailNextColor, trailPreviousColor, blend);
        }
    }

    #endregion

    /// <summary>
    /// Per-index colours have no effect here; the colour lives only in startColor.
    /// </summary>
    protected override void SetTrailColor(int trailIndex, Color c) { }
}
