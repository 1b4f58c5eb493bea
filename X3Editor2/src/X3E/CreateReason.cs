/*
 * Lists the reasons an instance can be created, with codes zero to three.
 */
namespace GALRALIX.X3E
{
	public enum CreateReason
	{
		openFile = 0,
		menuInvoke = 1,
		remoteCreate = 2,
		NewFileTemplate = 3
	}
}
