// Stands in for the Apollo SDK's TDR runtime (ApolloTdr): the pack/unpack contract that
// apollo_http_object's tsf4g_csharp_interface extends, with the signatures of src/tsf4g_tdr_csharp.
namespace ApolloTdr
{
    public interface IPackable
    {
        TdrError.ErrorType pack(ref byte[] buffer, int size, ref int usedSize, uint cutVer);
        uint getMaxNetSize();
    }

    public interface IUnpackable
    {
        TdrError.ErrorType unpack(ref byte[] buffer, int size, ref int usedSize, uint cutVer);
    }

    /// <summary>Text buffer of the visualize calls; nothing in the project calls them.</summary>
    public class TdrVisualBuf
    {
    }
}
