/*
 * Options window that lists save files, saves, loads and deletes games, forwards volume changes
 * and runs the exit-to-menu prompt. Show clears old save buttons, refreshes every BaseOption
 * child, and builds a fresh list from the .dd files in the persistent data folder. It then
 * restores the settings panel before the base window is shown. The Selected property enables load
 * and delete only while a saved game is chosen; a null selection means the next save creates a new
 * file. The class also supplies the exit prompt text to localization under a fixed string id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using Fungus;
using DG.Tweening;


public class OptionsMenu : DryWindow, IOptionsMenuHandler, IOpenable, ILocalizable
{
    [SerializeField]
    private SettingsMenu settings;

    [SerializeField]
    private RectTransform savesContainer;

    [SerializeField]
    private CanvasGroup saveButton;

    [SerializeField]
    private CanvasGroup loadButton;

    [SerializeField]
    private CanvasGroup deleteButton;

    [SerializeField]
    private GameObject savesGameButtonPrefab;

    [SerializeField]
    private GameObject addSaveButtonPrefab;

    [SerializeField]
    private string exitGamePrompt;

    #region Singleton

    /// <summary>
    /// The first instance to wake sets this; later instances leave it unchanged, so Instance keeps
    /// pointing at the first one.
    /// </summary>
    private static OptionsMenu instance;

    public static OptionsMenu Instance { get { return instance; } }

    #endregion Singleton

    private SavedGameButton selected;

    /// <summary>
    /// This setter is where the action buttons change state. Load and delete are on only for a real
    /// save, while save stays on either way.
    /// </summary>
    private SavedGameButton Selected
    {
        get
        {
            return selected;
        }
        set
        {
            if (value == null)
            {
                loadButton.interactable = false;
                deleteButton.interactable = false;
                // Raycast blocking is turned off as well, so pointer events pass through the
                // delete button while nothing is selected.
                deleteButton.blocksRaycasts = false;
                saveButton.interactable = true;
            }
            else
            {
                loadButton.interactable = true;
                deleteButton.interactable = true;
                deleteButton.blocksRaycasts = true;
                saveButton.interactable = true;
            }
            selected = value;
        }
    }

    [SerializeField]
    private bool showSaveButton = true;

    [SerializeField]
    private int mainMenuScene = 1;

    private string[] saveNames;

    public override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        base.Awake();
    }

    public override IEnumerator Show(System.Action onComplete = null)
    {
        // Old buttons are destroyed before listing, so reopening the window does not stack a
        // second copy of the list.
        SavedGameButton[] saved = savesContainer.GetComponentsInChildren<SavedGameButton>();

        foreach (SavedGameButton save in saved)
        {
            Destroy(save.gameObject);
        }

        Selected = null;

        BaseOption[] optionsArray = GetComponentsInChildren<BaseOption>();

        foreach (BaseOption option in optionsArray)
        {
            option.UpdateOption();
        }

        // The object must be active before StartCoroutine runs, because Unity will not start
        // coroutines on an inactive object.
        gameObject.SetActive(true);

        yield return StartCoroutine(LoadSaves(null));
        // Settings are restored only when that panel is visible, which resets its resolution and
        // window mode pickers to the current screen.
        if (settings.gameObject.activeInHierarchy)
        {
            settings.Restore();
        }

        yield return StartCoroutine(base.Show(onComplete));
    }

    public override IEnumerator Hide(System.Action onComplete = null)
    {
        // The object is activated first so the hide coroutine can run; save buttons are cleared
        // only after the base hide finishes.
        gameObject.SetActive(true);
        yield return StartCoroutine(base.Hide(onComplete));

        SavedGameButton[] saved = savesContainer.GetComponentsInChildren<SavedGameButton>();

        foreach (SavedGameButton save in saved)
        {
            Destroy(save.gameObject);
        }
    }

    private IEnumerator LoadSaves(System.Action onComplete = null)
    {
        string path = Application.persistentDataPath;

        // The add-save button is listed first and takes focus. Clicking it clears Selected, so the
        // next save writes a new file.
        if (showSaveButton)
        {
            GameObject newSaveObj = Instantiate(addSaveButtonPrefab, savesContainer, false);
            SavedGameButton saveButton = newSaveObj.GetComponent<SavedGameButton>();
            saveButton.Button.onClick.AddListener(() =>
            {
                Selected = null;
            });

            EventSystem.current.SetSelectedGameObject(saveButton.Button.gameObject);
            saveButton.Button.Select();
        }

        saveNames = Directory.GetFiles(path, "*.dd");

        Dictionary<string, DrySaveData> saves = new Dictionary<string, DrySaveData>();
        // The callback replaces the dictionary. Each key becomes a button's SaveName, which later
        // serves as the file name for overwriting and deleting.
        yield return DryData.Instance.LoadAllToData(saveNames, savesList => { saves = savesList; });

        int index = 0;
        foreach (KeyValuePair<string, DrySaveData> save in saves)
        {
            Sprite image = null;
            // A save that throws only logs a warning and gets no button. The index still advances,
            // so if entry 0 fails, no button is preselected.
            try
            {
                image = save.Value.GetSaveImage();

                GameObject newSaveObj = Instantiate(savesGameButtonPrefab, savesContainer, false);
                SavedGameButton saveButton = newSaveObj.GetComponent<SavedGameButton>();

                saveButton.SaveImage.sprite = image;
                saveButton.SaveNameText.text = save.Value.saveName;
                saveButton.SaveName = save.Key;
                saveButton.SaveData = save.Value;
                saveButton.Date.text = save.Value.date.year + "/" + save.Value.date.month + "/" + save.Value.date.day +
                    " - " + save.Value.date.hour + ":" + save.Value.date.minute + ":" + save.Value.date.second;

                saveButton.Button.onClick.AddListener(() =>
                {
                    Selected = saveButton;
                });

                // Without an add-save button, the first listed save takes focus and becomes the
                // selection, so load and delete are ready at once.
                if (index == 0 && !showSaveButton)
                {
                    EventSystem.current.SetSelectedGameObject(saveButton.Button.gameObject);
                    saveButton.Button.Select();

                    Selected = saveButton;
                }
            }
            catch (Exception exception)
            {
                Debug.LogWarning("Error Listing " + save.Key + ": " + exception.Message);
            }

            index++;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void OnSaveSelected()
    {
        StartCoroutine(SaveRoutine());
    }

    public IEnumerator SaveRoutine()
    {
        // Input is blocked for the whole save so the selection cannot change during the write.
        canvasGroup.interactable = false;

        string saveName;

        // With no selection a new file is made; otherwise the selected save's file is overwritten.
        if (Selected == null)
        {
            DateTime today = DateTime.Now;
            // New file name from the current time, padded, so 2024-01-15 09:05:03 gives
            // Save20240115090503.
            saveName = Application.persistentDataPath + "/" + "Save" + today.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".dd";
        }
        else
        {
            saveName = Selected.SaveName;
        }

        // Game state is captured once, and the same object later fills the button's image, name
        // and date.
        DrySaveData save = DryData.Instance.SaveFromAppToData();


        yield return StartCoroutine(DryData.Instance.Save(save, saveName));

        // A new file gets a new button that becomes the selection, while an overwrite refreshes
        // the selected button in place.
        if (Selected == null)
        {
            GameObject newSaveObj = Instantiate(savesGameButtonPrefab, savesContainer, false);
            SavedGameButton saveButton = newSaveObj.GetComponent<SavedGameButton>();

            saveButton.SaveImage.sprite = save.GetSaveImage();
            saveButton.SaveNameText.text = save.saveName;
            saveButton.SaveName = saveName;
            saveButton.SaveData = save;
            saveButton.Date.text = save.date.year + "/" + save.date.month + "/" + save.date.day +
                " - " + save.date.hour + ":" + save.date.minute + ":" + save.date.second;

            saveButton.Button.onClick.AddListener(() =>
            {
                Selected = saveButton;
            });

            Selected = saveButton;
        }
        else
        {
            Selected.SaveImage.sprite = save.GetSaveImage();
            Selected.SaveNameText.text = save.saveName;
            Selected.SaveData = save;
            Selected.Date.text = save.date.year + "/" + save.date.month + "/" + save.date.day +
                " - " + save.date.hour + ":" + save.date.minute + ":" + save.date.second;
        }

        canvasGroup.interactable = true;
    }

    public void OnLoadSelected()
    {
        StartCoroutine(LoadRoutine());
    }

    public void OnDeleteSelected()
    {
        // Deleting needs a selection. A failed file removal only logs, and the button is destroyed
        // and the selection cleared either way.
        if (Selected == null)
        {
            return;
        }

        string name = Selected.SaveName;

        try
        {
            File.Delete(name);
        }
        catch (Exception exception)
        {
            Debug.LogWarning("Error Deleting " + name + ": " + exception.Message);
        }

        Destroy(Selected.gameObject);
        Selected = null;
    }

    private IEnumerator LoadRoutine()
    {
        // Loading with nothing selected does nothing; otherwise input is blocked while the chosen
        // save loads.
        if (Selected == null)
        {
            yield break;
        }

        canvasGroup.interactable = false;

        yield return StartCoroutine(DryData.Instance.Load(Selected.SaveData, Selected.SaveName));

        canvasGroup.interactable = true;
    }

    public void OnChangeMusicVolume(float volume)
    {
        DryData.Instance.MusicVolume = volume;
    }

    public void OnChangeSFXVolume(float volume)
    {
        DryData.Instance.SFXVolume = volume;
    }

    public void OnExitButton()
    {
        // Exit handling is passed to the options handler of the active chart.
        DryState.ActiveChart.OptionsHandler.OnExitButton(this);
    }

    public void OnExitGameButton()
    {
        // The exit starts only from the prompt's confirm callback, and the prompt text is
        // exitGamePrompt, which localization may replace.
        StartCoroutine(DryPrompt.Instance.ExecuteActivation(exitGamePrompt, () =>
        {
            StartCoroutine(ExitGame());
        }));
    }

    private IEnumerator ExitGame()
    {
        // The tween from SetVolume is awaited before audio is stopped and the main menu scene is
        // loaded.
        yield return DryAudio.Instance.SetVolume(0, 1).WaitForCompletion();
        DryAudio.Instance.Stop();
        DryLoading.Instance.LoadScene(mainMenuScene);
    }

    public bool IsOpenable()
    {
        return true;
    }

    /// <summary>
    /// These members expose the exit prompt for localization under the fixed id from GetStringId,
    /// with an empty description.
    /// </summary>
    public string GetStandardText()
    {
        return exitGamePrompt;
    }

    public void SetStandardText(string standardText)
    {
        exitGamePrompt = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        return "OPTIONS.EXIT.PROMPT";
    }
}
