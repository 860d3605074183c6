/*
 * Describes one hand skin with a price. Values are entered in serialized inspector fields and
 * copied into managed columns by ApplyInspectorValue. Sprites and the retained and selected flags
 * are computed on each read rather than stored. Sprites come from Resources, ownership from
 * HandDBManager.RetainingHandTable, and selection from CommonService.SelectedHandNo.
 */
using BicDB;
using BicDB.Container;
using BicDB.Storage;
using BicDB.Variable;
using BicUtil.MVCSystem;
using NorraRo.Data;
using NorraRo.InGame.Wall;
using System;
using System.Linq;
using UnityEngine;

namespace NorraRo.HandShop
{
	[Serializable]
	public class HandModel : ScriptableRecordContainer
	{
		public IntVariable No = new IntVariable(0);
		public StringVariable Name = new StringVariable();
		public StringVariable ResourceName = new StringVariable();
		public IntVariable Price = new IntVariable(0);

		/// <summary>
		/// Inspector copies of the columns above, read only by ApplyInspectorValue.
		/// </summary>
		[SerializeField]
		int no;
		[SerializeField]
		string name;
		[SerializeField]
		string resourceName;
		[SerializeField]
		int price;
		[SerializeField]
		WallPositionType[] goldLineQuest;

		public IObjectContainer<Sprite> HandSprite;
		public IObjectContainer<Sprite> PingerSprite;
		public IObjectContainer<Sprite> ShadowSprite;

		public VirtualBoolVariable IsRetained;
		public VirtualBoolVariable IsSelected;

		public ListContainer<EnumVariable<WallPositionType>> GoldLineQuest;
		public ModelBinder<HandShopTableCell> TableCellBinder = new ModelBinder<HandShopTableCell>();

		public HandModel()
		{
			GoldLineQuest = new ListContainer<EnumVariable<WallPositionType>>();
			AddManagedColumn("No", No);
			AddManagedColumn("Name", Name);
			AddManagedColumn("ResourceName", ResourceName);
			AddManagedColumn("Price", Price);
			// Sprites and the two flags are not columns, so only these five are registered.
			AddManagedColumn("GoldLineQuest", GoldLineQuest);
			HandSprite = new VirtualObjectContainer<Sprite>(getHandSprite);
			PingerSprite = new VirtualObjectContainer<Sprite>(getPingerSprite);
			ShadowSprite = new VirtualObjectContainer<Sprite>(getShadowSprite);
			IsRetained = new VirtualBoolVariable(isRetained);
			IsSelected = new VirtualBoolVariable(isSelected);
		}

		public override void ApplyInspectorValue()
		{
			No.AsInt = no;
			Name.AsString = name;
			ResourceName.AsString = resourceName;
			Price.AsInt = price;
			// Appends to GoldLineQuest without clearing it, so each call adds every inspector
			// entry again.
			for(int i = 0; i < goldLineQuest.Length; i++)
			{
				GoldLineQuest.Add(new EnumVariable<WallPositionType>(goldLineQuest[i]));
			}
		}

		Sprite getHandSprite()
		{
			return loadSprite(ResourceName.AsString, "Hand");
		}

		Sprite getPingerSprite()
		{
			return loadSprite(ResourceName.AsString, "Pinger");
		}

		Sprite getShadowSprite()
		{
			return loadSprite(ResourceName.AsString, "Shadow");
		}

		Sprite loadSprite(string _resourceName, string _fileName)
		{
			// With ResourceName "Red" and file "Pinger", this tries Hands/Red/Pinger, then
			// Hands/Default/Pinger if that sprite is missing.
			Sprite _sprite = Resources.Load<Sprite>("Hands/" + _resourceName + "/" + _fileName);
			if(_sprite == null) _sprite = Resources.Load<Sprite>("Hands/Default/" + _fileName);
			return _sprite;
		}

		bool isRetained()
		{
			// Retained when any row of RetainingHandTable has a HandNo equal to this hand's No.
			RetainingHandModel retainingHand = HandDBManager.RetainingHandTable.FirstOrDefault(_row => _row.HandNo.AsInt == No.AsInt);
			return retainingHand != null;
		}

		bool isSelected()
		{
			return No.AsInt == CommonService.SelectedHandNo.AsInt;
		}

	}
}
