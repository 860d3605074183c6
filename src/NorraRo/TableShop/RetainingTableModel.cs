/*
 * One stored row per retained table. TableNo is matched against TableModel.No to decide
 * TableModel.IsRetained.
 */
using BicDB.Container;
using BicDB.Variable;

namespace NorraRo.TableShop
{
	public class RetainingTableModel : RecordContainer
	{
		public IntVariable No = new IntVariable(0);
		public IntVariable TableNo = new IntVariable(0);

		public RetainingTableModel()
		{
			AddManagedColumn("No", No);
			AddManagedColumn("TableNo", TableNo);
		}
	}
}
