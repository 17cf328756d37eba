/*
 * Base inventory item; the id constructor fills name and description from StringsFactory using the
 * id plus "_NAME" or "_DESC".
 */
using UnityEngine;

public class InventoryItem
{
    public int index;
    public string id;
    public string name;
    public string description;
    public string spriteName;
    public bool stackable;
    public int goldCost;
    public VoidDelegate ResolveRoutine;

	public InventoryItem () 
	{
	}

    public InventoryItem(string id)
    {
        this.id = id;
        name = StringsFactory.Instance.GetString(this.id + "_NAME");
        description = StringsFactory.Instance.GetString(this.id + "_DESC");

        // Matches only single-digit placeholders like {0}, so {10} is left alone, and swaps each
        // match for a red question mark in NGUI colour markup.
        var regex = new System.Text.RegularExpressions.Regex("\\{\\d\\}");
        description = regex.Replace(description, "[FF0000]?[-]");
    }
}
