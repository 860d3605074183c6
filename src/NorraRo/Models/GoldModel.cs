/*
 * Holds a gold piece's level and derives its value and sprite path from that level on every read.
 * A level change notifies the sprite path so that bound views reload the sprite.
 */
namespace NorraRo.Models
{
using UnityEngine;
using System;
using BicUtil.MVCSystem;
using BicDB.Container;
using BicDB.Variable;

public class GoldModel : RecordContainer
{
	public VirtualObjectContainer<Vector2> Position = new VirtualObjectContainer<Vector2>();

	public IntVariable Level = new IntVariable(1);

	public VirtualIntVariable Volume = new VirtualIntVariable();

	public VirtualStringVariable SpritePath = new VirtualStringVariable();

	public ModelBinder<InGame.GoldController> Binder = new ModelBinder<InGame.GoldController>();

	public GoldModel (InGame.GoldController _controller)
	{
		Binder.Controller = _controller;
		
		Volume.Getter = getVolume;
		SpritePath.Getter = getSpriteName;
		Level.OnChangedValueActions += SpritePath.NotifyChanged;
	}

	private int getVolume ()
	{
		switch ((GoldLevel)Level.AsInt)
		{
			case GoldLevel.Bronze:		return 10;
			case GoldLevel.Silver:		return 100;
			case GoldLevel.Gold:		return 500;
		}

		// Levels other than the three listed are worth 0.
		return 0;
	}
	
	private string getSpriteName ()
	{
		string ret = string.Empty;
		
		switch ((GoldLevel)Level.AsInt)
		{
			case GoldLevel.Bronze:		ret = "ingameBronze";		break;
			case GoldLevel.Silver:		ret = "ingameSilver";		break;
			case GoldLevel.Gold:		ret = "ingameGold";			break;
		}

		// Integer Range gives 0 to 9, so 4 to 9 pick "Back" and 0 to 3 pick "Front", six times in
		// ten. Each read rolls again, so Silver gives either "InGameUI/ingameSilverBack" or
		// "InGameUI/ingameSilverFront".
		if(UnityEngine.Random.Range(0, 10) > 3)
		{
			ret += "Back";
		}
		else
		{
			ret += "Front";
		}

		return "InGameUI/" + ret;
	}

}
}
