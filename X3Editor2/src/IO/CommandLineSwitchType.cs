/*
 * Lists the kinds of command-line switch, with fixed codes zero to three.
 */
namespace GALRALIX.IO
{
	internal enum CommandLineSwitchType
	{
		binary = 0,
		tripple = 1,
		number = 2,
		text = 3
	}
}
