/*
 * Plays a song unattended and records which period and song id are playing in static fields.
 * AutoPLay chooses between playing one whole audio clip and playing note by note from a loaded
 * song model. It prepares the audio pool, fires the old stop callback and stores the new one, then
 * starts the DisplayAutoPlay coroutine by name so that StopAutoPlay can stop it by name. The
 * coroutine walks chapters, periods and notes, playing verse and chorus sounds with waits derived
 * from bpm. When it ends, or when Stop is called, the callback runs and period and songid go back
 * to -1.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AutoPlaySongControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Prepare creates a host GameObject when none exists, so the static calls have
    /// an instance to work on.
    /// </summary>
    public static AutoPlaySongControl instance;
    /// <summary>
    /// Working copy of the current period's notes. VerseNullAction removes and inserts entries
    /// here, which leaves the period's own list unchanged.
    /// </summary>
    private List<SongModel.NoteModel> NoteModelList = new List<SongModel.NoteModel>();

    /// <summary>
    /// Pool of sound-effect sources that ChooseFreeSeTrack grows when every source is busy.
    /// </summary>
    public List<AudioSource> m_TrackSEList = new List<AudioSource>();
    private int kMaxSeTrack = 20;

    //结果
    public static int period = -1;
    /// <summary>
    /// Together with period, identifies the song being played. A value of -1 in both means nothing
    /// is playing, and isPlaying relies on that.
    /// </summary>
    public static int songid = -1;

    #region Font:Auto PLay
    private SongModel sm;
    private SongConfig sc;
    #endregion

    /// <summary>
    /// Callback supplied by AutoPLay or ReChangeCB. It is invoked once and then cleared whenever
    /// playback stops or the callback is replaced.
    /// </summary>
    private Action StopCB;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Init();
    }
    private bool _init = false;
    public static bool isPlaying(int _period,int _id)
    {
        if (instance == null)
            return false;
        // True only when a song was started and both the period and the id match the arguments.
        return period != -1 && period == _period && songid == _id;
    }

    public static void Prepare()
    {
        if (instance == null)
        {
            instance = new GameObject("ListenSongObj").AddComponent<AutoPlaySongControl>();
        }
    }

    public static void Stop()
    {
        if (instance == null)
            return;
        instance.StopAutoPlay();
        instance.ClearData();
    }

    public void StopAutoPlay(bool _stop = true)
    {
        // The previous callback fires first, even when _stop is false, so whoever started the
        // earlier play is told that it ended.
        if(StopCB != null)
        {
            StopCB();
            StopCB = null;
        }

        if (_stop)
        {
            // A string-based StopCoroutine only stops coroutines started with the same string,
            // which is why AutoPLay starts the coroutine by name.
            StopCoroutine("DisplayAutoPlay");
            MonoSingleton<AudioManager>.Instance.StopBgm();
        }
    }

    public void ClearData()
    {
        songid = -1;
        period = -1;
    }

    public void ReChangeCB(Action _cb)
    {
        if (StopCB != null)
        {
            StopCB();
            StopCB = null;
        }
        StopCB = _cb;
    }

    public bool AutoPLay(SongConfig _sc, Action _cb, int _period, bool _play)
    {
        // A musicformat of 2 selects whole-clip playback, and any other value plays individual
        // notes. The shared flag is also read by the coroutine and by VerseNullAction.
        SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 = _sc.musicformat == 2;
        if(SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            SingleTPool<MusicPool>.Instance.SetDefaultOrigin(_sc.name);
        else
            SingleTPool<MusicPool>.Instance.SetDefaultOrigin(SimpleSingleton<DataManager>.Instance.STD.OriginNoteStr);
        MonoSingleton<AudioManager>.Instance.Initialize();
        SingleTPool<MusicPool>.Instance.PreLoad();

        // When _play is false, current playback keeps running and only the callback is swapped;
        // the method then returns false.
        StopAutoPlay(_play);
        StopCB = _cb;

        if (!_play)
            return false;

        Init();
        sc = _sc;
        sm = SimpleSingleton<LoadManager>.Instance.LoadJsonFile(sc.name);

        // If the model cannot be loaded, the ids are reset so that isPlaying reports false.
        if (sm == null)
        {
            Debug.Log("歌曲不存在");
            ClearData();
            return false;
        }

        period = _period;
        songid = sc.id;
        StartCoroutine("DisplayAutoPlay");

        return true;
    }


    private IEnumerator DisplayAutoPlay()
    {
        // Playback starts one frame after AutoPLay returns.
        yield return null;


        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            //播放
            MonoSingleton<AudioManager>.Instance.pitch = 1f;
            MonoSingleton<AudioManager>.Instance.PlayBgm(SingleTPool<MusicPool>.Instance.audioclip);

            //等待
            yield return new WaitForSeconds(SingleTPool<MusicPool>.Instance.audioclip.length);
            // In clip mode, playback ends after the clip's length and is then stopped and cleared
            // like any other finish.
            StopAutoPlay();
            ClearData();
            yield break;
        }

        // Speed is 120/bpm seconds; for example, bpm 120 gives 1 s. With baseBeats 4, timeSpeed
        // becomes 1/(4*2) = 0.125 s per VerseDur unit.
        float Speed = (60f / (sc.bpm * 0.5f));
        float timeSpeed = Speed;
        SongModel.NoteModel nm = null;
        for (int chapterIdx = 0; chapterIdx < sm.chapters.Count; chapterIdx++)
        {
            for (int periodsIdx = 0; periodsIdx < sm.chapters[chapterIdx].periods.Count; periodsIdx++)
            {
                int noteIdx = -1;
                timeSpeed = Speed / (sm.chapters[chapterIdx].baseBeats * 2);

                NoteModelList.Clear();
                NoteModelList.AddRange(sm.chapters[chapterIdx].periods[periodsIdx].NoteModelList);

                // The pre-increment re-reads Count on every pass, so notes that VerseNullAction
                // inserts are visited in order.
                while (++noteIdx < NoteModelList.Count)
                {
                    nm = VerseNullAction(noteIdx, NoteModelList);

                    // For example, a VerseDur of 4 at 0.125 s gives a totalTime of 0.5 s, which is
                    // the note's full slot including the final wait below.
                    var totalTime = nm.VerseDur * timeSpeed;
                    float time = 0f;
                    float _timeRate = 0f;

                    //播放韵脚
                    if (!nm.isVerseNull)
                    {
                        for (int i = 0; i < nm.VerseNames.Length; i++)
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(nm.VerseNames[i]);
                        }

                        //播放副歌
                        if (nm.ChorusNames.Count != 0)
                        {
                            for (int i = 0; i < nm.ChorusNames.Count; i++)
                            {
                                // Names that are empty or contain "empty" or "mute" are skipped
                                // and add no wait.
                                if (!string.IsNullOrEmpty(nm.ChorusNames[i]) && !nm.ChorusNames[i].Contains("empty") && !nm.ChorusNames[i].Contains("mute"))
                                {
                                    // Converts the chorus offset to seconds. With ChorusPoss 2,
                                    // VerseDur 4 and totalTime 0.5, _timeRate is 0.25, so the
                                    // coroutine waits 0.25 minus the time already waited in this
                                    // note. After the loop, the remaining 0.25 s is waited out.
                                    _timeRate = totalTime * nm.ChorusPoss[i] / nm.VerseDur;
                                    yield return new WaitForSeconds(_timeRate - time);
                                    time = _timeRate;

                                    // A '&' joins several sounds that start together.
                                    string[] v_multi = nm.ChorusNames[i].Split('&');
                                    if (v_multi.Length > 0)
                                    {
                                        for (int j = 0; j < v_multi.Length; j++)
                                        {
                                            if (!string.IsNullOrEmpty(v_multi[j]))
                                            {
                                                MonoSingleton<AudioManager>.Instance.PlaySound(v_multi[j]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //时间差
                    yield return new WaitForSeconds(totalTime - _timeRate);
                }
                yield return null;
            }
            yield return null;
        }
        // Normal end of the notes: the same stop and clear that Stop performs.
        StopAutoPlay();
        ClearData();
    }

    /// <summary>
    /// 若为空 则变为副歌
    /// </summary>
    /// <param name="_idx"></param>
    /// <param name="_list"></param>
    /// <returns></returns>
    public SongModel.NoteModel VerseNullAction(int _idx,List<SongModel.NoteModel> _list)
    {
        SongModel.NoteModel nm = _list[_idx];
        // In note mode, a note with no verse but a chorus is replaced in _list by one note per
        // chorus name. Each new note uses the chorus name as its verse and the chorus length as
        // its duration, and the notes are inserted at _idx in order. The first of them is
        // returned.
        if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 && nm.isVerseNull && !nm.isChorusNull)
        {
            _list.Remove(nm);
            for (int i = 0; i < nm.ChorusNames.Count; i++)
            {
                var _nm = new SongModel.NoteModel();
                _nm.VerseNameStr = nm.ChorusNames[i];
                _nm.VerseDurStr = SongModel.GetDurationStr(nm.ChorusLens[i]);

                _list.Insert(_idx + i, _nm);
            }
            nm = _list[_idx];
        }

        return nm;
    }

    //........................SE:All

    public void Init()
    {
        // Runs once; after setting the flag it does nothing else.
        if (_init)
            return;
        _init = true;

    }

    int ChooseFreeSeTrack()
    {
        // Reuses the first idle source. When all are busy, a new source is added and its index,
        // the last one, is returned.
        for (int i = 0; i < m_TrackSEList.Count; ++i)
        {
            if (!m_TrackSEList[i].isPlaying)
                return i;
        }
        AddAudioSource();
        return m_TrackSEList.Count - 1;
    }

    public void AddAudioSource()
    {
        AudioSource audioSource;
        audioSource = gameObject.AddComponent<AudioSource>();
        // A new source takes MusicPool's volume at the moment it is created, does not loop and
        // does not play on awake.
        audioSource.volume = SingleTPool<MusicPool>.Instance.volume;
        audioSource.loop = false;
        audioSource.playOnAwake = false;
        m_TrackSEList.Add(audioSource);
    }
}
