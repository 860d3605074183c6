/*
 * Keeps the aim's shooting angle in degrees as a stored column and derives a shot direction vector
 * from it on every read. Create builds the model and binds it to its controller.
 */
namespace NorraRo.InGame.Aim
{
using UnityEngine;
using System;
using BicDB.Container;
using BicDB.Variable;
using BicUtil.MVCSystem;



public class AimModel : RecordContainer
{
	public VirtualObjectContainer<Vector2> ForceVector;

	public FloatVariable ShootAngle = new FloatVariable();
	
	public ModelBinder<AimController> Binder = new ModelBinder<AimController>();
	
	public AimModel ()
	{
		throw new Exception ("need controller");
	}
	
	public AimModel (AimController _controller)
	{
		Binder.Controller = _controller;
		
		ForceVector = new VirtualObjectContainer<Vector2>(getForceVector);
		AddManagedColumn("ShootAngle", ShootAngle);
	}

	public static AimModel Create (AimController _controller)
	{
		var ret = new AimModel(_controller);
		_controller.BindModel(ret);
		return ret;
	}

	private Vector2 getForceVector ()
	{
		// Degrees become radians, then cosine and sine give a vector of length 1. For example, 90
		// yields about (0, 1) and 0 yields (1, 0).
		var radian = ShootAngle.AsFloat * Mathf.Deg2Rad;
	    return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
	}
}
}
