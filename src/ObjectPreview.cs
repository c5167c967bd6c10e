/*
 * Shows a popup when an item, document, biography or location is obtained or updated. A public
 * Execute overload wraps the object in an IObtainable, and the shared Execute does the rest. The
 * wrapper sets message and buttons and records the object in Inventory or Locations; if it was
 * already there nothing shows. Otherwise playing audio is dimmed and the popup shows image and
 * name, polling each frame until Continue or View is called. View opens the inventory on that
 * object, then volumes are restored and onComplete runs.
 */
using Fungus;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectPreview : DryWindow, ILocalizable
{
    [SerializeField] private Text message; 
    [SerializeField] private Text objectName;
    [SerializeField] private Image objectPreview;

    [SerializeField] private CanvasGroup continueButton;
    [SerializeField] private CanvasGroup viewButton;

    [SerializeField] private RectTransform centralPosition;
    [SerializeField] private RectTransform rightPosition;
    [SerializeField] private RectTransform leftPosition;

    [SerializeField] private Sprite documentIcon;
    [SerializeField] private Sprite biographyIcon;
    [SerializeField] private Sprite locationIcon;

    /// <summary>
    /// Four messages by use: 0 and 1 for obtaining and updating an item, document or biography, 2
    /// and 3 for a location. Localization replaces them only as a set of four.
    /// </summary>
    [SerializeField] private string[] messageStrings = { "Hai ottenuto:", "Aggiornato:", "Nuova destinazione disponibile:", "Destinazione aggiornata:" };

    #region Properties

    public string Message
    {
        get
        {
            return message.text;
        }
        set
        {
            message.text = value;
        }
    }

    public string ObjectName
    {
        get
        {
            return objectName.text;
        }
        set
        {
            objectName.text = value;
        }
    }

    public CanvasGroup ContinueButton
    {
        get
        {
            return continueButton;
        }
    }

    public CanvasGroup ViewButton
    {
        get
        {
            return viewButton;
        }
    }

    public RectTransform CentralPosition
    {
        get
        {
            return centralPosition;
        }
    }

    public RectTransform RightPosition
    {
        get
        {
            return rightPosition;
        }
    }

    public RectTransform LeftPosition
    {
        get
        {
            return leftPosition;
        }
    }

    public Option PreviewOption
    {
        get
        {
            return option;
        }
        set
        {
            option = value;
        }
    }

    public static ObjectPreview Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    private AudioSource audioSource;
    /// <summary>
    /// Set by each public Execute overload just before the shared Execute reads it.
    /// </summary>
    private IObtainable obtainable;
    /// <summary>
    /// NONE means no button pressed yet; Continue and View set the values that end the wait in
    /// Execute.
    /// </summary>
    private Option option = Option.NONE;

    private static ObjectPreview instance;

    #region Public Methods

    public override void Awake()
    {
        // Only the first instance to wake becomes Instance; later ones leave it unchanged but
        // still finish their own Awake.
        if(instance == null)
        {
            instance = this;
        }
        base.Awake();
        // Expected on the same GameObject; Execute plays it as the popup appears.
        audioSource = GetComponent<AudioSource>();
    }

    public void Start()
    {
        SetStandardText(Localization.GetLocalizedString(GetStringId()));
    }

    public void Continue()
    {
        option = Option.CONTINUE;
    }

    public void View()
    {
        option = Option.VIEW;
    }

    public IEnumerator Execute(Mode mode, DryInventory inventory, Item item, Action onComplete = null)
    {
        // Items supply their own image, while the other kinds use an icon serialized on this
        // preview.
        obtainable = new ItemObtained(item);
        yield return Execute(mode, inventory, onComplete);
    }

    public IEnumerator Execute(Mode mode, DryInventory inventory, Document document, Action onComplete = null)
    {
        obtainable = new DocumentObtained(document, documentIcon);
        yield return Execute(mode, inventory, onComplete);
    }

    public IEnumerator Execute(Mode mode, DryInventory inventory, Biography biography, Action onComplete = null)
    {
        obtainable = new BiographyObtained(biography, biographyIcon);
        yield return Execute(mode, inventory, onComplete);
    }

    public IEnumerator Execute(Mode mode, DryInventory inventory, Location location, Action onComplete = null)
    {
        obtainable = new LocationObtained(location, locationIcon);
        yield return Execute(mode, inventory, onComplete);
    }

    #endregion

    #region Private Methods

    private IEnumerator Execute(Mode mode, DryInventory inventory, Action onComplete = null)
    {
        yield return ResetArrangement();

        // Initialize also records the object, so false means it was already owned or the location
        // already visitable. The popup is skipped, but onComplete still runs.
        if (!obtainable.Initialize(this, mode))
        {
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        // Saves each playing volume and drops it to a tenth over 0.4s, for example 0.8 becomes
        // 0.08. The volumes are restored by clip afterwards.
        Dictionary<AudioClip, float> volumes = new Dictionary<AudioClip, float>();
        foreach (DryAudio.PlayingAudio playing in DryAudio.Instance.PlayingAudioList)
        {
            volumes[playing.Clip] = playing.Source.volume;
            DryAudio.Instance.SetVolume(playing.Clip, playing.Source.volume / 10, 0.4f);
        }


        // Image and name are set before Show, so the popup appears with this object's content.
        objectPreview.sprite = obtainable.GetImage();
        ObjectName = obtainable.GetObjectName();

        audioSource.Play();

        yield return StartCoroutine(Show());

        // Cleared after Show, so a press during the show animation is discarded; only presses once
        // fully shown end the wait.
        PreviewOption = Option.NONE;
        while (PreviewOption == Option.NONE)
        {
            yield return null;
        }

        yield return StartCoroutine(Hide());

        // CONTINUE only closes. VIEW first opens the inventory on the object and waits for Examine
        // before volumes come back.
        switch (PreviewOption)
        {
            case Option.CONTINUE:
                break;
            case Option.VIEW:
                // Falls back to DryInventory.Instance when the caller passed no inventory.
                DryInventory  inv = inventory;
                if(inv == null)
                {
                    inv = DryInventory.Instance;
                }
                yield return obtainable.Examine(inv, this);
                break;
        }

        // Only the clips that played before the popup get their volume back; audio started since
        // keeps its own.
        foreach (DryAudio.PlayingAudio playing in DryAudio.Instance.PlayingAudioList)
        {
            if (volumes.ContainsKey(playing.Clip))
            {
                DryAudio.Instance.SetVolume(playing.Clip, volumes[playing.Clip], 0.4f);
            }
        }

        // Matches the 0.4-second volume ramp, so onComplete runs after the audio is back up.
        yield return new WaitForSeconds(0.4f);

        if (onComplete != null)
        {
            onComplete();
        }

    }

    public string GetStandardText()
    {
        // Joins the four messages with '/', the reverse of SetStandardText's split.
        return messageStrings[0] + "/" + messageStrings[1] + "/" + messageStrings[2] + "/" + messageStrings[3];
    }

    public void SetStandardText(string standardText)
    {
        if(standardText == null)
        {
            return;
        }
        string[] parts = standardText.Split('/');
        // A string with other than four parts leaves the messages unchanged, so "a/b/c" keeps the
        // old set.
        if (parts.Length == 4)
        {
            messageStrings[0] = parts[0];
            messageStrings[1] = parts[1];
            messageStrings[2] = parts[2];
            messageStrings[3] = parts[3];
        }
        // Shows the raw localized string, slashes included, until a wrapper's Initialize sets the
        // real message.
        Message = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        return "OBJECT.PREVIEW.MESSAGE";
    }

    #endregion

    #region ItemObtained

    /// <summary>
    /// Uses message 0 or 1 and shows both buttons, Continue on the right and View on the left. Adds
    /// the item to Inventory.Instance.Items if absent and returns true only when it did.
    /// </summary>
    public class ItemObtained : IObtainable
    {
        private Item item;

        public ItemObtained(Item item)
        {
            this.item = item;
        }

        public bool Initialize(ObjectPreview preview, Mode mode)
        {
            switch (mode)
            {
                case Mode.Obtain:
                    preview.Message = preview.messageStrings[0];
                    break;
                case Mode.Update:
                    preview.Message = preview.messageStrings[1];
                    break;
            }

            preview.ContinueButton.gameObject.SetActive(true);
            preview.ViewButton.gameObject.SetActive(true);

            preview.ContinueButton.GetComponent<RectTransform>().localPosition = preview.RightPosition.localPosition;
            preview.ViewButton.GetComponent<RectTransform>().localPosition = preview.LeftPosition.localPosition;
            preview.CreateAnimations(false);

            bool contained = Inventory.Instance.Items.Contains(item);
            if (!contained)
            {
                Inventory.Instance.Items.Add(item);
            }
            return !contained;
        }

        public Sprite GetImage()
        {
            return item.GetImage();
        }

        public string GetObjectName()
        {
            return item.GetName();
        }

        /// <summary>
        /// Opens an inventory session, selects the item and then yields on WaitSession for that
        /// session.
        /// </summary>
        public IEnumerator Examine(DryInventory inventory, MonoBehaviour mono)
        {
            yield return mono.StartCoroutine(inventory.OpenSession());
            yield return mono.StartCoroutine(inventory.SelectItem(item));
            yield return mono.StartCoroutine(inventory.WaitSession());
        }
    }

    #endregion

    #region DocumentObtained

    /// <summary>
    /// Same pattern as ItemObtained, but for Inventory.Instance.Documents, with the preview's
    /// document icon as its image.
    /// </summary>
    public class DocumentObtained : IObtainable
    {
        private Document document;
        private Sprite image;

        public DocumentObtained(Document document, Sprite image)
        {
            this.document = document;
            this.image = image;
        }

        public bool Initialize(ObjectPreview preview, Mode mode)
        {
            switch (mode)
            {
                case Mode.Obtain:
                    preview.Message = preview.messageStrings[0];
                    break;
                case Mode.Update:
                    preview.Message = preview.messageStrings[1];
                    break;
            }

            preview.ContinueButton.gameObject.SetActive(true);
            preview.ViewButton.gameObject.SetActive(true);

            preview.ContinueButton.GetComponent<RectTransform>().localPosition = preview.RightPosition.localPosition;
            preview.ViewButton.GetComponent<RectTransform>().localPosition = preview.LeftPosition.localPosition;
            preview.CreateAnimations(false);

            bool contained = Inventory.Instance.Documents.Contains(document);
            if (!contained)
            {
                Inventory.Instance.Documents.Add(document);
            }
            return !contained;
        }

        public Sprite GetImage()
        {
            return image;
        }

        public string GetObjectName()
        {
            return document.GetName();
        }

        public IEnumerator Examine(DryInventory inventory, MonoBehaviour mono)
        {
            yield return mono.StartCoroutine(inventory.OpenSession());
            // Order matters: session, then category, then document, then the wait on the session.
            yield return mono.StartCoroutine(inventory.SelecteCategory(DryInventory.Category.Documents));
            yield return mono.StartCoroutine(inventory.Documents.SelectDocument(document));
            yield return mono.StartCoroutine(inventory.WaitSession());
        }
    }

    #endregion

    #region BiographyObtained

    /// <summary>
    /// Same pattern for Inventory.Instance.Biographies; the popup names the character.
    /// </summary>
    public class BiographyObtained : IObtainable
    {
        private Biography bio;
        private Sprite image;

        public BiographyObtained(Biography bio, Sprite image)
        {
            this.bio = bio;
            this.image = image;
        }

        public bool Initialize(ObjectPreview preview, Mode mode)
        {
            switch (mode)
            {
                case Mode.Obtain:
                    preview.Message = preview.messageStrings[0];
                    break;
                case Mode.Update:
                    preview.Message = preview.messageStrings[1];
                    break;
            }

            preview.ContinueButton.gameObject.SetActive(true);
            preview.ViewButton.gameObject.SetActive(true);

            preview.ContinueButton.GetComponent<RectTransform>().localPosition = preview.RightPosition.localPosition;
            preview.ViewButton.GetComponent<RectTransform>().localPosition = preview.LeftPosition.localPosition;
            preview.CreateAnimations(false);

            bool contained = Inventory.Instance.Biographies.Contains(bio);
            if (!contained)
            {
                Inventory.Instance.Biographies.Add(bio);
            }
            return !contained;
        }

        public Sprite GetImage()
        {
            return image;
        }

        public string GetObjectName()
        {
            return bio.GetCharacterName();
        }

        public IEnumerator Examine(DryInventory inventory, MonoBehaviour mono)
        {
            yield return mono.StartCoroutine(inventory.OpenSession());
            yield return mono.StartCoroutine(inventory.SelecteCategory(DryInventory.Category.Biographies));
            yield return mono.StartCoroutine(inventory.Biographies.SelectBiography(bio));
            yield return mono.StartCoroutine(inventory.WaitSession());
        }
    }

    #endregion

    #region LocaltionObtained

    /// <summary>
    /// Locations have no view step: only Continue shows, moved to the centre, with message 2 or 3.
    /// </summary>
    public class LocationObtained : IObtainable
    {
        private Location location;
        private Sprite image;

        public LocationObtained(Location location, Sprite image)
        {
            this.location = location;
            this.image = image;
        }

        public bool Initialize(ObjectPreview preview, Mode mode)
        {
            switch (mode)
            {
                case Mode.Obtain:
                    preview.Message = preview.messageStrings[2];
                    break;
                case Mode.Update:
                    preview.Message = preview.messageStrings[3];
                    break;
            }

            preview.ContinueButton.gameObject.SetActive(true);
            preview.ViewButton.gameObject.SetActive(false);

            preview.ContinueButton.GetComponent<RectTransform>().localPosition = preview.CentralPosition.localPosition;
            preview.ViewButton.GetComponent<RectTransform>().localPosition = preview.LeftPosition.localPosition;
            preview.CreateAnimations(false);

            // Already visitable counts as contained. The flag is set true either way, so a second
            // run for the same location shows nothing.
            bool contained = Locations.Instance.GetFor(location).visitable;
            Locations.Instance.GetFor(location).visitable = true;
            return !contained;
        }

        public Sprite GetImage()
        {
            return image;
        }

        public string GetObjectName()
        {
            return location.LocationName;
        }

        public IEnumerator Examine(DryInventory inventory, MonoBehaviour mono)
        {
            // The view button is hidden for locations; this only yields one frame.
            yield return null;
        }
    }

    #endregion

    #region Composites

    /// <summary>
    /// Execute calls Initialize, then GetImage and GetObjectName, and Examine only after View.
    /// </summary>
    public interface IObtainable
    {
        bool Initialize(ObjectPreview preview, Mode mode);
        Sprite GetImage();
        string GetObjectName();
        IEnumerator Examine(DryInventory inventory, MonoBehaviour mono);
    }

    #endregion

    #region Enums

    /// <summary>
    /// Picks which message pair entry a wrapper shows.
    /// </summary>
    public enum Mode
    {
        Obtain,
        Update
    }

    public enum Option
    {
        NONE,
        CONTINUE,
        VIEW,
    }

    #endregion
}
