/*
 * Once the network check calls back, it initialises unlock state. After 0.12 s it applies the
 * saved audio setting and music volume, then opens a launch loading screen into Home with a 2 s
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 场景运行的总控件，用来做数据初始化等操作
public class LaunchManager : MonoBehaviour
{
    [Header("Other")]
    [Range(0.1f, 1.0f)]
    public float bgVolume = 1.0f;

    // Use this for initialization
    void Start()
    {
        // The callback's message is ignored; any callback starts the game.
        PluginManager.Instance.AddNetworkCheckCallBack((msg) =>
        {
            StartCoroutine(StartGame());
        });
    }

    IEnumerator StartGame()
    {
        UnlockManager.instance.Init();

        yield return new WaitForSeconds(0.12f);

        // The stored int becomes the volume directly: 1 is full sound and 0 is muted, matching the
        // home audio toggle.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
        AudioManager.Instance.bgMusicVolume = bgVolume;

        Loading loading = Loading.CreateStudio("Home");
        loading.isLaunchLoading = true;
        loading.delay = 2.00f;

        Debug.Log("dev_log LaunchManager StartGame");
    }
}
