/*
 * Plays music and pooled sound effects through AudioSources added to this GameObject. Music uses
 * two tracks; a fading change fades out the active track and swaps to the other one. Sound effects
 * come from a free list, sfxPlayers, and move to usedPlayers while they play. Update moves at most
 * one finished entry back to the free list each frame. Initialize builds both pools on first use
 * and skips this when MusicPool uses native audio; PlaySound and Update also return early in that
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tracks how long one pooled source has been playing its clip, based on Time.time when it started.
/// </summary>
public class AudioAboutCls
{
    public float beginTime;
    public float length;
    public AudioSource ase;
    public float dur
    {
        get { return Time.time - beginTime; }
    }
    /// <summary>
    /// Example: beginTime 10, length 2.5, Time.time 11 gives dur 1 and leave 1.5; playEnd turns
    /// true once Time.time passes 12.5.
    /// </summary>
    public float leave
    {
        get
        {
            return length - dur;
        }
    }
    public bool playEnd
    {

        get
        {
            return Time.time - beginTime > length;
        }
    }
}

public class AudioManager : MonoSingleton<AudioManager>
{
    [SerializeField]
    public List<AudioSource> m_TrackBgm = new List<AudioSource>();
    private AudioSource bgmPlayer;
	private AudioClip nextClip;
    private bool isPausing;

    /// <summary>
    /// Number of effect sources Initialize creates; FindFreeAudioSource still grows the pool past
    /// it when no free entry is left.
    /// </summary>
    [SerializeField]
    private int maxSFXStream = 35;

    private BgmState bState;
    public int m_ActiveBgmTrack;
    //SFX
    [SerializeField]
	private List<AudioAboutCls> sfxPlayers;
    private List<AudioAboutCls> usedPlayers;

    public bool MuteSFX { get; set; }


	private int audioIdx = 0;

    private bool isInitialized = false;
    [SerializeField]
    private List<AudioClip> cachedSound;
	
    public bool bestPerformance = false;
	private const string AUDIO_TYPE = "onbestperforment";
    public bool cancelSound = false;

    public void Initialize()
    {
        // The flag is set before the pools are built; UnLoadSoundForAudioClip resets it, so the
        // next call builds the effect pool again.
        if (isInitialized)
            return;
        isInitialized = true;
        if (!SingleTPool<MusicPool>.Instance.isNativeAudio)
        {
            if (sfxPlayers == null || sfxPlayers.Count == 0)
            {
                sfxPlayers = new List<AudioAboutCls>();
                usedPlayers = new List<AudioAboutCls>();
                for (int i = 0; i < maxSFXStream; i++)
                {
                    AddAudioSource();
                }
            }

            if (m_TrackBgm == null || m_TrackBgm.Count == 0)
            {
                m_TrackBgm = new List<AudioSource>();
                for (int i = 0; i < 2; i++)
                {
                    AddAudioSource(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns every playing entry to the free list first, so all sources are destroyed together;
    /// sfxPlayers is then null until the next Initialize builds it again.
    /// </summary>
    public void UnLoadSoundForAudioClip()
    {
        if (usedPlayers != null)
        {
            for (int i = 0; i < usedPlayers.Count; i++)
            {
                sfxPlayers.Add(usedPlayers[i]);
            }
            usedPlayers.Clear();
        }

        if (sfxPlayers != null)
        {
            for (int i = 0; i < sfxPlayers.Count; i++)
            {
                Destroy(sfxPlayers[i].ase);
            }
            sfxPlayers = null;
            isInitialized = false;
        }
    }

    public void TestBgm(AudioClip ac)
    {
        Initialize();
        nextClip = ac;
        PlayBgmClip(true);
    }

    public void PlayBgm(AudioClip ac, bool _fade = false)
    {
        Initialize();
        nextClip = ac;
        // After a pause the new clip starts directly on the active track; this path never fades.
        if (isPausing)
        {
            isPausing = false;
            PlayBgmClip();
        }
        else
        {
            if (m_TrackBgm[m_ActiveBgmTrack].clip == null || m_TrackBgm[m_ActiveBgmTrack].isPlaying == false)
            {
                PlayBgmClip();
            }
            else
            {
                if (_fade)
                {
                    // Fades the current track's volume to 0 over one second, stops it, then
                    // switches between tracks 0 and 1, so the new clip starts on the other track.
                    // PlayBgmClip resets the volume whenever a track is reused.
                    m_TrackBgm[m_ActiveBgmTrack].DOFade(0f, 1f).OnComplete(() =>
                    {
                        m_TrackBgm[m_ActiveBgmTrack].Stop();
                        m_ActiveBgmTrack = (m_ActiveBgmTrack + 1) % 2;
                        PlayBgmClip();
                    });
                }
                else
                {
                    // Stops the active track and restarts the same track with the new clip, with
                    // no crossfade.
                    StopBgm();
                    PlayBgmClip();
                }
            }
        }
    }

    public void PlayBgmClip(bool _test = false)
    {
        // bgmPlayer always follows the active track, so PauseBgm, StopBgm and GetBgmTime act on
        // the clip started last.
        bgmPlayer = m_TrackBgm[m_ActiveBgmTrack];
        bgmPlayer.clip = nextClip;
        bgmPlayer.pitch = pitch;
        // Test playback starts at volume 0, so the clip runs silently while its time advances.
        bgmPlayer.volume = _test ? 0 : SingleTPool<MusicPool>.Instance.volume;
        bgmPlayer.Play();
        // When the paused flag is still set, as it can be through TestBgm, the clip is loaded and
        // started, then paused at once.
        if (isPausing) PauseBgm();
    }

    public void PauseBgm()
    {
        // The flag is set before the null check, so a pause requested before any music starts
        // still pauses the next clip PlayBgmClip starts.
        isPausing = true;
        if (bgmPlayer == null) return;
        bgmPlayer.Pause();
    }

    public void StopBgm()
    {
        isPausing = false;
        if (bgmPlayer == null) return;
        // DOKill cancels a running fade, so its completion callback does not switch tracks after a
        // stop.
        bgmPlayer.DOKill();
        bgmPlayer.Stop();
    }

    public float GetBgmTime()
    {
        if (bgmPlayer == null) return 0.0f;
        return bgmPlayer.time;
    }

    public void PlaySound(string id, float volume = -1.0f)
    {
        if (SingleTPool<MusicPool>.Instance.isNativeAudio || MuteSFX)
        {
            return;
        }
        Initialize();
        AudioClip au = SingleTPool<MusicPool>.Instance.New(id);
        AudioSource ass = FindFreeAudioSource(au);
        ass.volume = volume < 0 ? SingleTPool<MusicPool>.Instance.volume : volume;
        ass.Play();
    }

    /// <summary>
    /// Always takes the head of the free list and appends it to usedPlayers, so usedPlayers is kept
    /// in start order. Its start time and the clip length are recorded for the playEnd check.
    /// </summary>
    public AudioSource FindFreeAudioSource(AudioClip ac)
    {
        AudioAboutCls aac = null;
        if (sfxPlayers.Count == 0)
        {
            AddAudioSource();
        }

        aac = sfxPlayers[0];
        aac.beginTime = Time.time;
        aac.length = ac.length;
        aac.ase.clip = ac;
        usedPlayers.Add(aac);
        sfxPlayers.RemoveAt(0);

        // Logs the total size of the pool once it grows past 40 entries.
        if (usedPlayers.Count + sfxPlayers.Count > 40)
        {
            Debug.Log(usedPlayers.Count + sfxPlayers.Count);
        }
        return aac.ase;
    }

    public void AddAudioSource(bool _bgm = false)
    {
        AudioSource ass = gameObject.AddComponent<AudioSource>();
        ass.playOnAwake = false;
        ass.loop = false;
        if (_bgm)
        {
            m_TrackBgm.Add(ass);
        }
        else
        {
            AudioAboutCls aac = new AudioAboutCls();
            aac.ase = ass;
            sfxPlayers.Add(aac);
        }
    }

    /// <summary>
    /// Finds an insertion point by walking left while _leave is less than the previous entry's
    /// leave. Example: leaves [1, 3, 5], _idx 3, _leave 2 returns 1.
    /// </summary>
    public int Sort(int _idx, float _leave)
    {
        if (_idx - 1 < 0) return _idx;
        if (_leave < usedPlayers[_idx - 1].leave)
        {
            _idx = Sort(_idx - 1, _leave);
        }
        return _idx;
    }

    void Update()
    {
        if (SingleTPool<MusicPool>.Instance.isNativeAudio) { return; }
        if (usedPlayers == null || usedPlayers.Count == 0)
        {
            return;
        }

        // Only the head is checked, and only one entry is freed per frame. A shorter clip started
        // later waits until earlier entries finish.
        if (usedPlayers[0].playEnd)
        {
            sfxPlayers.Add(usedPlayers[0]);
            usedPlayers.RemoveAt(0);
        }
    }


    public enum BgmState
    {
        NORMAL = 0,
        PAUSE = 1,
        STOP = 2,
    }

    /// <summary>
    /// Read only when a clip starts, so a change applies from the next music clip.
    /// </summary>
    public float pitch = 1.0f;
}
