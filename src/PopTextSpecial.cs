/*
 * Shows pop-up word sprites from the SongPlayPop atlas. PopInMp3 pulses one fixed sprite and then
 * hides it. Pop picks one of three text sprites by count, zooms it in with an optional particle
 * effect, then fades it out. On completion the object goes back to the pool and to
 * SongManager.MoveToOtherPlace.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class PopTextSpecial : MonoBehaviour
{
	public ParticleSystem ps;

	public CanvasGroup cg;

	public Image image;

	private SpriteAtlas atlas;

	private bool _init;

	private string mp3_perfect = "yx_mp3_01";

	public void PopInMp3()
	{
		Init();
		// The sprite and its native size are reset only when a different sprite is showing.
		if (image.sprite == null || !image.sprite.name.Equals(mp3_perfect))
		{
			image.sprite = atlas.GetSprite(mp3_perfect);
			image.SetNativeSize();
		}
		base.transform.DOKill(true);
		cg.alpha = 1f;
		base.transform.DOScale(Vector3.one * 1.3f, 0.18f).SetLoops(2, DG.Tweening.LoopType.Yoyo).OnComplete(CompleteActionInMp3);
	}

	public void CompleteActionInMp3()
	{
		cg.alpha = 0f;
		base.transform.localScale = Vector3.one;
	}

	public void Pop(int _cnt)
	{
		// Starts 400 units up at 2% size. The sequence waits 0.12 s, fades in while scaling to
		// full size, then grows to 1.2 while fading out.
		base.transform.localPosition = Vector3.up * 400f;
		base.transform.localScale = Vector3.one * 0.02f;
		Init();
		PlayPs(true);
		string sprName = "";
		if (_cnt == 1)
		{
			sprName = "yx_text01";
		}
		else if (_cnt == 2)
		{
			sprName = "yx_text02";
		}
		else if (_cnt == 3)
		{
			sprName = "yx_text03";
		}
		image.sprite = atlas.GetSprite(sprName);
		image.SetNativeSize();
		DG.Tweening.Sequence seq;
		(seq = DG.Tweening.DOTween.Sequence()).AppendInterval(0.12f);
		seq.Append(cg.DOFade(1f, 0.2f));
		seq.Join(base.transform.DOScale(Vector3.one, 0.16f).SetEase(DG.Tweening.Ease.OutBack));
		seq.Append(base.transform.DOScale(Vector3.one * 1.2f, 0.6f));
		seq.Join(cg.DOFade(0f, 0.6f).SetDelay(0.5f));
		seq.OnComplete(CompleteAction);
	}

	private void Init()
	{
		if (!_init)
		{
			_init = true;
			atlas = MonoSingleton<CustomSpriteAtlasManager>.Instance.FindAtlas("SongPlayPop");
		}
	}

	public void PlayPs(bool _play)
	{
		if (SimpleSingleton<GlobalManager>.Instance.useEffect)
		{
			// The particle object is taken from the pool and bound as a child once, then reused;
			// with useEffect off nothing is created or played.
			if (ps == null)
			{
				ps = SingleTPool<GameObjPool>.Instance.New<ParticleSystem>("wenzi_1");
				MyTools.BindChild(base.transform, ps.gameObject, new int[3], false);
				ps.transform.localRotation = Quaternion.Euler(-90f, 0f, 86f);
			}
			ps.transform.localPosition = Vector3.zero;
			if (_play)
			{
				ps.Play();
			}
			else
			{
				ps.Stop();
			}
		}
	}

	public void CompleteAction()
	{
		PlayPs(false);
		SingleTPool<GameObjPool>.Instance.Store("PopTextSpecial", base.gameObject);
		SongManager.instance.MoveToOtherPlace(base.transform, cg);
	}

	public void PopInOther()
	{
		CompleteAction();
	}
}
