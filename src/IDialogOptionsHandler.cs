/// <summary>
/// The buttons of the dialog options menu, forwarded to the active chart's DialogOptionsHandler.
/// </summary>
public interface IDialogOptionsHandler
{
    void OnDialogOptionSelected(DialogOption option);
    void OnExitButton();
}
