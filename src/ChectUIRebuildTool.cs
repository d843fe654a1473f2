/*
 * Declares an empty MonoBehaviour with no fields and no behaviour.
 */
using UnityEngine;

public class ChectUIRebuildTool : MonoBehaviour {
}
