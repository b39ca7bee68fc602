/*
 * Fades a set of UI widgets between alpha 0 and maxAlpha. Start sets the initial alpha, and Fade
 * starts a fade in either direction. FadeAfter arms a countdown that Update turns into a Fade
 * call. Each frame moves alpha by maxAlpha / fadeSpeed per second, so fadeSpeed is the length of a
 * full fade in seconds.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour
{
    [SerializeField]
    private bool initiallyVisible = true;
    [SerializeField]
    private UIWidget[] widgets;
    [SerializeField]
    private float fadeSpeed = 1.0f;
    [SerializeField]
    private float maxAlpha = 1.0f;

    private bool fadeIn;
    private bool fading;

    private float timer;
    private bool delayedFadeIn;

	void Start ()
    {
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].alpha = initiallyVisible ? maxAlpha : 0;
        }
	}
	
	void Update ()
    {
        if (fading)
        {
            // With no widgets there is no first widget to test for completion, so the fade ends at
            // once.
            if (widgets.Length == 0)
            {
                fading = false;
                return;
            }

            for (int i = 0; i < widgets.Length; i++)
            {
                // With fadeSpeed 0.5 and maxAlpha 1, alpha moves 2 per second. The clamp lands
                // exactly on 0 or maxAlpha, which lets the equality checks below end the fade.
                widgets[i].alpha = Mathf.Clamp(widgets[i].alpha + ((maxAlpha / fadeSpeed) * (fadeIn ? 1 : -1) * Time.deltaTime), 0, maxAlpha);
            }

            if (fadeIn)
            {
                // Completion is judged by the first widget alone.
                if (widgets[0].alpha == maxAlpha)
                {
                    fading = false;
                }                
            }
            else
            {
                
                if (widgets[0].alpha == 0)
                {
                    fading = false;
                }
            }
        }

        // The countdown runs alongside any fade in progress. When it crosses zero it starts the
        // delayed fade, and it then stays at or below zero until FadeAfter sets it again.
        if (timer > 0)
        {
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                Fade(delayedFadeIn);
            }
        }
    }

    public void Fade(bool fadeIn)
    {
        this.fadeIn = fadeIn;
        fading = true;
    }

    public void FadeAfter(bool fadeIn, float waitTimer)
    {
        delayedFadeIn = fadeIn;
        // A waitTimer of zero or less never fires, because Update only counts down positive
        // values.
        timer = waitTimer;
    }
}
