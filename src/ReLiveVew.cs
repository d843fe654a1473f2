/*
 * Runs a revive prompt with a five-second countdown. The player can watch a reward ad or pay gold
 * to continue through SongManager.OnAgainAction. Letting the time run out or pressing back goes to
 * the settlement view instead. Each Refresh doubles the gold price, and Clear resets it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ReLiveVew : MonoBehaviour
{
	private bool _secondPop;

	/// <summary>
	/// Base price: after Clear the first Refresh asks 10 gold and the next asks 20.
	/// </summary>
	private int l_gold_cnt = 5;

	public Text TimeTex;

	public Text InfoTex;

	public Text GoldTex;

	public Localization.LocalizationText InfoTip1;

	public Localization.LocalizationText InfoTip2;

	public GameObject First;

	public GameObject Second;

	public TouchSingleControl backTouch;

	public GameObject FreeObj;

	public GameObject GoldObj;

	public CanvasGroup Goldcg;

	public Image CircleImg;

	private CustomTimer _cTimer;

	private int totalTime = 5;

	public CustomTimer cTimer
	{
		get
		{
			if (_cTimer == null)
			{
				_cTimer = new CustomTimer(false);
			}
			return _cTimer;
		}
	}

	private void Start()
	{
		backTouch.Register(BackAction);
		EventTriggerListener.Get(FreeObj).onClick = FreeAction;
		EventTriggerListener.Get(GoldObj).onClick = GoldAction;
	}

	private void Update()
	{
		if (cTimer.isTiming)
		{
			// With totalTime 4 and ThoughTime 0.5, the ring fills (4 + 1 - 0.5) / 5 = 0.9.
			CircleImg.fillAmount = (totalTime + 1 - cTimer.ThoughTime) / 5f;
		}
		// Each tick shows the current count and then counts down. Once 0 has been shown, totalTime
		// reaches -1 and the view closes as if back were pressed; otherwise the timer is set again
		// for one second.
		if (cTimer.isToTime)
		{
			TimeTex.text = totalTime.ToString();
			totalTime--;
			if (totalTime == -1)
			{
				_secondPop = true;
				BackAction(null);
			}
			else
			{
				cTimer.SetTime(1f);
			}
		}
	}

	public void Clear()
	{
		l_gold_cnt = 5;
	}

	public void Refresh()
	{
		base.gameObject.SetActive(true);
		First.SetActive(true);
		Second.SetActive(false);
		_secondPop = false;
		totalTime = 5;
		cTimer.SetTime(0f);
		l_gold_cnt *= 2;
		GoldTex.text = l_gold_cnt.ToString();
		Goldcg.interactable = SimpleSingleton<DataManager>.Instance.GoldCnt >= l_gold_cnt;
	}

	public void BackAction(PointerEventData eventData)
	{
		SoundController.Instance.PlaySe("bonus_gold", false);
		Close();
		SongManager.instance.DisplaySettlementViewFromAD();
	}

	public void FreeAction(GameObject go)
	{
		SoundController.Instance.PlaySe("bonus_gold", false);
		// The countdown is paused while the ad plays, and the callback is registered before the ad
		// is shown.
		cTimer.SetTimingState(false);
		MonoSingleton<AdsManager>.Instance.RegisterEvent(LookRewardVideoCallB, null);
		MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
	}

	public void GoldAction(GameObject go)
	{
		if (SimpleSingleton<DataManager>.Instance.SD.Gold < l_gold_cnt)
		{
			CommonHintDlg.instance.OpenHintBox(SimpleSingleton<GlobalManager>.Instance.coin_not_enough, EHintBoxStyle.eStyle_Normal, 0.2f, 0.2f);
			return;
		}
		SimpleSingleton<DataManager>.Instance.SyncGoldStar(-l_gold_cnt);
		Close();
		SongManager.instance.OnAgainAction();
		SoundController.Instance.PlaySe("bonus_gold", false);
	}

	public void LookRewardVideoCallB()
	{
		Close();
		SongManager.instance.OnAgainAction();
	}

	private void Close()
	{
		cTimer.SetTimingState(false);
		base.gameObject.SetActive(false);
	}
}
