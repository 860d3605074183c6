/*
 * Holds the position, size and enabled flag of one target; only Position and Size are columns.
 * Create builds one and links the model and controller both ways.
 */
using BicDB.Container;
using BicDB.Variable;
using BicUtil.MVCSystem;
using NorraRo.InGame;
using System;

namespace NorraRo.Models
{
	public class TargetModel : RecordContainer
	{
		public VectorVariable Position = new VectorVariable(0, 0);
		public VectorVariable Size = new VectorVariable(0, 0);
		public BoolVariable IsEnabled = new BoolVariable(true);

		public ModelBinder<TargetController> Binder = new ModelBinder<TargetController>();

		public TargetModel(TargetController _controller = null)
		{
			Binder.Controller = _controller;
			AddManagedColumn("Position", Position);
			AddManagedColumn("Size", Size);
		}

		/// <summary>
		/// A call with no arguments picks this overload, not the optional-parameter one, and always
		/// throws.
		/// </summary>
		public TargetModel()
		{
			throw new Exception("need set controller");
		}

		public static TargetModel Create(TargetController _controller)
		{
			TargetModel _target = new TargetModel(_controller);
			_controller.BindModel(_target);
			return _target;
		}
	}
}
