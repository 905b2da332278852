/*
 * Holds an item's table index and count, and looks up its table row only when the index is
 * positive.
 */
using UnityEngine;

public class ItemEntity {
	public TableItem tblItem;

	public ItemEntity() {}

	public int index { get; protected set; }
	public int count { get; protected set; }

	public void Set(int index, int count) {
		this.index = index;
		this.count = count;

		// A zero or negative index means no item, so tblItem is cleared.
		if(index > 0) {
			tblItem = TableManager.GetTableItem(index);
		}
		else {
			tblItem = null;
		}
	}

	public void Inc(int count) {
		this.count += count;
	}
}
