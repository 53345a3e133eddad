/*
 * Keeps one persistent global object that applies frame-rate and multi-touch settings at startup
 * and, when the app returns to the foreground, may show a fullscreen ad behind a blocking layer.
 * The Instance getter creates the object on demand, and Awake claims the static slot and discards
 * later copies. The foreground handler subscribes a one-shot callback that lifts the blocking
 * layer when the fullscreen ad is about to be removed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace ADFix
{
	public class GlobalManager : MonoBehaviour
	{
		static GlobalManager m_instance;
		public int frameRate = 60;
		public bool multiTouchEnabled;

		public UnityEvent onAppResume;
		public UnityEvent onInterstitialWillShow;

		public static GlobalManager Instance
		{
			get
			{
				// AddComponent runs Awake at once, which stores the new component in m_instance,
				// so the returned value and later calls agree.
				if (m_instance == null) {
					GameObject go = new GameObject("[GlobalManager]");
					return go.AddComponent<GlobalManager>();
				}
				return m_instance;
			}
		}

		void Awake()
		{
			// A second copy, for example one placed in a later scene, destroys itself so the first
			// one stays the only instance.
			if (m_instance) {
				Destroy(gameObject);
				return;
			}
			name = "[GlobalManager]";
			m_instance = this;
			DontDestroyOnLoad(gameObject);

			Application.targetFrameRate = frameRate;
			Input.multiTouchEnabled = multiTouchEnabled;
		}

		void OnApplicationWillEnterForeground()
		{
			if (onAppResume != null) {
				onAppResume.Invoke ();
			}

            if (!PluginManager.Instance.IsAdRemovedByIAP)
            {
                // A build index greater than showBannerSceneIdx - 1 means at or above it: with an
                // index of 2, scene 2 qualifies and scene 1 does not.
                if (SceneManager.GetActiveScene().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1 && !PluginManager.Instance.isIap && !PluginManager.Instance.CheckScreenAdIsShowed())
                {
                    if (GameDataManager.Instance.blockLayerAds != null)
                    {
                        GameDataManager.Instance.blockLayerAds.Show();
                    }

                    // Removing before adding keeps the handler subscribed at most once across
                    // repeated resumes.
                    PluginManager.Instance.OnAdsWillRemoveHandler -= adsWillRemoveHandler;
                    PluginManager.Instance.OnAdsWillRemoveHandler += adsWillRemoveHandler;
                    if (PluginManager.Instance.adsPlugin.ShowAd(AdType.FULLSCREEN_ADS))
                    {
                        if (onInterstitialWillShow != null)
                        {
                            onInterstitialWillShow.Invoke();
                        }
                    }
                    else
                    {
                        // When ShowAd returns false, the blocking layer shown above is taken down
                        // right away instead of waiting for the handler.
                        if (GameDataManager.Instance.blockLayerAds != null)
                        {
                            GameDataManager.Instance.blockLayerAds.Remove();
                        }
                    }
                }
            }
            
		}

        private void adsWillRemoveHandler(AdType t)
        {
            if (t == AdType.FULLSCREEN_ADS)
            {
                if (GameDataManager.Instance.blockLayerAds != null)
                {
                    GameDataManager.Instance.blockLayerAds.Remove();
                }
                PluginManager.Instance.OnAdsWillRemoveHandler -= adsWillRemoveHandler;
            }
        }

    }
}
