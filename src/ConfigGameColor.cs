/*
 * Builds fixed color palettes once, in the private constructor of a lazily created single
 * instance, and hands them out by index. Entries come from hex strings through HexToColor, from
 * 0–255 channel triples through DecimalConfigColor, or from Color values written directly. Each
 * getter bounds-checks its index and returns a fallback color instead of throwing: white for hair,
 * Lv4 and Lv5, and black for shoes and pen. The hair and Lv4 getters take 1-based indexes, while
 * the Lv5, shoes and pen getters take 0-based ones.
 */
using UnityEngine;

public class ConfigGameColor
{
    static ConfigGameColor uniqueInstance;







    Color[] m_hairColors;
    Color[] m_nailColors;
    Color[] m_clothColors;
    Color[] m_shoesColors;

    Color[] m_penColors;

    Color[] m_Lv4HandPopCuColors;
    Color[] m_Lv4HandPopXiColors;

    Color[] m_Lv5PopColors;

    ConfigGameColor()
    {

        // Fifteen entries, so GetHairColor accepts 1 to 15. HexToColor never reads the trailing
        // alpha pair of the eight-character strings, so those entries get alpha 255 like the rest.
        m_hairColors = new Color[] {

		HexToColor("EE1F7AFF"),
		HexToColor("FFBB36FF"),
		HexToColor("FF623DFF"),
		HexToColor("BC50C0FF"),
		HexToColor("3C7AE7FF"),
		HexToColor("08BE8DFF"),
		HexToColor("BE032EFF"),
		HexToColor("33066BFF"),
        new Color(46f/255, 38f/255 , 176f/255, 1),
        new Color(171f/255, 5f/255 , 91f/255, 1),
        new Color(0f/255, 0f/255 , 0f/255, 1),
        new Color(229f/255, 130f/255 , 248f/255, 1),
        new Color(174f/255, 255f/255 , 89f/255, 1),
        new Color(98f/255, 215f/255 , 225f/255, 1),
        HexToColor("61b409ff")
        };

        // Twelve entries, reached through GetLv4HandPopCuColor with indexes 1 to 12.
        // m_Lv4HandPopXiColors below has the same length and index range.
        m_Lv4HandPopCuColors = new Color[]
        {
             DecimalConfigColor(133,9,255),
             DecimalConfigColor(9,106,255),
             DecimalConfigColor(9,225,255),
             DecimalConfigColor(9,255,136),
             DecimalConfigColor(160,255,9),
             DecimalConfigColor(255,193,9),
             DecimalConfigColor(255,9,42),
             DecimalConfigColor(255,9,207),

             DecimalConfigColor(82,0,161),
             DecimalConfigColor(172,0,95),
             DecimalConfigColor(0,68,175),
             DecimalConfigColor(0,150,172),
        };

        m_Lv4HandPopXiColors = new Color[]
        {
            DecimalConfigColor(119,160,230),
            DecimalConfigColor(147,170,185),
            DecimalConfigColor(201,234,37),
            DecimalConfigColor(48,230,168),
            DecimalConfigColor(249,104,0),
            DecimalConfigColor(248,205,178),
            DecimalConfigColor(241,52,141),
            DecimalConfigColor(255,252,218),

            DecimalConfigColor(238,187,255),
            DecimalConfigColor(158,226,255),
            DecimalConfigColor(255,158,184),
            DecimalConfigColor(234,19,85),
        };

        // Ten entries, reached through GetLv5PopupColor with indexes 0 to 9.
        m_Lv5PopColors = new Color[]{
            HexToColor("CE6100"),
            HexToColor("A688F9"),
            HexToColor("E7FF87"),
            HexToColor("4D40FF"),
            HexToColor("000000"),
            HexToColor("D11313"),
            HexToColor("043D69"),
            HexToColor("E83596"),

            HexToColor("FF85FF"),
            HexToColor("74E2FF"),
        };


        // Set to an empty array rather than null, so the Length check in GetPenColor runs without
        // a null test and every index falls back to black.
        m_clothColors = new Color[] { 
        };
    }

    /// <summary>
    /// Writes each byte as two uppercase hex digits and drops alpha; r=10, g=27, b=44 gives
    /// "0A1B2C".
    /// </summary>
    string ColorToHex(Color32 color)
    {

        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");

        return hex;
    }

    /// <summary>
    /// Reads only the first six characters as three hex byte pairs and always sets alpha to 255;
    /// "0A1B2C" gives r=10, g=27, b=44. A shorter string makes Substring throw, and a non-hex digit
    /// makes byte.Parse throw. The Color32 result converts implicitly to Color.
    /// </summary>
    Color HexToColor(string hex)
    {

        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);

        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);

        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// Scales 0–255 channels into the 0–1 float range with full alpha, so 255 maps to 1.0 and 9 to
    /// about 0.035.
    /// </summary>
    Color DecimalConfigColor(int r, int g, int b)
    {
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f, 1);
    }

    public static ConfigGameColor Instance
    {
        get
        {
            if (uniqueInstance == null)
            {
                uniqueInstance = new ConfigGameColor();
            }
            return uniqueInstance;
        }
    }

    public Color GetLv4HandPopCuColor(int index)
    {
        if (index < 1 || index > m_Lv4HandPopCuColors.Length)
        {
            return Color.white;
        }
        return m_Lv4HandPopCuColors[index - 1];
    }

    public Color GetLv4HandPopXiColor(int index)
    {
        if (index < 1 || index > m_Lv4HandPopXiColors.Length)
        {
            return Color.white;
        }
        return m_Lv4HandPopXiColors[index - 1];
    }

    public Color GetLv5PopupColor(int index)
    {
        // Same as index >= Length, so this getter is 0-based, unlike the hair and Lv4 getters.
        if (index < 0 || index > m_Lv5PopColors.Length - 1)
        {
            return Color.white;
        }
        return m_Lv5PopColors[index];
    }

    public Color GetHairColor(int index)
    {
        if (index < 1 || index > m_hairColors.Length)
        {
            return Color.white;
        }
        return m_hairColors[index - 1];
    }

    public Color GetShoesColor(int index)
    {
        // The constructor never assigns m_shoesColors, so the null test is what keeps this from
        // throwing; as built, it returns black for every index.
        if (m_shoesColors == null || index < 0 || index >= m_shoesColors.Length)
        {
            return Color.black;
        }
        return m_shoesColors[index];
    }

    public Color GetPenColor(int index)
    {
        if (index < 0 || index >= m_clothColors.Length)
        {
            return Color.black;
        }
        return m_clothColors[index];
    }
}
