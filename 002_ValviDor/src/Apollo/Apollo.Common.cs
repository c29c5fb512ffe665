/*
 * Shared delegate signatures and enums for the Apollo layer: action, Bugly log and quick-login
 * callbacks, encryption and key-making methods, ID document types, languages, log priorities and
 * real-name auth error codes.
 */
using System;
using AOT;
using UnityEngine;

namespace Apollo
{
public delegate void ApolloActionDelegate(ApolloResult result, ApolloActionBufferBase action);
public delegate void ApolloBuglyLogDelegate(string condition, string stackTrace, LogType type);

public enum ApolloEncryptMethod
{
	None,
	Tea,
	QQ,
	Aes,
	Aes2
}

public enum ApolloIDType
{
	IDCards,//身份证
	HKMacaoPass,//港澳通行证
	HKMacaoTaiwanID,//港澳台身份证
	PassPort,//护照
	PoliceCertificate//警官证
}

public enum ApolloKeyMaking
{
	None,
	Auth,
	Server,
	RawDH,
	EncDH
}

public enum ApolloLanguage
{
	Chinese,
	English,
	Dutch,
	French,
	German,
	Italian,
	Portuguese,
	Russian,
	Spanish,
	Turkish,
	Vietnamese,
}

/// <summary>
/// The internal delegate carries the message as a raw IntPtr, while the public ApolloLogHandler
/// below receives a string.
/// </summary>
internal delegate void ApolloLogDelegate (ApolloLogPriority pri, IntPtr msg);
public delegate void ApolloLogHandler (ApolloLogPriority pri, string msg);
public enum ApolloLogPriority
{
	Debug,
	Info,
	Warning,
	Event,
	Error,
	/// <summary>
	/// None is 5 and comes after Error 4, making it the highest value.
	/// </summary>
	None
}

public delegate void ApolloQuickLoginNotify (ApolloWakeupInfo wakeupInfo);

public enum ApolloRealNameAuthErrCode
{
	SystemError = 1,
	NoAuth = 2,
	RequestFrequently = 3,
	NoRecord = 4,
	AlreadyRegisted = 5,
	BindCountLimit = 6,
	UserNoRegist = 7,
	InvalidParam = 8,
	InvalidIDCard = 9,
	InvalidBirth = 10,
	InvalidChineseName = 11,
	InvalidToken = 12,
}
}
