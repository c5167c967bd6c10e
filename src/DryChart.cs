using Fungus;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Type of chart in a game.
/// </summary>
[ExecuteInEditMode]
[RequireComponent (typeof(DryStage))]
public class DryChart : Flowchart {
	/// <summary>
	/// The checkpoint of the chart.
	/// </summary>
	[SerializeField]
	private Block checkpoint;

	/// <summary>
	/// Character and its corresponding stage position.
	/// </summary>
	public class CharacterStageInfo {
		public Character character;
		public RectTransform position;

		public CharacterStageInfo (Character character, RectTransform position) {
			this.character = character;
			this.position = position;
		}
	}

	/// <summary>
	/// The music currently being played.
	/// </summary>
	[SerializeField]
	private AudioClip playingMusic;
	/// <summary>
	/// The music volume.
	/// </summary>
	[SerializeField]
	private float musicVolume;

	/// <summary>
	/// The current location.
	/// </summary>
	[SerializeField]
	private Location location;
	/// <summary>
	/// The background.
	/// </summary>
	[SerializeField]
	private Background background;
	/// <summary>
	/// The item reactions file.
	/// </summary>
	[SerializeField]
	private ItemReactions itemReactions;
	/// <summary>
	/// The dialog options file.
	/// </summary>
	[SerializeField]
	private DialogOptions dialogOptions;
	/// <summary>
	/// The default dialog box.
	/// </summary>
	[SerializeField]
	private DryDialog defaultDryDialog;

	/// <summary>
	/// The menu handler.
	/// </summary>
	[SerializeField]
	private MenuHandler menuHandler;
	/// <summary>
	/// The inventory handler.
	/// </summary>
	[SerializeField]
	private InventoryHandler inventoryHandler;
	/// <summary>
	/// The investigation handler.
	/// </summary>
	[SerializeField]
	private InvestigationHandler investigationHandler;
	/// <summary>
	/// The dialog options handler.
	/// </summary>
	[SerializeField]
	private DialogOptionsHandler dialogOptionsHandler;
	/// <summary>
	/// The city map handler.
	/// </summary>
	[SerializeField]
	private CityMapHandler cityMapHandler;
	/// <summary>
	/// The item reactions handler.
	/// </summary>
	[SerializeField]
	private ItemReactionsHandler itemReactionsHandler;
	/// <summary>
	/// The log handler.
	/// </summary>
	[SerializeField]
	private LogHandler logHandler;
	/// <summary>
	/// The diary handler.
	/// </summary>
	[SerializeField]
	private DiaryHandler diaryHandler;
	/// <summary>
	/// The options menu handler.
	/// </summary>
	[SerializeField]
	private OptionsMenuHandler optionsHandler;

	/// <summary>
	/// The character information when not selected.
	/// </summary>
	[SerializeField]
	private Dictionary<Character, PortraitState> characterStates = new Dictionary<Character, PortraitState>();
	/// <summary>
	/// The animated character information when not selected.
	/// </summary>
	[SerializeField]
	private Dictionary<AnimatedCharacter, AnimatedCharacter.AnimatedPortraitState> animatedCharacterStates = new Dictionary<AnimatedCharacter, AnimatedCharacter.AnimatedPortraitState>();

	/// <summary>
	/// The dry stage.
	/// </summary>
	[SerializeField]
	private DryStage stage;
	/// <summary>
	/// The background object.
	/// </summary>
	[SerializeField]
	private SkeletonAnimation backgroundObject;

	/// <summary>
	/// The glitch on log in and log out.
	/// </summary>
	[SerializeField]
	private GlitchRenderer glitchEffect;

	/// <summary>
	/// Is the chart being executed?
	/// </summary>
	[SerializeField]
	private bool active;

	/// <summary>
	/// Gets the checkpoint.
	/// </summary>
	/// <value>The checkpoint.</value>
	public Block Checkpoint {
		get { return checkpoint; }
		set { checkpoint = value; }
	}

	/// <summary>
	/// Gets or sets the playing music.
	/// </summary>
	/// <value>The playing music.</value>
	public AudioClip PlayingMusic {
		get { return playingMusic; }
		set { playingMusic = value; }
	}

	/// <summary>
	/// Gets or sets the music volume.
	/// </summary>
	/// <value>The music volume.</value>
	public float MusicVolume {
		get { return musicVolume; }
		set { musicVolume = value; }
	}

	/// <summary>
	/// Gets or sets the location.
	/// </summary>
	/// <value>The location.</value>
	public Location Location {
		get { return location; }
		set { location = value; }
	}

	/// <summary>
	/// Gets or sets the background.
	/// </summary>
	/// <value>The background.</value>
	public Background Background {
		get { return background; }
		set {
			// Reassigning the same background is skipped only while its object exists; SetActive
			// relies on this to rebuild the object after it was destroyed.
			if (background == value && backgroundObject != null) {
				return;
			}

			if (backgroundObject != null) {
				// Destroy is deferred and not allowed in edit mode, hence DestroyImmediate when
				// running in the editor.
				if (Application.isEditor) {
					GameObject.DestroyImmediate (backgroundObject.gameObject);
				} else {
					GameObject.Destroy (backgroundObject.gameObject);
				}
			}

			background = value;

			if (background != null) {
				// Needs Stage set and a Stage.BackgroundLayer.
				backgroundObject = GameObject.Instantiate (background.BackgroundPrefab, Stage.BackgroundLayer.transform).GetComponent<SkeletonAnimation>();
				backgroundObject.AnimationName = background.Version;
				backgroundObject.transform.localPosition = Vector3.zero;
				// Opaque white so the skeleton is shown with its own colours at full alpha.
				backgroundObject.Skeleton.SetColor(new Color(1, 1, 1, 1));

			}
		}
	}

	/// <summary>
	/// Used when loading in chart only.
	/// </summary>
	/// <param name="background">Background.</param>
	public void SetBackgroundReference (Background background) {
		// Sets the field directly, so no background object is created or destroyed.
		this.background = background;
	}

	/// <summary>
	/// Gets or sets the item reactions.
	/// </summary>
	/// <value>The item reactions.</value>
	public ItemReactions ItemReactions {
		get { return itemReactions; }
		set { itemReactions = value; }
	}

	/// <summary>
	/// Gets or sets the dialog options.
	/// </summary>
	/// <value>The dialog options.</value>
	public DialogOptions DialogOptions {
		get { return dialogOptions; }
		set { dialogOptions = value; }
	}

	/// <summary>
	/// Gets the default dry dialog.
	/// </summary>
	/// <value>The default dry dialog.</value>
	public DryDialog DefaultDryDialog {
		get { return defaultDryDialog; }
	}

	/// <summary>
	/// Gets or sets the menu handler.
	/// </summary>
	/// <value>The menu handler.</value>
	public MenuHandler MenuHandler {
		get { return menuHandler; }
		set { menuHandler = value; }
	}

	/// <summary>
	/// Gets or sets the inventory handler.
	/// </summary>
	/// <value>The inventory handler.</value>
	public InventoryHandler InventoryHandler {
		get { return inventoryHandler; }
		set { inventoryHandler = value; }
	}

	/// <summary>
	/// Gets or sets the investigation handler.
	/// </summary>
	/// <value>The investigation handler.</value>
	public InvestigationHandler InvestigationHandler {
		get { return investigationHandler; }
		set { investigationHandler = value; }
	}

	/// <summary>
	/// Gets or sets the dialog options handler.
	/// </summary>
	/// <value>The dialog options handler.</value>
	public DialogOptionsHandler DialogOptionsHandler {
		get { return dialogOptionsHandler; }
		set { dialogOptionsHandler = value; }
	}

	/// <summary>
	/// Gets or sets the city map handler.
	/// </summary>
	/// <value>The city map handler.</value>
	public CityMapHandler CityMapHandler {
		get { return cityMapHandler; }
		set { cityMapHandler = value; }
	}

	/// <summary>
	/// Gets or sets the item reactions handler.
	/// </summary>
	/// <value>The item reactions handler.</value>
	public ItemReactionsHandler ItemReactionsHandler {
		get { return itemReactionsHandler; }
		set { itemReactionsHandler = value; }
	}

	/// <summary>
	/// Gets or sets the log handler.
	/// </summary>
	/// <value>The log handler.</value>
	public LogHandler LogHandler {
		get { return logHandler; }
		set { logHandler = value; }
	}

	/// <summary>
	/// Gets or sets the diary handler.
	/// </summary>
	/// <value>The diary handler.</value>
	public DiaryHandler DiaryHandler {
		get { return diaryHandler; }
		set { diaryHandler = value; }
	}

	/// <summary>
	/// Gets or sets the options handler.
	/// </summary>
	/// <value>The options handler.</value>
	public OptionsMenuHandler OptionsHandler {
		get { return optionsHandler; }
		set { optionsHandler = value; }
	}

	/// <summary>
	/// Gets the stage.
	/// </summary>
	/// <value>The stage.</value>
	public DryStage Stage {
		get { return stage; }
	}

	/// <summary>
	/// Gets the background object.
	/// </summary>
	/// <value>The background object.</value>
	public SkeletonAnimation BackgroundObject {
		get { return backgroundObject; }
	}

	/// <summary>
	/// Gets the glitch effect.
	/// </summary>
	/// <value>The glitch effect.</value>
	public GlitchRenderer GlitchEffect {
		get { return glitchEffect; }
	}

	/// <summary>
	/// Gets the stored character states.
	/// </summary>
	/// <value>The stored character states.</value>
	public Dictionary<Character, PortraitState> SavedCharacterStates {
		get { return characterStates; }
	}

	/// <summary>
	/// Gets the stored animated character states
	/// </summary>
	/// <value>The saved animated character states.</value>
	public Dictionary<AnimatedCharacter, AnimatedCharacter.AnimatedPortraitState> SavedAnimatedCharacterStates {
		get { return animatedCharacterStates; }
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="DryChart"/> is active.
	/// </summary>
	/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
	public bool Active {
		get { return active; }
	}

	/// <summary>
	/// Sets if the chart should be active or not.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetActive (bool active) {
		// The portrait canvas is toggled on every call, even when the active state does not
		// change.
		Stage.PortraitCanvas.gameObject.SetActive (active);

		if (this.active != active) {
			this.active = active;

			if (active) {
				// Reassigning the stored background recreates its object, which was destroyed on
				// deactivation.
				Background = background;
		
				foreach (Character cha in Stage.CharactersOnStage) {
					// Every character on stage must have a state saved by an earlier deactivation;
					// a missing key throws KeyNotFoundException.
					cha.State = characterStates [cha];
				}

				characterStates.Clear ();

				foreach (AnimatedCharacter cha in Stage.AnimatedCharactersOnStage) {
					// This logs the state held before the saved one is applied.
					Debug.Log ("Loading " + cha.NameText + " in state " + cha.State.animation);
					cha.State = animatedCharacterStates [cha];
				}

				animatedCharacterStates.Clear ();
			}

			else {
				if(backgroundObject != null) {
					Destroy(backgroundObject.gameObject);
				}
				backgroundObject = null;
				characterStates.Clear ();

				foreach (Character cha in Stage.CharactersOnStage) {
					// Fields are copied into a new state, so later changes to the live state do
					// not alter the snapshot.
					PortraitState portraitState = new PortraitState ();
					portraitState.dimmed = cha.State.dimmed;
					portraitState.display = cha.State.display;
					portraitState.facing = cha.State.facing;
					portraitState.onScreen = cha.State.onScreen;
					portraitState.portrait = cha.State.portrait;
					portraitState.portraitImage = cha.State.portraitImage;
					portraitState.position = cha.State.position;

					characterStates [cha] = portraitState;
				}

				animatedCharacterStates.Clear ();

				foreach (AnimatedCharacter cha in Stage.AnimatedCharactersOnStage) {
					AnimatedCharacter.AnimatedPortraitState portraitState = new AnimatedCharacter.AnimatedPortraitState ();
					portraitState.dimmed = cha.State.dimmed;
					portraitState.display = cha.State.display;
					portraitState.facing = cha.State.facing;
					portraitState.onScreen = cha.State.onScreen;
					portraitState.animation = cha.State.animation;
					portraitState.character = cha.State.character;
					portraitState.position = cha.State.position;

					animatedCharacterStates [cha] = portraitState;
				}
			}
		}
	}

	/// <summary>
	/// Plays the music.
	/// </summary>
	public void StartChart () {
		if (playingMusic != null) {
			DryAudio.Instance.PlayMusic (playingMusic, 0.0f, 0.0f, true);
			DryAudio.Instance.SetVolume (playingMusic, musicVolume, 1.0f);
		}

		foreach (Character cha in Stage.CharactersOnStage) {
			PortraitOptions opt = new PortraitOptions (true);
			opt.character = cha;
			opt.display = DisplayType.Show;
			opt.fadeDuration = 0;
			opt.move = false;
			opt.moveDuration = 0;
			opt.portrait = cha.DefaultPortrait;
			Stage.RunPortraitCommand (opt, () => {});
		}

		foreach (AnimatedCharacter cha in Stage.AnimatedCharactersOnStage) {
			AnimatedPortrait.AnimatedPortraitOptions opt = new AnimatedPortrait.AnimatedPortraitOptions (true);
			opt.character = cha;
			opt.display = DisplayType.Show;
			opt.fadeDuration = 0;
			opt.move = false;
			opt.moveDuration = 0;
			opt.animationName = cha.State.animation;
			Stage.RunAnimatedPortraitCommand (opt, () => {});
		}

		// The checkpoint block may belong to another flowchart, so it runs on its owner; a null
		// checkpoint throws here.
		Checkpoint.GetFlowchart ().ExecuteBlock (Checkpoint, 0);
	}

	private static List<DryChart> activeCharts = new List<DryChart>();

	/// <summary>
	/// Gets the active charts.
	/// </summary>
	/// <value>The active charts.</value>
	public static List<DryChart> ActiveCharts {
		get { return activeCharts; }
	}

	protected override void OnEnable () {
		base.OnEnable ();

		// The static list is shared by all charts, and the check keeps a chart from appearing
		// twice.
		if (!activeCharts.Contains (this)) {
			activeCharts.Add (this);
		}
	}

	protected override void OnDisable () {
		base.OnDisable ();

		activeCharts.Remove (this);
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () {
		base.Awake ();
		stage = GetComponent<DryStage> ();

		// Commands to hide on the fungus editor. 
		hideCommands.Clear ();
		// These commands are hidden from the editor command list for this chart type.
		hideCommands.Add("Animation");
		hideCommands.Add("Scripting");
		hideCommands.Add("Sprite");
		hideCommands.Add("UI");
		hideCommands.Add("Say");
		hideCommands.Add("Set Menu Dialog");
		hideCommands.Add("Set Say Dialog");
		hideCommands.Add("Menu");
		hideCommands.Add("Menu Timer");
		hideCommands.Add("Clear Menu");
	}
}
