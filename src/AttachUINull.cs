/*
 * Records a RectTransform handed in through SetAttach.
 */
using UnityEngine;

public class AttachUINull : MonoBehaviour
{
    public RectTransform childRT;
    public void SetAttach(RectTransform _rt)
    {
        childRT = _rt;
    }
}
