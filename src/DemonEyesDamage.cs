using UnityEngine;
using Fungus;

/// <summary>
/// Closes demon eyes; once every eye is shut, the all-closed block takes over from this one.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Effects",
             "Demon Eyes Damage",
             "Closes demon eyes.")]
public class DemonEyesDamage : Command
{
    [SerializeField] private int damage = 1;
    [SerializeField] [DropDownBlock] private Block allClosedBlock;

    public override void OnEnter()
    {
        StartCoroutine(DryDemonEyes.Instance.Damage(allClosedBlock, damage, block =>
        {
            // Damage hands back the block only when every eye is shut.
            if (block == null)
            {
                Continue();
                return;
            }
            block.GetFlowchart().ExecuteBlock(block);
            StopParentBlock();
        }));
    }
}
