/// <summary>
/// The buttons of the inventory window, forwarded to the active chart's InventoryHandler.
/// </summary>
public interface IInventoryHandler
{
    void OnItemUseButton(Item item);
    void OnBiographyUseButton(Biography biography);
    void OnDocumentUseButton(Document document);
    void OnExitButton();
}
