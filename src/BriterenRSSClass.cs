/// <summary>
/// One ticker line and the page it opens ("NON" = none).
/// </summary>
public class BriterenRSSClass
{
	public string text;
	public string url;

	public BriterenRSSClass(string _text) : this(_text, "NON")
	{
	}

	public BriterenRSSClass(string _text, string _url)
	{
		text = _text;
		url = _url;
	}
}
