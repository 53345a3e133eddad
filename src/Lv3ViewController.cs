/*
 * Applies level-3 makeup on the face and runs the tool interactions behind it. The Change methods
 * build a sprite path from an icon number and load it onto one face part. Lip and blush drags play
 * a four-point application path and then reopen the matching icon bar through Lv3UIController. The
 * eye and necklace tools open popups whose results are copied onto the face when they close, and a
 * hover tool fades a sprite while feeding a progress bar on m_dressupUI. The popups and the hover
 * tool finish with a full particle, a tick on the tool and a level-finish check.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Lv3ViewController : BaseDressupView {

    public SpriteRenderer m_eyebrow;
    public SpriteRenderer m_lip;
    public SpriteRenderer m_blush;
    public SpriteRenderer m_earring;
    public SpriteRenderer m_eye;
    public SpriteRenderer m_eyeshadow;
    public SpriteRenderer m_eyeline;
    public Transform m_necklaceContainer;

    public SpriteRenderer m_popgameLeftEye;
    public SpriteRenderer m_popgameRightEye;

    public SpriteRenderer m_popgameLeftEyelash;
    public SpriteRenderer m_popgameRightEyelash;

    public RenderTexturePainter m_popgameLeftEyeshadow;
    public RenderTexturePainter m_popgameRightEyeshadow;

    public Transform m_dressupContainer;
    public Transform m_dressupSaveImageZone;
    public Transform m_scaleContainer;

    /// <summary>
    /// Duration of each leg of the lip and blush paths; four legs give 3.2 s per application.
    /// </summary>
    float m_animTime = 0.8f;

    public override void OnInit() {

    }
    public override void OnStart() {

    }
    /// <summary>
    /// The container is set to 0.5 scale only for the capture and restored right after, so the
    /// "lv3_makeup" image is taken at that scale. The mask is the single bit for the
    /// "CaptureDesign" layer, e.g. layer 8 gives 1 &lt;&lt; 8 = 256, so that layer must exist.
    /// </summary>
    public void SaveMakeupImage() {
        var scale = m_scaleContainer.localScale;
        m_scaleContainer.localScale = Vector3.one * 0.5f;
        SaveLayersImage((1 << LayerMask.NameToLayer("CaptureDesign")), "lv3_makeup", m_dressupContainer, m_dressupSaveImageZone);
        m_scaleContainer.localScale = scale;
    }

    /// <summary>
    /// 芬迪装饰品擦拭
    /// </summary>
    private ToolHoverFade m_fendiToolHoverFace;
    /// <summary>
    /// Guards OnFendiToolStartDoOnce so that it runs on the first start only.
    /// </summary>
    private bool m_fendiToolStartDoneOnce = false;
    /// <summary>
    /// Last progress reported by the fade, kept so the bar reopens at the same value on the next
    /// start.
    /// </summary>
    private float m_fendiToolProgress = 0f;
    public void OnFendiToolStart(CollisionTriggerTool tool) {
        if (!m_fendiToolStartDoneOnce) {
            OnFendiToolStartDoOnce(tool);
            m_fendiToolStartDoneOnce = true;
        }
        // The null check covers only the bar calls; the once-only step above has already run.
        if (null == m_dressupUI) {
            return;
        }
		m_dressupUI.UpdateProgressBar(m_fendiToolProgress);
		m_dressupUI.ShowProgressBar();
    }
    public void OnFendiToolEnd() {
        if (null == m_dressupUI) {
            return;
        }
        m_dressupUI.HideProgressBar(0.5f);
    }
    /// <summary>
    /// Builds the fade once and caches it. The target and tool are captured only on the first call,
    /// so later hovers over a different sprite still drive the first one. Keep time 3.0, fading on
    /// and finish progress 0.1 are set here; their meaning lives in ToolHoverFade.
    /// </summary>
    private ToolHoverFade GetDirtyZhijiaToolHoverFade(SpriteRenderer target,CollisionTriggerTool tool) {
        if (m_fendiToolHoverFace == null) {
            var toolHoverFace = new ToolHoverFade();
            toolHoverFace.m_target = target;
            toolHoverFace.m_keepTime = 3.0f;
            toolHoverFace.m_isFade = true;
            toolHoverFace.m_finishProgress = 0.1f;
            toolHoverFace.m_progressUpdateAction = (float progress) => {
                m_fendiToolProgress = progress;
				m_dressupUI.UpdateProgressBar(progress);
            };
            toolHoverFace.m_progressFinishAction = () => {
                OnFendiToolFinsh(tool);
            };

            m_fendiToolHoverFace = toolHoverFace;
        }
        return m_fendiToolHoverFace;
    }
    /// <summary>
    /// Each hover step goes to the cached fade. The hovered collider must carry a SpriteRenderer
    /// for the first call to have a target.
    /// </summary>
    public void OnFendiToolHover(CollisionTriggerTool tool) {
        var icon = tool.currentCollider.GetComponent<SpriteRenderer>();
        var hoverFade = GetDirtyZhijiaToolHoverFade(icon,tool);
        if (hoverFade != null) {
            hoverFade.OnHover();
        }
    }
    /// <summary>
    /// Completion waits for the drag's return tween. Removing the handler before adding it keeps a
    /// single subscription if the fade reports finish more than once.
    /// </summary>
    private void OnFendiToolFinsh(CollisionTriggerTool tool) {
        BaseSalonManager.Instance.ShowFullParticle(true);
        tool.drager.OnTweenOverAction -= OnFendiToolFinish;
        tool.drager.OnTweenOverAction += OnFendiToolFinish;
    }
    /// <summary>
    /// Unsubscribes itself so the handler runs once per finish. It then disables the drag, ticks
    /// the tool and checks level finish.
    /// </summary>
    private void OnFendiToolFinish(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnFendiToolFinish;
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);
        BaseSalonManager.Instance.CheckLevelFinish();
    }
    private void OnFendiToolStartDoOnce(CollisionTriggerTool tool) {
    }

    /// <summary>
    /// Icon numbers map to files differently per part. Eye, eyeshadow and eyeliner add 1 (0 →
    /// "1.png"); eyebrow maps 0 to 1 and keeps the rest (0 and 1 both → "1.png"); lip, blush and
    /// earring use the number as it is. Each renderer is enabled only in the load callback.
    /// </summary>
    public void ChangeEye(int index) {
        string spriteName = "Lv3/eye/" + (index + 1) + ".png";
        StartCoroutine(LoadSpriteAndReplace(spriteName, m_eye, (Texture2D obj) => {
            m_eye.enabled = true;
        }));
    }
    public void ChangeEyebrow(int index) {
        if (index == 0) {
            index = 1;
        }
        string spriteName = "Lv3/eyebrow/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(spriteName, m_eyebrow, (Texture2D obj) => {
            m_eyebrow.enabled = true;
        }));
    }
    public void ChangeEyeshadow(int index) {
        index += 1;
        string spriteName = "Lv3/eyeshadow/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(spriteName, m_eyeshadow, (Texture2D obj) => {
            m_eyeshadow.enabled = true;
        }));
    }
    public void ChangeEyeline(int index) {
        index += 1;
        string spriteName = "Lv3/eyeliner/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(spriteName, m_eyeline, (Texture2D obj) => {
            m_eyeline.enabled = true;
        }));
    }
    public void ChangeLip(int index) {
        string spriteName = "Lv3/lip/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(spriteName, m_lip, (Texture2D obj) => {
            m_lip.enabled = true;
        }));
    }
    public void ChangeBlush(int index) {
        string spriteName = "Lv3/blush/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(spriteName, m_blush, (Texture2D obj) => {
            m_blush.enabled = true;
        }));
    }
    public void ChangeEarring(int index) {
        string spriteName = "Lv3/earring/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(spriteName, m_earring, (Texture2D obj) => {
            m_earring.enabled = true;
        }));
    }

    /// <summary>
    /// Locks the tool, then walks the drag target through the first four children of the hit
    /// collider, in child order, each for m_animTime; the collider needs at least four children.
    /// When the walk ends, the tool is sent back and re-enabled, and the end of the back tween runs
    /// OnLipToolBack.
    /// </summary>
    public void OnLipToolHover(CollisionTriggerTool tool) {
        tool.enabled = false;
        tool.SetDragEnable(false);
        var tweenseq = DOTween.Sequence();
        var tc = tool.currentCollider.transform;
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(0).position, m_animTime));
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(1).position, m_animTime));
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(2).position, m_animTime));
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(3).position, m_animTime));
        tweenseq.Play();
        // Input stays blocked from here until OnLipToolBack removes the block once the tool has
        // returned.
        BlockLayer.Show("BlockLayer2");
        tweenseq.OnComplete(() => {
            tool.drager.OnTweenOverAction -= OnLipToolBack;
            // Removing before adding leaves one subscription across repeated hovers.
            tool.drager.OnTweenOverAction += OnLipToolBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
        });
    }

    /// <summary>
    /// Unsubscribes itself, lifts the block and reopens the lip icon bar through the UI; when that
    /// bar later hides, the lip step is completed.
    /// </summary>
    void OnLipToolBack(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnLipToolBack;
        BlockLayer.Remove(0f);
        (m_dressupUI as Lv3UIController).OnLipToolClick();
    }

    /// <summary>
    /// Follows the same flow as OnLipToolHover, with OnBlushToolBack as the return handler.
    /// </summary>
    public void OnBlushToolHover(CollisionTriggerTool tool) {
        tool.enabled = false;
        tool.SetDragEnable(false);
        var tweenseq = DOTween.Sequence();
        var tc = tool.currentCollider.transform;
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(0).position, m_animTime));
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(1).position, m_animTime));
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(2).position, m_animTime));
        tweenseq.Append(tool.drager.dragTarget.DOMove(tc.GetChild(3).position, m_animTime));
        tweenseq.Play();
        BlockLayer.Show("BlockLayer2");
        tweenseq.OnComplete(() => {
            tool.drager.OnTweenOverAction -= OnBlushToolBack;
            tool.drager.OnTweenOverAction += OnBlushToolBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
        });
    }

    /// <summary>
    /// Reopens the blush bar; the UI plays its voice line on the first reopening only.
    /// </summary>
    void OnBlushToolBack(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnBlushToolBack;
        BlockLayer.Remove(0f);
        (m_dressupUI as Lv3UIController).OnBlushToolClick();
    }
    
    /// <summary>
    /// 眼影弹窗
    /// </summary>
    public void OnEyeToolClick(Transform tool) {
        // The close delegate ignores its finish argument and copies results only when the popup
        // reports m_finishAll.
        var ctrl = BasePopUp.ShowPopupCanvas<EyeMakeupPopGame>("EyeMakeupPopGame", tool);
        ctrl.SetCloseDelegate((bool finish) => {
            if (ctrl.m_finishAll) {
                OnEyeToolRefresh(ctrl, tool);
            }
        });
    }
    /// <summary>
    /// Both eyes get the popup's single eye sprite. Eyelashes are copied only when the popup's
    /// eyelash is enabled; otherwise the current ones stay.
    /// </summary>
    private void OnEyeToolRefresh(EyeMakeupPopGame ctrl, Transform tool) {
        m_popgameLeftEye.sprite = ctrl.m_eye.sprite;
        m_popgameRightEye.sprite = ctrl.m_eye.sprite;
        if (ctrl.m_eyelash.enabled) {
            m_popgameLeftEyelash.sprite = ctrl.m_eyelash.sprite;
            m_popgameRightEyelash.sprite = ctrl.m_eyelash.sprite;
        }
        // Painters are initialised lazily, on the first refresh, before their textures and
        // material are set.
        if (!m_popgameLeftEyeshadow.isInited) {
            m_popgameLeftEyeshadow.Init();
        }
        if (!m_popgameRightEyeshadow.isInited) {
            m_popgameRightEyeshadow.Init();
        }
        m_popgameLeftEyeshadow.sourceTexture = ctrl.m_paintCanvas.sourceTexture;
        m_popgameRightEyeshadow.sourceTexture = ctrl.m_paintCanvas.sourceTexture;
        // Both eye painters share the popup's textures, and the blend pair SrcAlpha /
        // OneMinusSrcAlpha gives ordinary alpha blending on their material.
        m_popgameLeftEyeshadow.canvasMat.SetTexture("_RenderTex", ctrl.m_paintCanvas.renderTexture);
        m_popgameRightEyeshadow.canvasMat.SetTexture("_RenderTex", ctrl.m_paintCanvas.renderTexture);
        m_popgameLeftEyeshadow.canvasMat.SetFloat("_BlendSrc", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
        m_popgameRightEyeshadow.canvasMat.SetFloat("_BlendSrc", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
        m_popgameLeftEyeshadow.canvasMat.SetFloat("_BlendDst", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        m_popgameRightEyeshadow.canvasMat.SetFloat("_BlendDst", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        m_popgameLeftEyeshadow.maskTexture = ctrl.m_paintCanvas.maskTexture;
        m_popgameRightEyeshadow.maskTexture = ctrl.m_paintCanvas.maskTexture;
        BaseSalonManager.Instance.ShowFullParticle(true);
        TickController.Instance.AddTo(tool);
        BaseSalonManager.Instance.CheckLevelFinish();
        tool.GetComponent<UITouchScale>().enabled = false;
        // Step 3 unlocks drag on m_sidebarTools[2], the tool the UI later completes through the
        // lip bar.
        m_dressupUI.ActiveTools(true, 3);
    }

    /// <summary>
    /// 项链弹窗
    /// </summary>
    public void OnNecklaceToolClick(Transform tool) {
        var ctrl = BasePopUp.ShowPopupCanvas<Lv3PopupGameController>("Lv3PopupGame", tool);
        // Unlike the eye popup, this refresh runs on every close, whatever finish holds.
        ctrl.SetCloseDelegate((bool finish) => {
            OnNecklaceToolRefresh(ctrl, tool);
        });
    }
    private void OnNecklaceToolRefresh(Lv3PopupGameController ctrl, Transform tool) {
        // The chosen necklace object itself is moved out of the popup into m_necklaceContainer,
        // with a fixed local scale and offset.
        Transform newNecklace = ctrl.m_seletedNecklace;

        newNecklace.SetParent(m_necklaceContainer);
        newNecklace.localScale = Vector3.one * 0.6395948f;
        newNecklace.localPosition = new Vector3(-0.15f, -4.14f, 0f);
        // The rope, zhubaoshi and fubaoshi children are required: Find returns null for a missing
        // one, and the calls that follow then throw. The dirty and fracture groups are optional
        // and are destroyed if present.
        var rope = newNecklace.Find("rope").GetComponent<SpriteRenderer>();
        var zhubaoshi = newNecklace.Find("zhubaoshi").GetComponent<SpriteRenderer>();
        Transform dirtyFubaoshi = newNecklace.Find("fubaoshi");
        Transform dirtyGroup = newNecklace.Find("dirty");
        Transform fractureGroup = newNecklace.Find("fracture");

        if (dirtyGroup) {
            Destroy(dirtyGroup.gameObject);
        }
        if (fractureGroup) {
            Destroy(fractureGroup.gameObject);
        }

        // Puts every part on the Default layer, with the rope at order 26, one below the stones at
        // 27, so the stones draw over it.
        rope.sortingLayerName = "Default";
        rope.sortingOrder = 26;
        zhubaoshi.sortingLayerName = "Default";
        zhubaoshi.sortingOrder = 27;
        for (int i = 0; i < dirtyFubaoshi.childCount; i++) {
            var spriteRenderer = dirtyFubaoshi.GetChild(i).GetComponent<SpriteRenderer>();
            spriteRenderer.sortingLayerName = "Default";
            spriteRenderer.sortingOrder = 27;
        }
        // Ticks the popup's tool and checks level finish.
        BaseSalonManager.Instance.ShowFullParticle(true);
        TickController.Instance.AddTo(tool);
        BaseSalonManager.Instance.CheckLevelFinish();
    }
}
