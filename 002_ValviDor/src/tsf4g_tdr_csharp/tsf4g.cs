/*
 * Declares the pack and unpack contracts over a byte buffer, each reporting the bytes it used.
 */
namespace tsf4g_tdr_csharp
{
	public interface IPackable {
		TdrError.ErrorType pack(ref byte[] buffer, int size, ref int usedSize, uint cutVer);
		uint getMaxNetSize();
	}

	public interface IUnpackable {
		TdrError.ErrorType unpack(ref byte[] buffer, int size, ref int usedSize, uint cutVer);
	}
}
