/*
 * Base for screens that fade through a CanvasGroup: Start snaps the optional RectTransform to fill
 * its parent, and SetCG sets the alpha and whether the screen takes input.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{
    public CanvasGroup cg;
    public RectTransform lrtran;
    // Start is called before the first frame update
    public virtual void Start()
    {
        if (lrtran != null)
        {
            lrtran.anchoredPosition = Vector2.zero;
            lrtran.sizeDelta = Vector2.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returns false when no CanvasGroup is set, which makes UIManager.Hide deactivate the object
    /// instead; values between 0.01 and 0.99 change only alpha and keep the previous raycast state.
    /// </summary>
    public virtual bool SetCG(float _val) 
    {
        if(cg == null)
        {
            return false;
        }
        if(_val > 0.99f)
        {
            cg.blocksRaycasts = true;
        }
        else if(_val < 0.01f)
        {
            cg.blocksRaycasts = false;
        }
        cg.alpha = _val;
        return true;
    }
}
