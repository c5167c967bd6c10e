/*
 * Shows a window of log entries, each a LogEntry created from entryPrefab under the viewer's
 * content container. The static instance lets other code add entries through CreateEntry. Save
 * flattens the newest entries into one "name:id/name:id" string under the key "logs". Load splits
 * that string back apart and regenerates each entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DryLog : DryWindow, ILogHandler, IOpenable, ISaveLoadable
{
    [SerializeField] private FileViewer logsContainer;
    [SerializeField] private GameObject entryPrefab;

    private static DryLog instance;

    [SerializeField] private int maxSaveableLogs = 50;

    public static DryLog Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Only the first instance becomes the singleton; later ones are kept but are not reachable
    /// through Instance.
    /// </summary>
    public override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        base.Awake();
    }
    
    /// <summary>
    /// The entry goes under the singleton's container, so Awake must already have run on some
    /// DryLog.
    /// </summary>
    public static LogEntry CreateEntry()
    {
        var entry = Instantiate(instance.entryPrefab, instance.logsContainer.ContentsContainer.transform, false);
        return entry.GetComponent<LogEntry>();
    }

    public override IEnumerator Show(System.Action onComplete = null)
    {
        gameObject.SetActive(true);

        //Fazer o texto aparecer
        StartCoroutine(logsContainer.Show());

        yield return StartCoroutine(base.Show(onComplete));
    }

    public override IEnumerator Hide(System.Action onComplete = null)
    {
        gameObject.SetActive(true);

        yield return StartCoroutine(base.Hide(onComplete));
    }

    //Hack pois a tela de log só pode ser fechada pelo botão de esc.
    public void OnExitButton()
    {
        // Closing is delegated to the active chart's log handler, which receives this window.
        DryState.ActiveChart.LogHandler.OnExitButton(this);
    }

    public bool IsOpenable()
    {
        return true;
    }

    /// <summary>
    /// This fixed ID is the key the save system uses for this object's data.
    /// </summary>
    public string GetID()
    {
        return "DRY.LOG";
    }

    public void Save(out DataBag data)
    {
        string values = string.Empty;

        // Only the newest maxSaveableLogs children are kept; for example, 80 children with a limit
        // of 50 gives start 30, and a negative limit saves them all.
        int start = maxSaveableLogs >= 0 ? Mathf.Max(0, logsContainer.ContentsContainer.transform.childCount - maxSaveableLogs) : 0;

        for (int i = start; i < logsContainer.ContentsContainer.transform.childCount; i++)
        {
            var entry = logsContainer.ContentsContainer.transform.GetChild(i).GetComponent<LogEntry>();
            if (entry != null)
            {
                // Names and IDs must not contain ':' or '/', since those characters separate the
                // fields and entries when loading.
                values += entry.CharacterName + ":" + entry.StringID + "/";
            }
        }

        // This drops the trailing separator, so "A:1/B:2/" becomes "A:1/B:2"; with no entries the
        // value stays empty.
        if (values.Contains("/"))
        {
            values = values.Substring(0, values.Length - 1);
        }

        data = new DataBag();
        data.keys.Add("logs");
        data.values.Add(values);
    }

    public void Load(DataBag data)
    {
        // Load expects the "logs" key written by Save; new entries are appended after any entries
        // already in the container.
        var entries = data.values[data.keys.IndexOf("logs")].Split('/');

        foreach (var savedEntry in entries)
        {
            // Empty pieces are skipped, as when an empty saved value splits into a single empty
            // string.
            if (string.IsNullOrEmpty(savedEntry))
                continue;

            string[] parts = savedEntry.Split(':');
            if (parts != null)
            {
                LogEntry newEntry = CreateEntry();
                newEntry.CharacterName = parts[0];
                // Requires a ':' in each piece, otherwise parts[1] is out of range.
                newEntry.StringID = parts[1];

                // Log: "NAME" : "STRINGID"
                newEntry.Generate();
            }
        }
    }
}
