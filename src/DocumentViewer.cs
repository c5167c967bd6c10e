/*
 * Viewer for one document that copies its name into the inherited Title and its text into the
 * contents label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DocumentViewer : FileViewer {
    [SerializeField]
    private Text contents;

    [SerializeField, HideInInspector]
    private Document document;

    public Document Document {
        get { return document; }
        set {
            document = value;

            if (value != null) {
                Title = value.GetName();
                contents.text = value.getContents();
            }
        }
    }
}
