//工具生成新表生成
using UnityEngine; 
/// <summary>
/// Loads one "sign" row by key into an item id and amount. An unknown key throws before any field
/// changes.
/// </summary>
public class signGenerate : DataGenerateBase  
{ 
public string m_key; 
public int m_item_id; 
public int m_item_num;
    public signGenerate()  
{  
}  

    public override void LoadData(string key)  
{  
DataTable table = DataManager.GetData("sign");
        if (table.ContainsKey(key) == false)
        {
            throw new System.Exception("signGenerate LoadData Exception Not Fond key ->" + key + "<-");
        }
        SingleData data = table[key];
m_key=key;
// Both columns are read as ints.
m_item_id = data.GetInt("item_id");
m_item_num = data.GetInt("item_num");
}
}
