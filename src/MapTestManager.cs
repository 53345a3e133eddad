/*
 * Once the loading screen is removed, waits one second and then calls Loading.Create with "Map";
 * Init does nothing.
 */
using UnityEngine;
using System.Collections;

public class MapTestManager : GamePageManager {

    public static MapTestManager Instance;

    #region Awake
    void Awake() {
        Instance = this;
    }
    #endregion


    protected override void Init() {
    }
    
    protected override void OnLoadingRemoved() {
        StartCoroutine(StartAnim());
    }

    IEnumerator StartAnim() {
        yield return new WaitForSeconds(1);
        
        Loading.Create("Map", 0);
    }

}
