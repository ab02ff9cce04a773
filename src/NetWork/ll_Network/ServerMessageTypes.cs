/*
 * Seven message kinds valued 0 to 6; STATE_UPDATE here is 1, not 3 as in ClientMessageTypes.
 */
using LiteNetLib;
using LiteNetLib.Utils;

public enum ServerMessageTypes {
    GOT_ID,
    STATE_UPDATE,
    QUIT,
    STRING,
    INT,
    FLOAT,
    OBJECT_TO_SPAWN
}
