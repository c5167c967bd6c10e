using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The plus, minus and switch buttons of the hack puzzles. HackNumbersGrid moves this panel, wires
/// the buttons and shows or hides each one through its parent, so each button needs its own parent.
/// </summary>
public class HackNumbersPlusMinus : MonoBehaviour
{
    [SerializeField] Button plusButton = null;
    [SerializeField] Button minusButton = null;
    [SerializeField] Button switchButton = null;

    public Button PlusButton { get { return plusButton; } }
    public Button MinusButton { get { return minusButton; } }
    public Button SwitchButton { get { return switchButton; } }
}
