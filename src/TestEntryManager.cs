/*
 * Debug entry page that turns a clicked button's name into a GameState setup and then creates a
 * Loading for "Hair". Names of the form C plus digit plus letter select free mode, the character
 * with that digit, Level1, and a subject from the letter (H Hard, S Soft, C Cotton). Names Lv1 to
 * Lv18 select level mode with a subject by range (1-6 Hard, 7-12 Soft, 13-18 Cotton) and pass the
 * number to OnLvClickItem. OnLvClickItem picks the character from a fixed table and sets the level
 * and target indexes.
 */
using UnityEngine;

// 注意 这个ss完全是独立的代码 仅仅用于调试新创建的场景 不要做for循环保存 因为可能i=0 则图片会是帽子 破坏存储
public class TestEntryManager : GamePageManager {
	/// <summary>
	/// Set in Awake to the most recently awoken instance; nothing in this class reads it.
	/// </summary>
	public static TestEntryManager Instance;

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Empty overrides of the GamePageManager hooks, so this page does no setup of its own.
	/// </summary>
	protected override void Init(){}
	protected override void OnLoadingRemoved(){}

	/// <summary>
	/// Expects a 1-based level number from 1 to 18 and does not set mode or subject; callers do
	/// that first. Any other value makes the charaters[i-1] lookup throw IndexOutOfRangeException
	/// before GameState is touched.
	/// </summary>
	public void OnLvClickItem(int index)
	{
		int i = index;
		// Entry k-1 is the character for level k; for example, levels 1 and 3 use Charater1 and
		// level 2 uses Charater3.
		GameState.Charater[] charaters = new GameState.Charater[]{
			GameState.Charater.Charater1, 
			GameState.Charater.Charater3, 
			GameState.Charater.Charater1, 
			GameState.Charater.Charater3, 
			GameState.Charater.Charater4, 
			GameState.Charater.Charater2, 
			GameState.Charater.Charater3, 
			GameState.Charater.Charater3, 
			GameState.Charater.Charater3, 
			GameState.Charater.Charater4, 
			GameState.Charater.Charater1, 
			GameState.Charater.Charater2, 
			GameState.Charater.Charater2, 
			GameState.Charater.Charater2, 
			GameState.Charater.Charater4, 
			GameState.Charater.Charater3, 
			GameState.Charater.Charater1, 
			GameState.Charater.Charater2
		};
		// Shifts the 1-based number to the array's 0-based index: index 5 reads charaters[4],
		// which is Charater4, and index 18 reads charaters[17], which is Charater2.
		var charater = charaters[i-1];

		GameState.Instance.SetCharater(charater);
		// 备注 每个关卡默认的发型物品
		GameState.Instance.SetMatchInitIndexs(charater);
		// Comes after SetMatchInitIndexs so that the custom indexes are made from the init indexes
		// of the character just chosen.
		GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();

		// The same unchecked number is cast straight to the Level enum, so Lv3 sets the Level
		// whose underlying value is 3.
		GameState.Instance.SetLevel((GameState.Level)i);
		// Reads the level back with GetLevel, so it must follow SetLevel to compute targets for
		// the new level.
		GameState.Instance.SetTargetIndexs(GameState.Instance.GetLevel());
	}

	/// <summary>
	/// Dispatches on the GameObject's name, so button names in the scene must match these case
	/// labels exactly, including letter case.
	/// </summary>
	public void OnClick(GameObject obj)
	{
		string name = obj.name;
		switch (name)
		{
			// The free-mode cases all follow one order: mode, character, that character's default
			// match indexes, custom indexes copied from them, Level1, then subject. The H suffix
			// picks Hard.
			case "C1H":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater1);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater1);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
				GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
			break;

			case "C2H":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater2);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater2);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
			break;
			
			case "C3H":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater3);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater3);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
			break;
			
			case "C4H":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater4);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater4);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
				break;
			
			
			// The S suffix gives the same setup as the H cases but with subject Soft.
			case "C1S":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater1);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater1);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
				GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
			break;
			
			case "C2S":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater2);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater2);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
				GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
			break;
			
			case "C3S":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater3);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater3);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
				GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
			break;
			
			case "C4S":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater4);
			// 备注 每个关卡默认的发型物品
			GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater4);
			GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
			GameState.Instance.SetSubject(GameState.Subject.Soft);
				break;
			
			
			// The C suffix gives the same setup with subject Cotton.
			case "C1C":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater1);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater1);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
			break;
			
			case "C2C":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater2);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater2);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
			break;
			
			case "C3C":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater3);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater3);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
			break;
			
			case "C4C":
				GameState.Instance.SetMode(GameState.Mode.Free);
				GameState.Instance.SetCharater(GameState.Charater.Charater4);
				// 备注 每个关卡默认的发型物品
				GameState.Instance.SetMatchInitIndexs(GameState.Charater.Charater4);
				GameState.Instance.SetMatchCustomIndexsSameToInitIndexs();
			GameState.Instance.SetLevel(GameState.Level.Level1);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
				break;


			// The level-mode cases set mode and subject here and leave character, level and
			// targets to OnLvClickItem; Lv1 to Lv6 use Hard.
			case "Lv1":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
				OnLvClickItem(1);
				break;
			
			case "Lv2":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
				OnLvClickItem(2);
				break;
			
			case "Lv3":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
				OnLvClickItem(3);
				break;
			
			case "Lv4":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
				OnLvClickItem(4);
				break;
			
			case "Lv5":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
				OnLvClickItem(5);
				break;
			
			case "Lv6":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Hard);
				OnLvClickItem(6);
				break;


			// Lv7 to Lv12 use Soft.
			case "Lv7":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
				OnLvClickItem(7);
				break;
			
			case "Lv8":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
				OnLvClickItem(8);
				break;
			
			case "Lv9":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
				OnLvClickItem(9);
				break;
			
			case "Lv10":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
				OnLvClickItem(10);
				break;
			
			case "Lv11":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
				OnLvClickItem(11);
				break;

			case "Lv12":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Soft);
				OnLvClickItem(12);
				break;

			// Lv13 to Lv18 use Cotton.
			case "Lv13":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
				OnLvClickItem(13);
				break;
			
			case "Lv14":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
				OnLvClickItem(14);
				break;
			
			case "Lv15":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
				OnLvClickItem(15);
				break;
			
			case "Lv16":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
				OnLvClickItem(16);
				break;
			
			case "Lv17":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
				OnLvClickItem(17);
				break;
			
			case "Lv18":
				GameState.Instance.SetMode(GameState.Mode.Level);
				GameState.Instance.SetSubject(GameState.Subject.Cotton);
				OnLvClickItem(18);
				break;
		}

		// Runs for every name, including ones no case matches. In that case GameState keeps
		// whatever it held before and the Hair loading is still created.
		Loading.Create("Hair");
	}

	/// <summary>
	/// Empty handler, so a control bound to it changes no state.
	/// </summary>
	public void OnSetCity(GameObject obj)
	{
	}
}
