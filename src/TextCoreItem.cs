/// <summary>
/// One parsed entry, holding an upper-cased bracket ID and its body text.
/// </summary>
public class TextCoreItem
{	
	public string ID = "";
	public string text = "";
}
