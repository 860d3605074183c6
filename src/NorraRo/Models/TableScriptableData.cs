/*
 * Editor asset holding TableModel records, created from the Create TableDta menu.
 */
using BicDB.Storage;
using NorraRo.TableShop;
using UnityEngine;

namespace NorraRo.Models
{
	[CreateAssetMenu(menuName = "Create TableDta")]
	public class TableScriptableData : ScriptableDataBase<TableModel>
	{
	}
}
