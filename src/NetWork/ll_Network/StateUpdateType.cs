/// <summary>
/// Controls how often stateupdates are sent
/// </summary>
public enum StateUpdateType {
    /// <summary>
    /// Values rise as distance falls: LOD_VERYFAR = 0, LOD_CLOSE = 3.
    /// </summary>
    LOD_VERYFAR,
    LOD_FAR,
    LOD_MID,
    LOD_CLOSE
}
