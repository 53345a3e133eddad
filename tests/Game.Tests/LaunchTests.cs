/*
 * Places a launch manager by itself, then checks that it applies the saved audio setting to the
 * listener volume and moves to Home only after the loading delay.
 */
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void LaunchReadsTheSavedVolumeAndOpensHomeAfterTheLoadingDelay()
    {
        PlayerPrefs.SetInt("audio", 0);
        new GameObject("LaunchManager").AddComponent<LaunchManager>();
        Run(1f);
        Assert.Equal(0f, AudioListener.volume);
        Assert.NotEqual("Home", ActiveScene);
        Run(2f);
        Assert.Equal("Home", ActiveScene);
        NoScriptErrors();
    }
}
