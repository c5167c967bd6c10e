/*
 * Labels a button with a document's name, or with a localized empty text when it has none. On
 * click it asks the spawner to show that document.
 */
using UnityEngine;
using UnityEngine.UI;

public class DocumentButton : MonoBehaviour
{
    [SerializeField] [HideInInspector] private Document document;
    [SerializeField] private Text nameLabel;
    [SerializeField] private DocumentSpawner spawner;

    #region Properties
    public Document Document
    {
        get
        {
            return document;
        }
        set
        {
            document = value;
            if(value != null)
            {
                nameLabel.text = value.GetName();
            }
            else
            {
                nameLabel.text = Fungus.Localization.GetLocalizedString("DOCUMENT.EMPTY");
            }
        }
    }
    #endregion

    #region Mono
    /// <summary>
    /// Reapplies the serialized document through the setter so the label matches it at start.
    /// </summary>
    void Start()
    {
        Document = document;
    }
    #endregion

    #region Methods
    public void SelectDocument()
    {
        StartCoroutine(spawner.Show(document));
    }
    #endregion
}
