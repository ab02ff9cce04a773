using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

/*
Logger Scripts: Due to the way Unity handles logging, I've created a simple Logger/Debug Output system.
	Everytime a message is logged it creates a LoggerMessage instance that is queued. Then the
	next update that message is dequeued, logged to files and a debug prefab, then the LoggerMessage is destoryed.
*/
public static class Logger
{
	public static LevelController levelControl;
	
	/// <summary>
	/// Per-channel thresholds: Visual filters on-screen drawing, File filters ALL.log and turns
	/// file output off entirely at OFF.
	/// </summary>
	class LogLevelPair
	{
		public Channel_Priority Visual;
		public Channel_Priority File;

		public LogLevelPair(Channel_Priority visual, Channel_Priority file)
		{
			Visual = visual;
			File = file;
		}
	}

	enum Channel_Priority
	{
		OFF,	//This channel is not shown in-game and is not written to any log file
		SEPERATE_ONLY,	//This channel is not written to ALL.log, only to its own channel log file
		NORMAL,	//Low priority messages are omitted. Normal priority messages are shown and sent to the ALL.log and Channel-specific logs.
		VERBOSE	//This channel will have low and normal priority messages logged
	}
	
	/// <summary>
	/// Every Log_Channel except NumChannels needs an entry, because lookups by a message's channel
	/// throw on a missing key.
	/// </summary>
	static Dictionary<Log_Channel, LogLevelPair> log_Levels = new Dictionary<Log_Channel, LogLevelPair>() 
	{
		{ Log_Channel.AI, new LogLevelPair(Channel_Priority.NORMAL, Channel_Priority.NORMAL) },
		{ Log_Channel.DEFAULT, new LogLevelPair(Channel_Priority.NORMAL, Channel_Priority.NORMAL) },
		{ Log_Channel.MAIN_THREAD_DISPATCH, new LogLevelPair(Channel_Priority.NORMAL, Channel_Priority.NORMAL) },
		{ Log_Channel.NETWORKING, new LogLevelPair(Channel_Priority.NORMAL, Channel_Priority.VERBOSE) },
		{ Log_Channel.PERFORMANCE, new LogLevelPair(Channel_Priority.OFF, Channel_Priority.SEPERATE_ONLY) },
		{ Log_Channel.PHYSICS, new LogLevelPair(Channel_Priority.NORMAL, Channel_Priority.NORMAL) },
		{ Log_Channel.LL_NET_LIB, new LogLevelPair(Channel_Priority.OFF, Channel_Priority.SEPERATE_ONLY) }
	};

	/// <summary>
	/// Number of on-screen lines kept; older ones go back to the pool in LateUpdate.
	/// </summary>
	public const int MAX_LOG_SIZE = 14;
	
	//How many frames before the Frame Count resets. Also a good estimate at how many frames will go by before a new illustration
	//of where in the code a channel has been running: IE. Log_Channel.DEFAULT
	public const int FRAME_NUM_LIMIT = 10000;
	
	/// <summary>
	/// Compared with CurrentFrameNum to put a blank line in ALL.log when the frame changes.
	/// </summary>
	static int LastLogFrame = 0;

	/// <summary>
	/// One slot per channel, indexed by (int)Log_Channel, holding the frame number of that
	/// channel's last write.
	/// </summary>
	static int[] ChannelFrames = new int[(int)Log_Channel.NumChannels];

	//Shows in log files as <FRAME_NUM FRAME_NUM_LIMIT>
	static int CurrentFrameNum;
	
	//Where log files should be written to and read from for external editors or viewers
	//ex: filepath/ALL.log
	static string LogFilePath;

	//Where warning-specific messages should be written to and read from
	//ex: filepath/WARNINGS.log
	static string WarningFilePath;

	//Where error-specific messages should be written to and read from
	//ex: filepath/ERRORS.log
	static string ErrorFilePath;

	//Holds incoming LoggerMessages as they are gathered from the Log() functions
	static Queue<LoggerMessage> MessageQueue = new Queue<LoggerMessage>();

	//Holds LoggerMessageInstance's. When we dequeue a LoggerMessage and log our info to files
	//and the console, we also enqueue a LoggerMessageInstance that is the mesh and properties
	//of the message
	static Queue<LoggerMessageInstance> LogMessageDataQueue = new Queue<LoggerMessageInstance>();
	
	//A Pooling system to prevent unessecary GameObject.Instantiate/Destroy Calls
	static Stack<LoggerMessageInstance> LogMessagePool = new Stack<LoggerMessageInstance>(MAX_LOG_SIZE);
	
	//Where each file is maintained or accessed for IO
	static FileStream LogStream, WarningStream, ErrorStream;
	
	//A file per channel
	static FileStream[] ChannelStreams = new FileStream[(int)Log_Channel.NumChannels];
	
	//Some arrays for writing information to files
	static byte[] bytes;
	/// <summary>
	/// CRLF written alone as the blank separator between frames.
	/// </summary>
	static byte[] newlineBytes = new byte[]{ Convert.ToByte('\r'), Convert.ToByte('\n') };

	//Current Time of logged message as a formatted string for file writing
	static string TimeString;
	
	//Instatiate / Initialize our files and member variables
	public static void Awake()
	{
		//Start off each log file with the current time
		string UTCPath = "[" + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + " " + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + "]";
		// With an empty UTCPath, editor runs write straight into Logs/ and File.Create overwrites
		// the previous run's files.
		if(Application.isEditor)
		{
			//Keep only one set of logs when debugging in the editor
			UTCPath = string.Empty;
		}

		//Generate filepath
		string dr = Application.dataPath+"/Logs";

		//Make sure the log directory exists
		if(!Directory.Exists(dr))
		{
			Directory.CreateDirectory (dr);
		}
		//Format should be filepath/
		dr = dr + "/";

		//if we are building for the PC, we want multiple log sets
		if(!Application.isEditor)
		{
			//UTCPath is the time that log set was initalized.
			dr = Path.Combine(dr, UTCPath);

			//Make sure the log directory exists
			if(!Directory.Exists(dr))
			{
				Directory.CreateDirectory (dr);
			}

			//Format should be filepath/
			dr = dr + "/";
		}

		//Initialize out file paths
		LogFilePath = Path.Combine(dr, "ALL.log");
		WarningFilePath = Path.Combine(dr, "WARNINGS.log");
		ErrorFilePath = Path.Combine(dr, "ERRORS.log");

		//Use up to date info from the creation/initialization of our log files
		LogStream = File.Create(LogFilePath);
		WarningStream = File.Create(WarningFilePath);
		ErrorStream = File.Create(ErrorFilePath);

		//Fill out channel log streams
		for(int i = 0; i < (int)Log_Channel.NumChannels; i++)
		{
			// File names come from enum names in value order, e.g. index 1 creates NETWORKING.log;
			// NumChannels is never reached.
			ChannelStreams[i] = File.Create(Path.Combine(dr, Enum.GetNames(typeof(Log_Channel))[i] + ".log"));
		}
	}

	public static void Start()
	{
	}

	/// <summary>
	/// Drains pending messages to files only, without drawing, and must run before the streams
	/// close. TimeString keeps the last LateUpdate's value.
	/// </summary>
	public static void OnDestroy()
	{
		//When the game is shutting down, we want to get all our logs out and close all our streams
		lock(MessageQueue)
		{
			while(MessageQueue.Count > 0)
			{
				WriteMessageToLog(MessageQueue.Dequeue());
			}
		}
		LogStream.Close();
		WarningStream.Close();
		ErrorStream.Close();

		for(int i = 0; i < (int)Log_Channel.NumChannels; i++)
		{
			ChannelStreams[i].Close();
		}
	}

	public static void Log(string message)
	{
		Log(new LoggerMessageInstance(message));
	}
	
	//Use this message to log to the console and to the ALL.log file with new lines after every log message
	public static void Log(string message, Log_Channel logchannel = Log_Channel.DEFAULT, Log_Priority logpriority = Log_Priority.NORMAL, Log_Type logtype = Log_Type.DEFAULT)
	{
		Log(new LoggerMessageInstance(message, logchannel, logpriority, logtype));
	}
	public static void Log(string message, Log_Priority lvl)
	{
		Log(new LoggerMessageInstance(message, Log_Channel.DEFAULT, lvl));
	}
	
	//Use this message to just log to the console and to the ALL.log
	public static void LogWarning(string message, Log_Channel logchannel = Log_Channel.DEFAULT)
	{
		Log(new LoggerMessageInstance(message, logchannel, Log_Type.WARNING));
	}
	
	//Use this message to just log to the console and to the ALL.log
	public static void LogError(string message, Log_Channel logchannel = Log_Channel.DEFAULT)
	{
		Log(new LoggerMessageInstance(message, logchannel, Log_Type.ERROR));
	}
	
	/// <summary>
	/// OFF priority is dropped here. Each line of a multi-line message is queued separately with
	/// the same channel, priority and type. The lock lets other threads log while LateUpdate drains
	/// the queue.
	/// </summary>
	public static void Log(LoggerMessageInstance message)
	{
		if(message.priority == Log_Priority.OFF)
		{
			return;
		}

		lock(MessageQueue)
		{
			//Rip the message apart so we can send multi-line messages to the console in better forms.
			foreach(string s in message.message.Split('\n'))
			{
				LoggerMessage msg = message.GetBase();
				msg.message = s;
				//Now this broken down message can be enqueue'd
				MessageQueue.Enqueue(msg);
			}
			
		}
		
	}
	
	
	public static void Update()
	{
		
	}

	//This allows us to only create and destory our messages once per frame
	public static void LateUpdate()
	{
		Vector3 topleftofscreen = new Vector3(10, Screen.height, 1);
		// Wraps the frame count, e.g. frame 12345 is logged as 2345.
		CurrentFrameNum = Time.frameCount % FRAME_NUM_LIMIT;

		//Gen the current time
		TimeString = "[" + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second + " " + CurrentFrameNum + "]";

		//DeQueue Messages from MessageQueue and process on main thread for Loggin to Console and LOG files
		lock(MessageQueue)
		{
			// Files are written before the visual filter, so the Visual level never affects file
			// output.
			while(MessageQueue.Count > 0)
			{
				LoggerMessage lm  = MessageQueue.Dequeue();
				//Generate Files and Console Info
				WriteMessageToLog(lm);
				//Draw in-game
				//Warnings and errors are always drawn; default messages only if we *care* about them
				if(lm.type == Log_Type.DEFAULT)
				{
					// Only DEFAULT messages are filtered. A continue inside this switch moves to
					// the next queued message; break only leaves the switch.
					switch(log_Levels[lm.channel].Visual)
					{
					case Channel_Priority.OFF:
						continue;
					case Channel_Priority.NORMAL:
						switch(lm.priority)
						{
						case Log_Priority.LOW:
							continue;
						case Log_Priority.NORMAL:
							break;
						}
						break;
					case Channel_Priority.SEPERATE_ONLY:
						break;
					case Channel_Priority.VERBOSE:
						break;
					}
				}

				//Generate the visual LoggingMessage
				LoggerMessageInstance DebugText;
				// A pooled instance keeps its GameObject; only text and type change, and it is
				// repositioned when drawn.
				if(LogMessagePool.Count > 0)
				{
					DebugText = LogMessagePool.Pop();
					DebugText.message = lm.message;
					DebugText.type = lm.type;
					//Draw to screen
					DebugText.transform.parent = levelControl.Temporary;
				}
				else
				{
					// A new instance has no GameObject until DrawText creates one.
					DebugText = new LoggerMessageInstance(lm);
				}

				//When our queue is being processed
				DebugText.IsDirty = true;
				//Enqueue DebugText into LogMessageQueue that gets read to create messages from
				LogMessageDataQueue.Enqueue(DebugText);
			}
		}
		
		//Destroy/dequeue old messages
		while(LogMessageDataQueue.Count > MAX_LOG_SIZE)
		{
			// After this loop at most MAX_LOG_SIZE (14) messages remain; only ones with a TextMesh
			// return to the pool.
			LoggerMessageInstance msg = LogMessageDataQueue.Dequeue();
			if(msg.textMesh)
			{
				msg.textMesh.text = null;
				msg.transform.parent = levelControl.PooledObjects;
				LogMessagePool.Push(msg);
			}
		}
		
		//Draw LogMessages
		int i = -1;
		//Create Debug.Log Text Items in-game 
		foreach(LoggerMessageInstance msg in LogMessageDataQueue)
		{
			// Each line sits 17 pixels below the previous, from the top-left at depth 1, e.g.
			// index 2 at Screen.height - 34.
			Vector3 pos = levelControl.MainCamera.ScreenToWorldPoint(topleftofscreen + Vector3.down * (++i)* 17);
			//If a message is dirty, draw it to screen as text
			if(msg.IsDirty)
			{
				// Dirty messages are new or reused this frame and get full text setup; others are
				// only moved to follow the camera.
				Color col = Color.white;
				switch(msg.type)
				{
				case Log_Type.DEFAULT:
					break;
				case Log_Type.WARNING:
					col = Color.yellow;
					break;
				case Log_Type.ERROR:
					col = Color.red;
					break;
				}
				// characterSize is nonzero here, so DrawText never uses its distance-based size
				// for on-screen log lines.
				DebugTextParameters p = new DebugTextParameters(msg.message)
				{
					Position = pos,
					alignment = TextAlignment.Left,
					anchor = TextAnchor.UpperLeft,
					colr = col,
					characterSize = 0.015f
				};
				// A foreach variable cannot be passed by ref, so it is copied to a local first.
				LoggerMessageInstance drawn = msg;
				DrawText(ref drawn, p);
				// Cleared so later frames only reposition it.
				drawn.IsDirty = false;
			}
			//Otherwise position the text according to it's assigned index and continue
			else
			{
				msg.transform.position = pos;
				msg.transform.rotation = levelControl.MainCameraTransform.rotation;
			}	
		}

		// Flushing every frame keeps the files current even if OnDestroy never runs.
		LogStream.Flush();
		WarningStream.Flush();
		ErrorStream.Flush();
		foreach(FileStream stream in ChannelStreams)	stream.Flush();
	}
	
	//Write LoggerMessage to files
	static void WriteMessageToLog(LoggerMessage msg)
	{
		//Do Not Write to files if this message is OFF
		if(log_Levels[msg.channel].File == Channel_Priority.OFF)
		{
			// An OFF file level drops the message from every file, warnings and errors included.
			return;
		}

		//Format to add to text file
		int totalChars = 16; //length of [HH:MM:SS FRAME_NUM]
		// ind selects both the channel's stream and its ChannelFrames slot.
		int ind = (int)msg.channel;
		//Formatted time + message
		string LogMsgTime = string.Empty;

		LogMsgTime += TimeString;

		// Pads the time prefix to 16 characters without cutting longer ones, e.g. "[9:5:3 42]" (10
		// chars) gets six spaces.
		while(LogMsgTime.Length < totalChars)
		{
			LogMsgTime += ' ';
		}
		//Add string seperator for easy file formatting
		LogMsgTime += "| ";

		//Add message type tag
		string LogMsgChannel = LogMsgTime + "<" + Enum.GetNames(typeof(Log_Channel))[(int)msg.channel] + "> ";
		// LogMsgChannel carries the <CHANNEL> tag for the shared files; LogMsgTime has none and
		// goes to the channel's own file.
		switch(msg.type)
		{
		case Log_Type.DEFAULT:
			break;
		case Log_Type.WARNING:
			LogMsgTime += "<WARNING> ";
			LogMsgChannel += "<WARNING> ";
			break;
		case Log_Type.ERROR:
			LogMsgTime += "<ERROR> ";
			LogMsgChannel += "<ERROR> ";
			break;
		}
		LogMsgTime += msg.message + "\r\n";
		LogMsgChannel += msg.message + "\r\n";

		//Write the message to each log file
		try 
		{	
			// ASCII encoding turns any non-ASCII character into '?'.
			bytes = Encoding.ASCII.GetBytes(LogMsgChannel);
			
			//Only Write messages we *care* about to ALL.log file
			if(msg.type == Log_Type.DEFAULT)
			{
				// NORMAL passes only NORMAL priority to ALL.log, VERBOSE passes everything,
				// SEPERATE_ONLY passes nothing.
				switch(log_Levels[msg.channel].File)
				{
				case Channel_Priority.NORMAL:
					switch(msg.priority)
					{
					case Log_Priority.LOW:
						//Low priority messages are not tracked in our universal ALL.log
						break;
					case Log_Priority.NORMAL:
						//Normal priority messages are sent to our universal ALL.log
						WriteBytesToALL(bytes);
						break;
					}
					break;
				case Channel_Priority.SEPERATE_ONLY:
					//We do not need to print messages to our ALL.log file since we are printing them to our own file
					break;
				case Channel_Priority.VERBOSE:
					//Everything will be sent to our universal ALL.log
					WriteBytesToALL(bytes);
					break;
				}
			}
			//Any WARNING or Error messages are put in ALL.log: Since they are not part of the switch statement, write them out manually
			else
			{
				// Warnings and errors reach ALL.log whenever the channel's file level is not OFF.
				WriteBytesToALL(bytes);
			}
			
			switch(msg.type)
			{
			case Log_Type.DEFAULT:
				//Already sent to ALL.log if nessecary ^
				break;
			case Log_Type.WARNING:
				WarningStream.Write(bytes,0,bytes.Length);
				break;
			case Log_Type.ERROR:
				ErrorStream.Write(bytes,0,bytes.Length);
				break;
			}
			
			//Add new lines between new Update() calls for easy organization and looking at the logs
			bytes = Encoding.ASCII.GetBytes(LogMsgTime);
			
			// Same blank-line rule as ALL.log, but tracked per channel.
			if(ChannelFrames[ind] != CurrentFrameNum)
			{
				ChannelStreams[ind].Write(newlineBytes, 0, 2);
			}
			ChannelFrames[ind] = CurrentFrameNum;
			// The channel file gets every priority and type once the channel is not OFF.
			ChannelStreams[ind].Write(bytes, 0, bytes.Length);
		}
		catch
		{
			// Any write failure falls back to the Unity console with the untagged text.
			Debug.LogWarning("Unable to write to custom log file. Message follows:");
			Debug.Log(LogMsgTime);
		}
	}

	static void WriteBytesToALL(byte[] bytes)
	{
		// One shared frame marker for ALL.log across all channels.
		if(CurrentFrameNum != LastLogFrame)
		{
			LogStream.Write(newlineBytes, 0, 2);
		}
		LastLogFrame = CurrentFrameNum;
		LogStream.Write(bytes,0,bytes.Length);
	}

	//Draw out messages to screen in-game
	static void DrawText(ref LoggerMessageInstance msg, DebugTextParameters param)
	{
		DrawText(ref msg, param,null);
	}

	//Instantiate and then put settings to a prefab that is used in-game to display runtime logged messasges
	static void DrawText(ref LoggerMessageInstance msg, DebugTextParameters param, Font font)
	{
		//Instantiate the prefab first (as long as we don't have a pool available)
		if(msg.DrawnText == null)
		{
			// Only never-drawn instances get a GameObject; pooled ones reuse theirs.
			msg.DrawnText = new GameObject("LogMessage",typeof(TextMesh));
			msg.textMesh = msg.DrawnText.GetComponent<TextMesh>();
			msg.transform = msg.DrawnText.transform;
		}

		//Set Properties
		msg.textMesh.fontSize = param.fontSize;
		if(param.characterSize == 0)
		{
			// Zero size scales with camera distance: fontSize 10 at 50 units gives 0.5.
			msg.textMesh.characterSize = param.fontSize * (Vector3.Distance(param.Position, (levelControl.MainCameraTransform.position)) / 1000);
		}
		else
		{
			msg.textMesh.characterSize = param.characterSize;
		}
		msg.textMesh.text = param.text;
		msg.textMesh.font = font;
		msg.textMesh.alignment = param.alignment;
		msg.textMesh.anchor = param.anchor;
		msg.textMesh.color = param.colr;
		
		// Reparenting each draw also moves reused instances out of PooledObjects.
		msg.transform.parent = levelControl.Temporary;
		msg.transform.position = param.Position;
		msg.transform.rotation = levelControl.MainCameraTransform.rotation;	
	}
}
