/*
 * Holds log message data. LoggerMessage carries the text, type, channel and priority, and
 * LoggerMessageInstance adds the text object drawn for it plus a dirty flag. Constructors either
 * start from defaults and override chosen fields, or copy the fields of another message. GetBase
 * strips the drawing state to return a plain LoggerMessage.
 */
using UnityEngine;

public class LoggerMessageInstance : LoggerMessage {
    public GameObject DrawnText;
    public Transform transform;
    public TextMesh textMesh;
    public bool IsDirty;

    public LoggerMessageInstance() {
        SetDefaults();
    }

    public LoggerMessageInstance(string msg) {
        SetDefaults();
        message = msg;
    }

    /// <summary>
    /// Shares the same DrawnText reference with the source, so both point at one text object.
    /// transform and textMesh stay unset.
    /// </summary>
    public LoggerMessageInstance(LoggerMessageInstance lm) {
        message = lm.message;
        type = lm.type;
        channel = lm.channel;
        priority = lm.priority;
        DrawnText = lm.DrawnText;
    }

    /// <summary>
    /// Skips SetDefaults, so the display fields keep their null and false field defaults.
    /// </summary>
    public LoggerMessageInstance(LoggerMessage msg) {
        message = msg.message;
        type = msg.type;
        channel = msg.channel;
        priority = msg.priority;
    }

    public LoggerMessageInstance(string msg, Log_Channel logchannel, Log_Type typ) {
        SetDefaults();
        message = msg;
        channel = logchannel;
        type = typ;
    }

    public LoggerMessageInstance(string msg, Log_Channel logchannel, Log_Priority logpriority) {
        SetDefaults();
        message = msg;
        channel = logchannel;
        priority = logpriority;
    }

    public LoggerMessageInstance(string msg, Log_Channel logchannel, Log_Priority logpriority, Log_Type typ) {
        SetDefaults();
        message = msg;
        channel = logchannel;
        priority = logpriority;
        type = typ;
    }

    public override void SetDefaults() {
        // Resets the base fields first, then the drawing state.
        base.SetDefaults();
        DrawnText = null;
        IsDirty = false;
    }

    public LoggerMessage GetBase() {
        return new LoggerMessage {
            message = this.message,
            type = this.type,
            channel = this.channel,
            priority = this.priority
        };
    }
}

public class LoggerMessage {
    public string message;
    public Log_Type type;
    public Log_Channel channel;
    public Log_Priority priority;

    public LoggerMessage() {
        SetDefaults();
    }

    /// <summary>
    /// Sets every field directly, so SetDefaults is not needed here.
    /// </summary>
    public LoggerMessage(string msg, Log_Type typ, Log_Channel chan, Log_Priority prior) {
        message = msg;
        type = typ;
        channel = chan;
        priority = prior;
    }

    public virtual void SetDefaults() {
        // The defaults are no text, DEFAULT type and channel, and NORMAL priority.
        message = null;
        type = Log_Type.DEFAULT;
        channel = Log_Channel.DEFAULT;
        priority = Log_Priority.NORMAL;
    }
}
