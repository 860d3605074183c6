/*
 * Controls one pooled wall segment whose size and position come from its model, and whose collider
 * follows the model's IsEnabled value in both directions. When IsEnabled turns false, a separate
 * binding raises RecordEvent. Collisions are reported through OnBumped with the first contact
 * point and through OnBumpedOut with a zero vector.
 */
namespace NorraRo.InGame.Wall
{
using UnityEngine;
using BicDB.Variable;
using BicUtil.MVCSystem;
using BicUtil.ObjectPuller;
using System;
using NorraRo.Data;


public class WallBoxController : MonoBehaviour, IRecordObject, IPullingObject, IControllerObject<WallBoxModel>
{
	public WallBoxModel Model { get; private set; }

	public Transform Parent {
		get {
			return transform.parent;
		}
		set {
			transform.SetParent(value);
		}
	}

	#region Event
	public event Action<IRecordObject> RecordEvent = delegate{};

	public event Action<WallBoxController, Vector2> OnBumped = delegate{};

	public event Action<WallBoxController, Vector2> OnBumpedOut = delegate{};
	#endregion

	#region inspector
	[SerializeField]
	internal WallPositionType positionType;

	[SerializeField]
	internal BoxCollider2D boxColliderCache;
	#endregion

	public void BindModel (WallBoxModel _model)
	{
        if(Model != null)
        {
            Model.Binder.ClearBinding();
        }

		Model = _model;

		Model.Binder.BindModelToController(Model.Size,
			(_variable, _msg) => transform.localScale = _variable.AsVector, false);

		Model.Binder.BindModelToController(Model.Position,
			(_variable, _msg) => transform.localPosition = _variable.AsVector, false);

		Model.Binder.BindTwoway(Model.IsEnabled,
			() => boxColliderCache.enabled,
			_variable => boxColliderCache.enabled = _variable);

		Model.Binder.BindModelToController(Model.IsEnabled, callRecordEvent, false);
	}
	


	void Awake ()
	{
		initMember();
	}
	
	void OnCollisionEnter2D (Collision2D _collision)
	{
		OnBumped(this, _collision.contacts[0].point);
	}

	void OnCollisionExit2D (Collision2D _collision)
	{
		OnBumpedOut(this, Vector2.zero);
	}


	/// <summary>
	/// Switches the wall off through the model, so the bindings disable the collider and
	/// callRecordEvent receives false.
	/// </summary>
	public void PlayRecord (float _timeScale = 1f)
	{
		Model.IsEnabled.AsBool = false;
	}

	public void RewindRecord (float _timeScale = 1f)
	{
		Model.IsEnabled.AsBool = true;
	}

	/// <summary>
	/// Only a change to false raises RecordEvent; turning the wall back on is not recorded.
	/// </summary>
	private void callRecordEvent (IVariable _isEnabled, string _msg = "")
	{
		if(!_isEnabled.AsBool)
			RecordEvent(this);
	}

	/// <summary>
	/// Replaces the OnBumped and RecordEvent handlers with empty ones, so a reused box keeps no old
	/// subscribers.
	/// </summary>
	public void ReadyPulling ()
	{
		gameObject.SetActive(false);
		OnBumped = delegate{};
		RecordEvent = delegate{};
	}

	public void ReadyUsing ()
	{
		gameObject.SetActive(true);
		boxColliderCache.enabled = true;
	}

	/// <summary>
	/// Binds a fresh model, then seeds it from the transform and the inspector's position type.
	/// </summary>
	private void initMember ()
	{
		BindModel(new WallBoxModel(this));
		Model.Position.AsVector = transform.localPosition;
		Model.Size.AsVector = transform.localScale;
		Model.PositionType.AsEnum = positionType;
	}
}
}
