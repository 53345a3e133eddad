/*
 * Renders selected layers of a scene region offscreen and saves part of the result as an image.
 * SaveLayersImage moves the content container to the world origin under the main camera's parent
 * and renders it with a temporary camera into a 768x1024 temporary render texture. It then
 * restores the container and turns the zone's marker children into a pixel rectangle with the two
 * zone helpers. That rectangle is read and passed with the texture to PerformKit for saving. Init
 * forwards to the overridable OnInit, and OnStart is an empty hook for subclasses.
 */
using UnityEngine;
using DG.Tweening;

public class BaseSalonView : BaseView
{
    public void Init()
    {
        OnInit();
    }

    public virtual void OnInit()
    { 
    }

    public virtual void OnStart()
    {
    }

    /// <summary>
    /// Converts the box between markers p1 and p2 into pixels, taking the horizontal span between
    /// r1 and r2 as 768 pixels, the capture width. For example, r1.x = -3 and r2.x = 3 give ratio
    /// 128, so a p1–p2 box of 2 by 3 world units becomes 256 by 384 pixels.
    /// </summary>
    private Vector2 GetSaveImageZoneSize(Transform zone)
    {
        Transform p1 = TransformKit.findChild(zone, "p1");
        Transform p2 = TransformKit.findChild(zone, "p2");
        Transform r1 = TransformKit.findChild(zone, "r1");
        Transform p11 = TransformKit.findChild(zone, "r2");

        Vector3 p1Pos = p1.position;
        Vector3 p2Pos = p2.position;
        Vector3 r1Pos = r1.position;
        Vector3 r2Pos = p11.position;

        Vector2 p1Pos2 = Camera.main.WorldToViewportPoint(p1Pos);
        Vector2 p2Pos1 = Camera.main.WorldToViewportPoint(p2Pos);

        float ratio = 768.0f / Mathf.Abs(r2Pos.x - r1Pos.x);

        Vector2 size = (new Vector2(Mathf.Abs(p2Pos.x - p1Pos.x), Mathf.Abs(p1Pos.y - p2Pos.y))) * ratio;

        return size;
    }

    /// <summary>
    /// Gives p1's offset from r1 in pixels, using the same 768-per-r1–r2-span ratio as the size
    /// helper, so the two results describe one rectangle in the capture. For example, with ratio
    /// 128, p1 lying 1 unit right of r1 and 2 units away from it vertically gives origin (128,
    /// 256).
    /// </summary>
    private Vector2 GetSaveImageZoneOrigin(Transform zone)
    {
        Transform p1 = TransformKit.findChild(zone, "p1");
        Transform p2 = TransformKit.findChild(zone, "p2");
        Transform r1 = TransformKit.findChild(zone, "r1");
        Transform p11 = TransformKit.findChild(zone, "r2");

        Vector3 p1Pos = p1.position;
        Vector3 p2Pos = p2.position;
        Vector3 r1Pos = r1.position;
        Vector3 r2Pos = p11.position;

        float ratio = 768.0f / Mathf.Abs(r2Pos.x - r1Pos.x);

        Vector3 origin = new Vector3(Mathf.Abs(p1Pos.x - r1Pos.x), Mathf.Abs(p1Pos.y - r1Pos.y), 0) * ratio;
        return origin;
    }

    /// <summary>
    /// 保存图片
    /// </summary>
    /// <param name="maskLayer">Mask layer.</param>
    /// <param name="saveImageZone">保存图片的区域</param>
    public void SaveLayersImage(int maskLayer, string imageName, Transform saveImageContainer, Transform saveImageZone)
    {
        // The zone size is measured before the container is moved, so it reflects the markers'
        // on-screen layout.
        Vector2 saveImageSize = GetSaveImageZoneSize(saveImageZone);
        //记录原节点信息
        Transform oldParent = saveImageContainer.parent;
        Vector3 oldLocalPosition = saveImageContainer.localPosition;
        Vector3 oldLocalScale = saveImageContainer.localScale;

        // The old parent, position and scale saved above let the content be put back after
        // rendering; until then it sits at world origin, where the capture camera is aimed.
        saveImageContainer.SetParent(Camera.main.transform.parent);
        //变换坐标和缩放，使其与相机视角一致
        saveImageContainer.localScale = Vector3.one;
        saveImageContainer.position = Vector3.zero;
        //确定截图原点
        Vector3 origin = new Vector3(0, 0, 0);

        //截图大小指定为768x1024
        Vector2 captureImageSize = new Vector2(768, 1024);

        // Start and end events bracket the render and readback, so listeners can react only while
        // the capture runs.
        Messenger.DispatchEvent("event_capture_start"); ;

        //创建贴图
        RenderTexture rt = RenderTexture.GetTemporary((int)captureImageSize.x, (int)captureImageSize.y, 16, RenderTextureFormat.ARGB32);
        rt.autoGenerateMips = false;

        //创建截图相机
        GameObject captureCamObj = new GameObject();
        // The temporary camera copies only clear settings and orthographic projection from the
        // main camera, so the scene is framed at the same world scale.
        Camera captureCam = captureCamObj.AddComponent<Camera>();

        //拷贝主相机属性
        captureCam.clearFlags = Camera.main.clearFlags;
        captureCam.backgroundColor = Camera.main.backgroundColor;
        captureCam.orthographic = Camera.main.orthographic;
        captureCam.orthographicSize = Camera.main.orthographicSize;

        //调整相机原点与截图原点对齐，通过该位置就可以截取需要的任意一部分
        captureCam.transform.position = new Vector3(origin.x, origin.y, Camera.main.transform.position.z);
        //指定Mask，即可指定显示内容
        captureCam.cullingMask = maskLayer;
        // The culling mask and target texture together mean only the requested layers end up in
        // rt.
        captureCam.targetTexture = rt;

        //开始渲染
        captureCam.Render();
        captureCam.targetTexture = null;

        // The camera is needed only for the single Render call above, so it is destroyed right
        // after.
        GameObject.Destroy(captureCamObj);

        //恢复原节点信息
        saveImageContainer.SetParent(oldParent);
        saveImageContainer.localScale = oldLocalScale;
        saveImageContainer.localPosition = oldLocalPosition;
        //读取贴图到图片
        RenderTexture currentRT = RenderTexture.active;
        // ReadPixels reads from the active render texture, so rt is made active here and the
        // previous one is restored afterwards.
        RenderTexture.active = rt;
        Texture2D texture = new Texture2D((int)saveImageSize.x, (int)saveImageSize.y, TextureFormat.RGB24, false);

        Vector3 savePos = GetSaveImageZoneOrigin(saveImageZone);
        Vector2 posRect = new Vector2(savePos.x, savePos.y);
        // The read rectangle starts at the zone origin and has the zone size, both in pixel units
        // of the 768-wide capture.
        texture.ReadPixels(new Rect(savePos.x, savePos.y, saveImageSize.x, saveImageSize.y), 0, 0);
        texture.Apply();
        Destroy(texture);
        RenderTexture.active = currentRT;
        Messenger.DispatchEvent("event_capture_end"); ;
        //保存png到相册
        PerformKit.SaveRenderTextureToPNG(rt, imageName, posRect, saveImageSize);
        // rt goes back to the temporary pool only once it has been read and saved.
        if (rt)
        {
            RenderTexture.ReleaseTemporary(rt);
        }
    }
}
