/*
 * Callback interface with one method, onDexLoaded, signalling that loading has finished.
 */
namespace Helpshift
{
    public interface IDexLoaderListener
    {
        void onDexLoaded();
    }
}
