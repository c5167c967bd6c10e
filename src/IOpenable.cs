/// <summary>
/// A window that may have nothing to show at the moment.
/// </summary>
public interface IOpenable
{
    bool IsOpenable();
}
