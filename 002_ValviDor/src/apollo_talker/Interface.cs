/*
 * Declares the small enums of the request-and-notice layer: command format, data type (whether a
 * reply is due), domain, data format and flow direction. It also declares a slimmer
 * tsf4g_csharp_interface without visualize.
 */
using tsf4g_tdr_csharp;

namespace apollo_talker
{
    /// <summary>
    /// With no explicit values, NIL, STR and INT are 0, 1 and 2.
    /// </summary>
    public enum CMD_FMT
    {
	    CMD_FMT_NIL,
	    CMD_FMT_STR,
	    CMD_FMT_INT
    };

    /// \addtogroup GRP_NETWORK_REQNOTICE 请求与通知交互层
    /// @{

    public enum DATA_TYPE
    {
	    DATA_TYPE_NOTICE = 0x00,	/**< 通知类型，后台收到DATA_TYPE_NOTICE类通知后不会将处理结果回包给
							     后端 */
	    DATA_TYPE_REQUEST = 0x01,	/**< 请求类型，后台收到DATA_TYPE_REQUEST后，处理完毕需要将结果回包给后端
							     */
	    DATA_TYPE_RESPONSE = 0x02	/**< 回包类型，用作手Q后台通知Apollo/TSS后台的回包 */
    };

    public enum DOMAIN
    {
	    DOMAIN_APP = 0x01,		/**< 业务域 */
	    DOMAIN_TSS = 0xFF		/**< 通用域 */
    };

    public enum DATA_FMT
    {
	    DATA_FMT_MSG = 0x0000,	/**< 纯文本数据格式 */
	    DATA_FMT_BIN = 0x0010	/**< 二进制数据格式 */
    };

    /// <summary>
    /// DATA_FMT_BIN (0x10) and DATA_FLOW_DOWN (0x08) use different bits, so they do not collide if
    /// held in one field.
    /// </summary>
    public enum DATA_FLOW
    {
	    DATA_FLOW_UP = 0x0000,	/**< 后台推送数据到后端 */
	    DATA_FLOW_DOWN = 0x0008	/**< 后端拉取后台数据 */
    };
    /// @}
}

namespace apollo_talker
{
    using apollo_http_object;
    using ApolloTdr;
    /// <summary>
    /// The bases are fully qualified because tsf4g_tdr_csharp, imported at the top, also declares
    /// IPackable and IUnpackable.
    /// </summary>
    public interface tsf4g_csharp_interface : ApolloTdr.IPackable, ApolloTdr.IUnpackable
    {
        ApolloTdr.TdrError.ErrorType construct();	/**<构造函数*/
        ApolloTdr.TdrError.ErrorType packTLV(ref ApolloTdr.TdrWriteBuf destBuf, bool useVarInt);
        ApolloTdr.TdrError.ErrorType unpackTLV(ref ApolloTdr.TdrReadBuf srcBuf, int length, bool useVarInt);
    }
}
