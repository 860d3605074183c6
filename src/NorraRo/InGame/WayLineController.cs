/*
 * Draws the ball's path as a LineRenderer polyline. Each appended point raises RecordEvent first,
 * so RewindRecord can drop one point per event. While the ball moves or rewinds, the last point
 * tracks the ball on every physics step.
 */
namespace NorraRo.InGame
{
using UnityEngine;
using System;
using System.Collections;
using NorraRo.Data;
using BicUtil;


public class WayLineController : MonoBehaviour, IRecordObject
{
	[SerializeField]
	private GameObject guidePrefab;

	[SerializeField]
	private LineRenderer lineRendererCache;

	public event Action<IRecordObject> RecordEvent = delegate{};
	
	void Awake ()
	{
		init();
	}

	void FixedUpdate ()
	{
		handleGuideLength();
	}

	private void init ()
	{
		lineRendererCache.sortingLayerName = "Default";
		lineRendererCache.sortingOrder = 10;
	}

	public void AddPoint (Vector2 _position, bool _addedSubPoint = true)
	{
		addPoint(_position);

		if(_addedSubPoint)
		{
			StopCoroutine("addSubPoint");
			// Restarting by name cancels a pending run, so the three trailing points follow only
			// the latest call.
			StartCoroutine("addSubPoint");
		}
	}

	public void addPoint (Vector2 _position)
	{
		RecordEvent(this);
		++lineRendererCache.positionCount;
		setPoint(lineRendererCache.positionCount - 1, _position);
	}

	IEnumerator addSubPoint ()
	{
		for (int i = 0; i < 3; ++i)
		{
			yield return new WaitForEndOfFrame();
			// Appends the ball's position at the end of each of the next three frames.
			addPoint(GameService.GetCurrentStage().Ball.Position.AsObject);
		}
	}

	public void Clear ()
	{
		lineRendererCache.positionCount = 0;
	}

	//실시간으로 공이 움직이는것처럼 보여지게함.
	private void handleGuideLength ()
	{
		// Only the last vertex is moved; all earlier vertices stay where they were added.
		if(lineRendererCache.positionCount > 0)
		{
			if(GameService.State.Current == GameState.MoveBall ||
				GameService.State.Current == GameState.Rewind)
			{
				setPoint(lineRendererCache.positionCount - 1, GameService.GetCurrentStage().Ball.Position.AsObject);
			}
		}
	}

	public void SetLastPoint (Vector2 _position)
	{
		setPoint(lineRendererCache.positionCount - 1, _position);
	}

	private void setPoint (int _count, Vector2 _position)
	{
		// Positions are local, so this object's world x and y are added. For example, a point (1,
		// 2) with the object at (5, 0) lands at (6, 2).
		lineRendererCache.SetPosition(_count, _position + 
					new Vector2(transform.position.x, transform.position.y));
	}

	public void PlayRecord (float _timeScale)
	{
		// do nothing
	}

	public void RewindRecord (float _timeScale)
	{
		if(lineRendererCache.positionCount > 0)
			--lineRendererCache.positionCount;
	}
}
}
