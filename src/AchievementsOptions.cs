/*
 * A Fungus command that, on entering, either unlocks the chosen achievement or invites the player
 * to buy the full game through the shared achievements object, then continues the flowchart at
 * once.
 */
using UnityEngine;
using Fungus;

[CommandInfo("Generic", "Achievements Options", "Unlock an achievement.", 0)]

public class AchievementsOptions : Command
{
    public enum ActionType
    {
        UnlockAchievement,
        InvitePurchase
    }

    [SerializeField] private ActionType type;
    [SerializeField] private DryAchievements.Achievement achievement;

    public override void OnEnter()
    {
        switch (type)
        {
            case ActionType.UnlockAchievement:
                DryStatic.Instance.Achievements.UnlockAchievement(achievement);
                break;
            case ActionType.InvitePurchase:
                DryStatic.Instance.Achievements.InvitePurchaseFullGame();
                break;
        }

        // Reached after either case, and also for a type no case matches, so the block never waits
        // on this command.
        Continue();
    }

    public override string GetSummary()
    {
        // For an invitation the achievement field plays no part and this text is replaced below.
        string summary = "Unlock achievement: " + achievement.ToString();

        if (type == ActionType.InvitePurchase)
            summary = "Invite to Purchase the Full Game";

        return summary;
    }

    public override Color GetButtonColor()
    {
        return new Color32(234, 230, 255, 255);
    }
}
