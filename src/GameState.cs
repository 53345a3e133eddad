/*
 * Keeps one shared record of session choices (mode, subject, character and level) and three
 * integer lists that are indexed by MatchType. The initial list is filled per character. The
 * custom list is copied from the initial one and then edited entry by entry. The target list is
 * filled per level. Callers reach everything through Instance, store a choice with a setter, and
 * read it back as an enum, a number, a name or a letter. The lists must be filled before they are
 * read: SetMatchInitIndexs before GetMatchInitIndex or the custom copy, the copy before
 * SetMatchCustomIndex, and SetTargetIndexs before GetMatchTargetIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameState
{
    /// <summary>
    /// 游戏模式
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// Numbered from 1, so GetModeIndex gives 1 for Level and 2 for Free. A freshly created
        /// state holds Free and therefore reports 2.
        /// </summary>
        Level = 1,
        Free = 2,
    }

    /// <summary>
    /// 角色
    /// </summary>
    public enum Charater
    {
        /// <summary>
        /// Numbered 1 to 4. GetCharaterIndex returns this number, and SetMatchInitIndexs has
        /// exactly one case per member, so a member without a case there leaves the initial list
        /// empty.
        /// </summary>
        Charater1 = 1,
        Charater2 = 2,
        Charater3 = 3,
        Charater4 = 4,
    }

    /// <summary>
    /// 科目
    /// </summary>
    public enum Subject
    {
        /// <summary>
        /// Values start at 0 and differ from the numbers GetSubjectIndex produces: Cotton is 0 here
        /// but 3 there, while Hard and Soft keep 1 and 2. Hairstyle has no case in the name, letter
        /// or index methods, so for it they give null, null and 1.
        /// </summary>
        Cotton = 0,
        Hard = 1,
        Soft = 2,
        Hairstyle = 3,
    }

    /// <summary>
    /// 关卡
    /// </summary>
    public enum Level
    {
        /// <summary>
        /// Values 1 to 18 each have their own case in SetTargetIndexs. GetLevelIndex returns the
        /// number, so Level7 gives 7.
        /// </summary>
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
        Level9 = 9,
        Level10 = 10,
        Level11 = 11,
        Level12 = 12,
        Level13 = 13,
        Level14 = 14,
        Level15 = 15,
        Level16 = 16,
        Level17 = 17,
        Level18 = 18,
    }

    /// <summary>
    /// 匹配项
    /// </summary>
    public enum MatchType
    {
        /// <summary>
        /// Values run without gaps from 0 to 23. Every Get...Index method and SetMatchCustomIndex
        /// use the value directly as a list position, so renumbering, removing or inserting a
        /// member shifts every lookup after it. Members 0 to 10 carry the Hair_ prefix, 11 to 18
        /// Makeup_, and 19 to 23 Dressup_.
        /// </summary>
        Hair_left_style = 0,
        Hair_right_style = 1,
        Hair_front_style = 2,
        Hair_left_color = 3,
        Hair_right_color = 4,
        Hair_front_color = 5,
        Hair_decoration = 6,
        Hair_left_type = 7,
        Hair_right_type = 8,
        Hair_left_subject = 9,
        Hair_right_subject = 10,

        Makeup_eyebrow = 11,
        Makeup_eye = 12,
        Makeup_eyelash = 13,
        Makeup_eyeshadow = 14,
        Makeup_blusher = 15,
        Makeup_facepaint = 16,
        Makeup_lip = 17,
        Makeup_lipcolorful = 18,

        /// <summary>
        /// The initial list built per character has 20 entries and ends at Dressup_top (19).
        /// GetMatchInitIndex therefore gives -1 for Dressup_headwear through Dressup_glasses. The
        /// target list has 24 entries and covers all five Dressup_ members.
        /// </summary>
        Dressup_top = 19,
        Dressup_headwear = 20,
        Dressup_earrings = 21,
        Dressup_necklace = 22,
        Dressup_glasses = 23,
    }

    #region 单例

    /// <summary>
    /// Starts null. The Instance getter fills it on first access and hands back the same object
    /// from then on.
    /// </summary>
    private static GameState m_instance;

    public static GameState Instance
    {
        get
        {
            // Lazy creation: the object only comes into being when some code first reads Instance.
            // It starts with its field defaults: Free mode, Hard subject, Charater1, Level1, and
            // no lists yet.
            if (m_instance == null)
            {
                m_instance = new GameState();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// Private, so no code outside the class can create a second state, and Instance is the only
    /// way to get one.
    /// </summary>
    private GameState()
    {
    }

    #endregion

    /// <summary>
    /// 彩色匹配
    /// </summary>
    public static int colorfulIndex = 100;

    /// <summary>
    /// 模式
    /// </summary>
    private Mode m_mode = Mode.Free;

    private int m_modeIndex = 1;

    /// <summary>
    /// Only stores the value. GetMode and GetModeIndex read this field directly, so they reflect
    /// the change at once.
    /// </summary>
    public void SetMode(Mode mode)
    {
        this.m_mode = mode;
    }

    /// <summary>
    /// Returns the stored enum as is; GetModeIndex gives the same choice as a number.
    /// </summary>
    public Mode GetMode()
    {
        return this.m_mode;
    }

    /// <summary>
    /// Casts the enum to its number, e.g. Mode.Level gives 1 and Mode.Free gives 2.
    /// </summary>
    public int GetModeIndex()
    {
        return (int) this.m_mode;
    }

    /// <summary>
    /// 科目
    /// </summary>
    private Subject m_subject = Subject.Hard;

    /// <summary>
    /// The name, letter and index methods below all read this field each time they are called, so
    /// changing the subject changes their results immediately.
    /// </summary>
    public void SetSubject(Subject subject)
    {
        this.m_subject = subject;
    }

    /// <summary>
    /// Returns the stored enum, whose numbers (0 to 3) are not the 1-to-3 numbers used by
    /// GetSubjectIndex and the ...ByIndex methods.
    /// </summary>
    public Subject GetSubject()
    {
        return this.m_subject;
    }

    /// <summary>
    /// Maps the current subject to a lowercase name: Cotton gives cotton, Hard gives hard and Soft
    /// gives soft. GetSubjectStrByIndex(GetSubjectIndex()) gives the same name for these three.
    /// </summary>
    public string GetSubjectStr()
    {
        switch (m_subject)
        {
            case Subject.Cotton:
                return "cotton";
            case Subject.Hard:
                return "hard";
            case Subject.Soft:
                return "soft";
        }

        // Reached for any subject without a case above, such as Hairstyle, so callers get null
        // here.
        return null;
    }

    /// <summary>
    /// Gives a one-letter code per subject: Hard is a, Soft is b and Cotton is c. These letters
    /// follow the 1, 2, 3 numbering of GetSubjectIndex, not the enum values.
    /// </summary>
    public string GetSubjectChar()
    {
        switch (m_subject)
        {
            case Subject.Cotton:
                return "c";
            case Subject.Hard:
                return "a";
            case Subject.Soft:
                return "b";
        }

        // Fallback for subjects with no case, Hairstyle among them.
        return null;
    }

    /// <summary>
    /// Produces a 1-based number that does not follow the enum: Hard 1, Soft 2, Cotton 3. For
    /// example, with Subject.Cotton set the enum value is 0, but this method returns 3, and
    /// GetSubjectCharByIndex(3) then gives c, the same as GetSubjectChar().
    /// </summary>
    public int GetSubjectIndex()
    {
        switch (m_subject)
        {
            case Subject.Cotton:
                return 3;
            case Subject.Hard:
                return 1;
            case Subject.Soft:
                return 2;
        }

        // Fallback for subjects with no case. Unlike the name and letter methods it gives 1, the
        // same number as Hard, instead of null.
        return 1;
    }

    /// <summary>
    /// Turns a 1-to-3 number back into a name. It takes the GetSubjectIndex numbering, not a
    /// Subject enum value, so passing (int)Subject.Cotton, which is 0, gives null rather than
    /// cotton.
    /// </summary>
    public string GetSubjectStrByIndex(int index)
    {
        switch (index)
        {
            case 3:
                return "cotton";
            case 1:
                return "hard";
            case 2:
                return "soft";
        }

        // Any number other than 1, 2 or 3 lands here, including 0 and negative numbers.
        return null;
    }

    /// <summary>
    /// Letter counterpart of GetSubjectStrByIndex, using the same 1-to-3 numbering: 1 gives a, 2
    /// gives b and 3 gives c. Any other number gives null.
    /// </summary>
    public string GetSubjectCharByIndex(int index)
    {
        switch (index)
        {
            case 3:
                return "c";
            case 1:
                return "a";
            case 2:
                return "b";
        }

        return null;
    }

    /// <summary>
    /// 角色
    /// </summary>
    private Charater m_charater = Charater.Charater1;

    private int m_charaterIndex = 1;

    /// <summary>
    /// Only stores the character; it does not rebuild the initial match list. SetMatchInitIndexs
    /// takes its character as an argument and has to be called separately for that list to match.
    /// </summary>
    public void SetCharater(Charater charater)
    {
        this.m_charater = charater;
    }

    /// <summary>
    /// Returns the stored character enum without touching any match list.
    /// </summary>
    public Charater GetCharater()
    {
        return this.m_charater;
    }

    public int GetCharaterIndex()
    {
        // Casts to the enum number, e.g. Charater3 gives 3.
        return (int) m_charater;
    }

    /// <summary>
    /// 关卡数
    /// </summary>
    private Level m_level = Level.Level1;

    private int m_levelIndex = 1;

    /// <summary>
    /// Stores the level only. The target list is built by SetTargetIndexs, which takes its level as
    /// an argument and does not read this field.
    /// </summary>
    public void SetLevel(Level level)
    {
        this.m_level = level;
    }

    /// <summary>
    /// Returns the stored level enum; GetLevelIndex gives it as a number.
    /// </summary>
    public Level GetLevel()
    {
        return this.m_level;
    }

    public int GetLevelIndex()
    {
        // Returns the level number from 1 to 18, e.g. Level12 gives 12.
        return (int) this.m_level;
    }

    /// <summary>
    /// 匹配项配置
    /// </summary>

    private List<int> m_match_target_indexs;

    /// <summary>
    /// Custom list: stays null until ClearMatchCustomIndexs, SetMatchCustomIndexsSameToInitIndexs
    /// or SetMatchCustomIndex first runs. It is filled as a copy of the initial list and then
    /// changed one entry at a time.
    /// </summary>
    private List<int> m_match_custom_indexs;

    /// <summary>
    /// Initial list: null until SetMatchInitIndexs first runs, then rebuilt from scratch for the
    /// given character on every call.
    /// </summary>
    private List<int> m_match_init_indexs;

    /// <summary>
    /// 通过角色设置匹配数据初始部分
    /// </summary>
    /// <param name="charater"></param>
    public void SetMatchInitIndexs(Charater charater)
    {
        // Created on the first call; later calls reuse the same list object and only empty it.
        if (m_match_init_indexs == null)
        {
            m_match_init_indexs = new List<int>();
        }

        // The list must be emptied first because every Insert below names an explicit position,
        // and List.Insert throws when that position is greater than Count. Only an empty start
        // makes positions 0, 1, 2 and so on valid appends.
        m_match_init_indexs.Clear();

        // Each case writes positions 0 to 19 in ascending order, one per MatchType up to
        // Dressup_top. A value outside the four cases leaves the list empty, after which
        // GetMatchInitIndex gives -1 for every MatchType.
        switch (charater)
        {
            case Charater.Charater1:
                // The first argument is the MatchType number the value belongs to, here 0 for
                // Hair_left_style. The second is stored as is, and this class gives it no further
                // meaning.
                m_match_init_indexs.Insert(0, 1); //"cs-l1",
                m_match_init_indexs.Insert(1, 1); //"cs-r1",
                // Position 2 is Hair_front_style and position 6 is Hair_decoration. All four
                // characters store -1 in both.
                m_match_init_indexs.Insert(2, -1); //"cs-s1",
                // Positions 3 to 5 hold the character's own number in every case: 1 here, then 2,
                // 3 and 4 for Charater2 to Charater4.
                m_match_init_indexs.Insert(3, 1); //"cs-lc1",
                m_match_init_indexs.Insert(4, 1); //"cs-rc11",
                m_match_init_indexs.Insert(5, 1); //"cs-sc1",
                m_match_init_indexs.Insert(6, -1); //"df-m1", //装饰
                // Positions 7 and 8, Hair_left_type and Hair_right_type, hold 2 here. Charater2 is
                // the only case that stores 1 in them.
                m_match_init_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_init_indexs.Insert(8, 2); //"cs-rt1",
                m_match_init_indexs.Insert(9, 1); //"cs-ls1",
                m_match_init_indexs.Insert(10, 1); //"cs-rjs1",
                // Positions 11 to 18, the Makeup_ entries, are 0 for every character, as are 1s at
                // positions 9 and 10. So characters differ only at positions 0, 1, 3 to 5, 7, 8
                // and 19.
                m_match_init_indexs.Insert(11, 0); //"bu-u1",
                m_match_init_indexs.Insert(12, 0); //"my-m1",
                m_match_init_indexs.Insert(13, 0); //"ms-u1",
                m_match_init_indexs.Insert(14, 0); //"ms-d1",
                m_match_init_indexs.Insert(15, 0); //"ss-u1",
                m_match_init_indexs.Insert(16, 0); //"ml-u1",
                m_match_init_indexs.Insert(17, 0); //"ms-lip-red",
                m_match_init_indexs.Insert(18, 0); //"ms-Lipcolorful-lightpink",
                // Last entry, position 19, which is Dressup_top. Nothing is written for positions
                // 20 to 23.
                m_match_init_indexs.Insert(19, 4); //"yf-A1",
                break;
            case Charater.Charater2:
                // Charater2 starts both hair styles at 3, while Charater1 uses 1, Charater3 uses 2
                // and Charater4 uses 4.
                m_match_init_indexs.Insert(0, 3); //"cs-l1",
                m_match_init_indexs.Insert(1, 3); //"cs-r1",
                m_match_init_indexs.Insert(2, -1); //"cs-s1",
                m_match_init_indexs.Insert(3, 2); //"cs-lc1",
                m_match_init_indexs.Insert(4, 2); //"cs-rc11",
                m_match_init_indexs.Insert(5, 2); //"cs-sc1",
                m_match_init_indexs.Insert(6, -1); //"df-m1", //装饰
                m_match_init_indexs.Insert(7, 1); //"cs-lt1", //类型
                m_match_init_indexs.Insert(8, 1); //"cs-rt1",
                m_match_init_indexs.Insert(9, 1); //"cs-ls1",
                m_match_init_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_init_indexs.Insert(11, 0); //"bu-u1",
                m_match_init_indexs.Insert(12, 0); //"my-m1",
                m_match_init_indexs.Insert(13, 0); //"ms-u1",
                m_match_init_indexs.Insert(14, 0); //"ms-d1",
                m_match_init_indexs.Insert(15, 0); //"ss-u1",
                m_match_init_indexs.Insert(16, 0); //"ml-u1",
                m_match_init_indexs.Insert(17, 0); //"ms-lip-red",
                m_match_init_indexs.Insert(18, 0); //"ms-Lipcolorful-lightpink",
                m_match_init_indexs.Insert(19, 1); //"yf-A1",
                break;
            case Charater.Charater3:
                m_match_init_indexs.Insert(0, 2); //"cs-l1",
                m_match_init_indexs.Insert(1, 2); //"cs-r1",
                m_match_init_indexs.Insert(2, -1); //"cs-s1",
                m_match_init_indexs.Insert(3, 3); //"cs-lc1",
                m_match_init_indexs.Insert(4, 3); //"cs-rc11",
                m_match_init_indexs.Insert(5, 3); //"cs-sc1",
                m_match_init_indexs.Insert(6, -1); //"df-m1", //装饰
                m_match_init_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_init_indexs.Insert(8, 2); //"cs-rt1",
                m_match_init_indexs.Insert(9, 1); //"cs-ls1",
                m_match_init_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_init_indexs.Insert(11, 0); //"bu-u1",
                m_match_init_indexs.Insert(12, 0); //"my-m1",
                m_match_init_indexs.Insert(13, 0); //"ms-u1",
                m_match_init_indexs.Insert(14, 0); //"ms-d1",
                m_match_init_indexs.Insert(15, 0); //"ss-u1",
                m_match_init_indexs.Insert(16, 0); //"ml-u1",
                m_match_init_indexs.Insert(17, 0); //"ms-lip-red",
                m_match_init_indexs.Insert(18, 0); //"ms-Lipcolorful-lightpink",
                // Dressup_top differs per character: 4, 1, 6 and 10 for Charater1 to Charater4.
                m_match_init_indexs.Insert(19, 6); //"yf-A1",
                break;
            case Charater.Charater4:
                m_match_init_indexs.Insert(0, 4); //"cs-l1",
                m_match_init_indexs.Insert(1, 4); //"cs-r1",
                m_match_init_indexs.Insert(2, -1); //"cs-s1",
                m_match_init_indexs.Insert(3, 4); //"cs-lc1",
                m_match_init_indexs.Insert(4, 4); //"cs-rc11",
                m_match_init_indexs.Insert(5, 4); //"cs-sc1",
                m_match_init_indexs.Insert(6, -1); //"df-m1", //装饰
                m_match_init_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_init_indexs.Insert(8, 2); //"cs-rt1",
                m_match_init_indexs.Insert(9, 1); //"cs-ls1",
                m_match_init_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_init_indexs.Insert(11, 0); //"bu-u1",
                m_match_init_indexs.Insert(12, 0); //"my-m1",
                m_match_init_indexs.Insert(13, 0); //"ms-u1",
                m_match_init_indexs.Insert(14, 0); //"ms-d1",
                m_match_init_indexs.Insert(15, 0); //"ss-u1",
                m_match_init_indexs.Insert(16, 0); //"ml-u1",
                m_match_init_indexs.Insert(17, 0); //"ms-lip-red",
                m_match_init_indexs.Insert(18, 0); //"ms-Lipcolorful-lightpink",
                m_match_init_indexs.Insert(19, 10); //"yf-A1",
                break;
        }
    }

    /// <summary>
    /// Converts the MatchType to its number and uses it as a list position. For example, after
    /// SetMatchInitIndexs(Charater.Charater2), Hair_left_style (0) gives 3 and Dressup_top (19)
    /// gives 1, while Dressup_earrings (21) is past the last position 19 and gives -1. Before any
    /// SetMatchInitIndexs call the field is null, and reading Count throws NullReferenceException.
    /// </summary>
    public int GetMatchInitIndex(MatchType matchType)
    {
        int matchTypeIndex = (int) matchType;
        // Only an upper bound is checked, because defined MatchType numbers start at 0. A stored
        // -1 and an out-of-range position both come back as -1, so the caller cannot tell them
        // apart.
        if (matchTypeIndex > this.m_match_init_indexs.Count - 1)
        {
            return -1;
        }

        return this.m_match_init_indexs[matchTypeIndex];
    }

    /// <summary>
    /// Writes one Unity console line per MatchType in the form name=value, e.g. Hair_left_style=1
    /// after SetMatchInitIndexs(Charater.Charater1). Dressup_headwear to Dressup_glasses show -1
    /// because the list ends at 19.
    /// </summary>
    public void PrintMatchInitIndexs()
    {
        // Enum.GetValues returns the members sorted by value, so the log runs from Hair_left_style
        // (0) to Dressup_glasses (23).
        foreach (MatchType matchType in Enum.GetValues(typeof(MatchType)))
        {
            // String concatenation calls ToString on the enum, which gives the member name, so a
            // line reads like Makeup_lip=0.
            Debug.Log(matchType + "=" + GetMatchInitIndex(matchType));
        }
    }

    #region 自定义索引部分


    /// <summary>
    /// Creates the custom list on first use and otherwise empties it. Afterwards every
    /// GetMatchCustomIndex call gives -1 until the list is refilled.
    /// </summary>
    public void ClearMatchCustomIndexs()
    {
        if (m_match_custom_indexs == null)
        {
            m_match_custom_indexs = new List<int>();
        }

        // Clearing keeps the same list object, so the Inserts in
        // SetMatchCustomIndexsSameToInitIndexs start from Count 0.
        m_match_custom_indexs.Clear();
    }

    /// <summary>
    /// 通过初始化项设置自定义项
    /// </summary>
    public void SetMatchCustomIndexsSameToInitIndexs()
    {
        // Starting empty is required for the same reason as in SetMatchInitIndexs: each Insert
        // below targets position (int)matchType, which must not exceed Count. SetMatchInitIndexs
        // must also have run, since GetMatchInitIndex reads the initial list's Count.
        ClearMatchCustomIndexs();

        // Members come out in ascending order, 0 to 23 without gaps, so each Insert lands exactly
        // at Count and acts as an append. The finished list has 24 entries: positions 0 to 19
        // copied from the initial list, and 20 to 23 set to -1 because GetMatchInitIndex finds
        // nothing there.
        foreach (MatchType matchType in Enum.GetValues(typeof(MatchType)))
        {
            // For Charater4, position 0 receives 4 and position 19 receives 10. The ints are
            // copied by value, so later rebuilding the initial list does not change this copy.
            m_match_custom_indexs.Insert((int) matchType, GetMatchInitIndex(matchType));
        }
    }

    /// <summary>
    /// Overwrites one existing entry. The list indexer only replaces and never grows the list, so
    /// position (int)matchType must already exist. With a freshly created or cleared list the call
    /// throws ArgumentOutOfRangeException, so SetMatchCustomIndexsSameToInitIndexs, which fills all
    /// 24 positions, has to run first.
    /// </summary>
    public void SetMatchCustomIndex(MatchType matchType, int index)
    {
        if (m_match_custom_indexs == null)
        {
            m_match_custom_indexs = new List<int>();
        }

        // The cast gives the position directly, e.g. Makeup_eye (12) replaces entry 12 and leaves
        // the other 23 untouched.
        m_match_custom_indexs[(int) matchType] = index;
    }

    /// <summary>
    /// Same lookup as GetMatchInitIndex, but on the custom list. Example: after
    /// SetMatchInitIndexs(Charater.Charater1), SetMatchCustomIndexsSameToInitIndexs() and
    /// SetMatchCustomIndex(MatchType.Hair_left_style, 5), Hair_left_style gives 5, Hair_right_style
    /// still gives 1 and Dressup_glasses gives -1. Before any custom method has run the field is
    /// null and this throws NullReferenceException.
    /// </summary>
    public int GetMatchCustomIndex(MatchType matchType)
    {
        int matchTypeIndex = (int) matchType;
        // Upper bound only. With a cleared list Count is 0, so every MatchType returns -1 here.
        if (matchTypeIndex > this.m_match_custom_indexs.Count - 1)
        {
            return -1;
        }

        return this.m_match_custom_indexs[matchTypeIndex];
    }

    /// <summary>
    /// Logs name=value for all 24 MatchType members from the custom list in ascending value order.
    /// It goes through GetMatchCustomIndex, so it needs the list to exist.
    /// </summary>
    public void PrintMatchCustomIndexs()
    {
        foreach (MatchType matchType in Enum.GetValues(typeof(MatchType)))
        {
            Debug.Log(matchType + "=" + GetMatchCustomIndex(matchType));
        }
    }


    #endregion


    #region 目标索引部分


    /// <summary>
    /// 通过关卡设置匹配数据目标部分
    /// </summary>
    /// <param name="level"></param>
    public void SetTargetIndexs(Level level)
    {
        // Created on the first call and reused afterwards. The Clear below rebuilds its contents
        // for each level.
        if (m_match_target_indexs == null)
        {
            m_match_target_indexs = new List<int>();
        }

        // Must come before the Inserts, which use explicit positions 0 to 23 in order. Those are
        // only valid appends when the list starts empty.
        m_match_target_indexs.Clear();

        // Every case writes 24 entries, positions 0 to 23, one for each MatchType, so unlike the
        // initial list the target list covers Dressup_headwear to Dressup_glasses. A Level value
        // outside the 18 cases leaves the list empty. The values include -1, -2 and -100, which
        // are stored unchanged; this class does not interpret them.
        switch (level)
        {
            case Level.Level1:
                // Positions 0 and 1, Hair_left_style and Hair_right_style, hold the same value in
                // every level except Level4, which stores 2 and 1.
                m_match_target_indexs.Insert(0, 1); //"cs-l1",
                m_match_target_indexs.Insert(1, 1); //"cs-r1",
                // Positions 2 to 5, Hair_front_style and the three hair color entries, hold -100
                // in all 18 levels.
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                // Position 6 is Hair_decoration. Levels 1, 3, 4, 7 and 13 store -1 here; the other
                // levels store a positive number.
                m_match_target_indexs.Insert(6, -1); //"df-m1", //装饰
                // Positions 7 and 8 hold the same value in every level, as do positions 9 and 10.
                // Positions 9 and 10 are 1 for levels 1 to 6, 2 for levels 7 to 12 and 3 for
                // levels 13 to 18.
                m_match_target_indexs.Insert(7, 1); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 1); //"cs-rt1",
                m_match_target_indexs.Insert(9, 1); //"cs-ls1",
                m_match_target_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 0); //"bu-u1",
                m_match_target_indexs.Insert(12, 14); //"my-m1",
                m_match_target_indexs.Insert(13, 3); //"ms-u1",
                m_match_target_indexs.Insert(14, 9); //"ms-d1",
                m_match_target_indexs.Insert(15, 1); //"ss-u1",
                m_match_target_indexs.Insert(16, 8); //"ml-u1",
                m_match_target_indexs.Insert(17, 2); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                // Position 19 is Dressup_top. The unnumbered notes between Inserts take no
                // position: the next Insert is 20, Dressup_headwear, so positions stay aligned
                // with MatchType numbers.
                m_match_target_indexs.Insert(19, 19); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, -1); //yf-c1
                // Position 21 is Dressup_earrings, 22 is Dressup_necklace and 23 is
                // Dressup_glasses, matching MatchType values 21 to 23.
                m_match_target_indexs.Insert(21, 4); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, -1); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",

                break;
            case Level.Level2:
                m_match_target_indexs.Insert(0, 3); //"cs-l1",
                m_match_target_indexs.Insert(1, 3); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 1); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 1); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 1); //"cs-rt1",
                m_match_target_indexs.Insert(9, 1); //"cs-ls1",
                m_match_target_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 0); //"bu-u1",
                m_match_target_indexs.Insert(12, 14); //"my-m1",
                m_match_target_indexs.Insert(13, 3); //"ms-u1",
                // Level 2 stores -2 at position 14, Makeup_eyeshadow. Across all levels, -2
                // appears only within positions 11 to 14 and is stored unchanged.
                m_match_target_indexs.Insert(14, -2); //"ms-d1",
                m_match_target_indexs.Insert(15, 6); //"ss-u1",
                m_match_target_indexs.Insert(16, -1); //"ml-u1",
                m_match_target_indexs.Insert(17, 10); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 10); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, -1); //yf-c1
                m_match_target_indexs.Insert(21, 10); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, -1); //"yf-f1",
                // Position 23, Dressup_glasses, holds a non-negative value only in levels 2, 3, 6,
                // 8, 15 and 17; the other levels store -1.
                m_match_target_indexs.Insert(23, 4); //"hs-r1",

                break;
            case Level.Level3:
                m_match_target_indexs.Insert(0, 4); //"cs-l1",
                m_match_target_indexs.Insert(1, 4); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, -1); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 1); //"cs-ls1",
                m_match_target_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 0); //"bu-u1",
                m_match_target_indexs.Insert(12, 12); //"my-m1",
                m_match_target_indexs.Insert(13, 9); //"ms-u1",
                m_match_target_indexs.Insert(14, -2); //"ms-d1",
                m_match_target_indexs.Insert(15, 11); //"ss-u1",
                m_match_target_indexs.Insert(16, -1); //"ml-u1",
                // Positions 17 (Makeup_lip) and 18 (Makeup_lipcolorful): in every level exactly
                // one of the two is -1 and the other holds a value. Here Makeup_lipcolorful holds
                // 5.
                m_match_target_indexs.Insert(17, -1); //"ms-lip-red",
                m_match_target_indexs.Insert(18, 5); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 1); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 7); //yf-c1
                m_match_target_indexs.Insert(21, 1); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 7); //"yf-f1",
                m_match_target_indexs.Insert(23, 10); //"hs-r1",

                break;
            case Level.Level4:
                m_match_target_indexs.Insert(0, 2); //"cs-l1",
                // Level4 is the single level whose Hair_right_style value (1) differs from its
                // Hair_left_style value (2).
                m_match_target_indexs.Insert(1, 1); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, -1); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 1); //"cs-ls1",
                m_match_target_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 1); //"bu-u1",
                m_match_target_indexs.Insert(12, 13); //"my-m1",
                m_match_target_indexs.Insert(13, 9); //"ms-u1",
                m_match_target_indexs.Insert(14, 7); //"ms-d1",
                m_match_target_indexs.Insert(15, 6); //"ss-u1",
                m_match_target_indexs.Insert(16, 1); //"ml-u1",
                m_match_target_indexs.Insert(17, 2); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 13); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 1); //yf-c1
                m_match_target_indexs.Insert(21, 16); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, -1); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",

                break;
            case Level.Level5:
                m_match_target_indexs.Insert(0, 2); //"cs-l1",
                m_match_target_indexs.Insert(1, 2); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 5); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 1); //"cs-ls1",
                m_match_target_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 2); //"bu-u1",
                m_match_target_indexs.Insert(12, 13); //"my-m1",
                m_match_target_indexs.Insert(13, 2); //"ms-u1",
                m_match_target_indexs.Insert(14, 7); //"ms-d1",
                m_match_target_indexs.Insert(15, 16); //"ss-u1",
                m_match_target_indexs.Insert(16, 4); //"ml-u1",
                m_match_target_indexs.Insert(17, 2); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 4); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 13); //yf-c1
                m_match_target_indexs.Insert(21, 19); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, -1); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",

                break;
            case Level.Level6:
                m_match_target_indexs.Insert(0, 5); //"cs-l1",
                m_match_target_indexs.Insert(1, 5); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 3); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 1); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 1); //"cs-rt1",
                m_match_target_indexs.Insert(9, 1); //"cs-ls1",
                m_match_target_indexs.Insert(10, 1); //"cs-rjs1",
                m_match_target_indexs.Insert(11, -2); //"bu-u1",
                m_match_target_indexs.Insert(12, 14); //"my-m1",
                m_match_target_indexs.Insert(13, -2); //"ms-u1",
                m_match_target_indexs.Insert(14, -2); //"ms-d1",
                m_match_target_indexs.Insert(15, 19); //"ss-u1",
                m_match_target_indexs.Insert(16, 9); //"ml-u1",
                m_match_target_indexs.Insert(17, -1); //"ms-lip-red",
                m_match_target_indexs.Insert(18, 6); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 7); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 10); //yf-c1
                m_match_target_indexs.Insert(21, 9); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 5); //"yf-f1",
                m_match_target_indexs.Insert(23, 13); //"hs-r1",
                break;
            case Level.Level7:
                m_match_target_indexs.Insert(0, 1); //"cs-l1",
                m_match_target_indexs.Insert(1, 1); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, -1); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 2); //"cs-ls1",
                m_match_target_indexs.Insert(10, 2); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 3); //"bu-u1",
                m_match_target_indexs.Insert(12, 12); //"my-m1",
                m_match_target_indexs.Insert(13, 2); //"ms-u1",
                m_match_target_indexs.Insert(14, 1); //"ms-d1",
                m_match_target_indexs.Insert(15, 9); //"ss-u1",
                m_match_target_indexs.Insert(16, -1); //"ml-u1",
                m_match_target_indexs.Insert(17, 2); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 17); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 5); //yf-c1
                m_match_target_indexs.Insert(21, 3); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 15); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level8:
                m_match_target_indexs.Insert(0, 2); //"cs-l1",
                m_match_target_indexs.Insert(1, 2); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 22); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 2); //"cs-ls1",
                m_match_target_indexs.Insert(10, 2); //"cs-rjs1",
                m_match_target_indexs.Insert(11, -2); //"bu-u1",
                m_match_target_indexs.Insert(12, 2); //"my-m1",
                m_match_target_indexs.Insert(13, -2); //"ms-u1",
                m_match_target_indexs.Insert(14, -2); //"ms-d1",
                m_match_target_indexs.Insert(15, 20); //"ss-u1",
                m_match_target_indexs.Insert(16, 8); //"ml-u1",
                m_match_target_indexs.Insert(17, 3); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 11); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 2); //yf-c1
                m_match_target_indexs.Insert(21, 9); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 16); //"yf-f1",
                m_match_target_indexs.Insert(23, 2); //"hs-r1",
                break;
            case Level.Level9:
                m_match_target_indexs.Insert(0, 3); //"cs-l1",
                m_match_target_indexs.Insert(1, 3); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 27); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 3); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 3); //"cs-rt1",
                m_match_target_indexs.Insert(9, 2); //"cs-ls1",
                m_match_target_indexs.Insert(10, 2); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 1); //"bu-u1",
                m_match_target_indexs.Insert(12, 3); //"my-m1",
                m_match_target_indexs.Insert(13, 10); //"ms-u1",
                m_match_target_indexs.Insert(14, 3); //"ms-d1",
                m_match_target_indexs.Insert(15, 19); //"ss-u1",
                m_match_target_indexs.Insert(16, 6); //"ml-u1",
                m_match_target_indexs.Insert(17, 8); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 14); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 8); //yf-c1
                m_match_target_indexs.Insert(21, 20); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 17); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level10:
                m_match_target_indexs.Insert(0, 4); //"cs-l1",
                m_match_target_indexs.Insert(1, 4); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 23); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 3); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 3); //"cs-rt1",
                m_match_target_indexs.Insert(9, 2); //"cs-ls1",
                m_match_target_indexs.Insert(10, 2); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 6); //"bu-u1",
                m_match_target_indexs.Insert(12, 17); //"my-m1",
                m_match_target_indexs.Insert(13, 1); //"ms-u1",
                m_match_target_indexs.Insert(14, 4); //"ms-d1",
                m_match_target_indexs.Insert(15, 15); //"ss-u1",
                m_match_target_indexs.Insert(16, 3); //"ml-u1",
                m_match_target_indexs.Insert(17, 10); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 8); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 17); //yf-c1
                m_match_target_indexs.Insert(21, 18); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 18); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level11:
                m_match_target_indexs.Insert(0, 5); //"cs-l1",
                m_match_target_indexs.Insert(1, 5); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 21); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 2); //"cs-ls1",
                m_match_target_indexs.Insert(10, 2); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 8); //"bu-u1",
                m_match_target_indexs.Insert(12, 9); //"my-m1",
                m_match_target_indexs.Insert(13, 7); //"ms-u1",
                m_match_target_indexs.Insert(14, 5); //"ms-d1",
                m_match_target_indexs.Insert(15, 10); //"ss-u1",
                m_match_target_indexs.Insert(16, 7); //"ml-u1",
                m_match_target_indexs.Insert(17, 2); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 5); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 15); //yf-c1
                m_match_target_indexs.Insert(21, 12); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 19); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level12:
                m_match_target_indexs.Insert(0, 6); //"cs-l1",
                m_match_target_indexs.Insert(1, 6); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 24); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 3); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 3); //"cs-rt1",
                m_match_target_indexs.Insert(9, 2); //"cs-ls1",
                m_match_target_indexs.Insert(10, 2); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 9); //"bu-u1",
                m_match_target_indexs.Insert(12, 1); //"my-m1",
                m_match_target_indexs.Insert(13, 6); //"ms-u1",
                m_match_target_indexs.Insert(14, 10); //"ms-d1",
                m_match_target_indexs.Insert(15, 3); //"ss-u1",
                m_match_target_indexs.Insert(16, 9); //"ml-u1",
                m_match_target_indexs.Insert(17, -1); //"ms-lip-red",
                m_match_target_indexs.Insert(18, 6); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 20); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 12); //yf-c1
                m_match_target_indexs.Insert(21, 6); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 20); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level13:
                m_match_target_indexs.Insert(0, 1); //"cs-l1",
                m_match_target_indexs.Insert(1, 1); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, -1); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 3); //"cs-ls1",
                m_match_target_indexs.Insert(10, 3); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 6); //"bu-u1",
                m_match_target_indexs.Insert(12, 20); //"my-m1",
                m_match_target_indexs.Insert(13, 10); //"ms-u1",
                m_match_target_indexs.Insert(14, 1); //"ms-d1",
                m_match_target_indexs.Insert(15, 18); //"ss-u1",
                m_match_target_indexs.Insert(16, -1); //"ml-u1",
                m_match_target_indexs.Insert(17, 8); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 12); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 9); //yf-c1
                m_match_target_indexs.Insert(21, 2); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 8); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level14:
                m_match_target_indexs.Insert(0, 2); //"cs-l1",
                m_match_target_indexs.Insert(1, 2); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 20); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 3); //"cs-ls1",
                m_match_target_indexs.Insert(10, 3); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 10); //"bu-u1",
                m_match_target_indexs.Insert(12, 17); //"my-m1",
                m_match_target_indexs.Insert(13, 7); //"ms-u1",
                m_match_target_indexs.Insert(14, 1); //"ms-d1",
                m_match_target_indexs.Insert(15, 11); //"ss-u1",
                m_match_target_indexs.Insert(16, -1); //"ml-u1",
                m_match_target_indexs.Insert(17, -1); //"ms-lip-red",
                m_match_target_indexs.Insert(18, 8); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 9); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 5); //yf-c1
                m_match_target_indexs.Insert(21, 5); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, -1); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level15:
                m_match_target_indexs.Insert(0, 2); //"cs-l1",
                m_match_target_indexs.Insert(1, 2); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 12); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 1); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 1); //"cs-rt1",
                m_match_target_indexs.Insert(9, 3); //"cs-ls1",
                m_match_target_indexs.Insert(10, 3); //"cs-rjs1",
                // Level 15 holds -2 in all four positions 11 to 14, more than any other level,
                // which use it at most three times.
                m_match_target_indexs.Insert(11, -2); //"bu-u1",
                m_match_target_indexs.Insert(12, -2); //"my-m1",
                m_match_target_indexs.Insert(13, -2); //"ms-u1",
                m_match_target_indexs.Insert(14, -2); //"ms-d1",
                m_match_target_indexs.Insert(15, 15); //"ss-u1",
                m_match_target_indexs.Insert(16, 2); //"ml-u1",
                m_match_target_indexs.Insert(17, -1); //"ms-lip-red",
                m_match_target_indexs.Insert(18, 5); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 6); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 18); //yf-c1
                m_match_target_indexs.Insert(21, 11); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 9); //"yf-f1",
                m_match_target_indexs.Insert(23, 12); //"hs-r1",
                break;
            case Level.Level16:
                m_match_target_indexs.Insert(0, 4); //"cs-l1",
                m_match_target_indexs.Insert(1, 4); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 19); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 3); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 3); //"cs-rt1",
                m_match_target_indexs.Insert(9, 3); //"cs-ls1",
                m_match_target_indexs.Insert(10, 3); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 7); //"bu-u1",
                m_match_target_indexs.Insert(12, 9); //"my-m1",
                m_match_target_indexs.Insert(13, 3); //"ms-u1",
                m_match_target_indexs.Insert(14, -1); //"ms-d1",
                m_match_target_indexs.Insert(15, 19); //"ss-u1",
                m_match_target_indexs.Insert(16, 10); //"ml-u1",
                m_match_target_indexs.Insert(17, -1); //"ms-lip-red",
                m_match_target_indexs.Insert(18, 6); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 15); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 20); //yf-c1
                m_match_target_indexs.Insert(21, 8); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 12); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
            case Level.Level17:
                m_match_target_indexs.Insert(0, 4); //"cs-l1",
                m_match_target_indexs.Insert(1, 4); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 17); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 3); //"cs-ls1",
                m_match_target_indexs.Insert(10, 3); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 4); //"bu-u1",
                m_match_target_indexs.Insert(12, 3); //"my-m1",
                m_match_target_indexs.Insert(13, 8); //"ms-u1",
                m_match_target_indexs.Insert(14, 6); //"ms-d1",
                m_match_target_indexs.Insert(15, 17); //"ss-u1",
                m_match_target_indexs.Insert(16, 8); //"ml-u1",
                m_match_target_indexs.Insert(17, -1); //"ms-lip-red",
                m_match_target_indexs.Insert(18, 2); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 18); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 19); //yf-c1
                m_match_target_indexs.Insert(21, 14); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 13); //"yf-f1",
                m_match_target_indexs.Insert(23, 6); //"hs-r1",
                break;
            case Level.Level18:
                m_match_target_indexs.Insert(0, 6); //"cs-l1",
                m_match_target_indexs.Insert(1, 6); //"cs-r1",
                m_match_target_indexs.Insert(2, -100); //"cs-s1",
                m_match_target_indexs.Insert(3, -100); //"cs-lc1",
                m_match_target_indexs.Insert(4, -100); //"cs-rc11",
                m_match_target_indexs.Insert(5, -100); //"cs-sc1",
                m_match_target_indexs.Insert(6, 11); //"df-m1", //装饰
                m_match_target_indexs.Insert(7, 2); //"cs-lt1", //类型
                m_match_target_indexs.Insert(8, 2); //"cs-rt1",
                m_match_target_indexs.Insert(9, 3); //"cs-ls1",
                m_match_target_indexs.Insert(10, 3); //"cs-rjs1",
                m_match_target_indexs.Insert(11, 9); //"bu-u1",
                m_match_target_indexs.Insert(12, 10); //"my-m1",
                m_match_target_indexs.Insert(13, 9); //"ms-u1",
                m_match_target_indexs.Insert(14, 7); //"ms-d1",
                m_match_target_indexs.Insert(15, 11); //"ss-u1",
                m_match_target_indexs.Insert(16, 7); //"ml-u1",
                m_match_target_indexs.Insert(17, 8); //"ms-lip-red",
                m_match_target_indexs.Insert(18, -1); //"ms-Lipcolorful-lightpink",
                m_match_target_indexs.Insert(19, 3); //"yf-A1",
                //yf-B1  无
                m_match_target_indexs.Insert(20, 6); //yf-c1
                m_match_target_indexs.Insert(21, 17); //"yf-d1"
                //yf-E1   无
                m_match_target_indexs.Insert(22, 10); //"yf-f1",
                m_match_target_indexs.Insert(23, -1); //"hs-r1",
                break;
        }
    }

    /// <summary>
    /// Same lookup on the target list. For example, after SetTargetIndexs(Level.Level3),
    /// Makeup_lipcolorful (18) gives 5, Makeup_lip (17) gives -1 and Dressup_glasses (23) gives 10.
    /// SetTargetIndexs must run first, since the field is null until then and reading Count throws.
    /// </summary>
    public int GetMatchTargetIndex(MatchType matchType)
    {
        int matchTypeIndex = (int) matchType;
        // With all 24 positions filled, this bound never trips for a defined MatchType. It only
        // matters when the list is empty after a level with no case.
        if (matchTypeIndex > this.m_match_target_indexs.Count - 1)
        {
            return -1;
        }

        // Returns the stored value unchanged, so -1, -2 and -100 reach the caller exactly as
        // written in SetTargetIndexs.
        return this.m_match_target_indexs[matchTypeIndex];
    }

    /// <summary>
    /// Logs each MatchType with its target value. Calling it right after SetTargetIndexs(level)
    /// shows that level's full table of 24 lines.
    /// </summary>
    public void PrintMatchTargetIndexs()
    {
        foreach (MatchType matchType in Enum.GetValues(typeof(MatchType)))
        {
            Debug.Log(matchType + "=" + GetMatchTargetIndex(matchType));
        }
    }

    #endregion
}
