/*
 * Runs a pick-a-gift popup: an Animator intro plays along with swish sounds, then three Spine gift
 * boxes become clickable. Clicking one fades the other two, moves the chosen box to moveCenter,
 * opens it and reveals a random reward from datas, whose id is saved through UnlockManager. After
 * the reward animation it invokes OnComplete and then either loads the Map scene or fires the
 * close event, depending on autoMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine.UI;
using DG.Tweening;

public class PresentPopupController : BasePopUp
{
    [Space]
    public Image bg;
    public SkeletonAnimation box1, box2, box3;
    public SpriteRenderer reward;
    public ParticleSystem paticle;

    [Header("数据")]
    public TextAsset csv;
    /// <summary>
    /// Reward rows picked at random when a box opens; img names a sprite under rewards/ and id is
    /// passed to UnlockManager.
    /// </summary>
    public Data[] datas;

    public System.Action OnComplete;
    public Transform moveCenter;
    public bool autoMap = true;


    protected override void OnStart ()
    {
        base.OnStart ();
    }

    protected override void OnShow ()
    {
        base.OnShow ();
        GetComponent<Animator> ().enabled = true;
        StartCoroutine (playSwishSounds ());
    }

    /// <summary>
    /// Plays five swish sounds, at 0.25, 0.75, 1.25, 1.75 and 2.25 seconds after the popup shows.
    /// </summary>
    IEnumerator playSwishSounds ()
    {
        yield return new WaitForSeconds (0.25f);
        AudioManager.Instance.PlaySoundEffect ("sound/swish3", 1f, 0);
        yield return new WaitForSeconds (0.5f);
        AudioManager.Instance.PlaySoundEffect ("sound/swish3", 1f, 0);
        yield return new WaitForSeconds (0.5f);
        AudioManager.Instance.PlaySoundEffect ("sound/swish3", 1f, 0);
        yield return new WaitForSeconds (0.5f);
        AudioManager.Instance.PlaySoundEffect ("sound/swish3", 1f, 0);
        yield return new WaitForSeconds (0.5f);
        AudioManager.Instance.PlaySoundEffect ("sound/swish3", 1f, 0);
    }


    [Serializable]
    public class Data
    {
        public string lv;
        public string id;
        public string img;
    }

    public void OnAnimComplete ()
    {
        box1.GetComponent<Button> ().interactable = true;
        box2.GetComponent<Button> ().interactable = true;
        box3.GetComponent<Button> ().interactable = true;
    }

    public void OnClickBox (Image img)
    {
        AudioManager.Instance.PlaySoundEffect ("sound/button", 1f, 0);
        // All three boxes are locked at once so a second click cannot start another opening;
        // OnAnimComplete is what enables them.
        box1.GetComponent<Button> ().interactable = false;
        box2.GetComponent<Button> ().interactable = false;
        box3.GetComponent<Button> ().interactable = false;

        StartCoroutine (StartShowAnim (img));
    }

    IEnumerator StartShowAnim (Image img)
    {
        yield return new WaitForSeconds (0f);

        // The Animator is switched off before the boxes are tweened, so it no longer drives the
        // popup's animated properties.
        GetComponent<Animator> ().enabled = false;

        SkeletonAnimation selectBox = img.transform.GetComponent<SkeletonAnimation> ();
        if (box1 != selectBox)
            box1.GetComponent<PresentPopupBoxController> ().hide ();
        if (box2 != selectBox)
            box2.GetComponent<PresentPopupBoxController> ().hide ();
        if (box3 != selectBox)
            box3.GetComponent<PresentPopupBoxController> ().hide ();

        yield return selectBox.GetComponent<RectTransform> ().DOLocalMove (moveCenter.localPosition, 0.5f).WaitForCompletion ();

        img.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "animation", false);
        Vector3 temp = img.rectTransform.anchoredPosition;
        // The reward sprite sits 40 units to the right of and 70 units above the box's anchored
        // position.
        reward.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (temp.x + 40, temp.y + 70, temp.z);

        // Integer Random.Range excludes its upper bound, so any index from 0 to Length minus 1 can
        // come up; datas must hold at least one entry.
        Data data = datas[UnityEngine.Random.Range (0, datas.Length)];
        string path = "rewards/" + data.img + ".png";


        StartCoroutine (LoadSpriteAndReplace (path, reward, (obj) => {
            StartCoroutine (ShowRewardAnim (selectBox));
        }));

        // The unlock is saved right away, before the reward sprite has finished loading.
        UnlockManager.instance.SaveById(data.id);
    }


    IEnumerator ShowRewardAnim (SkeletonAnimation selectBox)
    {
        AudioManager.Instance.PlaySoundEffect ("sound/Magic Points", 1f, 0f);
        reward.transform.localScale = Vector3.zero;
        // The reward grows from scale 0 to 100 while rising to y 90 over one second, then after a
        // 1.2 second delay sinks to y -10 over one second, so the wait below lasts about 2.2
        // seconds.
        reward.transform.DOScale (100, 1f);
        reward.GetComponent<RectTransform> ().DOAnchorPos (new Vector2 (0, 90f), 1f).SetEase (Ease.OutSine);

        yield return reward.GetComponent<RectTransform> ().DOAnchorPos (new Vector2 (0, -10), 1f).SetEase (Ease.InSine).SetDelay (1.2f).WaitForCompletion ();


        selectBox.GetComponent<PresentPopupBoxController> ().hide ();

        // The pulse between scale 100 and 110 loops forever; the popup finishes three seconds
        // later.
        reward.transform.DOScale (110, 0.75f).SetLoops (-1, LoopType.Yoyo);
        yield return new WaitForSeconds (3f);

        if (OnComplete != null)
            OnComplete.Invoke ();
        if (autoMap)
            Loading.Create ("Map", 0f);
        else
            onCloseEvent.Invoke ();
    }
}
