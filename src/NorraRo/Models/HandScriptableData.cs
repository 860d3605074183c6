/*
 * Editor asset holding HandModel records, created from the Create HandData menu.
 */
using BicDB.Storage;
using NorraRo.HandShop;
using UnityEngine;

namespace NorraRo.Models
{
	[CreateAssetMenu(menuName = "Create HandData")]
	public class HandScriptableData : ScriptableDataBase<HandModel>
	{

	}
}
