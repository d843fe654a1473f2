/*
 * Shows a floating '+score' text. It fades and grows in while rising 100 units, settles back to
 * 90, then fades and shrinks out, about 0.7 s in all, before returning its object to the pool
 * under PopTex.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopTex : MonoBehaviour
{
	private bool isImage = true;

	private int cnt;

	private string ch;

	private string val;

	private float mid;

	private int dis;

	public Transform tran;

	public Text tex;

	public CanvasGroup texCG;

	private DG.Tweening.Sequence seq;

	public void Pop(Transform parent, Vector3 _pos, int _core)
	{
		tran.SetParent(parent);
		tran.localPosition = _pos;
		tran.localScale = Vector3.one * 0.2f;
		texCG.alpha = 0f;
		tex.text = "+" + _core;
		// Killing the old sequence keeps a reused pooled object from running two animations.
		if (seq != null)
		{
			seq.Kill();
		}
		(seq = DG.Tweening.DOTween.Sequence()).Append(texCG.DOFade(1f, 0.2f));
		seq.Join(tran.DOScale(Vector3.one, 0.2f).SetEase(DG.Tweening.Ease.OutBack));
		seq.Join(tran.DOLocalMoveY(_pos.y + 100f, 0.2f).SetEase(DG.Tweening.Ease.Linear));
		seq.AppendInterval(0.1f);
		seq.Append(tran.DOLocalMoveY(_pos.y + 90f, 0.1f));
		seq.AppendInterval(0.1f);
		seq.Append(texCG.DOFade(0f, 0.2f));
		seq.Join(tran.DOScale(Vector3.one * 0.2f, 0.2f));
		seq.OnComplete(CompleteAction);
	}

	private void CompleteAction()
	{
		SingleTPool<GameObjPool>.Instance.Store("PopTex", base.gameObject);
	}
}
