using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoregameTestController : BaseView
{
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// After 2 seconds puts a loaded test sprite onto the ChildIcon child; does nothing if the
    /// child or its SpriteRenderer is absent.
    /// </summary>
    IEnumerator ShowSprite()
    {
        yield return new WaitForSeconds(2);
        var child = transform.Find("ChildIcon");
        if (child)
        {
            var sp = child.GetComponent<SpriteRenderer>();
            if (sp)
            {
                sp.sprite = loadedSprite["UI/Test/mg.png"];
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
