/*
 * Where a goods token comes from: server 1, SDK 2, client 3, so a default value of 0 matches no
 * member.
 */
namespace Apollo { 
public enum APO_PAY_GOODS_TOKENTYPE
{
	APO_PAY_GOODS_GETTOKENTYPE_SERVER = 1,
	APO_PAY_GOODS_GETTOKENTYPE_SDK = 2,
	APO_PAY_GOODS_GETTOKENTYPE_CLIENT = 3
}
}
