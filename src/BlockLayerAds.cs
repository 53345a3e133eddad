/*
 * Loads a prefab from Resources and instantiates it hidden. Callers then show or hide it by
 * toggling its GameObject instead of destroying it.
 */
using UnityEngine;

public class BlockLayerAds : MonoBehaviour {


    static bool isAdBlockShow = false;

    public bool isAdBlock;

    public void Show() {
        gameObject.SetActive(true);
    }

    public static BlockLayerAds Init(string name) {
        var ld = Resources.Load<BlockLayerAds>(name);
        var block = Instantiate(ld);
        block.gameObject.SetActive(false);
        return block;
    }

    public void Remove() {
        gameObject.SetActive(false);
    }
}
