/*
 * One stored row per retained hand. HandNo is matched against HandModel.No to work out IsRetained.
 */
using BicDB.Container;
using BicDB.Variable;

namespace NorraRo.HandShop
{
	public class RetainingHandModel : RecordContainer
	{
		public IntVariable No = new IntVariable(0);
		public IntVariable HandNo = new IntVariable(0);

		public RetainingHandModel()
		{
			AddManagedColumn("No", No);
			AddManagedColumn("HandNo", HandNo);
		}
	}
}
