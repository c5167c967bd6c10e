/*
 * Stores one area as a ScriptableObject asset: its name, the Fungus block tied to it, its
 * on-screen RectTransform, and active and investigated flags, all serialized and exposed as plain
 * read-write properties.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Fungus;

[Serializable]
public class InterestArea : ScriptableObject {
    public string AreaName
	{
		get
		{
			return areaName;
		}
		set
		{
			this.areaName = value;
		}
	}
	
	[SerializeField]
	private string areaName;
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
	private bool investigated;
	public bool Investigated
	{
		get
		{
			return investigated;
		}
		set
		{
			this.investigated = value;
		}
	}
	
	[SerializeField]
	private RectTransform position;
	public RectTransform Position
	{
		get
		{
			return position;
		}
		set
		{
			this.position = value;
		}
	}
	
	/// <summary>
	/// New areas start active, while investigated starts false.
	/// </summary>
	[SerializeField]
	private bool active = true;
}
