/*
 * Holds the size, position, wall side and enabled flag of one wall box, with a binder to its
 * controller. No managed columns are added for these fields.
 */
using BicDB.Container;
using BicDB.Variable;
using BicUtil.MVCSystem;

namespace NorraRo.InGame.Wall
{
	public class WallBoxModel : RecordContainer
	{
		public VectorVariable Size = new VectorVariable(0, 0);
		public VectorVariable Position = new VectorVariable(0, 0);
		public EnumVariable<WallPositionType> PositionType = new EnumVariable<WallPositionType>();
		public VirtualBoolVariable IsEnabled = new VirtualBoolVariable();

		public ModelBinder<WallBoxController> Binder = new ModelBinder<WallBoxController>();

		public WallBoxModel()
		{
		}

		public WallBoxModel(WallBoxController _controller)
		{
			Binder.Controller = _controller;
		}
	}
}
