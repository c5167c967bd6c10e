/// <summary>
/// The buttons of the main menu; the menu forwards most of them to the active chart's MenuHandler.
/// </summary>
public interface IMenuHandler
{
    void OnMenuShown();
    void OnSearchButton();
    void OnInventoryButton();
    void OnBeAGoodCitizenButton();
    void OnDialogsButton();
    void OnMapButton();
    void OnOptionsButton();
    void OnLogButton();
    void OnDiaryButton();
}
