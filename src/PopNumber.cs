/*
 * Shows a number as a centred row of sprite digits. Init runs once: it fills a table from
 * characters to atlas sprite names and moves every digit image off screen. Pop(int) pulses an
 * existing counter and redraws its digits. Pop(Transform, Vector3, int) shows a '+score' that
 * rises and fades, then returns its object to the pool under PopTexImg.
 */
using DG.Tweening;

public class PopNumber : UnityEngine.MonoBehaviour
{
	public System.Collections.Generic.List<UnityEngine.UI.Image> numImageList = new System.Collections.Generic.List<UnityEngine.UI.Image>();

	public System.Collections.Generic.List<UnityEngine.CanvasGroup> numImageCgList = new System.Collections.Generic.List<UnityEngine.CanvasGroup>();

	/// <summary>
	/// Maps '0' to '9' and '+' to sprite names in the atlas; filled by Init.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, string> valDic = new System.Collections.Generic.Dictionary<string, string>();

	/// <summary>
	/// Last character drawn in each slot; an empty entry means the next draw always sets the
	/// sprite.
	/// </summary>
	private string[] numArray = new string[4]
	{
		"",
		"",
		"",
		""
	};

	private int cnt;

	private string ch;

	private string val;

	private float mid;

	private int dis;

	public bool normal;

	public UnityEngine.U2D.SpriteAtlas spa;

	private DG.Tweening.Sequence seq;

	public UnityEngine.Transform tran;

	public UnityEngine.CanvasGroup cg;

	private bool _havebind;

	private bool _init;

	public void Pop(int _val)
	{
		// Only a non-positive value rebuilds the table here; a positive value relies on Init
		// having already filled valDic and spa.
		if (_val <= 0)
		{
			_init = false;
			Init();
		}
		// Completing any running tween first restarts the pulse from full size instead of
		// stacking; going to 1.3 and back takes 0.36 s.
		tran.DOKill(true);
		tran.DOScale(UnityEngine.Vector3.one * 1.3f, 0.18f).SetLoops(2, DG.Tweening.LoopType.Yoyo).OnComplete(delegate
		{
			tran.localScale = UnityEngine.Vector3.one;
		});
		val = _val.ToString();
		cnt = val.Length;
		mid = 0f;
		dis = 0;
		// mid is the centre slot index and dis the spacing: for 345, cnt is 3 and mid 1, so the
		// slots sit at -42, 0 and 42.
		if (cnt == 2)
		{
			mid = 0.5f;
			dis = 42;
		}
		else if (cnt == 3)
		{
			mid = 1f;
			dis = 42;
		}
		else if (cnt == 4)
		{
			mid = 1.5f;
			dis = 42;
		}
		for (int i = 0; i < 4; i++)
		{
			if (i < cnt)
			{
				ch = val[i].ToString();
				// The sprite is only touched when the character in that slot changes; the position
				// follows the digit count each time.
				if (!numArray[i].Equals(ch))
				{
					numArray[i] = ch;
					numImageList[i].sprite = spa.GetSprite(valDic[ch]);
				}
				numImageList[i].transform.localPosition = UnityEngine.Vector3.right * (i - mid) * dis;
			}
		}
	}

	public void Pop(UnityEngine.Transform parent, UnityEngine.Vector3 _pos, int _core)
	{
		Init();
		if (!_havebind)
		{
			_havebind = true;
			tran.SetParent(parent);
		}
		tran.localPosition = _pos;
		tran.localScale = UnityEngine.Vector3.one * 0.2f;
		// Killing the earlier sequence keeps a reused pooled object from running two; the new one
		// takes 0.72 s and then calls CompleteAction.
		if (seq != null)
		{
			seq.Kill();
		}
		(seq = DG.Tweening.DOTween.Sequence()).Append(cg.DOFade(1f, 0.2f));
		seq.Join(tran.DOScale(UnityEngine.Vector3.one, 0.2f).SetEase(DG.Tweening.Ease.OutBack));
		seq.Join(tran.DOLocalMoveY(_pos.y + 100f, 0.2f).SetEase(DG.Tweening.Ease.Linear));
		seq.AppendInterval(0.1f);
		seq.Append(tran.DOLocalMoveY(_pos.y + 70f, 0.12f));
		seq.AppendInterval(0.1f);
		seq.Append(cg.DOFade(0f, 0.2f));
		seq.Join(tran.DOScale(UnityEngine.Vector3.one * 0.2f, 0.2f));
		seq.OnComplete(CompleteAction);
		val = "+" + _core;
		cnt = val.Length;
		mid = 0f;
		dis = 0;
		if (cnt == 2)
		{
			mid = 0.5f;
			dis = 34;
		}
		else if (cnt == 3)
		{
			mid = 1f;
			dis = 34;
		}
		// For '+25' the slots sit at -34, 0 and 34. Unused slots are cleared, hidden and moved a
		// display width to the right, so their next use sets the sprite again and restores alpha
		// 1.
		for (int i = 0; i < numImageList.Count; i++)
		{
			if (i < cnt)
			{
				ch = val[i].ToString();
				if (!numArray[i].Equals(ch))
				{
					numArray[i] = ch;
					numImageCgList[i].alpha = 1f;
					numImageList[i].sprite = spa.GetSprite(valDic[ch]);
				}
				numImageList[i].transform.localPosition = UnityEngine.Vector3.right * (i - mid) * dis;
			}
			else
			{
				numArray[i] = "";
				numImageCgList[i].alpha = 0f;
				numImageList[i].transform.localPosition = UnityEngine.Vector3.right * SongManager.displayFrame.width;
			}
		}
	}

	private void CompleteAction()
	{
		SingleTPool<GameObjPool>.Instance.Store("PopTexImg", base.gameObject);
	}

	public void Init()
	{
		if (!_init)
		{
			_init = true;
			spa = MonoSingleton<CustomSpriteAtlasManager>.Instance.FindAtlas("SongPlay");
			string chars = "0123456789+";
			for (int i = 0; i < chars.Length; i++)
			{
				// Every index but 0 gets a leading zero: in normal mode '5' maps to fraction_05
				// and '+' to fraction_010. Otherwise the key names are used, with '+' set to
				// fraction_key_10.
				string pad = ((i != 0) ? "0" : "");
				valDic[chars[i].ToString()] = ((!normal) ? string.Concat("fraction_key_", pad, i) : string.Concat("fraction_", pad, i));
				if (!normal && i == chars.Length - 1)
				{
					valDic[chars[i].ToString()] = "fraction_key_10";
				}
			}
			for (int j = 0; j < numImageList.Count; j++)
			{
				numArray[j] = "";
				numImageList[j].transform.localPosition = UnityEngine.Vector3.right * SongManager.displayFrame.width;
			}
		}
	}
}
