/// <summary>
/// The pick of a choice menu, forwarded to the menu's ChoiceHandler.
/// </summary>
public interface IChoiceHandler
{
    void OnChoiceSelected(Choice choice);
}
