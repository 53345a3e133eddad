using UnityEngine;

/// <summary>
/// Base class for hint animations; subclasses fill in the animation methods.
/// </summary>
public class BaseTip : MonoBehaviour {
    #region Tip参数

    /// <summary>
    /// Once set through SetFinish this is never cleared here, and helpers skip finished tips.
    /// </summary>
    private bool m_finish;
    /// <summary>
    /// 是否完成
    /// </summary>
    public bool finish{
        get {
            return m_finish;
        }
    }
    /// <summary>
    /// 动画间隔时间
    /// </summary>
    public float m_intervalTime = 0.5f;
    /// <summary>
    /// 动画速度
    /// </summary>
    public float m_speed = 1;
    /// <summary>
    /// 动画开始延时
    /// </summary>
    public float m_delayTime = 0;
    /// <summary>
    /// -1 无限循环
    /// </summary>
    public int m_times = -1;

    #endregion

    // Use this for initialization
    void Start () {	
	}
	
	// Update is called once per frame
	void Update () {	
	}

    public void Init()
    {
        OnInit();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void OnInit()
    {
    }

    /// <summary>
    /// set to finish
    /// </summary>
    public void SetFinish(){
        m_finish = true;
    }

    /// <summary>
    /// 开始动画
    /// </summary>
    public virtual void StartAnim()
    { 
    }

    /// <summary>
    /// 停止动画
    /// </summary>
    public virtual void StopAnim()
    {
    }

    /// <summary>
    /// 停止动画并隐藏
    /// </summary>
    public virtual void StopAnimAndHide()
    {
    }

    /// <summary>
    /// 直接隐藏Tip
    /// </summary>
    public virtual void HideTip()
    {
    }
}
