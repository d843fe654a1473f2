/*
 * Keeps two object lists in step with a Toggle on the same GameObject. Start subscribes to the
 * Toggle's value changes and applies its current state once. Objects in activate follow isOn and
 * objects in deactivate get the opposite state. Null entries are skipped, and changes are ignored
 * while this component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows or hides the specified objects based on whether the toggle button is pressed.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Toggled Objects")]
public class UIToggledObjects : MonoBehaviour
{
    /// <summary>
    /// List of objects that will be activated when the button is toggled.
    /// </summary>
    public List<GameObject> activate;

    /// <summary>
    /// List of objects that will be deactivated when the button is toggled.
    /// </summary>
    public List<GameObject> deactivate;

    /// <summary>
    /// Hidden from the Inspector but still serialized.
    /// </summary>
    [HideInInspector][SerializeField] private GameObject target;
    // Start is called before the first frame update
    void Start()
    {
        // Needs a Toggle on this GameObject; without one tgl is null and AddListener throws.
        Toggle tgl = GetComponent<Toggle>();
        tgl.onValueChanged.AddListener(ToggleAction);
        // Applies the starting state at once, since onValueChanged fires only on later changes.
        ToggleAction(tgl.isOn);
    }

    public void ToggleAction(bool _toggle)
    {
        // While disabled, changes are ignored and the objects keep their last state; enabling
        // again does not resync them.
        if(enabled)
        {
            for (int i = 0, imax = activate.Count; i < imax; ++i)
                Set(activate[i], _toggle);

            for (int i = 0, imax = deactivate.Count; i < imax; ++i)
                Set(deactivate[i], !_toggle);
        }

    }

    private void Set(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }
}
