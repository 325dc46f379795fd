/*
 * Keeps one shared list of resource bar elements without duplicates, sorted ascending by GetOrder
 * after each add or remove.
 */
using System;
using System.Collections.Generic;

public static class ResourceBarManager
{
	private static List<IResourceBarElement> mElements = new List<IResourceBarElement>();

	public static void AddElement(IResourceBarElement element)
	{
		if (!mElements.Contains(element))
		{
			mElements.Add(element);
			// List.Sort is not stable, so elements with equal GetOrder may swap places on any
			// re-sort.
			mElements.Sort(delegate(IResourceBarElement o1, IResourceBarElement o2) {
				return o1.GetOrder().CompareTo(o2.GetOrder());
			});
		}
	}

	public static void RemoveObject(IResourceBarElement element)
	{
		if (mElements.Contains(element))
		{
			mElements.Remove(element);
			mElements.Sort(delegate(IResourceBarElement o1, IResourceBarElement o2) {
				return o1.GetOrder().CompareTo(o2.GetOrder());
			});
		}
	}

	public static List<IResourceBarElement> GetList()
	{
		// Returns the live list, not a copy, so callers see later changes and can alter it.
		return mElements;
	}

	public static void Reset()
	{
		mElements.Clear();
	}
}
