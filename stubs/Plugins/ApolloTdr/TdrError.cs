// Stands in for the Apollo SDK's TDR runtime (ApolloTdr): the error codes its pack/unpack calls return.
namespace ApolloTdr
{
    public class TdrError
    {
        public enum ErrorType
        {
            TDR_NO_ERROR = 0,
            TDR_ERR_SHORT_BUF_FOR_WRITE = -1,
            TDR_ERR_SHORT_BUF_FOR_READ = -2,
            TDR_ERR_REFER_SURPASS_COUNT = -3,
        }
    }
}

// The tree's tsf4g_tdr_csharp interfaces (src/tsf4g_tdr_csharp/tsf4g.cs) name TdrError without a using:
// the tsf4g runtime they belong to is the one ApolloTdr repackages, so it shares these error codes.
namespace tsf4g_tdr_csharp
{
    public class TdrError : ApolloTdr.TdrError
    {
    }
}
