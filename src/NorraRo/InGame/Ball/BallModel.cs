/*
 * Holds the ball's start position and spin as stored managed columns, next to live values that the
 * controller's bindings fill from its transform and rigidbody. A controller is required, since the
 * parameterless constructor throws.
 */
namespace NorraRo.InGame.Ball
{
using UnityEngine;
using System;
using BicDB.Container;
using BicDB.Variable;
using BicUtil.MVCSystem;



public class BallModel : RecordContainer
{
	public VectorVariable InitialPosition = new VectorVariable();

	public FloatVariable InitialAngularVelocity = new FloatVariable();

	public VirtualObjectContainer<Vector2> Position = new VirtualObjectContainer<Vector2>();
	
	public VirtualFloatVariable AngularVelocity = new VirtualFloatVariable();

	public VirtualFloatVariable Redius = new VirtualFloatVariable();
	
	public VirtualFloatVariable Velocity = new VirtualFloatVariable();

	public ModelBinder<BallController> Binder = new ModelBinder<BallController>();

	public BallModel (BallController _controller)
	{
		Binder.Controller = _controller;
		
		AddManagedColumn("InitialPosition", InitialPosition);
		AddManagedColumn("InitialAngularVelocity", InitialAngularVelocity);
	}

	public BallModel ()
	{
        throw new Exception ("need controller");
	}

	/// <summary>
	/// BindModel runs before saveInitialData, so the live Position and AngularVelocity are already
	/// bound to the controller when they are copied into the stored columns.
	/// </summary>
	public static BallModel Create (BallController _controller)
	{
		var ret = new BallModel(_controller);
		_controller.BindModel(ret);
		ret.saveInitialData();
		return ret;
	}

	private void saveInitialData ()
	{
		InitialAngularVelocity.AsFloat = AngularVelocity.AsFloat;
		InitialPosition.AsVector = Position.AsObject;
	}
}
}
