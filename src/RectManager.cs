/*
 * Publishes the attached RectTransform's size as static canvas dimensions when the object wakes,
 * and the canvas size and its scale to the screen and to the 1080x1920 design in GlobalManager,
 * for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectManager : MonoBehaviour {

    public static int canvasWidth;
    public static int canvasHeight;

    private RectTransform rtran;

    private void Awake()
    {
        rtran = GetComponent<RectTransform>();
        // The cast truncates, so 1079.6 becomes 1079.
        canvasWidth = (int)rtran.sizeDelta.x;
        canvasHeight = (int)rtran.sizeDelta.y;
        GlobalManager gm = SimpleSingleton<GlobalManager>.Instance;
        gm.canvasValue = rtran.sizeDelta;
        gm.scaleRateToScene = new Vector2(rtran.sizeDelta.x / Screen.width, rtran.sizeDelta.y / Screen.height);
        gm.scaleRateToReference = new Vector2(rtran.sizeDelta.x / 1080f, rtran.sizeDelta.y / 1920f);
        gm.canvas_Y_Dpi = Screen.dpi * gm.scaleRateToScene.y;
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
