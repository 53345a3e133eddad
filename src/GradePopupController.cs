/*
 * Shows the end-of-level grade. OnStart runs once and does three things: it displays the level's
 * reference image and the player's snapshot, computes a star rating from how many match categories
 * the player got right, and saves that rating in PlayerPrefs under the level. The Replay and Exit
 * buttons close the popup and call Loading.Create with Hair or Map. When CheckIfShowRateusAuto
 * allows it, they first show a rate-us popup and delay the load until that popup closes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GradePopupController : BasePopUp {

    

    /// <summary>
    /// The selecting level display image
    /// </summary>
    public Image m_targetImage;

    /// <summary>
    /// The custom level display image
    /// </summary>
    public RawImage m_customImage;

    /// <summary>
    /// The low resolution snapshot
    /// </summary>
    public Texture2D m_customTexture;

    /// <summary>
    /// Denominator of the rating. GetScore sets it, so ShowScore must call GetScore before
    /// dividing.
    /// </summary>
    private int m_totalScore;


    public Transform[] m_stars;
    public Transform[] m_tips;


    public Image m_bg;

    
    protected override void OnStart()
    {
        base.OnStart();

        Debug.Log("####  on start  ####");

        m_bg.sprite = loadedSprite["UI/Grade/beijingban.png"];

        ShowSelectLevelCharater();
        
        ShowCustomDesginCharater();

        ShowScore();
    }
    protected override void OnShow()
    {
        base.OnShow();

       
    }
    
    private void ShowSelectLevelCharater()
    {
        GameState.Level level = GameState.Instance.GetLevel();
        // Folds the level's enum value into the range 1 to 6 for the image file name. For example,
        // 7 gives 1, and 12 gives 0, which becomes 6.
        int result = ((int)level) % 6;
        if (result == 0)
            result = 6;

        string path = StringKit.CombineString("SelectLevel/", GameState.Instance.GetSubjectStr()  ,"/"+result.ToString(),".png");
        // The sprite loads in a coroutine, so the scale is applied only in the callback, after the
        // image has been replaced.
        StartCoroutine(LoadSpriteAndReplace(path, m_targetImage, (Texture2D obj) =>
        {
            m_targetImage.transform.localScale = Vector3.one * 0.4193421f;
        }));
    }

    private void ShowCustomDesginCharater()
    {
        // With no snapshot assigned, the custom image keeps its layout values.
        if (m_customTexture)
        {

            m_customImage.texture = m_customTexture;
            m_customImage.SetNativeSize();
            m_customImage.transform.localScale = Vector3.one * 0.2573055f;
            m_customImage.transform.localPosition = new Vector3(0f, 8f, 0f);
        }
    }



    private int GetScore()
    {
        int score = 0;
        int total = 0;
        foreach (GameState.MatchType mt in System.Enum.GetValues(typeof(GameState.MatchType)))
        {
            // A target index of -2 leaves that category out of both the score and the total.
            if (GameState.Instance.GetMatchTargetIndex(mt) == -2)
            {

                Debug.Log("####  mt  ####" + mt);
                continue;
            }
            if (GameState.Instance.GetMatchTargetIndex(mt) == GameState.Instance.GetMatchCustomIndex(mt))
            {
                ++score;
            }
            total += 1;
        }
        // Only categories that were not left out are counted, and then 4 more are subtracted. For
        // example, 10 counted categories give a denominator of 6.
        m_totalScore = total - 4;

        return score;
    }

    private void ShowScore()
    {

        int correct=GetScore();
        // Fraction of correct matches. For example, 5 right out of 6 gives about 0.83, which
        // clears all three star thresholds.
        float score = (float)correct / (float)m_totalScore;

        // Each star is checked on its own against a rising threshold, and none is switched off
        // here. A score of 0.78 turns on the first two stars only.
        if (score >= 0.5f)
        {
            m_stars[0].gameObject.SetActive(true);
        }

        if (score >= 0.75f)
        {
            m_stars[1].gameObject.SetActive(true);
        }

        if (score >= 0.8f)
        {
            m_stars[2].gameObject.SetActive(true);
        }

        // Exactly one of the two tips is shown, split at the same 0.5 line as the first star.
        if (score >= 0.5f)
        {
            m_tips[0].gameObject.SetActive(true);
        }else
        {
            m_tips[1].gameObject.SetActive(true);
        }

        MarkLevelFinish();

        GameState.Level level = GameState.Instance.GetLevel();

        string key = StringKit.CombineString("Level_score_" , ((int)level).ToString());
        // Stored under Level_score_ followed by the level's enum value, replacing any earlier
        // score for that level.
        PlayerPrefs.SetFloat(key, score);
        PlayerPrefs.Save();


    }

    public void OnReplayClick()
    {
        GameAudio.Instance.PlayCommonButton();
        // Close runs first. With the rate-us popup, the scene load is attached to that popup's
        // close event instead of running at once.
        Close();

        if (CheckIfShowRateusAuto())
        {

            var rateUsPopUp = BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
            rateUsPopUp.onCloseEvent.AddListener(() => Loading.Create("Hair", 1f));

        }
        else
        {

            Loading.Create("Hair", 1f);
        }


    }
    public void OnExitClick()
    {
        GameAudio.Instance.PlayCommonButton();
        Close();

        if (CheckIfShowRateusAuto())
        {
            var rateUsPopUp = BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
            rateUsPopUp.onCloseEvent.AddListener(() => Loading.Create("Map", 1f));
        }
        else
        {
            Loading.Create("Map", 1f);
        }

        
    }

    /// <summary>
    /// Never shown once the rate-us button has been clicked. In Free mode it shows only for
    /// Charater1 or Charater4 on the Hairstyle subject; in any other mode it shows only on Level1,
    /// Level7 or Level13.
    /// </summary>
    private bool CheckIfShowRateusAuto()
    {
        if (PlayerPrefs.GetInt("RateUsClicked", 0) == 1)
        {
            return false;
        }

        if (GameState.Instance.GetMode() == GameState.Mode.Free)
        {
            if (GameState.Instance.GetCharater() == GameState.Charater.Charater1
                || GameState.Instance.GetCharater() == GameState.Charater.Charater4)
            {
                if (GameState.Instance.GetSubject() == GameState.Subject.Hairstyle)
                {
                    return true;
                }
            }
        }
        else
        {
            if (GameState.Instance.GetLevel() == GameState.Level.Level1
                || GameState.Instance.GetLevel() == GameState.Level.Level7
                || GameState.Instance.GetLevel() == GameState.Level.Level13)
            {
                return true;
            }
        }

        return false;
    }





    private void MarkLevelFinish()
    {
        int level = GameState.Instance.GetLevelIndex();

        int result = level % 6;
        if (result == 0)
            result = 6;

        GameState.Instance.GetSubject();
    }
}
