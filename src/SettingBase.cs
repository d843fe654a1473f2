using UnityEngine;
using UnityEngine.UI;

public class SettingBase : MonoBehaviour
{

    public bool useable = true;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public virtual void Refresh()
    {
    }
}
