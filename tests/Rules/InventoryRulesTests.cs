/*
 * Tests InventoryContainer on bare containers built from fresh CollectableItem assets, with no
 * game booted. Item, Cell and Box are internal so other test classes build their containers the
 * same way, and Rows flattens cells into name and amount pairs so an assert compares a whole
 * layout. A cell with amount 0 counts as empty though it keeps its template.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Rules of a storage container (not the player's inventory), as the code's own comments state them.
public class InventoryRulesTests : GameTest
{
	/// <summary>
	/// Each call makes a new asset, so two calls with the same name give two items the container
	/// tells apart.
	/// </summary>
	internal static CollectableItem Item(string name, float basePrice = 0)
	{
		var itm = ScriptableObject.CreateInstance<CollectableItem>();
		itm.name = name;
		itm.basePrice = basePrice;
		return itm;
	}

	internal static InventoryCell Cell(CollectableItem itm, int amt) => new InventoryCell { template = itm, amt = amt };

	internal static InventoryContainer Box(params InventoryCell[] cells) => new InventoryContainer { itms = cells.ToList() };

	/// <summary>
	/// A cell without a template shows as a null name, so empty and spent cells stay
	/// distinguishable in a layout.
	/// </summary>
	static (string, int)[] Rows(InventoryContainer c) => c.itms.Select(x => (x.template == null ? null : x.template.name, x.amt)).ToArray();

	[Fact]
	public void ContainerAcceptsIntoAFreeCellOrAnExistingStackOnly()
	{
		CollectableItem apple = Item("apple"), pear = Item("pear");
		// The pear cell with 0 is free, so the box has one empty and one occupied cell.
		var box = Box(Cell(apple, 3), Cell(pear, 0));
		Assert.False(box.CanAcceptItem(null));
		// A cell whose amount ran out is free again, even with its old template.
		Assert.True(box.CanAcceptItem(Item("plum"), 500));
		Assert.Equal((1, 1), (box.NumberOfEmptyCells(), box.NumberOfOccupiedCells()));

		box.itms[1] = Cell(pear, 1);
		Assert.Equal((0, 2), (box.NumberOfEmptyCells(), box.NumberOfOccupiedCells()));
		// A matching stack takes 1000 more apples even with no free cell.
		Assert.True(box.CanAcceptItem(apple, 1000));
		Assert.False(box.CanAcceptItem(Item("plum")));
		// Stacks match by reference: another asset with the same name is another item.
		Assert.False(box.CanAcceptItem(Item("pear")));

		box.itms.Add(new InventoryCell());
		Assert.Equal(1, box.NumberOfEmptyCells());
		Assert.True(box.CanAcceptItem(Item("plum")));
	}

	[Fact]
	public void HasItemNeedsTheWholeAmountInOneCell()
	{
		CollectableItem apple = Item("apple"), gummies = Item("GummiesItem");
		// Two apple stacks of 3 sum to 6 in NumberOfThisItem, while HowManyOfThis reports 3 and
		// HasItem for 5 fails, since no single cell holds 5.
		var box = Box(Cell(apple, 3), new InventoryCell(), Cell(apple, 3), Cell(gummies, 2));
		Assert.True(box.HasItem(apple, 3));
		Assert.False(box.HasItem(apple, 5));
		Assert.Equal(6, box.NumberOfThisItem(apple));
		Assert.Equal(3, box.HowManyOfThis(apple));
		Assert.False(box.HasItem(Item("apple")));
		Assert.False(new InventoryContainer().HasItem(apple));

		// Outside the player's inventory gummies are plain cells, not money.
		InventoryManager.I().money = 0;
		Assert.True(box.HasItem(gummies, 2));
		Assert.False(box.HasItem(gummies, 3));
	}

	[Fact]
	public void ConsumeThisDrawsFromStacksInOrderAndSkipsWhatIsMissing()
	{
		CollectableItem apple = Item("apple"), pear = Item("pear");
		// Consuming 5 apples empties the first stack of 3, skips the pear, and takes 2 from the
		// last stack, leaving 1; asking for 4 more then takes that 1 and stops without error.
		var box = Box(Cell(apple, 3), Cell(pear, 1), Cell(apple, 3));
		box.ConsumeThis(apple, 5);
		Assert.Equal(new (string, int)[] { ("apple", 0), ("pear", 1), ("apple", 1) }, Rows(box));
		Assert.Equal((1, 2), (box.NumberOfEmptyCells(), box.NumberOfOccupiedCells()));

		box.ConsumeThis(apple, 4);
		box.ConsumeThis(Item("plum"), 2);
		Assert.Equal(new (string, int)[] { ("apple", 0), ("pear", 1), ("apple", 0) }, Rows(box));
		Assert.Equal(2, box.NumberOfEmptyCells());
		Assert.True(box.CanAcceptItem(Item("plum")));
	}

	[Fact]
	public void AddStacksFirstThenFillsAFreeCellThenAppends()
	{
		CollectableItem apple = Item("apple"), pear = Item("pear"), plum = Item("plum");
		// Adding apples stacks 2 into 5; the plum then takes the spent pear cell, replacing its
		// template; the pear, finding no free cell, is appended.
		var box = Box(Cell(pear, 0), Cell(apple, 2));
		box.Add(apple, 3);
		Assert.Equal(new (string, int)[] { ("pear", 0), ("apple", 5) }, Rows(box));
		box.Add(plum, 4);
		Assert.Equal(new (string, int)[] { ("plum", 4), ("apple", 5) }, Rows(box));
		box.Add(pear, 1);
		Assert.Equal(new (string, int)[] { ("plum", 4), ("apple", 5), ("pear", 1) }, Rows(box));

		// Duplicate rows skip the stack and open a new row.
		box.Add(apple, 2, false, allowDuplicateRows: true);
		Assert.Equal(new (string, int)[] { ("plum", 4), ("apple", 5), ("pear", 1), ("apple", 2) }, Rows(box));
		Assert.Equal(7, box.NumberOfThisItem(apple));

		var fresh = new InventoryContainer();
		fresh.Add(apple, 1);
		Assert.Equal(new (string, int)[] { ("apple", 1) }, Rows(fresh));
	}

	[Fact]
	public void ShrinkingRemovesOnlyEmptyCells()
	{
		CollectableItem apple = Item("apple");
		var box = new InventoryContainer();
		// A new container grows to 10 empty cells; shrinking to 5 with 8 filled removes only the 2
		// empty ones, leaving 8, and emptying one cell lets the next shrink reach 7.
		box.SetSizeTo(10);
		Assert.Equal((10, 10), (box.GetSize(), box.NumberOfEmptyCells()));
		for (int i = 0; i < 8; i++) box.itms[i] = Cell(Item("i" + i), 1);
		box.SetSizeTo(5);
		Assert.Equal((8, 0), (box.GetSize(), box.NumberOfEmptyCells()));
		box.itms[3].amt = 0;
		box.SetSizeTo(7);
		Assert.Equal(7, box.GetSize());
		Assert.DoesNotContain(box.itms, c => c.IsEmpty());
		box.SetSizeTo(9);
		Assert.Equal((9, 2), (box.GetSize(), box.NumberOfEmptyCells()));
	}
}
