/// <summary>
/// The buttons of the options menu; the exit button is forwarded to the active chart's
/// OptionsMenuHandler.
/// </summary>
public interface IOptionsMenuHandler
{
    void OnSaveSelected();
    void OnLoadSelected();
    void OnDeleteSelected();
    void OnChangeMusicVolume(float volume);
    void OnChangeSFXVolume(float volume);
    void OnExitButton();
    void OnExitGameButton();
}
