/// <summary>
/// What the empire map is showing; MapManager switches its content on it.
/// </summary>
public enum MapType { BaseMap, SelectBase, WorldMap, WorkProgress }
