// Issue 14: GameState's match data scored by GradePopupController.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GradeTests : GameTest
{
    /// <summary>
    /// Builds a GradePopup prefab: a background, a target image holding an imported sprite, a
    /// RawImage and its own 8-by-8 texture, and three stars and two tips, all hidden. It then sets
    /// up GameState, shows the popup and runs 1.5 s so the grading can finish.
    /// </summary>
    static GradePopupController Open(GameState.Level level, int extraMatches)
    {
        MenuTests.Common();
        MenuTests.Popup<GradePopupController>("GradePopup", new[] { "UI/Grade/beijingban.png" }, p =>
        {
            p.m_bg = MenuTests.Img("bg", p.container);
            p.m_targetImage = MenuTests.Img("target", p.container);
            p.m_targetImage.sprite = Resources.Load<Sprite>("UI/Grade/target"); // an imported sprite, shared with other users
            p.m_customImage = Rect("custom", p.container).gameObject.AddComponent<RawImage>();
            p.m_customTexture = new Texture2D(8, 8);
            p.m_stars = Enumerable.Range(0, 3).Select(i => { var s = Rect("star" + i, p.container); s.gameObject.SetActive(false); return (Transform)s; }).ToArray();
            p.m_tips = Enumerable.Range(0, 2).Select(i => { var s = Rect("tip" + i, p.container); s.gameObject.SetActive(false); return (Transform)s; }).ToArray();
        });
        // The level's targets and the player's choices, starting from the character's look.
        var gs = GameState.Instance;
        gs.SetMode(GameState.Mode.Level);
        gs.SetSubject(GameState.Subject.Hard);
        gs.SetCharater(GameState.Charater.Charater1);
        gs.SetMatchInitIndexs(GameState.Charater.Charater1);
        gs.SetMatchCustomIndexsSameToInitIndexs();
        gs.SetLevel(GameState.Level.Level1);
        // Targets are taken while the level is Level1. The level is switched only afterwards, so
        // the score is saved under the later level.
        gs.SetTargetIndexs(GameState.Level.Level1);
        gs.SetLevel(level);
        // Level 1's targets that Charater1's start misses (9 of the 20 counted already match).
        var misses = new[] { 12, 13, 14, 15, 16, 17, 19, 21, 22 }.Select(i => (GameState.MatchType)i);
        // Copies the target value into the choice for the first extraMatches missed types, so each
        // one becomes a match.
        foreach (var mt in misses.Take(extraMatches)) gs.SetMatchCustomIndex(mt, gs.GetMatchTargetIndex(mt));
        var popup = BasePopUp.Show<GradePopupController>("GradePopup");
        Run(1.5f);
        return popup;
    }

    /// <summary>
    /// The score is matches over 20, starting from 9. For example, 0 extra gives 9/20 = 0.45, 5
    /// gives 14/20 = 0.7, 6 gives 0.75 and 7 gives 0.8, for zero to three stars.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0.45f)]
    [InlineData(5, 1, 0.7f)]
    [InlineData(6, 2, 0.75f)]
    [InlineData(7, 3, 0.8f)]
    public void GradeScoresTheChoicesAgainstTheTargetsShowsStarsAndTipAndSavesTheScore(int extra, int stars, float score)
    {
        var p = Open(GameState.Level.Level2, extra);
        Assert.Equal(stars, p.m_stars.Count(s => s.gameObject.activeSelf));
        // The first tip shows when any star is earned, and the second only when none is.
        Assert.Equal(stars > 0, p.m_tips[0].gameObject.activeSelf);
        Assert.Equal(stars == 0, p.m_tips[1].gameObject.activeSelf);
        // Each line of playerprefs.txt is tab-separated. The line with key Level_score_2 holds the
        // saved score in its third field.
        var saved = File.ReadAllLines(Path.Combine(dataDir, "playerprefs.txt")).Single(l => l.Contains("\tLevel_score_2\t")).Split('\t')[2];
        Assert.Equal(score, float.Parse(saved, CultureInfo.InvariantCulture), 4);
        // The target image is given the hard-level picture for level 2 in place of the imported
        // sprite.
        Assert.Equal("SelectLevel/hard/2.png", p.m_targetImage.sprite.texture.name);
        var imported = Resources.Load<Sprite>("UI/Grade/target");
        Assert.True(imported && imported.texture); // replaced, not destroyed
        // The RawImage shows the popup's own custom texture, the same object.
        Assert.Same(p.m_customTexture, p.m_customImage.texture);
        Assert.Equal("UI/Grade/beijingban.png", p.m_bg.sprite.name);
        NoScriptErrors();
    }

    [Theory]
    [InlineData(GameState.Level.Level2, false, "Hair")]
    [InlineData(GameState.Level.Level2, true, "Map")]
    [InlineData(GameState.Level.Level7, true, "Map")]
    public void GradeReplayAndExitLoadTheirScenesAfterTheRatingPopupOnLevelsOneSevenThirteen(GameState.Level level, bool exit, string scene)
    {
        var p = Open(level, 0);
        // Replay should lead to Hair and exit to Map. On Level7 a RateUsPopUp comes first, and the
        // scene waits until the popup is closed.
        if (exit) p.OnExitClick(); else p.OnReplayClick();
        Run(3f);
        var rate = Find<RateUsPopUp>();
        if (level == GameState.Level.Level7)
        {
            Assert.NotNull(rate);
            Assert.NotEqual(scene, ActiveScene);
            rate.Close();
            Run(3f);
        }
        else Assert.Null(rate);
        Assert.Equal(scene, ActiveScene);
        NoScriptErrors();
    }
}
