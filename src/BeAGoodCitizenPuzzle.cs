using UnityEngine;
using Fungus;

/// <summary>
/// The command of BeAGoodCitizen's game loop block: plays the minigame from a level, one level after
/// another, and goes on when the player exits it.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Puzzles",
             "Be A Good Citizen",
             "Play the Be a Good Citizen minigame until the player exits.")]
public class BeAGoodCitizenPuzzle : Command
{
    [SerializeField] private BeAGoodCitizen game;
    [SerializeField] private int level = 1;
    [SerializeField] private int seed = 7;

    public override void OnEnter()
    {
        StartCoroutine(game.StartGame(level, seed, null, () => { Continue(); }));
    }

    public override string GetSummary()
    {
        return "Be a good citizen from level " + level;
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}
