/*
 * Describes one table skin with a price. Inspector fields are copied into the four managed columns
 * by ApplyInspectorValue, while the preview sprite and the retained and selected flags are
 * computed on each read. CommonService.SelectedTable relies on IsSelected, which compares No with
 * SelectedTableNo.
 */
using BicDB.Container;
using BicDB.Storage;
using BicDB.Variable;
using NorraRo.Data;
using System;
using System.Linq;
using UnityEngine;

namespace NorraRo.TableShop
{
	[Serializable]
	public class TableModel : ScriptableRecordContainer
	{
		public IntVariable No = new IntVariable(0);
		public StringVariable Name = new StringVariable();
		public StringVariable ResourceName = new StringVariable();
		public IntVariable Price = new IntVariable(0);

		[SerializeField]
		int no;
		[SerializeField]
		string name;
		[SerializeField]
		string resourceName;
		[SerializeField]
		int price;

		public IObjectContainer<Sprite> PreviewSprite;

		public VirtualBoolVariable IsRetained;
		public VirtualBoolVariable IsSelected;

		public TableModel()
		{
			PreviewSprite = new VirtualObjectContainer<Sprite>(getPreviewSprite);
			AddManagedColumn("No", No);
			AddManagedColumn("Name", Name);
			AddManagedColumn("ResourceName", ResourceName);
			AddManagedColumn("Price", Price);
			IsRetained = new VirtualBoolVariable(isRetained);
			IsSelected = new VirtualBoolVariable(isSelected);
		}

		public override void ApplyInspectorValue()
		{
			No.AsInt = no;
			Name.AsString = name;
			ResourceName.AsString = resourceName;
			Price.AsInt = price;
		}

		bool isRetained()
		{
			// Retained when any row of TableDBManager.RetainingTable has a TableNo equal to this
			// No.
			RetainingTableModel retainingTable = TableDBManager.RetainingTable.FirstOrDefault(_row => _row.TableNo.AsInt == No.AsInt);
			return retainingTable != null;
		}

		bool isSelected()
		{
			return No.AsInt == CommonService.SelectedTableNo.AsInt;
		}

		Sprite getPreviewSprite()
		{
			return loadSprite(ResourceName.AsString, "Preview");
		}

		Sprite loadSprite(string _resourceName, string _fileName)
		{
			// Tries Tables/<ResourceName>/Preview, and falls back to Tables/Default/Preview when
			// that sprite is missing.
			Sprite _sprite = Resources.Load<Sprite>("Tables/" + _resourceName + "/" + _fileName);
			if(_sprite == null) _sprite = Resources.Load<Sprite>("Tables/Default/" + _fileName);
			return _sprite;
		}

	}
}
