/// <summary>
/// Plain event with no behaviour of its own; EventCollector creates one named GameBegin and marks
/// it finished directly.
/// </summary>
public class OtherEvent : SimpleEvent
{}
