/*
 * Copies the skin level of a linked wall cover onto this corner's skin.
 */
namespace NorraRo.InGame.Wall
{
using UnityEngine;
using BicUtil.SkinSystem;
using BicDB.Variable;



public class WallCornerController : MonoBehaviour
{
	[SerializeField]
	private SkinBase skinCache;

	[SerializeField]
	private WallCoverController skinCopyTarget;



	/// <summary>
	/// Subscribes in Start because the cover sets its Model in its own Awake.
	/// </summary>
	void Start ()
	{
		init();
	}



	private void init ()
	{
		skinCopyTarget.Model.Level.OnChangedValueActions += setSkin;
	}

	private void setSkin (IVariable _level, string _msg = "")
	{
		string material = getSkinPartName(_level.AsInt);
		skinCache.SetPartsName(material);
	}

	/// <summary>
	/// Bronze and Silver match exactly, Gold and higher give Gold, and anything else gives Default.
	/// For example, Silver yields "WallCornerSilver".
	/// </summary>
	private string getSkinPartName (int _level)
	{
		var skin = "Default";
		if(_level == (int)WallMaterialLevel.Bronze)
			skin = "Bronze";
		else if (_level == (int)WallMaterialLevel.Silver)
			skin = "Silver";
		else if (_level >= (int)WallMaterialLevel.Gold)
			skin = "Gold";
		
		return "WallCorner" + skin;
	}
}
}
