/*
 * Registers itself as the static Instance when it wakes and keeps its GameObject alive across
 * scene loads, so code in any scene reaches the same object.
 */
using UnityEngine;
using UnityEngine.Events;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check, so a second copy that wakes later replaces the first as
    /// Instance.
    /// </summary>
    public static AdManager Instance;
    public bool isTest;
    string appId;//应用ID
    string bannerId;
    string highInterstitialId;
    string lowInterstitialId;
    string rewardId;
    private int requestAdNum;
    private int InterAddUp;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        
    }
    void Update()
    {
        
    }

    public void DisplayBanner()
    {
    }

    public void DisplayRewardBasedVideo(UnityAction<AdsStep> _cb)
    {
    }

    public void RequestRewardBasedVideo()
    {
    }


    public void DisplayInterstitial()
    {
    }

    public void RequestHighInterstitial()
    {
    }
}
