using UnityEngine;

/// <summary>
/// Forwards the drop loading screen's dismiss event, probably raised from an animation, to the
/// Loading instance.
/// </summary>
public class LoadingDropController : MonoBehaviour
{
    public Loading m_loading;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnMirrorWillDisMiss()
    {
        m_loading.DropWillDismiss();
    }
}
