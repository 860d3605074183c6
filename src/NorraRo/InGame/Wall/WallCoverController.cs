/*
 * Moves a wall cover between its initial and bumped positions, using a model taken from an
 * inspector component. The model's skin part name sets the skin and its initial position places
 * the cover. Disabling slides the cover to the bumped position and then raises RecordEvent, and
 * enabling slides it back.
 */
namespace NorraRo.InGame.Wall
{
using UnityEngine;
using BicDB.Variable;
using BicUtil.SkinSystem;
using BicUtil.MVCSystem;



public class WallCoverController : MonoBehaviour, IRecordObject, IControllerObject<WallCoverModel>
{
	public WallCoverModel Model { get; private set; }

	[SerializeField]
	internal SkinBase skinCache;

	[SerializeField]
	private WallModelInspactor wallInspactorCache;



	public void BindModel (WallCoverModel _model)
	{
		if(Model != null)
		{
			Model.Binder.ClearBinding();
		}

		Model = _model;

		Model.Binder.BindModelToController(Model.SkinPartName,
			(_skinPartName, _msg) => skinCache.SetPartsName(_skinPartName.AsString), false);

		Model.Binder.BindModelToController(Model.InitialPosition,
			(_position, _msg) => transform.localPosition = _position.AsVector, false);

		Model.Binder.BindTwoway(Model.Position,
			() => transform.localPosition,
		    _position => transform.localPosition = _position);
	}



	void Awake ()
	{
		initMember();
	}

	public event System.Action<IRecordObject> RecordEvent;

	public void PlayRecord (float _timeScale = 1f)
	{
		SetDisableWithAnimation(_timeScale);
	}

	public void RewindRecord (float _timeScale = 1f)
	{
		SetEnabledWithAnimation(_timeScale);
	}

	public void SetDisableWithAnimation (float _timeScale = 1f)
	{
		// Cancelling first stops any running move on this object, so the two tweens never compete
		// over the position.
		LeanTween.cancel(gameObject);
		LeanTween.moveLocal(gameObject, Model.BumpedPosition.AsVector, _timeScale * 0.3f).setOnComplete(() =>
			{
				RecordEvent(this);
			});
	}

	public void SetEnabledWithAnimation (float _timeScale = 1f, System.Action _callback = null)
	{
		LeanTween.cancel(gameObject);
		// Returning takes 0.5 × _timeScale, longer than the 0.3 × _timeScale used for moving out.
		LeanTween.moveLocal(gameObject, Model.InitialPosition.AsVector, _timeScale * 0.5f).setOnComplete(() =>
		    {
                if(_callback != null) _callback();
		    });
	}
	
	private void initMember ()
	{
		BindModel(wallInspactorCache.Model);
	}
}
}
