/*
 * Parameterless callback type for a finished video.
 */
namespace PriroNix.Video {
	public delegate void OnVideoFinished ();
}
