/*
 * Reads the current choice of six two-button selectors on a level-generator screen and turns them
 * into generated level data, a semicolon-joined settings string or a display name. Each getter
 * looks up the TwoButtonSelectorManager on its assigned Transform on every call, so the Transform
 * fields must be set before any getter runs. GetLevelData, GetSettingsAsString and GetLevelName
 * are built only from those getters.
 */
using UnityEngine;

public class scriptGeneratorSettings : MonoBehaviour
{
    public const int THEME_ALIEN_WORLD = 0;
    public const int THEME_DEEP_SPACE = 1;
    public const int THEME_DARK_CAVE = 2;
    public const int THEME_TOY_LAND = 3;
    /// <summary>
    /// Two parallel four-entry tables of lower and upper counts: index 2 gives 3 to 5, and index 0
    /// gives 0 to 0.
    /// </summary>
    public static readonly int[] AMOUNTS_MIN = { 0, 1, 3, 6 };
    public static readonly int[] AMOUNTS_MAX = { 0, 2, 5, 8 };

    public const int SIZE_SMALL = 0;
    public const int SIZE_MEDIUM = 1;
    public const int SIZE_LARGE = 2;

    public const int AMOUNT_NONE = 0;
    public const int AMOUNT_A_FEW = 1;
    public const int AMOUNT_SOME = 2;
    public const int AMOUNT_A_LOT = 3;

    /// <summary>
    /// Each of these Transforms must carry a TwoButtonSelectorManager, because the matching getter
    /// calls GetSelection on the looked-up component without a check.
    /// </summary>
    public Transform m_twoButtonSelectorTheme = null;
    public Transform m_twoButtonSelectorSize = null;
    public Transform m_twoButtonSelectorPlayerCount = null;
    public Transform m_twoButtonSelectorGunTurrets = null;
    public Transform m_twoButtonSelectorRocketTurrets = null;
    public Transform m_twoButtonSelectorUFOs = null;

    public int GetTheme()
    {
        TwoButtonSelectorManager selector = m_twoButtonSelectorTheme.GetComponent<TwoButtonSelectorManager>();
        return selector.GetSelection();
    }

    public int GetSize()
    {
        TwoButtonSelectorManager selector = m_twoButtonSelectorSize.GetComponent<TwoButtonSelectorManager>();
        return selector.GetSelection();
    }

    public int GetPlayerCount()
    {
        TwoButtonSelectorManager selector = m_twoButtonSelectorPlayerCount.GetComponent<TwoButtonSelectorManager>();
        // The selection index is shifted by two, so index 0 means two players and index 2 means
        // four.
        return selector.GetSelection() + 2;
    }

    public int GetGunTurrets()
    {
        TwoButtonSelectorManager selector = m_twoButtonSelectorGunTurrets.GetComponent<TwoButtonSelectorManager>();
        return selector.GetSelection();
    }

    public int GetRocketTurrets()
    {
        TwoButtonSelectorManager selector = m_twoButtonSelectorRocketTurrets.GetComponent<TwoButtonSelectorManager>();
        return selector.GetSelection();
    }

    public int GetUFOs()
    {
        TwoButtonSelectorManager selector = m_twoButtonSelectorUFOs.GetComponent<TwoButtonSelectorManager>();
        return selector.GetSelection();
    }

	public string GetLevelData()
    {
        // The arguments go in the order size, player count, theme, then the three amounts, which
        // is not the order the fields are declared in.
        return scriptPlayerProfiles.GenerateLevel
        (
            GetSize(),
            GetPlayerCount(),
            GetTheme(),
            GetGunTurrets(),
            GetRocketTurrets(),
            GetUFOs()
        );
	}

    public string GetSettingsAsString()
    {
        int size = GetSize();
        int playerCount = GetPlayerCount();
        int theme = GetTheme();
        int gunTurrets = GetGunTurrets();
        int rocketTurrets = GetRocketTurrets();
        int ufos = GetUFOs();
        
        // The values are joined in the same order that GetLevelData passes them. For example,
        // medium size, three players, dark cave, no gun turrets, one rocket choice and UFO choice
        // 3 gives "1;3;2;0;1;3".
        return size + ";" + playerCount + ";" + theme + ";" + gunTurrets + ";" + rocketTurrets + ";" + ufos;
    }

	public string GetLevelName()
	{
        int size = GetSize();
        int playerCount = GetPlayerCount();
        int theme = GetTheme();
        
        // A theme that matches no constant leaves the name empty, and a size that matches none
        // adds no suffix.
        string levelName = string.Empty;

        if (theme == THEME_ALIEN_WORLD)
            levelName = "ALIEN WORLD";
        else if (theme == THEME_DEEP_SPACE)
            levelName = "DEEP SPACE";
        else if (theme == THEME_DARK_CAVE)
            levelName = "DARK CAVE";
        else if (theme == THEME_TOY_LAND)
            levelName = "TOY LAND";

        if (size == SIZE_SMALL)
        {
            levelName += " / S";
        }
        else if (size == SIZE_MEDIUM)
        {
            levelName += " / M";
        }
        else if (size == SIZE_LARGE)
        {
            levelName += " / L";    
        }

        // Example: theme 1, size 2 and four players give "DEEP SPACE / L;  /  2-4P", while two
        // players end in "2P" instead.
        levelName += ";  /  ";

        if (playerCount <= 2)
        {
            levelName = levelName + playerCount + "P";
        }
        else
        {
            levelName = levelName + "2-" + playerCount + "P";
        }

        return levelName;
    }
}
