// Stand-in for the game's Steam and GOG Galaxy wrappers (SteamManager, GalaxyManager): they grant and sell
// nothing, and only record what the game sent them, for tests to read.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public List<string> UnlockedAchievements = new List<string>();
    public int PurchaseInvitations;

    public void UnlockAchievement(string achievementId)
    {
        UnlockedAchievements.Add(achievementId);
    }

    public void InvitePurchaseFullGame()
    {
        PurchaseInvitations++;
    }
}

public class GalaxyManager : MonoBehaviour
{
    public List<string> UnlockedAchievements = new List<string>();
    public int PurchaseInvitations;

    public void UnlockAchievement(string achievementId)
    {
        UnlockedAchievements.Add(achievementId);
    }

    public void InvitePurchaseFullGame()
    {
        PurchaseInvitations++;
    }
}
