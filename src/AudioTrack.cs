/*
 * Wraps one AudioSource and its clip, keeping an intended volume apart from the source's volume so
 * that muting through AudioController.AudioOn can be undone. Fades run from Update: SetFade sets a
 * per-second step and a duration, each playing frame moves the volume, and the final frame snaps
 * to the target and stops the source when that target is zero.
 */
using UnityEngine;

public class AudioTrack : MonoBehaviour
{
    [SerializeField]
    AudioSource source;
    AudioClip clip;

    float fadeDuration;
    float fadeTarget;
    float fadeStep;
    /// <summary>
    /// The intended volume; source.volume matches it only while audio is on.
    /// </summary>
    float actualVolume;

    public AudioSource Source
    {
        get
        {
            return source;
        }
    }

	public string audioID
	{
		get{
			return clip.name;
		}
	}

    public bool IsPlaying
    {
        get
        {
            return source.isPlaying;
        }
    }

    public float Volume
    {
        get
        {
            return actualVolume;
        }
        set
        {
            actualVolume = value;
            if (AudioController.AudioOn)
            {
                source.volume = actualVolume;
            }
            else
            {
                // With audio off, a looping track keeps playing at zero volume and drops its fade,
                // while any other track stops.
                if (source.loop)
                {
                    source.volume = 0f;
                    fadeDuration = 0f;
                }
                else
                {
                    source.Stop();
                }
            }
        }
    }

    public bool Loop
    {
        get
        {
            return source.loop;
        }
        set
        {
            source.loop = value;
        }
    }

	public void SetClip(string trackName, string extension)
	{
		// Example: trackName "hit" with extension "Sfx" loads Audio/Sfx/hit, and an empty
		// extension loads Audio/hit.
		string path = "Audio/" + ((extension == string.Empty ? trackName : extension + "/" + trackName));
		clip = Resources.Load<AudioClip>(path);
        // Renaming the clip makes audioID return the bare track name.
        clip.name = trackName;
		source.clip = clip;
        source.Stop();
	}

    public void SetFade(float start, float end, float duration)
    {
        if (AudioController.AudioOn)
        {
            Volume = start;
            fadeDuration = duration;
            fadeTarget = end;
            // Volume change per second; fading from 1 to 0 over 0.5 s sets a step of -2.
            fadeStep = (end - start) / duration;
        }
        else
        {
            // With audio off the fade is skipped and the end volume goes straight through Volume.
            fadeDuration = 0f;
            Volume = end;
        }
    }

    public void Play()
    {
        // Rewinding makes a reused track start from the beginning.
        source.time = 0f;
        source.Play();
    }

    public void Stop()
    {
        fadeDuration = 0f;
        source.Stop();
    }

    void Update()
    {
        // Fades only advance while the source plays.
        if(source.isPlaying && fadeDuration > 0f)
        {
            fadeDuration -= Time.deltaTime;
            if (fadeDuration > 0f)
            {
                Volume += fadeStep * Time.deltaTime;
            }
            else
            {
                Volume = fadeTarget;
                // A fade-out that ends at zero stops the source, which lets AudioController reuse
                // the track.
                if (fadeTarget == 0 && actualVolume == 0f)
                {
                    Stop();
                }
            }
        }
    }
    
    public void SetRandomTime()
    {
        source.time = Random.Range(0f, clip.length);
    }
}
