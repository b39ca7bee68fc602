using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static front for music and pooled sound effects, reached through the singleton instance.
/// </summary>
public class AudioController : MonoSingleton<AudioController>
{
    [SerializeField]
    AudioTrack prefab;
    AudioTrack music;
    /// <summary>
    /// Sound effect tracks keyed by name, each with a list of instances so one sound can overlap
    /// itself.
    /// </summary>
    Dictionary<string, List<AudioTrack>> sfx;

    static bool audioOn;
    public static bool AudioOn
    {
        get { return audioOn; }
        set
        {
            audioOn = value;

            // Writing Volume back to itself makes the track reapply the new on/off state to its
            // AudioSource.
            if (MonoSingleton<AudioController>.Instance.music != null)
            {
                MonoSingleton<AudioController>.Instance.music.Volume = MonoSingleton<AudioController>.Instance.music.Volume;
            }
        }
    }

    protected override void Awake ()
    {
        base.Awake ();

        sfx = new Dictionary<string, List<AudioTrack>> ();
    }

    /// <summary>
    /// The first request for a name creates its list with one track; after that, oneShot always
    /// reuses the first track, and otherwise an idle track is reused or a new one added.
    /// </summary>
    static AudioTrack FindTrack(string trackName, bool oneShot, string extension = "")
    {
        if (MonoSingleton<AudioController>.Instance.sfx.ContainsKey(trackName))
        {
            if (oneShot)
            {
                // oneShot restarts this single track instead of overlapping another copy.
                return MonoSingleton<AudioController>.Instance.sfx[trackName][0];
            }
            else
            {
                foreach (AudioTrack candidate in MonoSingleton<AudioController>.Instance.sfx[trackName])
                {
                    if (!(candidate.IsPlaying))
                    {
                        return candidate;
                    }
                }

                AudioTrack newResult = GameObject.Instantiate(MonoSingleton<AudioController>.Instance.prefab) as AudioTrack;
                // The clip is loaded from Resources under the extension folder, for example
                // "Audio/Sfx/name".
                newResult.SetClip(trackName, extension);
                newResult.transform.parent = MonoSingleton<AudioController>.Instance.transform;
                MonoSingleton<AudioController>.Instance.sfx[trackName].Add(newResult);
                return MonoSingleton<AudioController>.Instance.sfx[trackName][MonoSingleton<AudioController>.Instance.sfx[trackName].Count - 1];
            }
        }
        else
        {
            AudioTrack result = GameObject.Instantiate(MonoSingleton<AudioController>.Instance.prefab) as AudioTrack;
            result.SetClip(trackName, extension);
            result.transform.parent = MonoSingleton<AudioController>.Instance.transform;
            MonoSingleton<AudioController>.Instance.sfx.Add(trackName, new List<AudioTrack>());
            MonoSingleton<AudioController>.Instance.sfx[trackName].Add(result);
            return result;
        }
    }

	public static AudioTrack PlayMusic (string trackName, float volume = 1f, float fadeIn = 0.5f)
	{
        // The old music fades out over the same time the new one fades in; it is not stopped here,
        // since its own fade stops it on reaching zero.
        if(MonoSingleton<AudioController>.Instance.music != null && MonoSingleton<AudioController>.Instance.music.IsPlaying)
        {
            if (fadeIn <= 0)
            {
                MonoSingleton<AudioController>.Instance.music.Volume = 0f;
            }
            else
            {
                MonoSingleton<AudioController>.Instance.music.SetFade(MonoSingleton<AudioController>.Instance.music.Volume, 0f, fadeIn);
            }
        }
        
        // Music is looked up as a oneShot, so replaying the same name reuses and restarts that one
        // track.
        MonoSingleton<AudioController>.Instance.music = FindTrack(trackName, true, "Music");
        // Looping music is muted rather than stopped when audio is turned off, so it can resume.
        MonoSingleton<AudioController>.Instance.music.Loop = true;
        if (fadeIn <= 0)
        {
            MonoSingleton<AudioController>.Instance.music.Volume = volume;
        }
        else
        {
            MonoSingleton<AudioController>.Instance.music.SetFade(0f, volume, fadeIn);
        }

        MonoSingleton<AudioController>.Instance.music.Play();
		return MonoSingleton<AudioController>.Instance.music;
	}

    /// <summary>
    /// Expects music to have been started; a fade above zero lets the track stop itself once its
    /// volume reaches zero.
    /// </summary>
    public static void StopMusic(float fadeTime)
    {
        if (!MonoSingleton<AudioController>.Instance.music.IsPlaying)
        {
            return;
        }

        if (fadeTime > 0f)
        {            
            MonoSingleton<AudioController>.Instance.music.SetFade(MonoSingleton<AudioController>.Instance.music.Volume, 0f, fadeTime);
        }
        else
        {
            MonoSingleton<AudioController>.Instance.music.Stop();
        }
    }

    public static AudioTrack GetMusic()
    {
        return MonoSingleton<AudioController>.Instance.music;
    }

	public static AudioTrack Play(string trackName, float volume = 1f, float fadeIn = 0f, bool oneShot = false)
	{
        return Play(trackName, "Sfx", volume, fadeIn, oneShot);
	}

	public static AudioTrack Play(string trackName, string extension, float volume = 1f, float fadeIn = 0f, bool oneShot = false)
	{
        // With audio off or a zero volume nothing plays and callers get null, so they must check
        // the result.
        if (!AudioOn || volume == 0f)
        {
            return null;
        }

        AudioTrack obj = FindTrack(trackName, oneShot, extension);
		if (fadeIn <= 0)
        {
			obj.Volume = volume;
        }
		else
        {
			// A fade starts from silence and rises to the requested volume.
			obj.SetFade(0f, volume, fadeIn);
        }
        
        obj.Play();
		return obj;
	}

	/// <summary>
	/// Stops or fades every playing instance under the name; unknown names are ignored.
	/// </summary>
	public static void Stop (string trackName, float fadeTime = 0f)
	{
        if (!MonoSingleton<AudioController>.Instance.sfx.ContainsKey(trackName))
            return;

        foreach (AudioTrack value in MonoSingleton<AudioController>.Instance.sfx[trackName])
        {
			if (value.IsPlaying)
            {
                if (fadeTime > 0)
                {
                    value.SetFade(value.Volume, 0f, fadeTime);
                }
                else
                {
					value.Stop ();
                }
            }
        }
	}

    /// <summary>
    /// oneshot returns the first track whether or not it is playing; otherwise only a playing track
    /// is returned, or null.
    /// </summary>
    public static AudioTrack GetSound(string trackName, bool oneshot)
    {
        if (MonoSingleton<AudioController>.Instance.sfx.ContainsKey(trackName))
        {
            if (oneshot)
            {
                return MonoSingleton<AudioController>.Instance.sfx[trackName][0];
            }

            foreach (AudioTrack value in MonoSingleton<AudioController>.Instance.sfx[trackName])
            {
                if (value.IsPlaying)
                {
                    return value;
                }
            }
        }
        return null;
    }
}
