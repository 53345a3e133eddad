/*
 * Shows a screenshot of the current scene in a popup and lets the player save it to the photo
 * album, or finish with one of two choices. Start hides and parks the container, waits for
 * preloading, and BasePopUp's flow then calls PreLoadComplete, OnStart and OnShow. Init hides this
 * popup, temporarily changes canvas plane distances, adds a logo for one frame and reads the
 * screen into a texture. It then encodes that texture to JPG bytes that a file copy and the save
 * button both use. Save and share results come back through PluginManager events, which are
 * subscribed only while the object is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;


public class Lv7PhotoPopup2 : BasePopUp
{
	/// <summary>
	/// Set in Awake, so it points at whichever instance woke most recently.
	/// </summary>
	public static Lv7PhotoPopup2 Instance;

	public Image bg;
	public Image btn_close;
	public Image btn_download;
	public RawImage pic;

	/// <summary>
	/// Records which finishing button was pressed: 1 for try more, 2 for post.
	/// </summary>
	public int m_btnIndex = 1;

	public GameObject logoPrefab;

	/// <summary>
	/// JPG bytes of the captured photo; null until Init finishes and cleared in OnDestroy.
	/// </summary>
	private byte[] m_bytes;

	private string m_tempPath;
	private bool m_isCompleted;
	private bool m_closed;

	/// <summary>
	/// SetCloseDelegate replaces any subscribers; Complete invokes it when the popup closes.
	/// </summary>
	public event Action<bool> m_closeCallBack;

	public bool isComplete
	{
		get { return m_isCompleted; }
	}

	void Awake()
	{
		Instance = this;
	}

	protected override IEnumerator Start()
	{
		container.gameObject.SetActive(false);
		// Saves the designed position so PreLoadComplete can restore it after the entry offset
		// below.
		m_ContainerPos2 = container.position;


		foreach (var go in animDisables)
		{
			if (go != null) go.raycastTarget = false;
		}

		mask.color = new Color(0, 0, 0, 0);

		if (animType == AnimType.TopToCenter)
		{
			// Puts the container off-screen above the view for the top-to-center entry; other
			// types start at zero scale.
			container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200);
		}
		else
		{
			container.transform.localScale = Vector3.zero;
		}

		if (animType == AnimType.TopToCenter)
		{
			yield return new WaitForSeconds(0);
		}
		else
		{
			yield return new WaitForSeconds(0);
		}

		// Waits frame by frame until the referenced view reports it is preloaded; if none is set,
		// it goes straight on.
		while (checkViewLoaded && !checkViewLoaded.isPreloaded)
		{
			yield return new WaitForEndOfFrame();
		}

		StartPreLoad();
	}

	public override IEnumerator PreLoadComplete()
	{
		OnStart();

		yield return new WaitForSeconds(0);

		// Undoes the off-screen position and zero scale from Start so the container shows in
		// place.
		container.position = m_ContainerPos2;
		container.localScale = Vector3.one;
		OnShow();
	}

	protected override void OnStart()
	{
		base.OnStart();

		pic.gameObject.SetActive(false);

		// Zero offsets stretch this RectTransform to fill its parent.
		transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
	}

	protected override void OnShow()
	{
		base.OnShow();

		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		// Both fitters use the screen ratio, e.g. 1920/1080 ≈ 1.78, so the shown photo keeps the
		// captured shape.
		bg.GetComponent<AspectRatioFitter>().aspectRatio = (float)Screen.width / (float)Screen.height;
		pic.GetComponent<AspectRatioFitter>().aspectRatio = (float)Screen.width / (float)Screen.height;

		// Scaling the popup to zero keeps it out of the screenshot; it comes back to full scale
		// after the capture.
		transform.localScale = Vector3.zero;
		Messenger.DispatchEvent("event_capture_start");

		var canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
		var planeDistance = canvas.planeDistance;
		// The old plane distance is kept in a local and restored after capture; the other two
		// canvases, if tagged and present, get the same treatment.
		canvas.planeDistance = 1000;
		canvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);

		var gameCanvasGo = GameObject.FindGameObjectWithTag("GameCanvas");
		Canvas gameCanvas = null;
		if (gameCanvasGo)
		{
			gameCanvas = gameCanvasGo.GetComponent<Canvas>();
		}
		float gameCanvasPlaneDistance = 0;
		if (gameCanvas)
		{
			gameCanvasPlaneDistance = gameCanvas.planeDistance;
			gameCanvas.planeDistance = 1000;
		}

		var refCanvasGo = GameObject.FindGameObjectWithTag("RefCanvas");
		Canvas refCanvas = null;
		if (refCanvasGo)
		{
			refCanvas = refCanvasGo.GetComponent<Canvas>();
		}
		float refCanvasPlaneDistance = 0;
		if (refCanvas)
		{
			refCanvasPlaneDistance = refCanvas.planeDistance;
			refCanvas.planeDistance = 1000;
		}

		// The logo exists only for the captured frame and is destroyed right after, so it appears
		// in the photo but not on screen.
		GameObject go = Instantiate(logoPrefab) as GameObject;

		// ReadPixels must run after rendering finishes, which is why the capture waits for end of
		// frame.
		yield return new WaitForEndOfFrame();
		var t = Capture();

		Destroy(go.gameObject);

		yield return new WaitForEndOfFrame();

		transform.localScale = Vector3.one;
		canvas.planeDistance = planeDistance;
		canvas.SendMessage("OnCameraOver", SendMessageOptions.DontRequireReceiver);
		if (gameCanvas)
		{
			gameCanvas.planeDistance = gameCanvasPlaneDistance;
		}
		if (refCanvas)
		{
			refCanvas.planeDistance = refCanvasPlaneDistance;
		}

		Messenger.DispatchEvent("event_capture_end");

		// A full-size white image under the main canvas fades out over 0.25 s and is then
		// destroyed, giving a camera-flash effect.
		var picGo = new GameObject("__temp");
		var image = picGo.AddComponent<Image>();
		image.rectTransform.sizeDelta = new Vector2(2048, 2048);
		picGo.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		picGo.transform.localScale = Vector3.one;
		picGo.transform.localPosition = Vector3.zero;
		image.DOFade(0, 0.25f).OnComplete(() => Destroy(picGo));

		yield return new WaitForSeconds(0.1f);

		pic.texture = t;
		yield return new WaitForSeconds(0.1f);

		mask.color = new Color(0, 0, 0, 0.5f);
		pic.gameObject.SetActive(true);
		container.gameObject.SetActive(true);
		// Quality 90 on a 0–100 scale; these bytes serve both the saved file and the album save.
		m_bytes = t.EncodeToJPG(90);

		m_tempPath = SaveToLocal();
	}

	void OnEnable()
	{
		PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
		PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
		PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
		PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
	}

	void OnDisable()
	{
		PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
		PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
		PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
		PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
	}

	void OnShareDidSuccessed()
	{
		// These handlers only show an alert dialog; a successful album save also closes the popup.
		PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
	}

	void OnShareDidFailed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
	}

	void OnImageSaveFailed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
	}

	void OnImageSaveSuccessed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog("Photo saved in album.");
		Close();
	}

	Texture2D Capture()
	{
		// RGB24 with no mipmaps and screen-sized, so the texture matches the area ReadPixels
		// copies.
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		tex.Apply();

		return tex;
	}


	#region Event

	public void OnClickClose()
	{
		GameAudio.Instance.PlayCloseButton();
		Close();
	}


	private Vector3 m_ContainerPos2;

	/// <summary>
	/// Raises the click down event.
	/// </summary>
	public void OnClickDown()
	{
		GameAudio.Instance.PlayCommonButton();
		// The callback is assigned before the request so the result can reach it; it depends on
		// m_bytes from Init. On denial, only Android shows the failure dialog.
		PluginManager.Instance.OnPermissionAction = (value, str) =>
		{
			if(value)
			{
				PluginManager.Instance.sharePlugin.SaveImage("School Date Makeup Artist", m_bytes, m_bytes.Length);
			}
			else
			{
				if(Application.platform == RuntimePlatform.Android)
				{
					OnImageSaveFailed();
				}
			}
		};
		PluginManager.Instance.RequestPermission();
	}

	public void OnClickTryMore()
	{
		m_btnIndex = 1;
		StartCoroutine(Complete(true));
	}

	public void OnClickPost()
	{
		m_btnIndex = 2;
		StartCoroutine(Complete(true));
	}

	protected virtual IEnumerator Complete(bool finish)
	{
		m_closed = true;

		yield return new WaitForSeconds(0.0f);
		BlockLayer.Remove(0);
		// The listener runs on close and passes finish to the close callback if one is set.
		onCloseEvent.AddListener(() =>
		{
			if (m_closeCallBack != null)
			{
				m_closeCallBack(finish);
			}
		});

		m_isCompleted = true;
		Close();
	}

	/// <summary>
	/// Sets the close delegate.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCloseDelegate(Action<bool> callback)
	{
		// Plain assignment drops every earlier subscriber, so only this callback stays.
		m_closeCallBack = null;
		m_closeCallBack = callback;
	}

	string SaveToLocal()
	{
		if (m_bytes != null && m_bytes.Length > 0)
		{
			if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				// Removes the last six characters of the data path (in the editor, the trailing
				// "Assets"), so the file lands in the project folder instead of under Assets.
				var path = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.png";
				System.IO.File.WriteAllBytes(path, m_bytes);
				return path;
			}
			else
			{
				var path = Application.persistentDataPath + "/screenshot.png";
				System.IO.File.WriteAllBytes(path, m_bytes);
				return path;
			}
		}
		else
		{
			// With no bytes, nothing is written and the path stays null.
			return null;
		}
	}

	private void OnDestroy()
	{
		// The texture built by Capture is destroyed here.
		UnityEngine.Object.Destroy(pic.texture);
		m_bytes = null;
	}

	#endregion
}
