/// <summary>
/// Four cell kinds; Start is zero, so an unset field reads as Start.
/// </summary>
public enum CellType { Start, Default, Event, Finish }
