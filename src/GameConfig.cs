/*
 * Holds game-wide settings: a build type on a lazily created instance, static switches for test
 * modes, the ios_ and gp_ product ID strings, two external links, and a map from SceneName to the
 * scene names used for analytics. GASceneName is the only lookup; it reads the static dictionary,
 * which is filled from m_moldName when the class initializes.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.Vo;
using Common.Util;
using DG.Tweening;

public class GameConfig
{
    private static GameConfig m_instance;

    public enum GameConfigType
    {
        Release = 1, // 发行
        Debug = 2    // 调试
    }

    public GameConfigType m_type = GameConfigType.Release;

    /// <summary>
    /// The numeric values are not in declaration order, so casting an int gives UnlockAll for 1 and
    /// TEST01 for 2.
    /// </summary>
    public enum Test
    {
        None = 0,
        TEST01 = 2,
        UnlockAll = 1
    }

    /// <summary>
    /// Static, so it can be read without creating the instance; None leaves all test behaviour off.
    /// </summary>
    public static Test test = Test.None;

    public enum MoreGameTest
    {
        None = 0,
        RectColor = 1,
    }
    public static MoreGameTest moregameTest = MoreGameTest.None;

    public enum TestEntryTest
    {
        None = 0,
        TestEntryButton = 1,
    }
    public static TestEntryTest testEntryTest = TestEntryTest.None; //测试入口级卡(默认是关闭的)

    public enum SceneStepTest
    {
        None = 0,
        Step = 1,
        TestEntry = 2,
    }
    public static SceneStepTest sceneStepTest = SceneStepTest.None;

    public static GameConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameConfig();
            }
            return m_instance;
        }
    }
    // separate GA SceneNames
    public enum SceneName
    {
        Launch,
        Home,
        Story,
        Map,
        Lv1,
        Lv2,
        Lv3,
        Lv4,
        Lv5,
        Lv6,
        Lv7
    }   
    
    public static string ios_full_version = "com.melrora.school.date.makeup.artist.full" ;
    public static string ios_all_content = "com.melrora.school.date.makeup.artist.decorations" ;
    public static string ios_all_level = "com.melrora.school.date.makeup.artist.levels" ;
    public static string ios_no_ads = "com.melrora.school.date.makeup.artist.noads";
    public static string ios_all_charater = "com.melrora.school.date.makeup.artist.characters";

    public static string gp_full_version = "com.melrora.school.date.makeup.artist.game.full" ;
    public static string gp_all_content = "com.melrora.school.date.makeup.artist.game.decorations" ;
    public static string gp_all_level = "com.melrora.school.date.makeup.artist.game.levels" ;
    public static string gp_no_ads = "com.melrora.school.date.makeup.artist.game.noads";
    public static string gp_all_charater = "com.melrora.school.date.makeup.artist.game.characters";

    static string m_moldName = "tabtale";
    /// <summary>
    /// Static field initializers run in textual order, so m_moldName must stay above this
    /// dictionary. If it were moved below, it would still be null here and every name would lose
    /// its prefix, with Home becoming "_home".
    /// </summary>
    static Dictionary<SceneName,string> m_sceneNames = new Dictionary<SceneName, string>()
    {
        { SceneName.Launch,m_moldName + "_studio" },
        { SceneName.Home,m_moldName + "_home" },
		{ SceneName.Map,m_moldName + "_map" },
        { SceneName.Story,m_moldName + "_noncore_story" },
        { SceneName.Lv1,m_moldName + "_hair" },
        { SceneName.Lv2,m_moldName + "_spa" },
        { SceneName.Lv3,m_moldName + "_makeup" },
        { SceneName.Lv4,m_moldName + "_manicure" },
        { SceneName.Lv5,m_moldName + "_dressup" },   
        { SceneName.Lv6,m_moldName + "_necklacedesign" },
        { SceneName.Lv7,m_moldName + "_photoshoot" }   
    };


    public static string FBLink = "https://www.facebook.com/pages/Example-Studio/100000000000000?fref=ts";
    public static string PrivacyLink = "http://www.studio-games.example/privacy-policy/";

    /// <summary>
    /// Each of the eleven SceneName members has an entry, so defined values always resolve; an int
    /// cast to an undefined member throws KeyNotFoundException.
    /// </summary>
    public static string GASceneName(SceneName sn)
    {
        return m_sceneNames[sn];
    }
}
