/*
 * Editor-built deal plan: groups of target deck names, each flagged as opened or not, walked in
 * group-then-item order. GetNextTarget steps through that flattened order one item at a time, and
 * DealCount totals the items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
	[System.Serializable]
	public class DealerDataItem
	{
		public string DeckName;
		public bool Opened;
	}
	
	[System.Serializable]
	public class DealerDataGroup
	{
		[SerializeField]
		public List<DealerDataItem> Items = new List<DealerDataItem>();
	}

	public class DealerTarget
	{
		public string DeckName;
		public bool Opened;
		public int group;
		public int index;
	}
	
	[System.Serializable]
	[CreateAssetMenu(menuName = "Card Game Engine/Dealer Data", fileName = "DealerData_")]
	public class DealerData : ScriptableObject 
	{
		public List<DealerDataGroup> Groups = new List<DealerDataGroup>();
		
		/// <summary>
		/// Returns the item after current in the flattened order, the first item when current is
		/// null, and null after the last item or when current matches no item. With groups [A, B]
		/// and [C], current (0, 1) yields C at (1, 0).
		/// </summary>
		public DealerTarget GetNextTarget(DealerTarget current)
		{
			bool bFound = current == null;
			for (int g = 0; g < Groups.Count; g++)
			{
				DealerDataGroup group = Groups[g];
				for (int i = 0; i < group.Items.Count; i++)
				{
					if (bFound) 
					{
						return new DealerTarget() { 
							DeckName = group.Items[i].DeckName,
							Opened = group.Items[i].Opened,
							group = g,
							index = i
						};
					}
					else if (current != null && current.group == g && current.index == i)
					{
						bFound = true;		
					}
				}
			}
			return null;
		}

		private int CalculateDealCount()
		{
			int dealcount = 0;
			foreach (var group in Groups)
			{
				foreach (var item in group.Items)
				{
					dealcount++;
				}
			}
			return dealcount;
		}
		
		/// <summary>
		/// Recounted on every read.
		/// </summary>
		public int DealCount
		{
			get { return CalculateDealCount(); }
		}
	}
}
