/*
 * Spawns a test-entry button prefab under the Canvas when GameConfig selects that mode, and loads
 * the TestEntry scene when it is clicked. The static Instance getter lazily creates one object and
 * hands it out, for calling show(). Start, on a scene component, finds the tagged button, sets its
 * scale to one and zeroes its anchored position.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestEntryButton : MonoBehaviour
{
    private static TestEntryButton uniqueInstance;

    private TestEntryButton()
    {
    }

    public static TestEntryButton Instance
    {
        get
        {
            if (uniqueInstance == null)
            {
                uniqueInstance = new TestEntryButton();
            }
            return uniqueInstance;
        }
    }

    private void Start()
    {
        // Only an object tagged "TestEntryButton" is adjusted; with none, nothing changes.
        GameObject go = GameObject.FindGameObjectWithTag("TestEntryButton");
        if(go != null)
        {
            go.transform.localScale = Vector3.one;
            (go.transform as RectTransform).anchoredPosition = Vector3.zero;
        }
        
    }
    void Update()
    {

    }


    public void show()
    {
        if (GameConfig.testEntryTest == GameConfig.TestEntryTest.TestEntryButton)
        {
            string path = "TestEntryButton";
            // Resources.Load finds the prefab by its path relative to a Resources folder.
            Transform tf = MonoBehaviour.Instantiate(Resources.Load<Transform>(path));
            Transform par = GameObject.FindGameObjectWithTag("Canvas").transform;
            if (par)
            {
                tf.SetParent(par);
            }
        }
    }

    public void hide()
    {

    }

    public void OnClickButton()
    {
        // Single mode unloads every loaded scene once TestEntry has loaded.
        SceneManager.LoadSceneAsync("TestEntry", LoadSceneMode.Single);
    }


}
