/*
 * Holds a Text field and an FpsDisplay reference and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsView : MonoBehaviour {

    public Text tex ;
    public FpsDisplay fps;


}
