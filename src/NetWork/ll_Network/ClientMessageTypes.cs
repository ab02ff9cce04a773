/*
 * Lists eight message kinds, valued 0 to 7 in declaration order.
 */
using LiteNetLib;
using LiteNetLib.Utils;

public enum ClientMessageTypes {
    SET_PLAYER_ID,
    GAMESTATEPACKAGE,
    SPAWN_PLAYER,
    STATE_UPDATE,
    STRING,
    INT,
    FLOAT,
    OBJECT_TO_SPAWN
}
