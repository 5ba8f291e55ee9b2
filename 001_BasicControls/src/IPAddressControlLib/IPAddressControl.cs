using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace IPAddressControlLib
{
	/// <summary>
	/// These enums have no access modifier, so they are internal to the assembly.
	/// </summary>
	enum Direction
	{
		Forward,
		Reverse
	};

	enum Selection 
	{
		None,
		All
	};

	enum Action
	{
		None,
		Trim,
		Home,
		End
	};

}
