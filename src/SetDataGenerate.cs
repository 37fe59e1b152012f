//工具生成新表生成
using UnityEngine; 
/// <summary>
/// Loads one "SetData" row by key into typed fields: a text note, an int value and a bool value. It
/// throws for an unknown key and keeps only the last row loaded.
/// </summary>
public class SetDataGenerate : DataGenerateBase  
{ 
public string m_key; 
public string m_注释; 
public int m_val; 
public bool m_valBool;
    public SetDataGenerate()  
{  
}  

    public override void LoadData(string key)  
{  
DataTable table = DataManager.GetData("SetData");
        if (table.ContainsKey(key) == false)
        {
            throw new System.Exception("SetDataGenerate LoadData Exception Not Fond key ->" + key + "<-");
        }
        SingleData data = table[key];
m_key=key;
// The note column is copied verbatim.
m_注释 = data.GetString("注释");
m_val = data.GetInt("val");
m_valBool = data.GetBool("valBool");
}
}
