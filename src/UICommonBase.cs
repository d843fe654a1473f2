/*
 * Holds a public CanvasGroup reference that Unity serializes for subclasses.
 */
using DG.Tweening;
using UnityEngine;

public class UICommonBase : MonoBehaviour{

    public CanvasGroup cg;


}
