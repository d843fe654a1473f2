/*
 * Plays the sound effects of Resources/Sound by name, each through an AudioSource of its own on this
 * object, made and given its clip on the name's first use. Nothing plays while
 * GlobalManager.isMute is set. An instrument's sample is the sound named after the instrument.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoSingleton<SoundController>
{
    const string SoundPath = "Sound/";
    /// <summary>
    /// The buttons' click.
    /// </summary>
    public const string se_common_click = "bonus_gold";
    /// <summary>
    /// The tap on a list or a row outside its buttons.
    /// </summary>
    const string se_point = "point";

    Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

    AudioSource FindSource(string _name)
    {
        AudioSource source;
        if (!sources.TryGetValue(_name, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = Resources.Load<AudioClip>(SoundPath + _name);
            sources[_name] = source;
        }
        return source;
    }

    /// <summary>
    /// A sound that is already playing starts again from its beginning.
    /// </summary>
    public void PlaySe(string _name, bool _loop = false)
    {
        if (SimpleSingleton<GlobalManager>.Instance.isMute)
            return;
        AudioSource source = FindSource(_name);
        source.loop = _loop;
        source.Play();
    }

    public void PlayPoint()
    {
        PlaySe(se_point);
    }

    public bool IsSePlaying(string _name)
    {
        AudioSource source;
        return sources.TryGetValue(_name, out source) && source.isPlaying;
    }

    public float GetSeTotalTime(string _name)
    {
        return FindSource(_name).clip.length;
    }
}
