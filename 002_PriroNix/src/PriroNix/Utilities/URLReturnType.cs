/*
 * Three URL result forms, bytes, text and texture, numbered 0 to 2.
 */
namespace PriroNix.Utilities {
	public enum URLReturnType {
		BYTES,
		TEXT,
		TEXTURE
	}
}
