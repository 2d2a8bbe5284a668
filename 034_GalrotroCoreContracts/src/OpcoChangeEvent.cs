/*
 * Declares a handler signature that takes the raising object and an OpcoChangedArgs payload.
 */
namespace Galrotro.Core.Contracts
{
	public delegate void OpcoChangeEvent( object sender, OpcoChangedArgs args );
}
