// The start: does the launch scene's part (LaunchManager on a GameObject) and runs the engine loop.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
            Debug.Log("scene " + scene.name + " active at " + Time.time.ToString("0.00") + " s");
        new GameObject("LaunchManager").AddComponent<LaunchManager>();
        Engine.Run(3f);
        Debug.Log("audio volume " + AudioListener.volume + ", active scene " + SceneManager.GetActiveScene().name);
    }
}
