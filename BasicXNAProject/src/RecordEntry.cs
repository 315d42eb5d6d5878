/// <summary>
/// Plain record with an on/off flag, text and a priority.
/// </summary>
public struct RecordEntry
{
    public bool isEnabled;
    public string title;
    public string description;
    public int priority;
}
