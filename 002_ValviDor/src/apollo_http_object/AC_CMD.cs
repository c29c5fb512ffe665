/*
 * Two command codes, 0x101 and 0x102, tag an HTTP request and its response.
 */
using ApolloTdr;

namespace apollo_http_object
{
    public enum AC_CMD
    {
        AC_CMD_HTTP_REQ = 0x101,
        AC_CMD_HTTP_RSP = 0x102,
    };
}
