/*
 * Models one cover piece on a wall side, with a level that picks its skin. Setting InitialPosition
 * derives an animation delay and a bumped position pushed 150 units outward from that side.
 * Raising Level tells listeners to re-read SkinPartName. PositionType must be set before
 * InitialPosition, because the derived values are worked out from the side at that moment.
 */
using BicDB.Container;
using BicDB.Variable;
using BicUtil.MVCSystem;
using UnityEngine;

namespace NorraRo.InGame.Wall
{
	public class WallCoverModel : RecordContainer
	{
		public VirtualBoolVariable IsBumped;
		public VirtualStringVariable SkinPartName;
		public EnumVariable<WallPositionType> PositionType = new EnumVariable<WallPositionType>(WallPositionType.Bottom);
		public VectorVariable InitialPosition = new VectorVariable(0, 0);
		public IntVariable Level = new IntVariable(1);
		public VectorVariable Size = new VectorVariable(0, 0);
		public IntVariable Index = new IntVariable(0);
		public FloatVariable AnimationDelayTime = new FloatVariable(0f);
		public VectorVariable BumpedPosition = new VectorVariable(0, 0);
		public VirtualObjectContainer<Vector2> Position = new VirtualObjectContainer<UnityEngine.Vector2>();

		public ModelBinder<WallCoverController> Binder = new ModelBinder<WallCoverController>();

		public WallCoverModel()
		{
			IsBumped = new VirtualBoolVariable(getIsBumped);
			SkinPartName = new VirtualStringVariable(getSkinPartName);
			// Level changes make SkinPartName notify, as its value depends on Level; PositionType
			// changes do not.
			Level.OnChangedValueActions += SkinPartName.NotifyChanged;
			InitialPosition.OnChangedValueActions += setAnimationDelayTimeAndBumpedPosition;
			AddManagedColumn("PositionType", PositionType);
			AddManagedColumn("InitialPosition", InitialPosition);
			AddManagedColumn("Level", Level);
			AddManagedColumn("Size", Size);
			AddManagedColumn("Index", Index);
		}

		#region Virtual Variable Method
		bool getIsBumped()
		{
			// Bumped whenever the current Position differs from InitialPosition.
			return InitialPosition.AsVector != Position.AsObject;
		}

		string getSkinPartName()
		{
			// Level 1 or below gives Default, 2 gives Bronze, 3 gives Silver, and 4 and up give
			// Gold. Top and bottom walls use the Horizontal part, left and right use Vertical; for
			// example, level 3 on Left gives WallCoverSilverVertical.
			string _partName = "Default";
			if(Level.AsInt == 2)
			{
				_partName = "Bronze";
			}
			else if(Level.AsInt == 3)
			{
				_partName = "Silver";
			}
			else if(Level.AsInt >= 4)
			{
				_partName = "Gold";
			}
			if(PositionType.AsEnum == WallPositionType.Bottom || PositionType.AsEnum == WallPositionType.Top)
			{
				return "WallCover" + _partName + "Horizontal";
			}
			else
			{
				return "WallCover" + _partName + "Vertical";
			}
		}

		void setAnimationDelayTimeAndBumpedPosition(VectorVariable _initialPosiiton, string _msg = "")
		{
			Vector2 _widthHeight;
			switch(PositionType.AsEnum)
			{
				case WallPositionType.Bottom:
					_widthHeight = new Vector2(0, -150f);
					// The delay grows by 0.1 for each full 50 units along the wall. For example, x
					// = -275 gives 275 / 50 = 5.5, truncated to 5, then divided to 0.5.
					AnimationDelayTime.AsFloat = (int)(Mathf.Abs(_initialPosiiton.AsVector.x) / 50f) / 10f;
					break;
				case WallPositionType.Top:
					_widthHeight = new Vector2(0, 150f);
					AnimationDelayTime.AsFloat = (int)(Mathf.Abs(_initialPosiiton.AsVector.x) / 50f) / 10f;
					break;
				case WallPositionType.Left:
					_widthHeight = new Vector2(-150f, 0);
					AnimationDelayTime.AsFloat = (int)(Mathf.Abs(_initialPosiiton.AsVector.y) / 50f) / 10f;
					break;
				case WallPositionType.Right:
					_widthHeight = new Vector2(150f, 0);
					AnimationDelayTime.AsFloat = (int)(Mathf.Abs(_initialPosiiton.AsVector.y) / 50f) / 10f;
					break;
				default:
					// Any side other than the four listed throws.
					throw new System.SystemException("not support positiontype " + PositionType.AsEnum.ToString());
			}
			// For example, a Bottom cover at (-275, -400) gets a bumped position of (-275, -550).
			BumpedPosition.AsVector = InitialPosition.AsVector + _widthHeight;
		}
		#endregion

	}
}
