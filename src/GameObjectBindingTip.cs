using UnityEngine;

public class GameObjectBindingTip : MonoBehaviour
{

    /// <summary>
    /// Holds a tip reference for other code to read.
    /// </summary>
    public Transform m_tip;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
