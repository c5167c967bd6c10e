/*
 * Moves game state between live scene objects and save files on disk, and keeps player settings in
 * PlayerPrefs. DryData is a single-instance component: Awake keeps the first copy, and Start
 * restores the settings and gathers every ISaveLoadable in the loaded scenes into a dictionary
 * keyed by its ID. Saving builds a DrySaveData snapshot on the main thread, then writes it to disk
 * with BinaryFormatter on a worker thread while a coroutine polls each frame. Loading reads the
 * file the same way through SaveBinder, loads the saved scene, and applies the data in that scene
 * load's callback. The nested data classes record objects by name and look them up again through
 * GetObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DryData : MonoBehaviour, ISaveLoadable {

    /// <summary>
    /// Set by the first Awake to run and read through Instance and Saveables; it stays null until
    /// then.
    /// </summary>
    private static DryData instance;

    /// <summary>
    /// Lets a save file name only the types that a DrySaveData is made of, so reading a file builds
    /// no other object.
    /// </summary>
    class SaveBinder : SerializationBinder {
        /// <summary>
        /// Filled once by the static constructor and only read after that, by BindToType.
        /// </summary>
        static readonly HashSet<Type> allowed = new HashSet<Type>();

        /// <summary>
        /// A static constructor runs before the class is first used, so the set is complete before
        /// any file is read.
        /// </summary>
        static SaveBinder() {
            Allow(typeof(DrySaveData));
        }

        /// <summary>
        /// Walks the field graph starting at DrySaveData. An array type adds its element type
        /// instead; for example DryChartData[] adds DryChartData, and that in turn adds
        /// IntVariable, BoolVariable, CharacterData and their field types. HashSet.Add returns
        /// false for a type already present, which ends the recursion on repeats and on types that
        /// refer back to themselves.
        /// </summary>
        static void Allow(Type type) {
            if( type.IsArray ) {
                Allow(type.GetElementType());
            }
            else if( allowed.Add(type) ) {
                // Fields are scanned rather than properties because BinaryFormatter writes an
                // object's fields.
                foreach( var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ) {
                    Allow(field.FieldType);
                }
            }
        }

        public override Type BindToType(string assemblyName, string typeName) {
            // Rebuilds the assembly-qualified name from the two parts the formatter passes in;
            // Type.GetType returns null when it cannot resolve it.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            // Unresolved names and types outside the set are both rejected. The exception ends
            // Deserialize, and the load methods below catch and log it.
            if( type == null || !allowed.Contains(type) ) {
                throw new SerializationException("A save file cannot hold " + typeName);
            }
            return type;
        }
    }

    /// <summary>
    /// Pairs a save's name or path with the data last written to it or loaded from it; currentSave
    /// holds one.
    /// </summary>
    [System.Serializable]
    public class SaveState {

        [SerializeField] private string name;
        [SerializeField] private DrySaveData data;

        public SaveState(string name, DrySaveData data) {
            this.name = name;
            this.data = data;
        }

        public string Name { get { return name; } }
        public DrySaveData Data { get { return data; } }
    }

    /// <summary>
    /// Save() uses Name as its target path. A null or empty Name makes it write a new timestamped
    /// autosave instead.
    /// </summary>
    [SerializeField] private DryData.SaveState currentSave;

    [SerializeField] private bool autosave = true;

    [SerializeField] private bool newGamePlus;
    [SerializeField] private bool gamePlusGame;
    [SerializeField] private bool beAGoodCitizen;

    /// <summary>
    /// Each setter writes its value to PlayerPrefs at once, so the change lasts across sessions
    /// without a separate save step.
    /// </summary>
    public bool Autosave {
        get { return autosave; }
        set {
            autosave = value;
            PlayerPrefs.SetInt("autosave", value ? 1 : 0);
        }
    }
    public bool NewGamePlus {
        get { return newGamePlus; }
        set {
            newGamePlus = value;
            PlayerPrefs.SetInt("newGamePlus", value ? 1 : 0);
        }
    }
    /// <summary>
    /// Unlike the other flags, this one never touches PlayerPrefs; it is carried inside save files
    /// through Save(out DataBag) and Load.
    /// </summary>
    public bool GamePlusGame {
        get { return gamePlusGame; }
        set {
            gamePlusGame = value;
        }
    }
    public bool BeAGoodCitizen {
        get { return beAGoodCitizen; }
        set {
            beAGoodCitizen = value;
            PlayerPrefs.SetInt("beAGoodCitizen", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Defaults to 1 when PlayerPrefs has no "graphicsQuality" key; Awake and Start both read that
    /// key with the same default.
    /// </summary>
    private int graphicsQuality = 1;
    public int GraphicsQuality {
        get { return graphicsQuality; }
        set {
            graphicsQuality = value;
            PlayerPrefs.SetInt("graphicsQuality", value);
        }
    }

    /// <summary>
    /// The volume is held by DryAudio, so DryAudio.Instance must exist whenever either volume
    /// property is read or set.
    /// </summary>
    public float MusicVolume {
        get { return DryAudio.Instance.MusicVolume; }
        set {
            DryAudio.Instance.MusicVolume = value;
            PlayerPrefs.SetFloat("musicVolume", value);
        }
    }
    public float SFXVolume {
        get { return DryAudio.Instance.SFXVolume; }
        set {
            DryAudio.Instance.SFXVolume = value;
            PlayerPrefs.SetFloat("sfxVolume", value);
        }
    }

    [SerializeField] private bool introSeen;
    public bool IntroSeen {
        get { return introSeen; }
        set {
            introSeen = value;
            PlayerPrefs.SetInt("introSeen", value ? 1 : 0);
        }
    }

    public static DryData Instance { get { return instance; } }
    /// <summary>
    /// Throws a NullReferenceException if used before any DryData has run Awake.
    /// </summary>
    public static Dictionary<string, ISaveLoadable> Saveables { get { return instance.saveables; } }

    public DryData.SaveState CurrentSave { get { return currentSave; } }

    /// <summary>
    /// A second copy destroys only this component, not its GameObject, and returns before it
    /// creates a dictionary of its own.
    /// </summary>
    void Awake() {
        if( instance == null ) {
            instance = this;
        }
        else {
            Destroy(this);
            return;
        }

        // Created here rather than in Start, so the dictionary already exists when Start fills it.
        saveables = new Dictionary<string, ISaveLoadable>();
        graphicsQuality = PlayerPrefs.GetInt("graphicsQuality", 1);
    }

    // Use this for initialization
    void Start () {
        // Start runs after every Awake in the scene, so the objects being collected have already
        // initialised.
        CollectSaveables();

        // The values are assigned through the properties, so each one is written straight back to
        // PlayerPrefs, and a missing key is stored with its default. For example, a first run
        // stores autosave=1, newGamePlus=0 and beAGoodCitizen=0.
        if ( PlayerPrefs.HasKey("autosave") ) {
            Autosave = PlayerPrefs.GetInt("autosave") != 0;
        }
        else {
            Autosave = true;
        }
        if( PlayerPrefs.HasKey("newGamePlus") ) {
            NewGamePlus = PlayerPrefs.GetInt("newGamePlus") != 0;
        }
        else {
            NewGamePlus = false;
        }
        if ( PlayerPrefs.HasKey("beAGoodCitizen") ) {
            BeAGoodCitizen = PlayerPrefs.GetInt("beAGoodCitizen") != 0;
        }
        else {
            BeAGoodCitizen = false;
        }
        // The volumes are applied only when a value was stored; otherwise DryAudio keeps its
        // current levels.
        if( PlayerPrefs.HasKey("musicVolume") ) {
            MusicVolume = PlayerPrefs.GetFloat("musicVolume");
        }
        if( PlayerPrefs.HasKey("sfxVolume") ) {
            SFXVolume = PlayerPrefs.GetFloat("sfxVolume");
        }
        if( PlayerPrefs.HasKey("introSeen") ) {
            IntroSeen = PlayerPrefs.GetInt("introSeen") != 0;
        }
        else {
            IntroSeen = false;
        }
        graphicsQuality = PlayerPrefs.GetInt("graphicsQuality", 1);
    }

    Dictionary<string, ISaveLoadable> saveables;
    /// <summary>
    /// Rebuilds the map from nothing on each call. FindObjectsOfType returns the active loaded
    /// objects, and only those that implement ISaveLoadable are kept, including DryData itself
    /// under "DRY.DATA". Dictionary.Add throws on a repeated ID, which ends the collection part-way
    /// through.
    /// </summary>
    public void CollectSaveables() {
        saveables.Clear();
        UnityEngine.Object[] loadableObjects = FindObjectsOfType<UnityEngine.Object>();
        foreach( var obj in loadableObjects ) {
            if( obj is ISaveLoadable ) {
                var saveable = (obj as ISaveLoadable);
                string id = saveable.GetID();
                saveables.Add(id, saveable);
            }
        }
        Debug.Log("Saveables collected");
    }

    /// <summary>
    /// The loading animation runs as a separate coroutine and is not awaited.
    /// </summary>
    public IEnumerator Save(Action onComplete = null) {
        StartCoroutine(DryLoading.Instance.ShowAnimation());

        string path = currentSave.Name;
        // With no current save name, the path becomes persistentDataPath + "/Autosave" + 14 digits
        // (year, month, day, hour, minute, second) + ".dd". The invariant culture keeps those
        // digits the same on every system locale.
        if( string.IsNullOrEmpty(path) ) {
            var now = DateTime.Now;
            path = Application.persistentDataPath + "/Autosave" + now.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)
                + ".dd";
        }
        // The snapshot is built here on the main thread; the worker thread in SaveFromDataToFile
        // only serializes the finished object.
        var newSave = SaveFromAppToData();

        // Create file
        FileStream written = null;
        yield return StartCoroutine(SaveFromDataToFile(newSave, path, file => written = file));

        // currentSave changes only after a successful write, so a failed save leaves the earlier
        // save state in place.
        if( written != null ) {
            currentSave = new SaveState(path, newSave);
        }
        StartCoroutine(DryLoading.Instance.HideAnimation(onComplete));
    }

    /// <summary>
    /// Writes the given data to the given path. It does not change currentSave and does not report
    /// whether the write succeeded.
    /// </summary>
    public IEnumerator Save(DrySaveData save, string path, Action onComplete = null) {
        StartCoroutine(DryLoading.Instance.ShowAnimation());

        yield return StartCoroutine(SaveFromDataToFile(save, path));

        StartCoroutine(DryLoading.Instance.HideAnimation(onComplete));
    }

    /// <summary>
    /// Takes a fresh snapshot and writes it to the given path; like the overload above, it leaves
    /// currentSave unchanged.
    /// </summary>
    public IEnumerator Save(string path, Action onComplete = null) {
        StartCoroutine(DryLoading.Instance.ShowAnimation());
        var save = SaveFromAppToData();
        yield return StartCoroutine(SaveFromDataToFile(save, path));
        StartCoroutine(DryLoading.Instance.HideAnimation(onComplete));
    }

    /// <summary>
    /// The saved data is applied inside the scene-load callback, so the objects it looks up by name
    /// belong to the newly loaded scene. onComplete runs only after the scene load and the callback
    /// have both finished.
    /// </summary>
    public IEnumerator Load(DrySaveData save, string saveName = null, Action onComplete = null) {
        DryAudio.Instance.SetVolume(0, 1);
        yield return StartCoroutine(
            DryLoading.Instance.LoadScene(save.activeScene, () => {
                LoadFromDataToApp(save);
                DryAudio.Instance.Stop();
                DryState.StartChart();
            })
        );

        // Only names beginning with "Autosave" replace currentSave. Loading any other name leaves
        // the previous save state in place for the next Save().
        if( saveName != null && saveName.StartsWith("Autosave") ) {
            currentSave = new SaveState(saveName, save);
        }

        if( onComplete != null ) {
            onComplete();
        }
    }

    /// <summary>
    /// ids and dataBags are parallel arrays: index i holds a saveable's key and its bag. Their
    /// order follows the dictionary's enumeration. DrySaveData.Save gathers the world objects
    /// first, then each saveable adds its own bag.
    /// </summary>
    public DrySaveData SaveFromAppToData() {
        var data = new DrySaveData();
        data.Save();
        data.ids = new string[saveables.Count];
        data.dataBags = new DataBag[saveables.Count];
        int i = 0;
        foreach( var entry in saveables ) {
            data.ids[i] = entry.Key;
            DataBag databag;
            entry.Value.Save(out databag);
            data.dataBags[i] = databag;
            i++;
        }
        return data;
    }
    
    /// <summary>
    /// The file is written on a new thread, and the coroutine yields one frame at a time until that
    /// thread ends, so the main thread never waits on disk I/O. Errors are logged as warnings and
    /// are not rethrown.
    /// </summary>
    public IEnumerator SaveFromDataToFile(DrySaveData save, string path, Action<FileStream> onComplete = null) {
        FileStream file = null;
        bool written = false;
        Thread t = new Thread(() => {
            BinaryFormatter bf = new BinaryFormatter();
            
            try {
                file = File.Create(path);
                bf.Serialize(file, save);
                written = true;
            }
            catch( Exception e ) {
                Debug.LogWarning(e.Message);
            }
            if( file != null ) {
                file.Close();
            }
        });
        t.Start();
        while( t.IsAlive ) {
            yield return null;
        }
        if( onComplete != null ) {
            // A file that could not be written is handed on as null.
            onComplete(written ? file : null);
        }
    }

    /// <summary>
    /// The binder limits which types the file may create. A missing file, a rejected type or a
    /// failed cast all leave dataToLoad null, and the callback then receives null.
    /// </summary>
    public IEnumerator LoadFromFileToData(string path, Action<DrySaveData> onComplete = null) {
        DrySaveData dataToLoad = null;
        Thread t = new Thread(() => {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveBinder();
            FileStream file = null;
            try {
                file = File.Open(path, FileMode.Open);
                dataToLoad = (DrySaveData)bf.Deserialize(file);
            }
            catch( Exception e ) {
                Debug.LogWarning(e.Message);
            }
            if( file != null ) {
                file.Close();
            }
        });
        t.Start();
        while( t.IsAlive ) {
            yield return null;
        }
        if( onComplete != null ) {
            onComplete(dataToLoad);
        }
    }

    /// <summary>
    /// Reads many files on one worker thread. Each file has its own try block, so one bad file is
    /// logged and skipped while the rest still load; the result maps each file path to its data.
    /// </summary>
    public IEnumerator LoadAllToData(string[] files, Action<Dictionary<string, DrySaveData>> onComplete = null) {
        var dataToLoad = new Dictionary<string, DrySaveData>();
        // Read on the main thread before the worker starts, and captured by the thread's lambda.
        int sceneCount = SceneManager.sceneCountInBuildSettings;
        Thread t = new Thread(() => {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveBinder();
            foreach( var path in files ) {
                FileStream file = null;
                try {
                    file = File.Open(path, FileMode.Open);
                    var save = (DrySaveData)bf.Deserialize(file);
                    // Drops saves that point to a scene not in the build. For example, with 5
                    // scenes in the build only indices 0 to 4 are accepted.
                    if( save.activeScene >= sceneCount ) {
                        file.Close();
                        throw new Exception("Save file " + file.Name + " loads an inexistend scene!");
                    }
                    // A path that appears twice in files makes Add throw; that is caught and
                    // logged, and the first entry is kept.
                    dataToLoad.Add(path, save);
                    file.Close();
                }
                catch( Exception e ) {
                    Debug.LogWarning(e.Message);
                }
                if( file != null ) {
                    file.Close();
                }
            }
        });
        t.Start();
        while( t.IsAlive ) {
            yield return null;
        }
        if( onComplete != null ) {
            onComplete(dataToLoad);
        }
    }

    /// <summary>
    /// World objects are restored first by data.Load, then each stored bag is handed to the
    /// saveable with the same ID. IDs with no match are logged and skipped. Saveables that have no
    /// entry in the file are left unchanged.
    /// </summary>
    void LoadFromDataToApp(DrySaveData data) {
        data.Load();
        for( int i = 0; i < data.ids.Length; i++ ) {
            string key = data.ids[i];
            if( saveables.ContainsKey(key) ) {
                saveables[key].Load(data.dataBags[i]);
            }
            else {
                Debug.LogWarning("Failed to find saveable " + key);
            }
        }
    }

    /// <summary>
    /// A linear search where the first match wins. Names are compared with nameGetter when it is
    /// given and with Object.name otherwise. When nothing matches, the method logs every candidate
    /// name and returns null, and callers assign that null as they would a found object.
    /// </summary>
    public static T GetObject<T>(string objectName, List<T> objects, Func<T, string> nameGetter = null) where T : UnityEngine.Object {
        foreach( var curObject in objects ) {
            if( nameGetter != null ) {
                if( curObject == null ) {
                    Debug.LogWarning("Getting an object named " + objectName + " that is null!");
                    continue;
                }
                if(nameGetter(curObject).Equals(objectName)) {
                        return curObject; // Break
                }
            }
            else if( curObject.name.Equals(objectName) ) {
                return curObject; // Break
            }
        }
        string possibleOptions = "List of possible objects was:";
        foreach( var curObject in objects ) {
            if( curObject == null ) {
                continue;
            }
            if( nameGetter != null ) {
                possibleOptions += "\n- " + nameGetter(curObject);
            }
            else {
                possibleOptions += "\n- " + curObject.name;
            }
        }
        Debug.LogWarning("Found no object named " + objectName + "! " + possibleOptions);
        return null;
    }

    /// <summary>
    /// Copies the array into a list and uses the list overload.
    /// </summary>
    public static T GetObject<T>(string objectName, T[] objects, Func<T, string> nameGetter = null) where T : UnityEngine.Object {
        return GetObject(objectName, new List<T>(objects), nameGetter);
    }

    /// <summary>
    /// The key under which this object's bag is stored in saveables and in save files; changing it
    /// stops older files from matching.
    /// </summary>
    public string GetID() {
        return "DRY.DATA";
    }

    /// <summary>
    /// DataBag keeps keys and values as parallel lists. The flag is stored through bool.ToString as
    /// "True" or "False", which Convert.ToBoolean parses back in Load.
    /// </summary>
    public void Save(out DataBag data) {
        data = new DataBag();
        data.keys.Add("gamePlus");
        data.values.Add(gamePlusGame.ToString());
    }

    public void Load(DataBag data) {
        Debug.Log("Checking if save contains gamePlus tag");
        // A bag without the key leaves gamePlusGame at its current value.
        if(data.keys.Contains("gamePlus")) {
            gamePlusGame = Convert.ToBoolean(data.values[data.keys.IndexOf("gamePlus")]);
            Debug.Log("Yes, with value: " + gamePlusGame);
        }
    }
}

[Serializable]
public class DrySaveData {
    /// <summary>
    /// PNG bytes of a 128×72 thumbnail taken from the active chart's background when the game is
    /// saved.
    /// </summary>
    public byte[] imageBytes;
    public string saveName;

    public DateData date;

    public int activeScene;
    public string activeChartName;

    public DryChartData[] charts;

    public bool tutorialsActive;

    public InventoryData inventory;
    public LocationsData locations;
    public DialogOptionsData[] dialogOptions;
    public ItemReactionsData[] itemReactions;
    public BackgroundData[] backgrounds;
    public DecisionData[] decisions;

    public string[] ids;
    public DataBag[] dataBags;
    

    /// <summary>
    /// Reads DryState, DryChart, DryTutorials, Inventory, Locations, DialogOptions, ItemReactions,
    /// Background and Decisions through their static members, so all of them must be set up before
    /// a save. Each list is copied element by element into a new array of the same length.
    /// </summary>
    public void Save() {
        var bitmap = DryState.ActiveChart.Background.Image.texture;
        var newBitmap = TextureScale.Scaled(bitmap, 128, 72, FilterMode.Bilinear);
        imageBytes = newBitmap.EncodeToPNG();
        saveName = DryState.Instance.ChapterName + ": " + DryState.ActiveChart.Background.LocationName;

        date = new DateData();
        date.Save(this);

        // The scene's build index, used by DryData.Load to pick the scene to load and checked by
        // LoadAllToData against the build's scene count.
        activeScene = SceneManager.GetActiveScene().buildIndex;
        activeChartName = DryState.ActiveChart.name;
        
        charts = new DryChartData[DryChart.ActiveCharts.Count];
        for( int i = 0; i < charts.Length; i++ ) {
            charts[i] = new DryChartData();
            charts[i].Save(DryChart.ActiveCharts[i]);
        }

        tutorialsActive = DryTutorials.Instance.TutorialsActive;

        inventory = new InventoryData();
        inventory.Save(Inventory.Instance);
        locations = new LocationsData();
        locations.Save(Locations.Instance);

        dialogOptions = new DialogOptionsData[DialogOptions.ActiveDialogOptions.Count];
        for( int i = 0; i < dialogOptions.Length; i++ ) {
            dialogOptions[i] = new DialogOptionsData();
            dialogOptions[i].Save(DialogOptions.ActiveDialogOptions[i]);
        }

        itemReactions = new ItemReactionsData[ItemReactions.ActiveItemReactions.Count];
        for( int i = 0; i < itemReactions.Length; i++ ) {
            itemReactions[i] = new ItemReactionsData();
            itemReactions[i].Save(ItemReactions.ActiveItemReactions[i]);
        }

        backgrounds = new BackgroundData[Background.ActiveBackgrounds.Count];
        for( int i = 0; i < backgrounds.Length; i++ ) {
            backgrounds[i] = new BackgroundData();
            backgrounds[i].Save(Background.ActiveBackgrounds[i]);
        }

        decisions = new DecisionData[Decisions.Instance.DecisionsList.Count];
        Debug.Log("Saving " + decisions.Length + " decisions");
        for( int i = 0; i < decisions.Length; i++ ) {
            decisions[i] = new DecisionData();
            decisions[i].Save(Decisions.Instance.DecisionsList[i]);
        }
    }

    /// <summary>
    /// LoadImage resizes the 2×2 placeholder to the PNG's own size. The sprite rectangle assumes
    /// the 128×72 size that Save encodes.
    /// </summary>
    public Sprite GetSaveImage() {
        var newBitmap = new Texture2D(2, 2);
        newBitmap.LoadImage(imageBytes);
        return Sprite.Create(newBitmap, new Rect(0, 0, 128, 72), new Vector2(.5f, .5f));
    }

    /// <summary>
    /// The chart is looked up by name before anything else, and it becomes DryState.ActiveChart
    /// only at the end, after every other part has been restored. Backgrounds are restored before
    /// the charts that refer to them by name.
    /// </summary>
    public void Load() {
        date.Load();

        DryChart chart = DryData.GetObject(activeChartName, DryChart.ActiveCharts);

        foreach( var bdata in backgrounds ) {
            bdata.Load();
        }

        foreach( var chartData in charts ) {
            chartData.Load();
        }

        DryTutorials.Instance.TutorialsActive = tutorialsActive;
        
        inventory.Load();
        locations.Load();
        
        foreach( var optionsData in dialogOptions ) {
            optionsData.Load();
        }

        foreach( var reactionsData in itemReactions ) {
            reactionsData.Load();
        }

        foreach( var decData in decisions ) {
            decData.Load();
        }

        DryState.ActiveChart = chart;
    }
}

[Serializable]
public class DateData : ISaveable<DrySaveData> {
    /// <summary>
    /// The local wall-clock time of the save, one field per component. Save ignores its argument,
    /// and Load does nothing.
    /// </summary>
    public int year, month, day, hour, minute, second;
    public void Save(DrySaveData data) {
        var now = DateTime.Now;
        year = now.Year;
        month = now.Month;
        day = now.Day;
        hour = now.Hour;
        minute = now.Minute;
        second = now.Second;
    }

    public void Load() {
        
    }
}

[Serializable]
public class DryChartData : ISaveable<DryChart> {

    /// <summary>
    /// Only passed to CharacterData.Save. No field of the saved data has this type, so it never
    /// goes into a save file.
    /// </summary>
    [Serializable]
    public class ChartCharacter {
        public DryChart chart;
        public AnimatedCharacter character;

        public ChartCharacter(DryChart chart, AnimatedCharacter character) {
            this.chart = chart;
            this.character = character;
        }
    }

    [Serializable]
    public class IntVariable {
        public string name;
        public int value;

        public IntVariable(string name, int value) {
            this.name = name;
            this.value = value;
        }
    }

    [Serializable]
    public class BoolVariable {
        public string name;
        public bool value;

        public BoolVariable(string name, bool value) {
            this.name = name;
            this.value = value;
        }
    }

    /// <summary>
    /// References to other objects are stored by name or by HandlerName, and an empty string is
    /// stored when the reference is null. Load looks each name up again among the active objects.
    /// </summary>
    public string chartName;

    public string checkpointName;
    public string musicPlayingName;
    public float volume;

    public string location;
    public string background;
    public string itemReactions;
    public string dialogOptions;

    public string menuHandler;
    public string inventoryHandler;
    public string investigationHandler;
    public string dialogOptionsHandler;
    public string cityMapHandler;
    public string itemReactionsHandler;
    public string logHandler;
    public string optionsHandler;

    public CharacterData[] charactersOnStage;

    public IntVariable[] intVariables;
    public BoolVariable[] boolVariables;
    
    /// <summary>
    /// Stores only variables whose scope is not Private, and of those only Integer and Boolean
    /// variables; other kinds of variable are not saved.
    /// </summary>
    public void Save(DryChart chart) {
        chartName = chart.name;

        checkpointName = chart.Checkpoint.BlockName;
        musicPlayingName = chart.PlayingMusic == null ? string.Empty : chart.PlayingMusic.name;
        volume = chart.MusicVolume;

        location = chart.Location == null ? string.Empty : chart.Location.name;
        Debug.Log("Chart " + chartName + " is saving location " + location);
        background = chart.Background == null ? string.Empty : chart.Background.name;
        itemReactions = chart.ItemReactions == null ? string.Empty : chart.ItemReactions.name;
        dialogOptions = chart.DialogOptions == null ? string.Empty : chart.DialogOptions.name;
        
        menuHandler = chart.MenuHandler == null ? string.Empty : chart.MenuHandler.HandlerName;
        inventoryHandler = chart.InventoryHandler == null ? string.Empty : chart.InventoryHandler.HandlerName;
        investigationHandler = chart.InvestigationHandler == null ? string.Empty : chart.InvestigationHandler.HandlerName;
        dialogOptionsHandler = chart.DialogOptionsHandler == null ? string.Empty : chart.DialogOptionsHandler.HandlerName;
        cityMapHandler = chart.CityMapHandler == null ? string.Empty : chart.CityMapHandler.HandlerName;
        itemReactionsHandler = chart.ItemReactionsHandler == null ? string.Empty : chart.ItemReactionsHandler.HandlerName;
        logHandler = chart.LogHandler == null ? string.Empty : chart.LogHandler.HandlerName;
        optionsHandler = chart.OptionsHandler == null ? string.Empty : chart.OptionsHandler.HandlerName;

        charactersOnStage = new CharacterData[chart.Stage.AnimatedCharactersOnStage.Count];
        for( int i = 0; i < chart.Stage.AnimatedCharactersOnStage.Count; i++ ) {
            charactersOnStage[i] = new CharacterData();
            charactersOnStage[i].Save(new ChartCharacter(chart, chart.Stage.AnimatedCharactersOnStage[i]));
        }

        List<IntVariable> intVars = new List<IntVariable>();
        List<BoolVariable> boolVars = new List<BoolVariable>();

        foreach(var name in chart.GetVariableNames()) {
            var v = chart.GetVariable(name);
            if(v.Scope == Fungus.VariableScope.Private) {
                continue;
            }

            if( v is Fungus.IntegerVariable ) {
                intVars.Add(new IntVariable(name, (v as Fungus.IntegerVariable).Value));
            }
            else if( v is Fungus.BooleanVariable ) {
                boolVars.Add(new BoolVariable(name, (v as Fungus.BooleanVariable).Value));
            }
        }

        intVariables = intVars.ToArray();
        boolVariables = boolVars.ToArray();
    }
    
    /// <summary>
    /// Each lookup goes through GetObject, so a name that is not found is logged and the field is
    /// set to null. Locations are searched among every Location under Resources, not only the
    /// active ones.
    /// </summary>
    public void Load() {
        DryChart chart = DryData.GetObject(chartName, DryChart.ActiveCharts);
        
        chart.Checkpoint = DryData.GetObject(checkpointName, chart.GetComponents<Fungus.Block>(), x => x.BlockName);
        chart.PlayingMusic = DryData.GetObject(musicPlayingName, DryMusic.Instance.MusicTracks);
        chart.MusicVolume = volume;
        var locs = Resources.LoadAll<Location>(string.Empty);
        chart.Location = DryData.GetObject(location, locs);
        chart.SetBackgroundReference(DryData.GetObject(background, Background.ActiveBackgrounds));
        chart.ItemReactions = DryData.GetObject(itemReactions, ItemReactions.ActiveItemReactions);
        chart.DialogOptions = DryData.GetObject(dialogOptions, DialogOptions.ActiveDialogOptions);
        chart.MenuHandler = DryData.GetObject(menuHandler, MenuHandler.ActiveMenuHandlers, mh => mh.HandlerName);
        chart.InventoryHandler = DryData.GetObject(inventoryHandler, InventoryHandler.ActiveInventoryHandlers, mh => mh.HandlerName);
        chart.InvestigationHandler = DryData.GetObject(investigationHandler, InvestigationHandler.ActiveInvestigationHandlers, mh => mh.HandlerName);
        chart.DialogOptionsHandler = DryData.GetObject(dialogOptionsHandler, DialogOptionsHandler.ActiveDialogOptionsHandlers, mh => mh.HandlerName);
        chart.CityMapHandler = DryData.GetObject(cityMapHandler, CityMapHandler.ActiveCityMapHandlers, mh => mh.HandlerName);
        chart.ItemReactionsHandler = DryData.GetObject(itemReactionsHandler, ItemReactionsHandler.ActiveItemReactionsHandlers, mh => mh.HandlerName);
        chart.LogHandler = DryData.GetObject(logHandler, LogHandler.ActiveLogHandlers, mh => mh.HandlerName);
        chart.OptionsHandler = DryData.GetObject(optionsHandler, OptionsMenuHandler.ActiveOptionsHandlers, mh => mh.HandlerName);

        foreach( var cData in charactersOnStage ) {
            cData.Load();
        }

        // A null array, for example from a file written without these fields, is treated as empty
        // so the loops below can run.
        if(intVariables == null) {
            intVariables = new IntVariable[0];
        }
        if(boolVariables == null) {
            boolVariables = new BoolVariable[0];
        }

        foreach( var variable in intVariables ) {
            chart.SetIntegerVariable(variable.name, variable.value);
        }
        foreach( var variable in boolVariables ) {
            chart.SetBooleanVariable(variable.name, variable.value);
        }
    }
}

/// <summary>
/// Records one character's portrait state on one chart, so that Load can put the character back on
/// that chart's stage.
/// </summary>
[Serializable]
public class CharacterData : ISaveable<DryChartData.ChartCharacter> {
    public string chartName;
    public string name;

    public bool onScreen;
    public bool dimmed;

    public Fungus.DisplayType display;
    public string animation;
    public string position;
    public Fungus.FacingDirection facing;

    public void Save(DryChartData.ChartCharacter data) {
        chartName = data.chart.name;
        // An active chart reports its characters' live State. An inactive chart uses the states it
        // stored earlier, which requires the character to be a key in
        // SavedAnimatedCharacterStates.
        var state = data.chart.Active ?
            data.character.State : data.chart.SavedAnimatedCharacterStates[data.character];

        name = data.character.name;

        dimmed = state.dimmed;
        display = state.display;
        facing = state.facing;
        onScreen = state.onScreen;
        animation = state.animation;
        // Stored by name only; Load looks it up among DryState.Stage.Positions.
        position = state.position.name;
    }

    /// <summary>
    /// Rebuilds the portrait state from the stored fields, assigns it to the character, adds the
    /// character to the chart's stage list and records the state under that character. Each name is
    /// looked up among the active charts and characters.
    /// </summary>
    public void Load() {
        DryChart chart = DryData.GetObject(chartName, DryChart.ActiveCharts);
        AnimatedCharacter character = DryData.GetObject(name, AnimatedCharacter.ActiveAnimatedCharacters);

        AnimatedCharacter.AnimatedPortraitState state = new AnimatedCharacter.AnimatedPortraitState();
        state.dimmed = dimmed;
        state.display = display;
        state.facing = facing;
        state.onScreen = onScreen;
        state.animation = animation;
        state.position = DryData.GetObject(position, DryState.Stage.Positions);

        character.State = state;

        AnimatedPortrait.AnimatedPortraitOptions options = new AnimatedPortrait.AnimatedPortraitOptions(true);
        options.character = character;
        options.display = Fungus.DisplayType.Show;
        options.facing = character.State.facing;
        options.fadeDuration = 0;
        options.moveDuration = 0;
        options.move = false;
        options.offset = Fungus.PositionOffset.None;
        options.animationName = character.State.animation;
        options.toPosition = character.State.position;

        Debug.Log("Restoring " + options.character.NameText + " to " + options.animationName);

        chart.Stage.AnimatedCharactersOnStage.Add(character);
        chart.SavedAnimatedCharacterStates[character] = state;
        Debug.Log("Reloading Character " + character.name + " On Stage " + chart.name);
    }
}

/// <summary>
/// Records a background's version and its inspectable areas by name, so both can be restored on the
/// matching active background.
/// </summary>
[Serializable]
public class BackgroundData : ISaveable<Background> {

    [Serializable]
    public class BackgroundInspectableArea {
        public string background;
        public InspectableArea area;

        /// <summary>
        /// Pairs an area with its background's name, so that InspectableAreaData.Save receives both
        /// together.
        /// </summary>
        public BackgroundInspectableArea(string background, InspectableArea area) {
            this.background = background;
            this.area = area;
        }
    }

    public string name;
    public string version;

    public InspectableAreaData[] inspectableAreas;
    
    public void Save(Background background) {
        name = background.name;
        version = background.Version;
        inspectableAreas = new InspectableAreaData[background.InspectableAreas.Count];
        for( int i = 0; i < inspectableAreas.Length; i++ ) {
            inspectableAreas[i] = new InspectableAreaData();
            inspectableAreas[i].Save(new BackgroundInspectableArea(background.name, background.InspectableAreas[i]));
        }
    }

    /// <summary>
    /// The background is found by its name among the active backgrounds; then its version is
    /// restored, followed by each of its areas.
    /// </summary>
    public void Load() {
        Background background = DryData.GetObject(name, Background.ActiveBackgrounds);
        background.Version = version;

        foreach( var iaData in inspectableAreas ) {
            iaData.Load();
        }
    }
}
