/*
 * Supplies note sound clips for playback. In normal mode, PreLoad loads a NoteScript from an
 * AssetBundle named after the instrument, falling back to "piano", and clips are fetched by note
 * name through it. In MP3 mode (SongRuntimeManager.Method_Mp3), it holds a single AudioClip from
 * Resources "Music/" instead, and volume follows the same split. OriginNoteStr is the default
 * instrument, and PreLoad() loads it and unloads the bundles of the other instruments listed in
 * MusicalCsvDic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
public class MusicPool : SingleTPool<MusicPool>
{
    private Dictionary<string, List<AudioClip>> poolDic = new Dictionary<string, List<AudioClip>>();
    private Dictionary<string, int> AudioDic = new Dictionary<string, int>();

    public AudioClip audioclip;
    public bool isNativeAudio;
    public string OriginNoteStr = "OriginNote_G7";
    public float volume
    {
        get
        {
            // MP3 mode gives a fixed 1. Otherwise the value is the NoteScript volume times the
            // global volume, for example 0.8 * 0.5 = 0.4, so ns must already be loaded by PreLoad.
            if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            {
                return 1.0f;
            }
            return ns.volume * SimpleSingleton<GlobalManager>.Instance.volume;
        }
    }

    private NoteScript ns;
    private AssetBundle ab;
    public NoteScript RefreshNSFromAssetBundle(string _name)
    {
        // Bundle files use lowercase names. If the bundle is missing the piano set is used.
        ab = SimpleSingleton<LoadManager>.Instance.LoadAssetBundle(_name.ToLower() );
        if(ab == null)
        {
            _name = "piano";
            ab = SimpleSingleton<LoadManager>.Instance.LoadAssetBundle("piano");
        }
        NoteScript tempns = ab.LoadAsset<NoteScript>(_name);
        // RealTimeInit runs before the NoteScript is returned, so its clip lookups are ready for
        // use.
        tempns.RealTimeInit();
        return tempns;
    }

    public void PreLoad(string _noteName)
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            // If the same clip is already loaded nothing happens. Otherwise the old clip is
            // destroyed and a fresh copy is made from Resources.
            if (audioclip != null && audioclip.name.Equals(_noteName))
                return;
            Object.Destroy(audioclip);
            audioclip = null;
            audioclip = Object.Instantiate(Resources.Load("Music/" + _noteName)) as AudioClip;
            return;
        }

        // A NoteScript with the same Name is kept. Otherwise any MP3 clip is dropped and the
        // instrument bundle is loaded.
        if (ns != null && ns.Name.Equals(_noteName))
            return;

        Object.Destroy(audioclip);
        audioclip = null;
        ns = RefreshNSFromAssetBundle(_noteName);
    }
    public void UnLoadOtherMusic()
    {
        foreach (var item in SimpleSingleton<CsvConfigTables>.Instance.MusicalCsvDic )
        {
            // The default instrument's bundle is kept, and the others are unloaded by their
            // lowercase names to match the keys used when loading.
            if (item.Value.name.Equals(OriginNoteStr))
                continue;

            SimpleSingleton<LoadManager>.Instance.UnLoadAssetBundle(item.Value.name.ToLower(), false);
        }
    }

    public void PreLoad() {
        PreLoad(OriginNoteStr);
        SingleTPool<MusicPool>.Instance.UnLoadOtherMusic();
    }

    public void SetDefaultOrigin(string _noteName, bool _load = false)
    {
        OriginNoteStr = _noteName;
        // With _load true, the new default is loaded at once and the other instrument bundles are
        // unloaded.
        if (_load)
            PreLoad();
    }

    #region tone
    private static string[] Notes = new string[]{
         "A-2","B-2","#A-2",
         "#F-1","G-1","#G-1","A-1","#A-1","B-1","#C-1","#D-1",
         "C-1","D-1","E-1","F-1",
         "C-0","D-0","E-0","F-0","G-0","A-0","B-0","#C-0","#D-0",
         "F-0","#F-0","#G-0","#A-0",

         "c" ,"d","e","f","g","a","b","#c","#d",
        "#g","#a",

        "c1","d1","e1","f1","g1","a1","b1","#c1","#d1",
        "#f1","#g1","#a1",

        "c2","d2","e2","f2","g2","a2","b2","#c2","#d2",
        "#f2","#g2","#a2",

        "c3","d3","e3","f3","g3","a3","b3","#c3","#d3",
        "#f3","#g3","#a3",

        "c4","d4","e4","f4","g4","a4","b4","#c4","#d4",

        "#f4","#g4","#a4",
        "c5",
        "#f"
     };
    #endregion
    public AudioClip InstanClip(string _name)
    {
        // Depends on ns from PreLoad in normal mode, and the lookup by name goes through the
        // NoteScript indexer.
        return ns[_name];
    }

    public int NativeClip(string _name)
    {
        try
        {
            return AudioDic[_name];
        }
        catch (System.Exception)
        {
            Debug.Log(_name);
            // An unknown name is logged and the first entry's value is returned. An empty
            // dictionary makes First throw.
            return AudioDic.First().Value;
        }
    }

    public AudioClip New(string str)
    {
        return InstanClip(str);
    }

    public int NativeNew(string str)
    {
        return NativeClip(str);
    }

    public void Store(string str, AudioClip g)
    {
        // Names without a list are ignored, so Store never creates a list.
        if (poolDic.ContainsKey(str))
        {
            poolDic[str].Add(g);
        }
    }

    public void DestroyPool(string str)
    {
        if (poolDic.ContainsKey(str))
        {
            poolDic.Remove(str);
        }
    }


    #region audio

    string direc = "Tess/", exter = ".mp3";

    #region mp3
    public void Clear()
    {
        // Only the MP3 clip is released, and the loaded NoteScript is left unchanged.
        Object.Destroy(audioclip);
        audioclip = null;
    }

    #endregion
    #endregion
}
