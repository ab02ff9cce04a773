/*
 * Enumerates networked object kinds and physics prop shapes, valued by declaration order.
 */
using LiteNetLib.Utils;

public enum NetworkObjectType {
    PEASANT,
    BULLET,
    PHYSICS_OBJECT,
    STATIC_OBJECT,
    INTERACTABLE_OBJECT
}

public enum PhysicsPropType {
    SPHERE,
    BOX
}
