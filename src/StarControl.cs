/*
 * Drives a row of star icons. SpecialEffect reveals the first N stars with a sound and a chained
 * fade-and-shrink tween. SetStarStateWithAmount fills the star images from a 0..1 progress value.
 * SetSingleStarEffect plays a pooled particle burst on one star, and a coroutine stops it a second
 * later. starArray and imageArray are read with the same index, so they must have the same length
 * and order.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class StarControl : MonoBehaviour {

    public GameObject[] starArray;
    public Image[] imageArray;
    List<GameObject> effects = new List<GameObject>();
    List<ParticleSystem> particles = new List<ParticleSystem>();
    int lastIdx;


    private void Start () {

    }

    private void Update () {

    }

    /// <summary>
    /// Each star's fade is appended to the sequence and its scale is joined to that fade, so the
    /// stars appear one after another at 0.3 s each. For _cnt of 3 the reveal lasts 0.9 s. A count
    /// of zero plays no sound and only hides every star.
    /// </summary>
    public void SpecialEffect(int _cnt)
    {
        if (_cnt!=0)
        {
            SoundController.Instance.PlaySe(StringBuilderTool.ToString(new object[] { "star", _cnt }), false);
        }
        effects.Clear();
        var seq = DOTween.Sequence();
        for (int i = 0; i < starArray.Length; i++)
        {
            var g = starArray[i];
            g.SetActive(i < _cnt);
            if (i<_cnt)
            {
                imageArray[i].color = new Color(1, 1, 1, 0);
                // The star starts twelve times larger, so the joined DOScale shrinks it into place
                // while it fades in.
                g.transform.localScale = Vector3.one * 12;
                seq.Append(imageArray[i].DOFade(1, 0.3f).SetEase(Ease.InQuad));
                seq.Join(g.transform.DOScale(1, 0.3f).SetEase(Ease.InQuad));
            }
        }
    }
    public void SetStarState(int _cnt)
    {
        for (int i = 0; i < starArray.Length; i++)
        {
            starArray[i].SetActive(i < _cnt);
        }
    }

    public void SetSingleStarEffect(int _cnt)
    {
        if (!GlobalManager.Instance.useEffect) return;
        if (_cnt>0 && _cnt<=starArray.Length)
        {
            // The particle system is taken from the pool only on the first call and is reused
            // after that.
            if (particles.Count==0)
            {
                var par = SingleTPool<GameObjPool>.Instance.New<ParticleSystem>("xingxing_2");
                MyTools.BindChild(transform, par.gameObject, new int[3], false);
                par.transform.localRotation = Quaternion.Euler(-90, 0, 0);
                par.transform.localScale = Vector3.one * 4.5f;
                particles.Add(par);
		    }
            // _cnt is one-based, so a value of 1 targets the first star.
            var to = starArray[_cnt-1].transform;
            foreach (var p in particles)
            {
                p.transform.position = to.position;
                p.Play();
            }
            StartCoroutine(DelayStopEffect());
        }
    }

    IEnumerator DelayStopEffect()
    {
        yield return new WaitForSeconds(1);
        foreach (var p in particles)
        {
            p.Stop();
        }
    }

    /// <summary>
    /// Splits progress into thirds. An amount of 0.5 gives idx 1 with a fill of (0.5 - 0.33) * 3 =
    /// 0.51, and 0.9 gives idx 2 with 0.72. Values at or below 0.33 stay on idx 0 with a fill of
    /// _amount * 3. Returns the index of the star being filled.
    /// </summary>
    public int SetStarStateWithAmount(float _amount,bool _clear)
    {
        if (_clear) lastIdx = -1;
        int idx = 0;
        if (_amount>0.33f && _amount<=0.66f)
        {
            idx = 1;
            _amount -= 0.33f;
        }
        else if (_amount>0.66f)
        {
            idx = 2;
            _amount -= 0.66f;
        }
        _amount *= 3;
        // Earlier stars are set full and later ones empty only when the index changes, or after
        // _clear has reset lastIdx to -1. Otherwise only the current star's fill is refreshed.
        if (idx != lastIdx)
        {
            for (int i = 0; i < imageArray.Length; i++)
            {
                if (i<idx)
                {
                    imageArray[i].fillAmount = 1;
                }
                else if (i==idx)
                {
                    imageArray[i].fillAmount = _amount;
                }
                else
                {
                    imageArray[i].fillAmount = 0;
                }
            }
        }
        imageArray[idx].fillAmount = _amount;
        lastIdx = idx;
        return idx;
    }

    public void ClearEffect()
    {
        foreach (var g in effects)
        {
            GameObject.Destroy(g);
        }
    }
}
