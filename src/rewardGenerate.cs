//工具生成新表生成
using UnityEngine; 
/// <summary>
/// Loads one "reward" row by key into two item id and count pairs. An unknown key throws before any
/// field changes.
/// </summary>
public class rewardGenerate : DataGenerateBase  
{ 
public string m_key; 
/// <summary>
/// item1 pairs with num1 and item2 with num2.
/// </summary>
public int m_item1; 
public int m_num1; 
public int m_item2; 
public int m_num2;
    public rewardGenerate()  
{  
}  

    public override void LoadData(string key)  
{  
DataTable table = DataManager.GetData("reward");
        if (table.ContainsKey(key) == false)
        {
            throw new System.Exception("rewardGenerate LoadData Exception Not Fond key ->" + key + "<-");
        }
        SingleData data = table[key];
m_key=key;
m_item1 = data.GetInt("item1");
m_num1 = data.GetInt("num1");
m_item2 = data.GetInt("item2");
m_num2 = data.GetInt("num2");
}
}
