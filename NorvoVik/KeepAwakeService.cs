/*
 * Declares KeepAwake, one method taking a single boolean, Awake, for implementers to supply.
 */
namespace NorvoVik
{
	public interface KeepAwakeService
	{
		void KeepAwake(bool Awake);
	}
}
