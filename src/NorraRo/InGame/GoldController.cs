/*
 * Shows one pooled gold piece. Its model's position is bound two-way to the transform and its
 * sprite is loaded from the model's path, while LeanTween animates throwing, appearing and
 * vanishing. The scale found in Awake is kept as the normal size and is restored whenever the
 * piece is switched on or off.
 */
namespace NorraRo.InGame
{
using UnityEngine;
using BicDB.Variable;
using BicUtil;
using BicUtil.ObjectPuller;
using BicUtil.MVCSystem;
using NorraRo.Data;
using NorraRo.Models;
using System;

public class GoldController : MonoBehaviour, IPullingObject, IControllerObject<GoldModel>
{
	public GoldModel Model { get; private set; }

	public Transform Parent {
		get {
			return transform.parent;
		}
		set {
			transform.SetParent(value);
		}
	}

	public bool IsEnabled {
		get {
			return gameObject.activeSelf;
		}
		// Scale is reset to the saved size first, so a piece left shrunk to zero by an animation
		// comes back at full size.
		set {
			size = backupSize;
			gameObject.SetActive (value);
		}
	}

	[SerializeField]
	private SpriteRenderer spriteRendererCache;

	private Vector2 backupSize;

	private Vector2 size {
		get {
			return transform.localScale;
		}
		set {
			transform.localScale = value;
		}
	}



	public void BindModel (GoldModel _model)
	{
		if(Model != null)
		{
			Model.Binder.ClearBinding();
		}

		Model = _model;

		Model.Binder.BindTwoway(Model.Position,
			() => transform.localPosition,
			_position => transform.localPosition = _position);

		Model.Binder.BindModelToController(Model.SpritePath, (_spritePath, _msg) =>
		{
			spriteRendererCache.sprite = Resources.Load<Sprite>(_spritePath.AsString);
		}, true);
	}




	void Awake ()
	{
		init();
	}

	public void ThrowGold (Vector2 _targetPosition, float _time)
	{
		transform.localScale = new Vector2(100, 100);
		LeanTween.scale(gameObject, new Vector2(80, 80), _time).setEase(LeanTweenType.easeOutQuart);
		LeanTween.moveLocal(gameObject, _targetPosition, _time).setEase(LeanTweenType.easeOutQuart);
		// Integer Random.Range gives an angle from 0 to 359. The spin lasts 30% of the throw, so a
		// 1 s throw spins for 0.3 s.
		LeanTween.rotate(gameObject, new Vector3(0, 0, UnityEngine.Random.Range(0, 360)), _time * 0.3f);
	}

	public void SetEnabledWithAnimation (float _timeScale = 1)
	{
		if(!IsEnabled)
		{
			gameObject.SetActive(true);
			this.size = Vector2.zero;
			LeanTween.scale(gameObject, backupSize, ConfigManager.Instance.GoldDisableAnimationTime * _timeScale).setEase(LeanTweenType.easeInOutBack);
		}
	}

	/// <summary>
	/// Does nothing when the piece is already inactive. Both the delay and the duration are
	/// multiplied by _timeScale, and the piece is only scaled to zero here, not deactivated.
	/// </summary>
	public void SetDisableWithAnimation (Action _callback, float _delay = 0, float _timeScale = 1)
	{
		if(IsEnabled)
		{
			var time = ConfigManager.Instance.GoldDisableAnimationTime;
			LeanTween.delayedCall (_delay * _timeScale, () =>
			{
				LeanTween.scale(gameObject, Vector2.zero, time * _timeScale).setEase(LeanTweenType.easeInOutQuart).setOnComplete(() =>
					{
						_callback();
					});
			});
		}
	}

	private void init ()
	{
		this.backupSize = this.size;
		BindModel (new GoldModel(this));
    }

	public void ReadyPulling ()
	{
		IsEnabled = false;
	}

	public void ReadyUsing ()
	{
		IsEnabled = true;
	}
}
}
