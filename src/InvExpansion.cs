/*
 * Inventory item whose resolve routine gives the player three more inventory slots per use and
 * counts how many uses it has had.
 */
using UnityEngine;

public class InvExpansion: InventoryItem
{
    public int expandCount;

	public InvExpansion() : base ("ITEM_INV_EXPANSION")
	{
        spriteName = "InventoryExpand";
        expandCount = 0;
        ResolveRoutine = new VoidDelegate(ResolveEffect);
    }

    public void ResolveEffect()
    {
        expandCount++;
        GameManager.Instance.playerManager.invSlot += 3;
    }
}
