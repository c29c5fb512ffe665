/*
 * Declares the contract for objects in this namespace on top of ApolloTdr packing and unpacking:
 * construction, TLV pack and unpack with optional varint encoding, and two visualize overloads
 * that write to a string or a TdrVisualBuf.
 */
using apollo_http_object;
using ApolloTdr;

namespace apollo_http_object
{
    public interface tsf4g_csharp_interface : ApolloTdr.IPackable, ApolloTdr.IUnpackable
    {
        ApolloTdr.TdrError.ErrorType construct();	    
        ApolloTdr.TdrError.ErrorType packTLV(ref ApolloTdr.TdrWriteBuf destBuf, bool useVarInt);
        ApolloTdr.TdrError.ErrorType unpackTLV(ref ApolloTdr.TdrReadBuf srcBuf, int length, bool useVarInt);
        ApolloTdr.TdrError.ErrorType visualize(ref string buffer, int indent, char separator);
        ApolloTdr.TdrError.ErrorType visualize(ref ApolloTdr.TdrVisualBuf destBuf, int indent, char separator);
    }
}
