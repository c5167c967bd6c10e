/// <summary>
/// The buttons of the investigation screen, forwarded to the active chart's InvestigationHandler.
/// </summary>
public interface IInvestigationHandler
{
    void OnAreaSelected(InspectableArea area);
    void OnExitButton();
}
