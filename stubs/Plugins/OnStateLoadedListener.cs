// Stand-in for the Google Play Games plugin's cloud-save listener interface (GooglePlayManager
// implements it; PlayGamesPlatform's slot calls answer through it).
namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
		void OnStateLoaded(bool success, int slot, byte[] data);
		void OnStateSaved(bool success, int slot);
	}
}
