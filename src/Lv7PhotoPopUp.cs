/*
 * Captures the player's design as a photo when the popup starts. The design container is briefly
 * moved under the main camera's parent, and only the "CaptureDesign" layer is rendered by a
 * temporary camera into a 768×1024 render texture. The zone marked by child points p1, p2, r1 and
 * r2 is read into a Texture2D and also saved as a PNG. "Try more" completes at once, while "Post"
 * first plays a timed sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Lv7PhotoPopUp : BasePopupGame
{
    public Transform m_ImgMask;
    public Transform m_savePicZone;
    public Transform m_saveImageContainer;
    public Sprite m_modelIconSprite;
    public UnityEngine.UI.Image m_captureImg;
    public Transform m_numTF;
    public UnityEngine.UI.Image m_modelIcon;
    public Transform m_btnTryMore;
    public Transform m_btnPost;
    public Transform m_dianzhanTranstrom;
    public int m_btnIndex = 1;
    public UnityEngine.UI.Image m_bg;

    protected override void InitGame()
    {
        m_bg.sprite = loadedSprite["Lv7/photo/bg.png"];
        m_modelIcon.sprite = m_modelIconSprite;
    }

    protected override void StartGame()
    {
        OnCapture();
    }

    public void OnCapture()
    {
        Debug.Log("####  capture  ####");
        // The mask is shown before capturing.
        m_ImgMask.gameObject.SetActive(true);
        var targetTexure = CaptureDesign();
        // The sprite covers the whole texture and uses a centred pivot.
        m_captureImg.sprite = Sprite.Create(targetTexure, new Rect(0, 0, targetTexure.width, targetTexure.height), Vector2.one * 0.5f);
    }
    IEnumerator CaptureFinishAnim()
    {
        // Input is blocked for the timed sequence, about 7.5 seconds in all, before Complete runs.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        m_numTF.GetComponent<JumpingNumberTextController>().TestChange();
        yield return new WaitForSeconds(6);
        BaseSalonManager.Instance.ShowFullParticle(true);
        yield return new WaitForSeconds(1);
        BlockLayer.Remove(0);
        StartCoroutine(Complete(true));
    }


    public void OnClickTryMore()
    {
        m_btnIndex = 1;
        StartCoroutine(Complete(true));
    }

    public void OnClickPost()
    {
        m_btnIndex = 2;
        m_dianzhanTranstrom.gameObject.SetActive(true);
        StartCoroutine(CaptureFinishAnim());
    }
    Vector2 GetSaveImageZoneSize()
    {
        var area = m_savePicZone;
        var hlp = area.findChild("p1");
        var hce = area.findChild("p2");
        var vlp = area.findChild("r1");
        var vle = area.findChild("r2");
        var hlpv = hlp.position;
        var hcev = hce.position;
        var vlpv = vlp.position;
        var vlev = vle.position;

        var hlpTv = (Vector2)Camera.main.WorldToViewportPoint(hlpv);
        var hceTv = (Vector2)Camera.main.WorldToViewportPoint(hcev);

        // Pixels per world unit, taken as 768 over the world width from r1 to r2 to match the
        // render texture width. If r1.x is -3.84 and r2.x is 3.84, the ratio is 100.
        float worldSizeToPixelRatio = 768 / Mathf.Abs(vlev.x - vlpv.x);

        // The zone size is the world distance from p1 to p2 times the ratio. With p1 at (-2, 3),
        // p2 at (2, -1) and a ratio of 100, it is 400×400 pixels.
        var calcPv = new Vector2(Mathf.Abs(hcev.x - hlpv.x), Mathf.Abs(hlpv.y - hcev.y)) * worldSizeToPixelRatio;

        return calcPv;
    }

    Vector3 GetSaveImageZoneOrigin()
    {
        var area = m_savePicZone;
        var hlp = area.findChild("p1");
        var hce = area.findChild("p2");
        var vlp = area.findChild("r1");
        var vle = area.findChild("r2");
        var hlpv = hlp.position;
        var hcev = hce.position;
        var vlpv = vlp.position;
        var vlev = vle.position;

        float worldSizeToPixelRatio = 768 / Mathf.Abs(vlev.x - vlpv.x);

        // The read origin is p1's offset from r1 on each axis, scaled by the same ratio. It is
        // used as the rect origin in ReadPixels.
        var pv = new Vector3(Mathf.Abs(hlpv.x - vlpv.x), Mathf.Abs(hlpv.y - vlpv.y), 0) * worldSizeToPixelRatio;
        return pv;
    }

    Transform GetSaveImageContainer()
    {
        return m_saveImageContainer;
    }

    Texture2D CaptureDesign()
    {
        var targetSize = GetSaveImageZoneSize();

        var designTf = GetSaveImageContainer();
        var oldPt = designTf.parent;
        var oldPos = designTf.localPosition;
        var oldScale = designTf.localScale;

        // The container is placed at world zero. The snapshot camera sits at (0, 0) and copies the
        // main camera's projection, so the framing matches what r1 and r2 measure.
        designTf.SetParent(Camera.main.transform.parent);
        designTf.localScale = Vector3.one;
        designTf.position = Vector3.zero;

        Vector2 camPos = Vector2.zero;

        int resWidth = 768;
        int resHeight = 1024;

        Messenger.DispatchEvent("event_capture_start");

        // A temporary texture with a 16-bit depth buffer. It is released at the end.
        RenderTexture rt = RenderTexture.GetTemporary(resWidth, resHeight, 16);
        rt.autoGenerateMips = false;
        GameObject go = new GameObject();
        Camera snapCamera = go.AddComponent<Camera>();
        snapCamera.clearFlags = Camera.main.clearFlags;
        snapCamera.backgroundColor = Camera.main.backgroundColor;
        snapCamera.orthographic = Camera.main.orthographic;
        snapCamera.orthographicSize = Camera.main.orthographicSize;
        snapCamera.transform.position = new Vector3(camPos.x, camPos.y, Camera.main.transform.position.z);
        // Only objects on the "CaptureDesign" layer appear in the snapshot.
        snapCamera.cullingMask = 1 << LayerMask.NameToLayer("CaptureDesign");
        snapCamera.targetTexture = rt;

        snapCamera.Render();
        // The target texture is detached before the camera object is destroyed.
        snapCamera.targetTexture = null;
        Destroy(go);

        // restore
        designTf.SetParent(oldPt);
        designTf.localScale = oldScale;
        designTf.localPosition = oldPos;

        // ReadPixels reads from the active render texture, so rt is made active and the old one is
        // put back afterwards.
        RenderTexture oldActive = RenderTexture.active;
        RenderTexture.active = rt;

        // The float size is cut down to whole pixels.
        Texture2D tex = new Texture2D((int)targetSize.x, (int)targetSize.y, TextureFormat.ARGB32, false);

        var v3 = GetSaveImageZoneOrigin();
        var leftTop = new Vector2(v3.x, v3.y);
        tex.ReadPixels(new Rect(v3.x, v3.y, targetSize.x, targetSize.y), 0, 0);
        tex.Apply();
        RenderTexture.active = oldActive;

        // These events bracket the capture for any listeners.
        Messenger.DispatchEvent("event_capture_end");

        PerformKit.SaveRenderTextureToPNG(rt, "test", leftTop, targetSize);

        if (rt != null)
        {
            // The temporary texture can be released because ReadPixels has already copied its
            // pixels into tex.
            RenderTexture.ReleaseTemporary(rt);
        }

        return tex;
    }
}
