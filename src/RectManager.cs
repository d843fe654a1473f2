/*
 * Publishes the attached RectTransform's size as static canvas dimensions when the object wakes,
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
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
