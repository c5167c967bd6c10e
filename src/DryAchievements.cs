/*
 * Tracks which achievement IDs are unlocked and forwards each unlock to both the Steam and GOG
 * managers. Enum unlocks, ID unlocks and the unlocks replayed by Load all go through
 * UnlockAchievementFromId. Save stores the set as one slash-joined string under "unlocked", and
 * Load splits it apart again.
 */
using System.Collections.Generic;
using UnityEngine;

public class DryAchievements : MonoBehaviour, ISaveLoadable {

   

    /// <summary>
    /// Each member's position must match its ID's position in achievementsList, because
    /// UnlockAchievement indexes the array with the enum's integer value.
    /// </summary>
    public enum Achievement
    {
        AwfulDetective,
        EndingA,
        EndingB,
        GymBoss,
        EndingC,
        DeliverChip,
        DestroyWheel,
        DevilDeal,
        EveryLife,
        GameOver,
        HideChip,
        JusticeForAll,
        MiraiNoHiro,
        MordredFirst,
        NewGamePlus,
        NovaPolemos,
        SaveSomeone,
        ThankYou,
        UnlockedSomething
    }

    [SerializeField] private SteamManager steam;
    [SerializeField] private GalaxyManager gog;
    [SerializeField] private bool achievementsEnabled=true;

    /// <summary>
    /// Holds no duplicates, and still records unlocks while achievementsEnabled is false, so Save
    /// writes them anyway.
    /// </summary>
    private List<string> unlockedAchievements = new List<string>();

    [SerializeField] private string[] achievementsList =
    {
        "ACH_AWFUL_DETECTIVE",
        "ACH_A_ENDING",
        "ACH_B_ENDING",
        "ACH_CHANGE_GYM_BOSS",
        "ACH_C_ENDING",
        "ACH_DELIVER_CHIP",
        "ACH_DESTROY_WHEEL",
        "ACH_DEVIL_DEAL",
        "ACH_EVERY_LIFE",
        "ACH_GAME_OVER",
        "ACH_HIDE_CHIP",
        "ACH_JUSTICE_FOR_ALL",
        "ACH_MIRAI_NO_HIRO",
        "ACH_MORDRED_FIRST",
        "ACH_NEW_GAME_PLUS",
        "ACH_NOVA_POLEMOS",
        "ACH_SAVE_SOMEONE",
        "ACH_THANK_YOU",
        "ACH_UNLOCKED_SOMETHING",

    };

    public void UnlockAchievement(Achievement achievement)
    {
        // EndingA has value 1, so it resolves to "ACH_A_ENDING"; a value past the array's end
        // throws.
        string achievementId = achievementsList[(int)achievement];

        UnlockAchievementFromId(achievementId);
    }

    public void UnlockAchievementFromId(string achievementId)
    {
        if (!unlockedAchievements.Contains(achievementId))
        {
            unlockedAchievements.Add(achievementId);
        }
        
        // Both platforms are called on every unlock, even for an ID already recorded, so loading a
        // save sends every stored unlock again.
        if (achievementsEnabled) {
            steam.UnlockAchievement(achievementId);
            gog.UnlockAchievement(achievementId);
        } 
    }

    public void InvitePurchaseFullGame() 
    {
        steam.InvitePurchaseFullGame();
        gog.InvitePurchaseFullGame();
    }

    #region Saving
    public string GetID() {
        return "DRY.ACHIEVEMENTS";
    }

    public void Save(out DataBag data) {

        string unlocked = string.Empty;

        foreach (string achievement in unlockedAchievements)
        {
            if (achievement != null)
            {
                unlocked += achievement;
                unlocked += "/";
            }
        }

        // Each ID is followed by "/", so the last one is cut: ["ACH_A_ENDING", "ACH_GAME_OVER"]
        // becomes "ACH_A_ENDING/ACH_GAME_OVER". An empty string skips Substring, and IDs must not
        // contain "/".
        if (unlocked.Contains("/"))
        {
            unlocked = unlocked.Substring(0, unlocked.Length - 1);
        }

        data = new DataBag();
        data.keys.Add("unlocked");
        data.values.Add(unlocked);
    }

    public void Load(DataBag data) {

        // An empty saved string gives no ID. A bag without "unlocked" gives index -1 and throws.
        string[] unlocked = data.values[data.keys.IndexOf("unlocked")].Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);

        // Cleared first so the loaded set replaces this session's unlocks instead of merging with
        // them.
        unlockedAchievements.Clear();

        foreach (string achievement in unlocked)
        {
            UnlockAchievementFromId(achievement);
        }
    }

    #endregion
}
