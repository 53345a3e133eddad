/*
 * Sends every sound through AudioManager.Instance.PlaySoundEffect from a lazily created single
 * instance, using fixed resource paths. Named methods map UI events to clips, PlayVO picks a voice
 * line by its 1-based position in m_voPaths, and PlayRandomSound plays a praise clip on only every
 * third call. m_randCount and m_soundIndex carry state between PlayRandomSound calls, so the
 * throttle and the no-repeat rule span the whole run.
 */
using UnityEngine;
using Common.Util;

public class GameAudio {

    static GameAudio uniqueInstance;

    protected string[] sounds_random = new string[]{
        "VO/random/Amazing!",
        "VO/random/Awesome!",
        "VO/random/Fabulous!",
        "VO/random/Fantastic!",
        "VO/random/Good choice!",
        "VO/random/Gorgeous!",
        "VO/random/I love it!",
        "VO/random/Perfect!",
        "VO/random/Try more!",
        "VO/random/Wow!",
    };
    /// <summary>
    /// Index of the last random clip played; -1 lets the first pick be any clip.
    /// </summary>
    int m_soundIndex = -1;

    /// <summary>
    /// Period of PlayRandomSound: a clip plays once every randCount calls.
    /// </summary>
    protected int randCount = 3;
    /// <summary>
    /// Starting at randCount makes the first call play: the counter becomes 4, wraps to 0 and
    /// plays. Calls two and three raise it to 1 and 2 and stay silent, and call four wraps it
    /// again.
    /// </summary>
    int m_randCount = 3;

    /// <summary>
    /// Fifty-nine paths: positions 1–49 are numbered lines and 50–59 repeat the random praise
    /// clips, so PlayVO accepts 1 to 59. Several paths end in a non-breaking space that is part of
    /// the resource name.
    /// </summary>
    string[] m_voPaths = new string[]{
        "VO/1-School Date M",
        "VO/2-School party",
        "VO/3-Choose your c",
        "VO/4-Jessica\u00A0",
        "VO/5-Madison\u00A0",
        "VO/6-Sara\u00A0",
        "VO/7-Hair Stylist",
        "VO/8-Spa",
        "VO/9-Makeup",
        "VO/10-Manicure",
        "VO/11-Dress up",
        "VO/12-Design Studi",
        "VO/13-Photo studio",
        "VO/14-Store",
        "VO/15-Let's wash t",
        "VO/16-Dry my hair!",
        "VO/17-Choose a per",
        "VO/18-Choose a col",
        "VO/19-I really nee",
        "VO/20-My eyebrow i",
        "VO/21-Get rid of t",
        "VO/22-I need a nos",
        "VO/23-Let's DIY yo",
        "VO/24-Apply it on!",
        "VO/25-Nice and cle",
        "VO/26-Let's design",
        "VO/27-I need some",
        "VO/28-Wow, these e",
        "VO/29-Let's design",
        "VO/30-Get rid of t",
        "VO/31-Trim my nail",
        "VO/32-Which nail s",
        "VO/33-It's time to",
        "VO/34-I need a nic",
        "VO/35-A dress also",
        "VO/36-Put your hee",
        "VO/37-I love it!",
        "VO/38-Let's get cr",
        "VO/39-Chooes a sty",
        "VO/40-Wipe it clea",
        "VO/41-Fix these cr",
        "VO/42-Choose your",
        "VO/43-Lovely!",
        "VO/44-Choose your",
        "VO/45-Hey, I saw y",
        "VO/46-Wow, thanks",
        "VO/47-I wonder if",
        "VO/48-Yeah! That’s",
        "VO/49-Great!! I’ll",
        "VO/random/Amazing!",
        "VO/random/Awesome!",
        "VO/random/Fabulous!",
        "VO/random/Fantastic!",
        "VO/random/Good choice!",
        "VO/random/Gorgeous!",
        "VO/random/I love it!",
        "VO/random/Perfect!",
        "VO/random/Try more!",
        "VO/random/Wow!"
    };

	private GameAudio() {

	}

	public static GameAudio Instance {
		get {
			if (uniqueInstance == null) {
				uniqueInstance = new GameAudio ();
			}
			return uniqueInstance;
		}
	}

    public void PlaySound(string path,float volume = 1,float delay = 0)
    {
        AudioManager.Instance.PlaySoundEffect(path, volume, delay);
    }

    public void PlaySlideIn(float delay = 0)
    {
        PlaySound("Sound/swish3",1,delay);
    }

    public void PlayCommonButton()
    {
        PlaySound("Sound/button_common");
    }

    /// <summary>
    /// Touch, close and toggle all reuse the common button clip, so changing PlayCommonButton
    /// changes all three.
    /// </summary>
    public void PlayTouchButton()
    {
        PlayCommonButton();
    }

    public void PlayCloseButton()
    {
        PlayCommonButton();
    }

    public void PlayToggleButton()
    {
        PlayCommonButton();
    }

    public void PlayMenuItemButton()
    {
        PlaySound("Sound/button_item");
    }

    public void PlayCameraButton()
    {
        PlaySound("Sound/camera");
    }

    public void PlayNextButton()
    {
        PlaySound("Sound/button_next");
    }

    public void PlayToolPickup()
    {
        PlaySound("Sound/tool_pickup");
    }

    public void PlayToolDrop()
    {
        PlaySound("Sound/tool_drop");
    }

    public void PlayToolComplete()
    {
        PlaySound("Sound/tool_complete");
    }

    public void PlayToolTick()
    {
        PlaySound("UI/key_unlock");
    }

    public void PlaySidebar()
    {
        PlaySound("Sound/sidebar");
    }

    public void PlayBenchChangePage()
    {
        PlaySound("Sound/swish3");
    }

    public void PlayPopupOpen()
    {
        PlaySound("Sound/popup_open");
    }

    public void PlayPopupClose()
    {
        PlaySound("Sound/popup_close");
    }

	public void PlayMinigameClickRight(){
		PlaySound("Sound/bounce10");
	}

	public void PlayMinigameClickError(){
		PlaySound("Sound/wrongitem");
	}

	public void ResetSoundRandCount(){
	}

	public void PlayRandomSound(){

        string[] theSounds = sounds_random;
        if (theSounds == null)
        {
            return;
        }
		m_randCount ++;

		if (m_randCount >= randCount) {
			m_randCount = 0;
		}

		if (m_randCount == 0) {
			// Redraws until the index differs from the last one, so the same clip never plays
			// twice in a row; this needs at least two clips in the array.
			while(true){
				int ri = Random.Range(0,theSounds.Length);
				if (m_soundIndex != ri) {
					m_soundIndex = ri;
					break;
				}
			}
            PlaySound(theSounds[m_soundIndex]);
		}
	}

	public void PlayRandomSoundImmediately(){
    }

    public void PlayRandomSoundOnce(string[] aSounds)
    {
        // This method has no throttle or repeat check. Random.Range with int bounds excludes the
        // upper bound, so every index from 0 to Length-1 is reachable.
        if (aSounds.Length <= 0)
        {
            return;
        }
        int ri = Random.Range(0, aSounds.Length);
        PlaySound(aSounds[ri]);
    }

    /// <summary>
    /// A call with only an index binds to this overload rather than the optional-parameter one, and
    /// plays at full volume with no delay.
    /// </summary>
    public void PlayVO(int index)
    {
        PlayVO(index, 1f);
    }
	/// <summary>
	/// Plays the VO.
	/// Index corresponds to the positional order of each line in the VO file
	/// starting at 1
	/// </summary>
	/// <param name="index">Index.</param>
    public void PlayVO(int index, float volume = 1f, float delay = 0f)
    {
        // Index 0, negative indexes and anything past 59 only log a message and return, without
        // playing anything.
        if (index <=0 || index > m_voPaths.Length)
        {
            Debug.Log("####  No VO found ####");
            return;
        }
        AudioManager.Instance.PlaySoundEffect(m_voPaths[index-1], volume, delay);
    }
}
