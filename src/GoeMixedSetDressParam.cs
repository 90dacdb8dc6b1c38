/// <summary>
/// A dress item to show in a GoeMixedCheckItemParam panel: its id and level, and optionally a text
/// that replaces the sub parameter line.
/// </summary>
public class GoeMixedSetDressParam
{
	public int id = 0;
	public int lv = 0;
	public bool sub_param_text_update = false;
	public int sub_param_text_update_textid = 0;
}
