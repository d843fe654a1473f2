/*
 * Debug behaviour used for trying things out. Pressing A logs the assigned audio source's sample
 * count and playback time. PreLoad loads every clip under Resources/Music into a list and a
 * name-keyed dictionary. Other members try a shared lock and a one-shot scale tween with a kill
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using System;

using DG.Tweening;

public class Test : MonoBehaviour {
    public AudioSource aose;
    public PopTex  pt;
    public ParticleSystem ps;
    public CanvasGroup cg;
    public List<AudioSource> m_TrackSEList = new List<AudioSource>();
    Dictionary<string, AudioClip> clipDic = new Dictionary<string, AudioClip>();
    List<AudioClip> clips = new List<AudioClip>();
    float[] samples = new float[64];
    public Image image,imm;
    float dur = 0.5f;

    FpsDisplay fps;
    public Text tex;

    static object locker = new object();
    public void PreLoad()
    {
        foreach (var o in Resources.LoadAll("Music/"))
        {
            // If two clips share a name, the later one replaces the dictionary entry, while the
            // list keeps both.
            clipDic[o.name] = o as AudioClip;
            clips.Add(o as AudioClip);
        }
    }

    Sequence seq;
    private void Start() {
    }

    System.Threading.Thread t;
    int idx;

    Action kkk;
    private void Update()
    {
    }
    private void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            
            Debug.Log(aose.clip.samples);
            Debug.Log(aose.time);

        }
    }

    public void DisplayFps(float _fps) {
    }
    bool _init;
    public void Regi(Action _kk)
    {
        kkk = _kk;
    }
    void dee(GameObject  go)
    {
        Debug.Log(Time.frameCount + "             dee");
    }
    /// <summary>
    /// The _init guard means only the first call starts the 8-second tween to triple scale. The
    /// OnKill log runs when that tween completes or is killed, because _exter stays false.
    /// </summary>
    public void Init () {
        if (_init) return;
        bool _exter = false;
        image.transform.DOScale(Vector3.one* 3, 8).OnKill(() =>
        {
            if (!_exter)
            {
                Debug.Log(8888);
                Debug.Log(Time.frameCount);
            }
        });
       
        _init = true;
    }
    int kMaxSeTrack = 1;
    /// <summary>
    /// Returns the index of the first source that is not playing. When every source is busy, it
    /// calls AddAudioSource and returns the last index in the list.
    /// </summary>
    private int ChooseFreeSeTrack()
    {
        for (int i = 0; i < m_TrackSEList.Count; i++)
        {
            if (!m_TrackSEList[i].isPlaying)
            {
                return i;
            }
        }
        AddAudioSource();

        return m_TrackSEList.Count - 1;
    }
    public void AddAudioSource()
    {
        for (int i = 0; i < 100; i++)
        {
        }
    }
    public void TestLock()
    {
        Debug.Log("2222");
        // locker is static, so all Test instances share one lock.
        lock (locker)
        {
            Debug.Log("11111");
        }

    }
    IEnumerator eee()
    {
        lock (locker)
        {
            yield return new WaitForSeconds(5);
        }
    }
}
