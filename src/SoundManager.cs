using UnityEngine;

/// <summary>
/// Clips come from Resources: a single clip by its path, or a random one of the clips in a group
/// folder.
/// </summary>
public static class SoundManager
{
    private static float volume_sfx = 1f;

    public static AudioClip Load(string name)
    {
        return Resources.Load<AudioClip>(name);
    }

    /// <summary>
    /// Returns null when the group holds no clip.
    /// </summary>
    public static AudioClip LoadFromGroup(string group)
    {
        AudioClip[] clips = Resources.LoadAll<AudioClip>(group);
        if (clips.Length == 0)
        {
            return null;
        }
        return clips[Random.Range(0, clips.Length)];
    }

    public static float GetVolumeNonScreamerSFX()
    {
        return volume_sfx;
    }

    public static void PlaySFX(AudioClip clip, AudioSource source, float volume, bool loop, float pitch)
    {
        if (clip == null || source == null)
        {
            return;
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.pitch = pitch;
        source.Play();
    }
}
