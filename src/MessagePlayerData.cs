/*
 * Defines messages that each carry a PlayerData and are sent straight from their constructor, so
 * creating one announces a load, or the start or end of collecting or applying player data.
 */
using UnityEngine;

public class MessagePlayerDataLoaded : Message
{
	public PlayerData Data;
	
	public MessagePlayerDataLoaded(PlayerData d) : base(false)
	{
		Data = d;
		
		// Data is assigned before Send, so receivers see the carried data.
		Send();
	}
}

public class MessagePlayerData_BeginCollection : Message
{
	public PlayerData Data;
	
	public MessagePlayerData_BeginCollection(PlayerData d) : base(false)
	{
		Data = d;
		
		Send();
	}
}

public class MessagePlayerData_EndCollection : Message
{
	public PlayerData Data;
	
	public MessagePlayerData_EndCollection(PlayerData d) : base(false)
	{
		Data = d;
		
		Send();
	}
}

public class MessagePlayerData_BeginApply : Message
{
	public PlayerData Data;
	
	public MessagePlayerData_BeginApply(PlayerData d) : base(false)
	{
		Data = d;
		
		Send();
	}
}

public class MessagePlayerData_EndApply : Message
{
	public PlayerData Data;
	
	public MessagePlayerData_EndApply(PlayerData d) : base(false)
	{
		Data = d;
		
		Send();
	}
}
