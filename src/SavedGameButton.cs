/*
 * Holds the UI pieces of one saved-game slot: the save name, its image, the name and date labels,
 * the button and the DrySaveData it stands for. Other code fills the slot through the properties,
 * and only SaveName and SaveData can be replaced. Awake, OnSelection and OnDeselection have empty
 * bodies, so selecting the slot changes nothing here.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SavedGameButton : MonoBehaviour
{
    [SerializeField] private string saveName;
    [SerializeField] private Image saveImage;
    [SerializeField] private Text saveNameText;
    [SerializeField] private Text date;
    [SerializeField] private Button button;

    [SerializeField] private DrySaveData saveData;

    #region Properties

    public string SaveName
    {
        get
        {
            return saveName;
        }
        set
        {
            saveName = value;
        }
    }

    public Image SaveImage
    {
        get
        {
            return saveImage;
        }
    }

    public Text SaveNameText
    {
        get
        {
            return saveNameText;
        }
    }

    public Text Date
    {
        get
        {
            return date;
        }
    }

    public Button Button
    {
        get
        {
            return button;
        }
    }

    public DrySaveData SaveData
    {
        get
        {
            return saveData;
        }
        set
        {
            saveData = value;
        }
    }

    #endregion

    private Sequence fade;
    private Sequence selection;

    #region Public Methods

    private void Awake()
    {

    }

    public void OnSelection()
    {
    }

    public void OnDeselection()
    {
    }

    #endregion
}
