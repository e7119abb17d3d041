/// <summary>
/// One store product: its ID and whether the iOS store knows it under the long bundle prefix.
/// </summary>
public class IapItem
{
    public string ID;
    public bool UseIosPrefix = false;

    public IapItem(string theID, bool theUseIosPrefix = false)
    {
        ID = theID;
        UseIosPrefix = theUseIosPrefix;
    }
}
