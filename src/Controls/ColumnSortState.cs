/*
 * Names the three sort states of a column: unsorted, ascending and descending.
 */
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
	public enum ColumnSortState
	{
		None,
		Ascending,
		Descending,
	}
}
