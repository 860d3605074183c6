/*
 * Shows a target box whose size and position follow its model, and reports every collision through
 * OnBumped. Its sprite child and collider are hidden and restored either with an animation or
 * instantly. SetDisableWithAnimation raises RecordEvent, while PlayRecord and RewindRecord apply
 * the hidden and shown states at once.
 */
namespace NorraRo.InGame
{
using UnityEngine;
using BicUtil.MVCSystem;



public class TargetController : MonoBehaviour, IRecordObject, IControllerObject<NorraRo.Models.TargetModel>
{
	public NorraRo.Models.TargetModel Model { get; private set; }

	public event System.Action<IRecordObject> RecordEvent = delegate{};

	public event System.Action<TargetController> OnBumped = delegate{};


	[SerializeField]
	private BoxCollider2D boxColliderCache;

	[SerializeField]
	private SpriteRenderer boxSpriteRendererCache, shadowSpriteRendererCache;

	private Vector2 backupSize;



	public void BindModel (NorraRo.Models.TargetModel _model)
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
	}

	void Awake ()
	{
		init();
	}

	void OnCollisionEnter2D (Collision2D collision)
	{
		OnBumped(this);
	}


	/// <summary>
	/// Instant form of disabling, with no tween and no RecordEvent.
	/// </summary>
	public void PlayRecord (float _timeScale = 1)
	{
		boxSpriteRendererCache.gameObject.SetActive(false);
		boxColliderCache.enabled = false;
	}

	public void RewindRecord (float _timeScale = 1)
	{
		boxSpriteRendererCache.transform.localScale = backupSize;
		boxSpriteRendererCache.gameObject.SetActive(true);
		boxColliderCache.enabled = true;
	}

	public void SetDisableWithAnimation (float _timeScale = 1)
	{
		// The event is raised only while the collider is still on, so repeated calls record one
		// event per disable.
		if(boxColliderCache.enabled)
			RecordEvent(this);
		
		boxColliderCache.enabled = false;
		boxSpriteRendererCache.transform.localScale = backupSize;
		// The collider goes off at once, but the sprite is deactivated only when the shrink ends.
		LeanTween.scale(boxSpriteRendererCache.gameObject, Vector2.zero, ConfigManager.Instance.TargetAnimationTime * _timeScale).setEase(LeanTweenType.easeInOutBack).setOnComplete(() =>
			{
			    boxSpriteRendererCache.gameObject.SetActive(false);
			});
	}
	
	public void SetEnabledWithAnimation (float _timeScale = 1)
	{
		boxSpriteRendererCache.gameObject.SetActive(true);
		boxSpriteRendererCache.transform.localScale = Vector2.zero;
		// The collider is turned back on only after the grow finishes, so the box cannot be hit
		// mid-animation.
		LeanTween.scale(boxSpriteRendererCache.gameObject, backupSize, ConfigManager.Instance.TargetAnimationTime * _timeScale).setEase(LeanTweenType.easeInOutBack).setOnComplete(() =>
			{
				boxColliderCache.enabled = true;
				boxSpriteRendererCache.gameObject.SetActive(true);
			});
	}

	private void init ()
	{
		// The sprite child's scale at Awake is kept as its full size for every restore.
		backupSize = boxSpriteRendererCache.transform.localScale;
	}
}
}
