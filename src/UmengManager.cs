/*
 * Declares a component class that has no fields or behaviour of its own.
 */
using UnityEngine;

public class UmengManager : MonoBehaviour
{
}
