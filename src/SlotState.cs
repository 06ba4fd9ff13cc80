/// <summary>
/// State of a trucker slot. The numeric values are saved (Empty is 0) and sorted on.
/// </summary>
public enum SlotState { Empty, Hired, Forhire }
