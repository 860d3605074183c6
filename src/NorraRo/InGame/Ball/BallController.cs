/*
 * Drives the ball's physics body from game and ball state changes. Game states switch the ball on
 * and off, launch it from the aim and stop it when a stage ends. A separate ball state machine
 * moves between Wait, Fast and Slow when named signals are finished. BindModel links the model's
 * stored initial values and live values to the transform and rigidbody, and each FixedUpdate
 * compares the ball's speed with a configured threshold.
 */
namespace NorraRo.InGame.Ball
{
using UnityEngine;
using BicDB.Variable;
using BicUtil;
using BicUtil.StateMachine;
using BicUtil.MVCSystem;
using NorraRo.Data;

public class BallController : MonoBehaviour, IControllerObject<BallModel>
{
	public BallModel Model { get; private set; }

	[SerializeField]
	internal Rigidbody2D rigidbody2DCache;

	[SerializeField]
	internal CircleCollider2D circleCollider2DCache;

	[SerializeField]
	private SpriteRenderer spriteRendererCache;

	[SerializeField]
	private SpriteRenderer shadowSpriteRenderer;

	[SerializeField]
	private WayLineController wayLine;

	[SerializeField]
	private PlayRecorder playRecorder;
	
	public StateMachine<BallState> State = new StateMachine<BallState>();


	public void BindModel (BallModel _model)
	{
		// Clears the previous model's bindings so a replaced model no longer writes to this ball.
		if(Model != null)
		{
			Model.Binder.ClearBinding();
		}

		Model = _model;
		// A nonzero saved angular velocity sets isRewind, which is passed to both bindings of the
		// stored initial values.
		bool isRewind = Model.InitialAngularVelocity.AsFloat != 0;	//BallModel.Create에서 설정됨

		Model.Binder.BindModelToController(Model.InitialPosition, (_position, _msg) =>
		{
			transform.localPosition = _position.AsVector;
		}, isRewind);

		Model.Binder.BindModelToController(Model.InitialAngularVelocity, (_angularVelocity, _msg) =>
		{
			rigidbody2DCache.angularVelocity = _angularVelocity.AsFloat;
		}, isRewind);

		Model.Binder.BindTwoway(Model.AngularVelocity,
			() => rigidbody2DCache.angularVelocity,
			_angularVelocity => rigidbody2DCache.angularVelocity = _angularVelocity);

		Model.Binder.BindControllerToModel(Model.Velocity, () => rigidbody2DCache.velocity.magnitude);
		// Collider radius in world units, scaled by the x scale only.
		Model.Binder.BindControllerToModel(Model.Redius, () => circleCollider2DCache.radius * transform.localScale.x);

		Model.Binder.BindTwoway(Model.Position,
			() => transform.localPosition,
			_position => transform.localPosition = _position);
	}


	void Awake ()
	{
		init();
	}

	void FixedUpdate ()
	{
		checkBallSpeed();
	}

	void OnCollisionExit2D (Collision2D collision)
	{
		addWayLinePoint();
	}

	void OnCollisionEnter2D (Collision2D collision)
	{
		addWayLinePoint();
	}

	
	void setStateOpening ()
	{
		gameObject.SetActive(false);
	}
	
	void setStateReadyGame ()
	{
		gameObject.SetActive(true);

		// The saved spin is reset to 0 only when the previous state was Opening.
		if(GameService.State.Last == GameState.Opening)
			Model.InitialAngularVelocity.AsFloat = 0;
	}

	void setStateReadyStage ()
	{
		wayLine.Clear();
	}

	/// <summary>
	/// Adds the start point and starts recording, then finishes "moveBall" so the Wait state moves
	/// to Fast before the velocity is applied.
	/// </summary>
	void setStateMoveBall ()
	{
		wayLine.AddPoint(transform.localPosition);
		playRecorder.StartRecord();
		State.Finish("moveBall");
		addForceToBall();
	}

	void setStateClearStage ()
	{
		wayLine.AddPoint(transform.localPosition);
		stop();
		playRecorder.FinishRecord();
	}

	void setStateFailStage ()
	{
		wayLine.AddPoint(transform.localPosition);
		stop();
		playRecorder.FinishRecord();
	}
	 
	/// <summary>
	/// Ball states advance on named signals: Wait goes to Fast on "moveBall", Fast goes to Slow on
	/// "slow", Slow returns to Fast on "skip", and each of them goes to Wait on "stop".
	/// </summary>
	void setBallStateWait ()
	{
		State.WaitAndLoad("moveBall", BallState.Fast);
		State.WaitAndLoad("stop", BallState.Wait);
	}

	void setBallStateFast ()
	{
		State.WaitAndLoad("slow", BallState.Slow);
		State.WaitAndLoad("stop", BallState.Wait);
	}

	void setBallStateSlow ()
	{
		State.WaitAndLoad("stop", BallState.Wait);
		State.WaitAndLoad("skip", BallState.Fast);
	}

	void init ()
	{
		wayLine.RecordEvent += playRecorder.AddEvent;
		
		GameService.State.SetOnChangedStateTo(GameState.Opening, setStateOpening);
		GameService.State.SetOnChangedStateTo(GameState.ReadyGame, setStateReadyGame);
		GameService.State.SetOnChangedStateTo(GameState.ReadyStage, setStateReadyStage);
		GameService.State.SetOnChangedStateTo(GameState.MoveBall, setStateMoveBall);
		GameService.State.SetOnChangedStateTo(GameState.ClearStage, setStateClearStage);
		GameService.State.SetOnChangedStateTo(GameState.FailStage, setStateFailStage);

		State.SetOnChangedStateTo(BallState.Fast, setBallStateFast);
		State.SetOnChangedStateTo(BallState.Slow, setBallStateSlow);
		State.SetOnChangedStateTo(BallState.Wait, setBallStateWait);
		
		State.Load(BallState.Wait);
	}

	void stop ()
	{
		rigidbody2DCache.velocity = Vector2.zero;
		State.Finish("stop");
	}

	/// <summary>
	/// Velocity is set directly rather than added as a force. The aim vector is normalized, so the
	/// ball's speed equals ShootPower.
	/// </summary>
	void addForceToBall ()
	{
		rigidbody2DCache.velocity = GameService.GetCurrentStage().Aim.ForceVector.AsObject.normalized * ConfigManager.Instance.ShootPower;
	}

	void addWayLinePoint ()
	{
		if(GameService.State.Current == GameState.MoveBall)
			wayLine.AddPoint(transform.localPosition);
	}

	void checkBallSpeed ()
	{
		if(GameService.State.Current == GameState.MoveBall)
		{
			// Speed is scaled by timeScale, so at a time scale of 0.5 a ball moving at 10 counts
			// as 5.
			float speed = Model.Velocity.AsFloat * Time.timeScale;

			// Both directions use one threshold: Fast turns Slow below it, Slow returns to Fast
			// above it, and a speed exactly equal to it changes nothing.
			if(State.Current == BallState.Fast && speed < ConfigManager.Instance.SlowBallVelocity)
				State.Finish("slow");
			else if(State.Current == BallState.Slow && speed > ConfigManager.Instance.SlowBallVelocity)
				State.Finish("skip");
		}
	}
}
}
