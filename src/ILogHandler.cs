/// <summary>
/// The exit button of the log and diary windows, forwarded to the active chart's handler. Declared in
/// the global namespace, so it wins over an imported type of the same name.
/// </summary>
public interface ILogHandler
{
    void OnExitButton();
}
