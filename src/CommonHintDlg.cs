/*
 * Short-lived hint text over every screen. The first use of instance opens its view
 * (Prefabs/UI/CommonHintDlg) through UIManager under the pop-up root. OpenHintBox fades the text
 * in, keeps it for stayTime seconds, fades it out and closes the view; a new hint replaces the one
 * showing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CommonHintDlg : UICommonBase
{
    public const string HintPath = UIManager.CommonUIPath + "CommonHintDlg";

    static CommonHintDlg _instance;
    public static CommonHintDlg instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = SimpleSingleton<UIManager>.Instance.Open<CommonHintDlg>(HintPath, EUILayer.TIPS, ParentRoot.FindParent(ParentRoot.RootType.PopParentRoot));
            }
            return _instance;
        }
    }

    public Text tex;
    float stayTime = 1.0f;

    Sequence seq;

    /// <summary>
    /// eStyle_Normal is the only style.
    /// </summary>
    public void OpenHintBox(string _str, EHintBoxStyle _style = EHintBoxStyle.eStyle_Normal, float _fadeIn = 0.2f, float _fadeOut = 0.2f)
    {
        transform.SetAsLastSibling();
        tex.text = _str;
        if (seq != null)
            seq.Kill();
        cg.alpha = 0;
        seq = DOTween.Sequence();
        seq.Append(cg.DOFade(1f, _fadeIn));
        seq.AppendInterval(stayTime);
        seq.Append(cg.DOFade(0f, _fadeOut));
        seq.OnComplete(() => SimpleSingleton<UIManager>.Instance.Close(HintPath));
    }

    void OnDestroy()
    {
        if (seq != null)
            seq.Kill();
    }
}
