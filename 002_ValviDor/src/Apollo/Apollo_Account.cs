/*
 * Callback delegate types for account initialize, login, logout and reset, each taking an
 * ApolloResult first.
 */
using AOT;
using UnityEngine;

namespace Apollo
{
//result回调的地方

//初始化成功后的init info
public delegate void AccountInitializeHandle(ApolloResult result, ApolloBufferBase initInfo);

public delegate void AccountLoginHandle (ApolloResult result, ApolloAccountInfo accountInfo);
public delegate void AccountLogoutHandle(ApolloResult result);

//重置回调
public delegate void AccountResetHandle(ApolloResult result);
}
