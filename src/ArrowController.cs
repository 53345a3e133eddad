using UnityEngine;

/// <summary>
/// Holds only a finish flag for other code to set and read.
/// </summary>
public class ArrowController : MonoBehaviour {

    public bool finish;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
