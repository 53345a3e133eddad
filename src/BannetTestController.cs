/*
 * On Start, looks up the object tagged BannerTest and, if one is found, resets its local scale to
 * one and its anchored position to zero. The show, hide and Update methods have empty bodies. The
 * two string constants name the banner show and hide events.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannetTestController : MonoBehaviour {

	private static BannetTestController uniqueInstance;   //定义唯一实例（静态私有变量）
	public const string EVENT_BANNERTEST_SHOW = "event_banner_test_show";
	public const string EVENT_BANNERTEST_HIDE = "event_banner_test_hide";


	private BannetTestController()    //定义私有构造函数，使外界不能创建该类实例
	{
	}

	public static BannetTestController Instance      //定义公有属性来提供全局访问点
	{
		get
		{
			//如果类的实例不存在则创建，否则直接返回
			if(uniqueInstance == null)
			{
				uniqueInstance = new BannetTestController ();
			}
			return uniqueInstance;
		}
	}

	void Start () {
		GameObject bannerTest = GameObject.FindGameObjectWithTag("BannerTest");
		if(bannerTest != null)
		{
			
			bannerTest.transform.localScale = Vector3.one;  //需要本身的分辨率是固定的 暂时是这样处理 不用重复生成 不用销毁 管理方便
			bannerTest.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			
		}
	}
	
	// Update is called once per frame  
	void Update () {
		
	}

	public void show(int position = 0)
	{
		
		
		
	}


	public void hide()
	{
		
	


	}


}
