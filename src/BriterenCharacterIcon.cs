/*
 * Picks a character icon sprite for an IconType from either the user or the NPC name table, which
 * are ordered alike, and assigns it to Icon.
 */
using UnityEngine;

public class BriterenCharacterIcon : MonoBehaviour
{
	public UISprite Icon;

	private string[] UserSprite = new string[]
	{
		"ic_char_001",
		"ic_char_005",
		"ic_char_003",
		"ic_char_007",
		"ic_char_009"
	};

	private string[] NPCSprite = new string[]
	{
		"ic_char_002",
		"ic_char_006",
		"ic_char_004",
		"ic_char_008",
		"ic_char_009"
	};

	public void ChangeIcon(BriterenCharacterIcon.IconType _type, bool _npc)
	{
		string spriteName = string.Empty;
		if (_npc)
		{
			// A type past the end of the table falls back to index 4, the table's last entry.
			if (this.NPCSprite.Length <= (int)_type)
			{
				spriteName = this.NPCSprite[4];
			}
			else
			{
				spriteName = this.NPCSprite[(int)_type];
			}
		}
		else if (this.NPCSprite.Length <= (int)_type)
		{
			// The user table gets the same last-entry fallback.
			spriteName = this.UserSprite[4];
		}
		else
		{
			spriteName = this.UserSprite[(int)_type];
		}
		this.Icon.spriteName = spriteName;
	}

	public enum IconType
	{
		Swordsman,
		Archer,
		Lancer,
		Wizard,
		Bomb
	}
}
