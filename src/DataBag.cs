/*
 * Two serializable string lists, keys and values, both created empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class DataBag
{
	public List<string> keys;
	public List<string> values;

	public DataBag()
	{
		keys = new List<string>();
		values = new List<string>();
	}
}
