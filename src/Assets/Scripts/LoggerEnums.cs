//Channels a message can be logged on; each channel gets its own log file
public enum Log_Channel
{
	DEFAULT,
	NETWORKING,
	AI,
	PHYSICS,
	PERFORMANCE,
	MAIN_THREAD_DISPATCH,
	LL_NET_LIB,
	/// <summary>
	/// Must stay last: it sizes the per-channel arrays and loops and is not a real channel.
	/// </summary>
	NumChannels
}

public enum Log_Priority
{
	/// <summary>
	/// Messages at OFF are discarded before they are queued.
	/// </summary>
	OFF,
	LOW,
	NORMAL
}

public enum Log_Type
{
	DEFAULT,
	WARNING,
	ERROR
}
