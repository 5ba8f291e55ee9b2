/*
 * Adds no behavior to DataTable; it only gives it its own type.
 */
using System.Data;

namespace BasicControls
{
	public class BCTable : DataTable
	{
       public BCTable(): base() {}
	}
}
