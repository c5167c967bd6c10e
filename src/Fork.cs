/*
 * Fungus flowchart command that chooses one block to run next, based on its configured Type. Some
 * types decide at once from game state: decisions made, items held, game flags or a rotating
 * sequence. The others open an inventory, choice menu or investigation screen, swap one of three
 * static handler components into it, and poll that handler in a coroutine each frame until a
 * selection arrives. The coroutine then restores the previous handler and launches the matching
 * block. Mode decides what the parent block does once the chosen block is launched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;

[CommandInfo("Flow",
				 "Fork",
				 "Continue execution flow based on conditions.")]
[AddComponentMenu("")]
public class Fork : Command, ISaveLoadable
{
	/// <summary>
	/// Checked in list order; the first entry whose condition holds wins, so list order sets
	/// priority.
	/// </summary>
	[SerializeField]
	private List<DecisionBlock> decisions = new List<DecisionBlock>();
	/// <summary>
	/// Maps an item used from the inventory to a block; an item with no entry falls through to
	/// defaultBlock.
	/// </summary>
	[SerializeField]
	private List<ItemBlock> itemReactions = new List<ItemBlock>();
	/// <summary>
	/// Same mapping for biographies in UseBiography mode; unmatched biographies also fall through
	/// to defaultBlock.
	/// </summary>
	[SerializeField]
	private List<BiographyBlock> biosReactions = new List<BiographyBlock>();
	/// <summary>
	/// Options shown in the choice menu, in this order; the block of the picked option runs.
	/// </summary>
	[SerializeField]
	private List<ChoiceBlock> choices = new List<ChoiceBlock>();
	[SerializeField]
	private List<AreaBlock> areaReactions = new List<AreaBlock>();
	/// <summary>
	/// Matched against the area the player picks on the investigation screen in InterestAreas mode.
	/// </summary>
	[SerializeField]
	private List<InspectableAreaBlock> areasReactions = new List<InspectableAreaBlock>();

	#region FIELDS
	/// <summary>
	/// All three handlers are shared by every Fork instance; they are created by the first Awake
	/// that finds them null and reset at the start of each OnEnter.
	/// </summary>
	public static ForkInventoryHandler forkInventoryHandler;
	public static ForkChoiceHandler forkChoiceHandler;
	public static ForkInvestigationHandler forkInvestigationHandler;

	[SerializeField]
	private Type type;
	[SerializeField]
	private Mode mode;
	[SerializeField]
	[EntryType(typeof(DryInventory))]
	private ProxyEntry inventoryEntry;
	[SerializeField]
	private Block defaultBlock;
	[SerializeField]
	private Block exitBlock;
	[SerializeField]
	[EntryType(typeof(DryChoice))]
	private ProxyEntry choiceMenuEntry;
	[SerializeField]
	private List<Block> blocksSequence;
	/// <summary>
	/// Position of the next block in blocksSequence; OnEnter advances it and Save/Load persist it,
	/// so the sequence carries over a reload.
	/// </summary>
	[SerializeField]
	private int blockIndex;
	[SerializeField]
	[EntryType(typeof(Investigation))]
	private ProxyEntry investigationEntry;
	/// <summary>
	/// Shown while the investigation screen is open; the background that was active before is put
	/// back afterward.
	/// </summary>
	[SerializeField]
	public Background background;
	/// <summary>
	/// Every item must be in Inventory.Instance.Items for HasItems to choose exitBlock.
	/// </summary>
	[SerializeField]
	private List<Item> itemsToHave;
	#endregion
	#region GET-SET
	public List<DecisionBlock> DecisionsList { get { return decisions; } }
	public List<ItemBlock> ItemReactions { get { return itemReactions; } }
	public List<BiographyBlock> BiographiesReactions { get { return biosReactions; } }
	public List<ChoiceBlock> Choices { get { return choices; } }
	public List<AreaBlock> AreaReactions { get { return areaReactions; } }
	public List<InspectableAreaBlock> AreasReactions { get { return areasReactions; } }

	#endregion


	#region CLASSES
	/// <summary>
	/// Wait: the parent resumes when the chosen block finishes, through the callback given to
	/// ExecuteBlock. Continue: the parent resumes right after the block is launched. Stop: the
	/// parent block is stopped right after launch.
	/// </summary>
	public enum Mode
	{
		Wait,
		Continue,
		Stop
	}
	public enum Type
	{
		Decisions,
		UseItem,
		Choice,
		UseBiography,
		Sequence,
		InterestAreas,
		HasItems,
		NewGamePlus,
		BeAGoodCitizen,
		GamePlusGame
	}

	/// <summary>
	/// Matches when decision.Made equals hasToBeMade, so an entry can branch on a decision either
	/// taken or not taken.
	/// </summary>
	[System.Serializable]
	public class DecisionBlock
	{
		public Decision decision;
		public Block block;
		public bool hasToBeMade;
	}
	[System.Serializable]
	public class ItemBlock
	{
		public Item item;
		public Block block;
	}
	[System.Serializable]
	public class BiographyBlock
	{
		public Biography biography;
		public Block block;
	}
	[System.Serializable]
	public class ChoiceBlock
	{
		public Choice choice;
		public Block block;
	}
	[System.Serializable]
	public class AreaBlock
	{
		public InterestArea area;
		public Block block;
	}
	[System.Serializable]
	public class InspectableAreaBlock
	{
		public InspectableArea area;
		public Block block;
	}

	/// <summary>
	/// Stores what the player did in the inventory, for the wait coroutines to poll. Each button
	/// hides the inventory first and sets the value in the Hide callback, so a wait loop only ends
	/// once that callback has run.
	/// </summary>
	public class ForkInventoryHandler : InventoryHandler
	{
		[SerializeField]
		private Item item;
		[SerializeField]
		private Biography biography;
		[SerializeField]
		private bool exited;

		#region GET-SET
		public Item SelectedItem { get { return item; } set { item = value; } }
		public Biography SelectedBiography { get { return biography; } set { biography = value; } }
		public bool Exited { get { return exited; } }
		#endregion

		/// <summary>
		/// Must run before each use; a selection left over from an earlier fork would otherwise end
		/// the wait loops at once.
		/// </summary>
		public void ResetHandler()
		{
			item = null;
			biography = null;
			exited = false;
		}

		public override void OnExitButton(DryInventory obj)
		{
			obj.StartCoroutine(obj.Hide(() => { exited = true; }));
		}

		public override void OnItemUseButton(DryInventory obj, Item item)
		{
			obj.StartCoroutine(obj.Hide(() => { this.item = item; }));
		}

		public override void OnBiographyUseButton(DryInventory obj, Biography biography)
		{
			obj.StartCoroutine(obj.Hide(() => { this.biography = biography; }));
		}
	}
	/// <summary>
	/// Unlike the inventory handler, stores the picked choice immediately without hiding the menu.
	/// </summary>
	public class ForkChoiceHandler : ChoiceHandler
	{
		[SerializeField]
		private Choice choice;

		#region GET-SET
		public Choice SelectedChoice { get { return choice; } set { choice = value; } }
		#endregion


		public void ResetHandler()
		{
			choice = null;
		}

		public override void OnChoiceSelected(DryChoice obj, Choice choice)
		{
			this.choice = choice;
		}
	}
	public class ForkInvestigationHandler : InvestigationHandler
	{
		[SerializeField]
		private InspectableArea inspectableArea;

		#region GET-SET
		public InspectableArea SelectedArea { get { return inspectableArea; } set { inspectableArea = value; } }
		#endregion

		public void ResetHandler()
		{
			inspectableArea = null;
		}

		/// <summary>
		/// The area is recorded in the Hide callback, so WaitSelectedArea sees it only after that
		/// callback fires.
		/// </summary>
		public override void OnAreaSelected(Investigation obj, InspectableArea area)
		{
			obj.StartCoroutine(obj.Hide(() => { inspectableArea = area; }));
		}
	}
	#endregion
	#region INIT
	/// <summary>
	/// The handlers are added as components to the GameObject of the first Fork to wake, and later
	/// forks reuse them.
	/// </summary>
	void Awake()
	{
		if (forkInventoryHandler == null)
		{
			forkInventoryHandler = gameObject.AddComponent<ForkInventoryHandler>();
		}
		if (forkChoiceHandler == null)
		{
			forkChoiceHandler = gameObject.AddComponent<ForkChoiceHandler>();
		}
		if (forkInvestigationHandler == null)
		{
			forkInvestigationHandler = gameObject.AddComponent<ForkInvestigationHandler>();
		}
	}
	#endregion
	#region FUNGUS COMMAND
	public override void OnEnter()
	{
		// Both callbacks start as no-ops, and the mode checks below replace exactly one of them.
		System.Action onStarted = () => { };
		System.Action onComplete = () => { };
		if (mode == Mode.Wait)
		{
			// Passed to ExecuteBlock as its completion callback, so the parent resumes only when
			// the chosen block ends.
			onStarted = Continue;
		}
		if (mode == Mode.Stop)
		{
			onComplete = () => { StopParentBlock(); };
		}
		if (mode == Mode.Continue)
		{
			onComplete = Continue;
		}
		// Clears leftovers from an earlier fork before any wait loop reads the handlers.
		forkInventoryHandler.ResetHandler();
		forkChoiceHandler.ResetHandler();
		forkInvestigationHandler.ResetHandler();
		switch (type)
		{
			case Type.Decisions:
				bool any = false;
				foreach (DecisionBlock dec in decisions)
				{
					// Example: hasToBeMade false with a decision not yet made is a match. An entry
					// without a block is skipped even when its condition holds.
					if (dec.hasToBeMade == dec.decision.Made
						&& dec.block != null)
					{
						dec.block.GetFlowchart().ExecuteBlock(dec.block, 0, onStarted);
						any = true;
						break;
					}
				}
				// With no match, ExecuteBlock never runs the Wait callback, so it is invoked here
				// to keep the parent from stalling.
				if (mode == Mode.Wait && !any)
				{
					onStarted.Invoke();
				}
				onComplete.Invoke();
				break;
			case Type.UseItem:
				// Uses the configured entry, or the DryProxy default when none is set.
				DryInventory inventory = inventoryEntry != null ? inventoryEntry.entry as DryInventory : DryProxy.Instance.DefaultFor<DryInventory>().entry as DryInventory;
				// WaitSelectedItem restores this handler once the player acts.
				InventoryHandler oldHandler = DryState.ActiveChart.InventoryHandler;
				ForkInventoryHandler handler = forkInventoryHandler;
				DryState.ActiveChart.InventoryHandler = handler;
				StartCoroutine(inventory.Show());
				StartCoroutine(WaitSelectedItem(oldHandler, handler, onStarted, onComplete));
				break;
			case Type.Choice:
				DryChoice dryChoice = choiceMenuEntry != null ? choiceMenuEntry.entry as DryChoice : DryProxy.Instance.DefaultFor<DryChoice>().entry as DryChoice;
				ChoiceHandler choiceHandler = dryChoice.Handler;
				forkChoiceHandler.SelectedChoice = null;
				dryChoice.Handler = forkChoiceHandler;
				// The menu lists options in the order of the choices list.
				List<Choice> choicesList = new List<Choice>();
				foreach (ChoiceBlock option in choices)
				{
					choicesList.Add(option.choice);
				}
				StartCoroutine(dryChoice.Execute(choicesList));
				StartCoroutine(WaitSelectedChoice(dryChoice, choiceHandler, forkChoiceHandler, onStarted, onComplete));
				break;
			case Type.UseBiography:
				inventory = inventoryEntry != null ? inventoryEntry.entry as DryInventory : DryProxy.Instance.DefaultFor<DryInventory>().entry as DryInventory;
				oldHandler = DryState.ActiveChart.InventoryHandler;
				handler = forkInventoryHandler;
				DryState.ActiveChart.InventoryHandler = handler;
				// Switches the inventory to its Biographies category once Show calls back.
				System.Action OnStart = () =>
				{
					StartCoroutine(inventory.SelecteCategory(DryInventory.Category.Biographies));
				};
				StartCoroutine(inventory.Show(OnStart));
				StartCoroutine(WaitSelectedBiography(oldHandler, handler, onStarted, onComplete));
				break;
			case Type.Sequence:
				// Example with three blocks: successive entries run 0, 1, 2, 2, 2. The index stops
				// at the last element instead of wrapping.
				Block toExecute = blocksSequence[blockIndex];
				if (blockIndex < blocksSequence.Count - 1)
				{
					blockIndex++;
				}
				toExecute.GetFlowchart().ExecuteBlock(toExecute, 0, onStarted);
				onComplete.Invoke();
				break;
			case Type.InterestAreas:
				// Same handler swap as the inventory case; WaitSelectedArea restores the old
				// handler.
				InvestigationHandler oldInvHandler = DryState.ActiveChart.InvestigationHandler;
				ForkInvestigationHandler invHandler = forkInvestigationHandler;
				invHandler.SelectedArea = null;
				DryState.ActiveChart.InvestigationHandler = invHandler;
				StartCoroutine(WaitSelectedArea(oldInvHandler, invHandler, onStarted, onComplete));
				break;
			case Type.HasItems:
				// Stays true when itemsToHave is empty, which then always leads to exitBlock.
				bool hasThem = true;
				foreach (Item item in itemsToHave)
				{
					if (!Inventory.Instance.Items.Contains(item))
					{
						hasThem = false;
						break;
					}
				}
				if (hasThem)
				{
					exitBlock.GetFlowchart().ExecuteBlock(exitBlock, 0, onStarted);
				}
				else
				{
					defaultBlock.GetFlowchart().ExecuteBlock(defaultBlock, 0, onStarted);
				}
				onComplete.Invoke();
				break;
			case Type.NewGamePlus:
				// A true flag runs exitBlock and a false one runs defaultBlock; the next two cases
				// follow the same pattern with other flags.
				if (DryData.Instance.NewGamePlus)
				{
					exitBlock.GetFlowchart().ExecuteBlock(exitBlock, 0, onStarted);
				}
				else
				{
					defaultBlock.GetFlowchart().ExecuteBlock(defaultBlock, 0, onStarted);
				}
				onComplete.Invoke();
				break;
			case Type.BeAGoodCitizen:
				if (DryData.Instance.BeAGoodCitizen)
				{
					exitBlock.GetFlowchart().ExecuteBlock(exitBlock, 0, onStarted);
				}
				else
				{
					defaultBlock.GetFlowchart().ExecuteBlock(defaultBlock, 0, onStarted);
				}
				onComplete.Invoke();
				break;
			case Type.GamePlusGame:
				if (DryData.Instance.GamePlusGame)
				{
					exitBlock.GetFlowchart().ExecuteBlock(exitBlock, 0, onStarted);
				}
				else
				{
					defaultBlock.GetFlowchart().ExecuteBlock(defaultBlock, 0, onStarted);
				}
				onComplete.Invoke();
				break;
		}
	}
	/// <summary>
	/// The caller passes onStarted third and onComplete fourth. Inside this method onStarted goes
	/// to ExecuteBlock and onComplete runs right after. The same order holds
	/// for the other Wait methods.
	/// </summary>
	private IEnumerator WaitSelectedItem(InventoryHandler oldHandler, ForkInventoryHandler handler, System.Action onStarted, System.Action onComplete)
	{
		// Polled once per frame; ends only after an item-use or exit button's Hide callback has
		// set a value.
		while (handler.SelectedItem == null && !handler.Exited)
		{

			yield return null;
		}
		Block toExecute = null;
		// Leaving the inventory takes priority over any selected item.
		if (handler.Exited)
		{
			toExecute = exitBlock;
		}
		else
		{
			Item selectedItem = handler.SelectedItem;
			// The first matching entry wins; with no match toExecute stays null and defaultBlock
			// is used below.
			foreach (ItemBlock itb in itemReactions)
			{
				if (itb.item == selectedItem)
				{
					toExecute = itb.block;
					break;
				}
			}
		}
		// Restored before launching the block, so inventory use from then on goes to the previous
		// handler.
		DryState.ActiveChart.InventoryHandler = oldHandler;
		if (toExecute == null)
		{
			toExecute = defaultBlock;
		}
		toExecute.GetFlowchart().ExecuteBlock(toExecute, 0, onStarted);
		onComplete();
	}
	private IEnumerator WaitSelectedBiography(InventoryHandler oldHandler, ForkInventoryHandler handler, System.Action onStarted, System.Action onComplete)
	{
		// Also ends on item use; since only biographies are matched, an item leads to
		// defaultBlock.
		while (handler.SelectedItem == null &&
				 handler.SelectedBiography == null &&
				 !handler.Exited)
		{
			yield return null;
		}
		Block toExecute = null;
		DryState.ActiveChart.InventoryHandler = oldHandler;
		if (handler.Exited)
		{
			toExecute = exitBlock;
		}
		else if (handler.SelectedBiography != null)
		{
			Biography selectedBiography = handler.SelectedBiography;
			foreach (BiographyBlock bib in biosReactions)
			{
				if (bib.biography == selectedBiography)
				{
					toExecute = bib.block;
					break;
				}
			}
		}
		if (toExecute == null)
		{
			toExecute = defaultBlock;
		}
		toExecute.GetFlowchart().ExecuteBlock(toExecute, 0, onStarted);
		onComplete();
	}
	private IEnumerator WaitSelectedChoice(DryChoice dryChoice, ChoiceHandler oldHandler, ForkChoiceHandler handler, System.Action onStarted, System.Action onComplete)
	{
		// This loop has no exit path: it waits until some choice is picked.
		while (handler.SelectedChoice == null)
		{
			yield return null;
		}
		Block toExecute = null;
		Choice selectedChoice = handler.SelectedChoice;
		// Gives the choice menu back its previous handler before the block is launched.
		dryChoice.Handler = oldHandler;
		// The picked choice is looked up in choices; unlike the other wait methods, this one has
		// no defaultBlock fallback.
		foreach (ChoiceBlock chb in choices)
		{
			if (chb.choice == selectedChoice)
			{
				toExecute = chb.block;
				break;
			}
		}
		toExecute.GetFlowchart().ExecuteBlock(toExecute, 0, onStarted);
		onComplete();
	}
	private IEnumerator WaitSelectedArea(InvestigationHandler oldHandler, ForkInvestigationHandler handler, System.Action onStarted, System.Action onComplete)
	{
		// Transition sequence: hide the stage, change to the fork's background, show the
		// investigation screen and wait for an area. Each step is then undone in reverse order
		// before the block is launched.
		bool done = false;
		DryState.ActiveChart.Stage.HideAll(delegate { done = true; });
		while (!done)
		{
			yield return null;
		}
		// Read before the change so it can be restored at the end.
		Background oldBackground = DryState.ActiveChart.Background;
		StageOptions.BackgroundOptions options = new StageOptions.BackgroundOptions();
		options.background = background;
		// One-second transition, waited on through the done flag.
		options.duration = 1;
		options.waitUntilFinished = true;
		done = false;
		DryState.ActiveChart.Stage.ChangeAnimatedBackground(options, delegate { done = true; });
		while (!done)
		{
			yield return null;
		}
		Investigation investigation = investigationEntry != null ? investigationEntry.entry as Investigation : DryProxy.Instance.DefaultFor<Investigation>().entry as Investigation;
		// Waits for Show to complete before polling for an area.
		yield return StartCoroutine(investigation.Show());
		while (handler.SelectedArea == null)
		{
			yield return null;
		}
		Block toExecute = null;
		InspectableArea area = handler.SelectedArea;
		// The first entry for the picked area wins; no match falls back to defaultBlock.
		foreach (InspectableAreaBlock aux in areasReactions)
		{
			if (aux.area == area)
			{
				toExecute = aux.block;
				break;
			}
		}
		DryState.ActiveChart.InvestigationHandler = oldHandler;
		if (toExecute == null)
		{
			toExecute = defaultBlock;
		}
		yield return StartCoroutine(investigation.Hide(false));
		options = new StageOptions.BackgroundOptions();
		options.background = oldBackground;
		options.duration = 1;
		options.waitUntilFinished = true;
		done = false;
		DryState.ActiveChart.Stage.ChangeAnimatedBackground(options, delegate { done = true; });
		while (!done)
		{
			yield return null;
		}
		done = false;
		// Pairs with the HideAll at the start of this coroutine.
		DryState.ActiveChart.Stage.ShowHiding(delegate { done = true; });
		while (!done)
		{
			yield return null;
		}
		// The chosen block starts only after every transition has finished.
		toExecute.GetFlowchart().ExecuteBlock(toExecute, 0, onStarted);
		onComplete();
	}
	/// <summary>
	/// Editor label made of a type phrase plus a mode phrase, e.g. Sequence in Continue mode gives
	/// "Sequence fork in continue mode".
	/// </summary>
	public override string GetSummary()
	{
		string toRet = string.Empty;
		switch (type)
		{
			case Type.Decisions:
				toRet = "Decisions fork";
				break;
			case Type.UseItem:
				toRet = "Item use fork";
				break;
			case Type.Choice:
				toRet = "Choice fork";
				break;
			case Type.UseBiography:
				toRet = "Biography use fork";
				break;
			case Type.Sequence:
				toRet = "Sequence fork";
				break;
			case Type.InterestAreas:
				toRet = "Interest area fork";
				break;
			case Type.HasItems:
				toRet = "Has items fork";
				break;
			case Type.NewGamePlus:
				toRet = "New Game Plus fork";
				break;
			case Type.BeAGoodCitizen:
				toRet = "Be A Good Citizen fork";
				break;
			case Type.GamePlusGame:
				toRet = "Game Plus Game fork";
				break;
		}
		switch (mode)
		{
			case Mode.Wait:
				toRet += " in wait mode";
				break;
			case Mode.Continue:
				toRet += " in continue mode";
				break;
			case Mode.Stop:
				toRet += " in stop mode";
				break;
		}
		return toRet;
	}
	/// <summary>
	/// Reports only the blocks the current type can launch. Choice and Decisions add neither
	/// defaultBlock nor exitBlock, and InterestAreas adds defaultBlock but not exitBlock.
	/// </summary>
	public override void GetConnectedBlocks(ref List<Block> connectedBlocks)
	{
		switch (type)
		{
			case Type.Decisions:
				foreach (DecisionBlock deb in decisions)
				{
					if (deb.block != null)
					{
						connectedBlocks.Add(deb.block);
					}
				}
				break;
			case Type.UseItem:
				foreach (ItemBlock itb in ItemReactions)
				{
					if (itb.block != null)
					{
						connectedBlocks.Add(itb.block);
					}
				}
				if (defaultBlock != null)
				{
					connectedBlocks.Add(defaultBlock);
				}
				if (exitBlock != null)
				{
					connectedBlocks.Add(exitBlock);
				}
				break;
			case Type.UseBiography:
				foreach (BiographyBlock bib in biosReactions)
				{
					if (bib.block != null)
					{
						connectedBlocks.Add(bib.block);
					}
				}
				if (defaultBlock != null)
				{
					connectedBlocks.Add(defaultBlock);
				}
				if (exitBlock != null)
				{
					connectedBlocks.Add(exitBlock);
				}
				break;
			case Type.Choice:
				foreach (ChoiceBlock choc in choices)
				{
					if (choc.block != null)
					{
						connectedBlocks.Add(choc.block);
					}
				}
				break;
			case Type.Sequence:
				foreach (Block blk in blocksSequence)
				{
					connectedBlocks.Add(blk);
				}
				break;
			case Type.InterestAreas:
				foreach (InspectableAreaBlock area in areasReactions)
				{
					if (area.block != null)
					{
						connectedBlocks.Add(area.block);
					}
				}
				if (defaultBlock != null)
				{
					connectedBlocks.Add(defaultBlock);
				}
				break;
			case Type.HasItems:
				if (defaultBlock != null)
				{
					connectedBlocks.Add(defaultBlock);
				}
				if (exitBlock != null)
				{
					connectedBlocks.Add(exitBlock);
				}
				break;
			case Type.NewGamePlus:
				if (defaultBlock != null)
				{
					connectedBlocks.Add(defaultBlock);
				}
				if (exitBlock != null)
				{
					connectedBlocks.Add(exitBlock);
				}
				break;
			case Type.BeAGoodCitizen:
				if (defaultBlock != null)
				{
					connectedBlocks.Add(defaultBlock);
				}
				if (exitBlock != null)
				{
					connectedBlocks.Add(exitBlock);
				}
				break;
			case Type.GamePlusGame:
				if (defaultBlock != null)
				{
					connectedBlocks.Add(defaultBlock);
				}
				if (exitBlock != null)
				{
					connectedBlocks.Add(exitBlock);
				}
				break;
		}
	}
	/// <summary>
	/// Command button colour in the Fungus editor; HackBitsPuzzle uses the same value.
	/// </summary>
	public override Color GetButtonColor()
	{
		return new Color32(220, 150, 250, 255);
	}
	#endregion
	#region CUSTOM COMMAND

	#region ISAVELOADABLE
	/// <summary>
	/// Example: flowchart "Chart", block "Start" and itemId 7 give "Chart.Start.Fork7". Renaming
	/// the flowchart or block changes the key, so earlier saved data is no longer found.
	/// </summary>
	public string GetID()
	{
		return GetFlowchart().name + "." + ParentBlock.BlockName + ".Fork" + itemId;
	}
	public void Save(out DataBag data)
	{
		// Keys and values are parallel lists; blockIndex is stored as text under the key
		// "blockIndex".
		data = new DataBag();
		data.keys.Add("blockIndex");
		data.values.Add(System.Convert.ToString(blockIndex));
	}
	public void Load(DataBag data)
	{
		// A missing key makes IndexOf return -1 and the indexer throw ArgumentOutOfRangeException;
		// a non-numeric value makes ToInt32 throw FormatException.
		blockIndex = System.Convert.ToInt32(data.values[data.keys.IndexOf("blockIndex")]);
	}
	#endregion
	#endregion
}
