/// <summary>
/// Four directions in Up, Right, Down, Left order, plus a fifth value, Do.
/// </summary>
public enum Direction { Up, Right, Down, Left, Do }
