/*
 * Names three operating systems; Android is zero, the default value.
 */
namespace Alvario.Modules.PortalAds
{
	public enum OperatingSystems
	{
		Android,
		IOS,
		Windows
	}
}
