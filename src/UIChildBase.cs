/*
 * Base for item views inside a screen, with overridable data hooks and an on/off CanvasGroup
 * toggle.
 */
using UnityEngine;

public class UIChildBase : MonoBehaviour
{
    public int idx;
    public CanvasGroup cg;
    public virtual void SetData(object _sc) { }
    public virtual void SetExteralData(int _key) { }
    public virtual void ExteralDestory() { }

    public virtual void SetCG(int _val)
    {
        cg.alpha = _val;
        cg.blocksRaycasts = _val == 1;
    }
}
