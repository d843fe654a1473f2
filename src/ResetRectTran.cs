/*
 * On Start, stretches the assigned RectTransform to fill its parent, and does nothing if none is
 * set.
 */
using UnityEngine;

public class ResetRectTran : MonoBehaviour
{
    public RectTransform rtran;

    // Use this for initialization
    private void Start()
    {
        if (rtran != null)
        {
            rtran.anchorMax = Vector2.one;
            rtran.anchorMin = Vector2.zero;
            rtran.anchoredPosition = Vector2.zero;
            // With corner anchors, zero sizeDelta leaves no inset.
            rtran.sizeDelta = Vector2.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
