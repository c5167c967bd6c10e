using UnityEngine;

/// <summary>
/// Root of the services that live through the whole game (achievements, cursor, language, the
/// inventory): kept across scene loads. A copy brought in by another scene destroys itself, so the
/// first one stays.
/// </summary>
public class DryStatic : MonoBehaviour
{
    private static DryStatic instance;

    [SerializeField]
    private DryAchievements achievements;

    [SerializeField]
    private DryCursor cursor;

    [SerializeField]
    private DryLocalization localization;

    public static DryStatic Instance
    {
        get { return instance; }
    }

    public DryAchievements Achievements
    {
        get { return achievements; }
    }

    public DryCursor Cursor
    {
        get { return cursor; }
    }

    public DryLocalization Localization
    {
        get { return localization; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
