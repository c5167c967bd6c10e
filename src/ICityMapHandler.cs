/// <summary>
/// The buttons of the city map, forwarded to the active chart's CityMapHandler.
/// </summary>
public interface ICityMapHandler
{
    void OnLocationSelected(Location location);
    void OnExitButton();
}
