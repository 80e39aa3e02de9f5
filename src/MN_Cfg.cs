using System.Collections.Generic;
using obsavia;

/// <summary>
/// The field grid read from CfgField.xml, by field number.
/// </summary>
public class MN_Cfg : Singleton<MN_Cfg>
{
    public Dictionary<int, CfgField> FieldDict = new Dictionary<int, CfgField>();

    public void PushCfgField(int no, CfgField field)
    {
        FieldDict[no] = field;
    }

    public CfgField GetCfgField(int no)
    {
        CfgField field;
        FieldDict.TryGetValue(no, out field);
        return field;
    }
}
