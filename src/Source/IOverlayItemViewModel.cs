/*
 * Contract for overlay view models that recompute their displayed state when Refresh is called.
 */
namespace WarframeClock
{
	public interface IOverlayItemViewModel
	{
		void Refresh();
	}
}
