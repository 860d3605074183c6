/*
 * One row per tutorial, keyed by Id, recording whether it has been shown; IsShowed starts false.
 */
using BicDB.Container;
using BicDB.Variable;

namespace NorraRo.Tutorial
{
	public class TutorialModel : RecordContainer
	{
		public StringVariable Id = new StringVariable();
		public BoolVariable IsShowed = new BoolVariable(false);

		public TutorialModel()
		{
			AddManagedColumn("Id", Id);
			AddManagedColumn("IsShowed", IsShowed);
		}
	}
}
