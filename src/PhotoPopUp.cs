/*
 * Shows a screenshot popup: once the base popup's preload is done, it hides itself, captures the
 * screen with a logo overlay, shows the capture and lets the player save it to the photo album
 * through PluginManager. Start parks the container off-screen or at zero scale and waits for
 * preloading. PreLoadComplete assigns the sprites and puts the container back, and OnShow then
 * launches the Init coroutine that takes the capture. The JPEG bytes kept in m_bytes are written
 * to a local file and later handed to the album save. Plugin save and share events are subscribed
 * only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
public class PhotoPopUp : BasePopUp {
	public static PhotoPopUp Instance;
	public Image bg;
	public Image btn_close;
	public Image btn_download;
	public RawImage pic;
	public GameObject logoPrefab;
	/// <summary>
	/// JPEG encoding of the latest capture, filled at the end of Init and read by SaveToLocal and
	/// by the album save in OnClickDown.
	/// </summary>
	byte[] m_bytes;
	string m_tempPath;
	Vector3 m_ContainerPos2;
	private void Awake(){
		Instance = this;
	}
	protected override IEnumerator Start(){
		// Graphics listed in animDisables stop receiving raycasts so they cannot be clicked while
		// the popup opens; null entries are skipped.
		Graphic[] graphics = animDisables;

		for(int i = 0; i<graphics.Length;i++)
		{
			Graphic g = graphics[i];
			if( g != null ){
				g.raycastTarget = false;
			}
		}


		container.gameObject.SetActive(false);
		// World position saved here is written back as position in PreLoadComplete.
		m_ContainerPos2 = container.position;
		mask.color = new Color(0,0,0,0);
		if(animType == AnimType.TopToCenter){
			container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200);
		}else{
			container.localScale = Vector3.zero;
		}

		//等待打开动画
		if(animType == AnimType.TopToCenter){
			yield return new WaitForSeconds(0f);
		}else{
			yield return new WaitForSeconds(0f);
		}

		//等待 预加载是否已完成
		while(checkViewLoaded!=null && !checkViewLoaded.isPreloaded){
			yield return new WaitForEndOfFrame();
		}

		StartPreLoad();
	}
	public override IEnumerator PreLoadComplete(){
		OnStart();

        yield return new WaitForSeconds(0f);
		container.position = m_ContainerPos2;
		container.localScale = Vector3.one;
		OnShow();
	}
	protected override void OnStart()
	{
		base.OnStart();
		bg.sprite = loadedSprite["UI/Share/bg.png"];
		btn_close.sprite = loadedSprite["UI/Share/btn_close.png"];
		btn_download.sprite = loadedSprite["UI/Share/download.png"];
		pic.gameObject.SetActive(false);

		// Zero offsets make the popup's RectTransform edges coincide with its anchors.
		transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
	}

	protected override void OnShow()
	{
		base.OnShow();
		StartCoroutine(Init());
	}
	IEnumerator Init(){
		// Both fitters take the screen's width-to-height ratio so the background and the captured
		// picture keep the screen's shape, e.g. 1920 by 1080 gives about 1.78.
		bg.GetComponent<AspectRatioFitter>().aspectRatio = (float)Screen.width/(float)Screen.height;
		pic.GetComponent<AspectRatioFitter>().aspectRatio = (float)Screen.width/(float)Screen.height;

		// Scaling the popup to zero keeps it out of the screenshot; it is set back to one right
		// after the capture.
		transform.localScale = Vector3.zero;

		Messenger.DispatchEvent("event_capture_start");
		Canvas mainCanvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        var oldDistance = mainCanvas.planeDistance;
        // The main, game and reference canvases are pushed to plane distance 1000 for the capture,
        // and their old distances are restored afterwards; the game and reference canvases are
        // optional and are skipped when no object carries their tag.
        mainCanvas.planeDistance = 1000;
		mainCanvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);

		GameObject temp = GameObject.FindGameObjectWithTag("GameCanvas");
		Canvas gameCanvas = null;
		if( temp ){
			gameCanvas = temp.GetComponent<Canvas>();
		}
		float distGame = 0;
		if( gameCanvas ){
			distGame = gameCanvas.planeDistance;
			gameCanvas.planeDistance = 1000;
		}

		GameObject temp1 = GameObject.FindGameObjectWithTag("RefCanvas");
		Canvas gameRefCanvas = null;
		if( temp1 ){
			gameRefCanvas = temp1.GetComponent<Canvas>();
		}
		float distRef = 0;
		if( gameRefCanvas ){
			distRef = gameRefCanvas.planeDistance;
			gameRefCanvas.planeDistance = 1000;
		}

		// The logo exists only for the captured frame and is destroyed right after the pixels are
		// read.
		GameObject logo = Instantiate(logoPrefab);




		// Reading after WaitForEndOfFrame gets the fully rendered frame, logo included.
		yield return new WaitForEndOfFrame();
		Texture2D temXtxt = Capture();
		Destroy(logo.gameObject);
		yield return new WaitForEndOfFrame();
        transform.localScale = Vector3.one;
        mainCanvas.planeDistance = oldDistance;
        mainCanvas.SendMessage("OnCameraOver", SendMessageOptions.DontRequireReceiver);

        if (gameCanvas){
			gameCanvas.planeDistance = distGame;
		}
		if (gameRefCanvas){
			gameRefCanvas.planeDistance = distRef;
		}
		Messenger.DispatchEvent("event_capture_end");

		// A 2048 by 2048 image centred on the main canvas fades to transparent in 0.25 seconds and
		// then destroys itself, giving a flash after the capture.
		GameObject go = new GameObject("__temp");
		Image img = go.AddComponent<Image>();
		img.rectTransform.sizeDelta = new Vector2(2048, 2048);

		go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		img.DOFade(0, 0.25f).OnComplete(()=>{
			Destroy(go);
		});

		yield return new WaitForSeconds(0.1f);
		pic.texture = temXtxt;
		yield return new WaitForSeconds(0.1f);


		mask.color = new Color(0,0,0,0.5f);

		pic.gameObject.SetActive(true);
		container.gameObject.SetActive(true);
		// JPEG at quality 90, which SaveToLocal then writes to disk.
		m_bytes = temXtxt.EncodeToJPG(90);
		m_tempPath = SaveToLocal();
	}
	void OnEnable(){
		PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
		PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
		PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
		PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
	}
	void OnDisable(){
		PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
		PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
		PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
		PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
	}

	void OnShareDidSuccessed(){
		PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
	}

	void OnShareDidFailed(){
		PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
	}

	/// <summary>
	/// Only a successful save closes the popup; the failure handlers show an alert and leave it
	/// open.
	/// </summary>
	void OnImageSaveFailed(){
		PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
	}

	void OnImageSaveSuccessed(){
		PluginManager.Instance.internalSDk.popAlertDialog("Photo saved in album.");
		Close();
	}

	Texture2D Capture(){
		int oritationWidth = Screen.width;
		int oritationHeight = Screen.height;

		// Reads the whole screen into a new RGB24 texture without mipmaps; it has to run after
		// WaitForEndOfFrame so the read sees the rendered frame, and Apply uploads the pixels so
		// the RawImage can show them.
		Texture2D temXtxt = new Texture2D (oritationWidth, oritationHeight,  TextureFormat.RGB24, false);
		temXtxt.ReadPixels(new Rect(0, 0, oritationWidth, oritationHeight), 0, 0, false);
		temXtxt.Apply ();
		return temXtxt;
	}

	public void OnClickClose(){
		GameAudio.Instance.PlayCloseButton();
		Close();
	}
	public void OnClickDown(){
		GameAudio.Instance.PlayCommonButton();
        // The callback is stored before RequestPermission runs; when permission is granted the
        // JPEG bytes go to the album save, and when it is refused the failure alert appears only
        // on Android.
        PluginManager.Instance.OnPermissionAction = (bool value, string str) => {
            if (value)
            {
                PluginManager.Instance.sharePlugin.SaveImage("School Date Makeup Artist", m_bytes, m_bytes.Length); 
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    OnImageSaveFailed();
                }
            }
        };
        PluginManager.Instance.RequestPermission();
    }
    string SaveToLocal(){
		if (m_bytes != null && m_bytes.Length > 0) {
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
				// In the editor, Application.dataPath ends in the Assets folder, so dropping its
				// last six characters puts the file in the project folder; on devices the
				// persistent data folder is used, and null is returned when there are no bytes.
				string path = Application.dataPath.Substring (0, Application.dataPath.Length - 6) + "/screenshot.png";
				System.IO.File.WriteAllBytes(path, m_bytes);
				return path;
			} else {
				string path = Application.persistentDataPath + "/screenshot.png";
				System.IO.File.WriteAllBytes(path, m_bytes);
				return path;
			}
		}
        return null;
	}
	void OnDestroy()
    {
        // The captured texture was created at runtime, so it is destroyed here to free its memory.
        Destroy(pic.texture);
        m_bytes = null;
    }
}
