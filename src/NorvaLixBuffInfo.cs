/*
 * Plain data record for one row of the buff list: its buff type, id, display text, NPC flag and
 * name, all set once by the constructor.
 */
using UnityEngine;

public class NorvaLixBuffInfo 
{
    public NorvaLixBuffInfoMenu.BUFFTYPE BuffType;
    public int ID;
    public string Text;
    public bool isNPC = false;
    public string Name;

    public NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE _type, int _id, string _text, bool _npc, string _name )
    {
        this.BuffType = _type;
        this.ID = _id;
        this.Text = _text;
        this.isNPC = _npc;
        this.Name = _name;
    }
}
