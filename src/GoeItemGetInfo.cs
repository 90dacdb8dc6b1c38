/*
* GoeItemGetInfoクラス
* アイテムを獲得した時のアイテム情報
*/
public class GoeItemGetInfo
{
    public int   itemId;
    public bool  newFlag;
    public bool  inventoryFlag;
    public bool  itemNamePosChange;
    public float itemNamePosZ;
    public bool  starPosChange;
    public float starPosZ;
	
    /// <summary>
    /// The short form sets inventory and both position-change flags to false and both Z offsets to
    /// 0.
    /// </summary>
    public GoeItemGetInfo(int _itemId, bool _newFlag)
    {
        Init(_itemId, _newFlag, false, false, 0, false, 0);
    }

    public GoeItemGetInfo(int _itemId, bool _newFlag, bool _inventoryFlag, bool _itemNamePosChange, float _itemNamePosZ, bool _starPosChange, float _starPosZ)
    {
        Init(_itemId, _newFlag, _inventoryFlag, _itemNamePosChange, _itemNamePosZ, _starPosChange, _starPosZ);
    }
    /// <summary>
    /// Both constructors funnel through Init, so the two paths give each field its value in the
    /// same way.
    /// </summary>
    private void Init(int _itemId, bool _newFlag, bool _inventoryFlag, bool _itemNamePosChange, float _itemNamePosZ, bool _starPosChange, float _starPosZ)
    {
        itemId            = _itemId;
        newFlag           = _newFlag;
        inventoryFlag     = _inventoryFlag;
        itemNamePosChange = _itemNamePosChange;
        itemNamePosZ      = _itemNamePosZ;
        starPosChange     = _starPosChange;
        starPosZ          = _starPosZ;
    }

    /// <summary>
    /// Zero gives item id 0 with every flag false and both offsets 0, the same values as new
    /// GoeItemGetInfo(0, false).
    /// </summary>
    public static GoeItemGetInfo Zero()
    {
        GoeItemGetInfo ret = new GoeItemGetInfo(0, false, false, false, 0, false, 0);
        return ret;
    }

}
