/*
 * Keeps a stack of live block layers loaded from Resources. Show instantiates a prefab, which
 * registers itself in Awake, and Remove pops and destroys the most recently registered one.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockLayer : MonoBehaviour {

    static List<BlockLayer> blocks = new List<BlockLayer>();

    void Awake() {
        blocks.Add(this);
    }

    void OnDestroy() {
        blocks.Remove(this);
    }

    public static void Show(string name = "BlockLayer2") {
        var ld = Resources.Load<BlockLayer>(name);
        Instantiate(ld);
    }

    public static void Remove(float delay = 0) {
        if (blocks.Count > 0) {
            var b = blocks[blocks.Count - 1];
            // The entry is popped before Destroy, so a delayed destroy cannot be popped twice; the
            // later OnDestroy call to Remove then finds nothing to remove.
            blocks.RemoveAt(blocks.Count - 1);
            if (delay > 0) {
                Destroy(b.gameObject, delay);
            }
            else {
                Destroy(b.gameObject);
            }
        }
    }

}
