/*
 * Plays music and sound effects by name through AudioTrack copies of one prefab, parented under
 * this singleton. Every track, music included, goes into one dictionary keyed by track name, so
 * Stop and GetSound can reach music tracks too. Sound calls reuse an idle track of that name or
 * add a new one, while music uses the first track of its name. AudioOn is global state that each
 * track checks whenever its volume is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoSingleton<AudioController>
{
    [SerializeField]
    AudioTrack prefab;
    AudioTrack music;
    /// <summary>
    /// Per name, every track created so far; in this code a list only grows and no track is
    /// removed.
    /// </summary>
    Dictionary<string, List<AudioTrack>> sfx;

    static bool audioOn;
    public static bool AudioOn
    {
        get { return audioOn; }
        set
        {
            audioOn = value;

            if (Instance.music != null)
            {
                // Assigning the volume to itself reruns the track's Volume setter, which silences
                // or restores the music to match the new AudioOn value; sound effect tracks are
                // not touched here.
                Instance.music.Volume = Instance.music.Volume;
            }
        }
    }

    protected override void Awake ()
    {
        base.Awake ();

        // Created here, so FindTrack, Stop and GetSound need Awake to have run first.
        sfx = new Dictionary<string, List<AudioTrack>> ();
    }

    /// <summary>
    /// An empty extension loads the clip from the Audio folder itself, otherwise from that
    /// subfolder. With oneShot it returns the first track of the name whether or not it is playing.
    /// </summary>
    static AudioTrack FindTrack(string trackName, bool oneShot, string extension = "")
    {
        if (Instance.sfx.ContainsKey(trackName))
        {
            if (oneShot)
            {
                return Instance.sfx[trackName][0];
            }
            else
            {
                foreach (AudioTrack candidate in Instance.sfx[trackName])
                {
                    // Example: a second Play of "hit" while the first still sounds finds no idle
                    // track and creates a second one; once either finishes, it is reused.
                    if (!(candidate.IsPlaying))
                    {
                        return candidate;
                    }
                }

                AudioTrack newResult = GameObject.Instantiate(Instance.prefab);
                newResult.SetClip(trackName, extension);
                newResult.transform.parent = Instance.transform;
                Instance.sfx[trackName].Add(newResult);
                // The new track is the last element of the list, so this is newResult.
                return Instance.sfx[trackName][Instance.sfx[trackName].Count - 1];
            }
        }
        else
        {
            AudioTrack result = GameObject.Instantiate(Instance.prefab);
            result.SetClip(trackName, extension);
            result.transform.parent = Instance.transform;
            Instance.sfx.Add(trackName, new List<AudioTrack>());
            Instance.sfx[trackName].Add(result);
            return result;
        }
    }

	public static AudioTrack PlayMusic (string trackName, float volume = 1f, float fadeIn = 0.5f)
	{
        if(Instance.music != null && Instance.music.IsPlaying)
        {
            // The old music fades out over the same time the new one fades in, and the track stops
            // itself when its fade reaches zero.
            if (fadeIn <= 0)
            {
                Instance.music.Volume = 0f;
            }
            else
            {
                Instance.music.SetFade(Instance.music.Volume, 0f, fadeIn);
            }
        }
        
        // oneShot true keeps one music track per name, loaded from the Music subfolder.
        Instance.music = FindTrack(trackName, true, "Music");
        // Loop is set before any volume change because, with audio off, the Volume setter stops a
        // track that does not loop, while a looping one only goes silent.
        Instance.music.Loop = true;
        if (fadeIn <= 0)
        {
            Instance.music.Volume = volume;
        }
        else
        {
            Instance.music.SetFade(0f, volume, fadeIn);
        }

        Instance.music.Play();
		return Instance.music;
	}

    public static void StopMusic(float fadeTime)
    {
        // A positive fadeTime fades from the current volume and the track stops itself at the end;
        // zero or less stops at once.
        if (!Instance.music.IsPlaying)
        {
            return;
        }

        if (fadeTime > 0f)
        {            
            Instance.music.SetFade(Instance.music.Volume, 0f, fadeTime);
        }
        else
        {
            Instance.music.Stop();
        }
    }

    public static AudioTrack GetMusic()
    {
        return Instance.music;
    }

	public static AudioTrack Play(string trackName, float volume = 1f, float fadeIn = 0f, bool oneShot = false)
	{
        return Play(trackName, "Sfx", volume, fadeIn, oneShot);
	}

	public static AudioTrack Play(string trackName, string extension, float volume = 1f, float fadeIn = 0f, bool oneShot = false)
	{
        // Returns null when audio is off or the volume is zero, so callers must check the result.
        if (!AudioOn || volume == 0f)
        {
            return null;
        }

        AudioTrack track = FindTrack(trackName, oneShot, extension);
		if (fadeIn <= 0)
        {
			track.Volume = volume;
        }
		else
        {
			track.SetFade(0f, volume, fadeIn);
        }
        
        track.Play();
		return track;
	}

	/// <summary>
	/// Does nothing for a name never played; otherwise fades or stops each playing track under that
	/// name.
	/// </summary>
	public static void Stop (string trackName, float fadeTime = 0f)
	{
        if (!Instance.sfx.ContainsKey(trackName))
            return;

        foreach (AudioTrack track in Instance.sfx[trackName])
        {
			if (track.IsPlaying)
            {
                if (fadeTime > 0)
                {
                    track.SetFade(track.Volume, 0f, fadeTime);
                }
                else
                {
					track.Stop ();
                }
            }
        }
	}

    /// <summary>
    /// With oneshot it returns the first track of the name even when idle; otherwise the first
    /// playing one, or null.
    /// </summary>
    public static AudioTrack GetSound(string trackName, bool oneshot)
    {
        if (Instance.sfx.ContainsKey(trackName))
        {
            if (oneshot)
            {
                return Instance.sfx[trackName][0];
            }

            foreach (AudioTrack track in Instance.sfx[trackName])
            {
                if (track.IsPlaying)
                {
                    return track;
                }
            }
        }
        return null;
    }
}
