/// <summary>
/// Holds one quest record's ID, message ID, condition ID and condition value, each starting at
/// zero.
/// </summary>
class QuestTableData {
public int questID;
public int questMessageID;
public int questConditionID;
public int questConditionValue;

public QuestTableData()
    {
        questID = 0;
        questMessageID = 0;
        questConditionID = 0;
        questConditionValue = 0;
    }
}
