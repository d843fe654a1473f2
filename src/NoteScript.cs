/*
 * ScriptableObject list of note AudioClips with a shared volume, looked up by clip name.
 * RealTimeInit must run after loading because the name dictionary is private and not serialized.
 * Unknown names fall back to the first clip.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class NoteScript : ScriptableObject
{
    public string Name;

    public float volume = 1f;

    public List<AudioClip> clips = new List<AudioClip>();

    private Dictionary<string, AudioClip> clipDic = new Dictionary<string, AudioClip>();

    public void Add(AudioClip _clip)
    {
        clips.Add(_clip);
    }

    /// <summary>
    /// Replaces the whole list, unlike the single-clip Add, which appends.
    /// </summary>
    public void Add(AudioClip[] _arr)
    {
        clips.Clear();
        clips.AddRange(_arr);
    }

    public void RealTimeInit()
    {
        // Unlike AssetCollect, this rebuilds on every call, so clips added later are picked up.
        clipDic.Clear();
        for (int i = 0; i < clips.Count; i++)
        {
            clipDic[clips[i].name] = clips[i];
        }
    }

    public AudioClip this[string _name]
    {
        get
        {
            try
            {
                return clipDic[_name];
            }
            catch (System.Exception)
            {
                return clips[0];
            }
        }
    }
}
