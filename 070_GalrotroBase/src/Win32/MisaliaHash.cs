/*
 * Declares a public class whose only member is an empty parameterless constructor.
 */
namespace Galrotro.Base.Win32
{ 
	public class MisaliaHash
	{
		public MisaliaHash()
		{
		}
	}
}
