/*
 * Small helpers shared by the views.
 */
using UnityEngine;

public static class MyTools
{
    /// <summary>
    /// Puts child under parent. worldPositionStays works as in Transform.SetParent: true keeps the
    /// child where it is in the world, false keeps its local position, rotation and scale. A
    /// given _localPos (x, y, z) then sets the local position. A null child, such as a failed
    /// load, is left alone.
    /// </summary>
    public static void BindChild(Transform parent, GameObject child, int[] _localPos = null, bool worldPositionStays = true)
    {
        if (child == null)
            return;
        child.transform.SetParent(parent, worldPositionStays);
        if (_localPos != null)
        {
            child.transform.localPosition = new Vector3(_localPos[0], _localPos[1], _localPos[2]);
        }
    }
}
