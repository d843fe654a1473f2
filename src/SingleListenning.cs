/*
 * The small progress mark on an instrument row: SetState(true, seconds) shows it and fills it over
 * that many seconds, the length of the sample being played, then hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleListenning : MonoBehaviour
{
    public RectTransform rtran;
    public CanvasGroup cg;
    public Image fillImg;

    bool playing;
    float beginTime;
    float dur;

    public void SetState(bool _play, float _dur)
    {
        playing = _play;
        dur = _dur;
        beginTime = Time.time;
        cg.alpha = _play ? 1 : 0;
        fillImg.fillAmount = 0;
    }

    void Update()
    {
        if (!playing)
            return;
        float rate = dur > 0 ? (Time.time - beginTime) / dur : 1f;
        fillImg.fillAmount = Mathf.Clamp(rate, 0f, 1f);
        if (rate >= 1f)
            SetState(false, 0);
    }
}
