/*
 * Holds one dialog option as a Unity component: its label, the Fungus block it is tied to, and
 * active, mandatory and done flags, each exposed as a plain read-write property. At Start the
 * label is replaced by the localized string looked up from the block's name.
 */
using UnityEngine;
using Fungus;
using UnityEngine.UI;

public class DialogOption : MonoBehaviour, ILocalizable
{
    public string Name
    {
        get
        {
            return optionName;
        }
        set
        {
            this.optionName = value;
        }
    }
    
    [SerializeField]
    private string optionName;
    public Block Block
    {
        get
        {
            return block;
        }
        set
        {
            this.block = value;
        }
    }
    
    [SerializeField]
    private Block block;

	public bool Active
	{
		get
		{
			return active;
		}
		set
		{
			this.active = value;
		}
	}
	
	[SerializeField]
	private bool mandatory;
	public bool Mandatory
	{
		get
		{
			return mandatory;
		}
		set
		{
			this.mandatory = value;
		}
	}
	
	[SerializeField]
	private bool done;
	public bool Done
	{
		get
		{
			return done;
		}
		set
		{
			this.done = value;
		}
	}
    
	/// <summary>
	/// Options start active unless the serialized value says otherwise.
	/// </summary>
	[SerializeField]
    private bool active = true;
   
    void Start()
    {
        // This overwrites the serialized name, so Name and GetStandardText return the localized
        // text after Start.
        SetStandardText(Localization.GetLocalizedString(GetStringId()));
    }

    #region Public members

    public string GetStandardText()
    {
        return optionName;
    }

    public void SetStandardText(string standardText)
    {
        optionName = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        // Needs block assigned before Start runs, or this throws; a block named Greet gives
        // DIALOG.OPTION.Greet.
        return "DIALOG.OPTION." + block.BlockName;
    }
    #endregion
}
