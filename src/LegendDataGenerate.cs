//工具生成新表生成
using UnityEngine; 
/// <summary>
/// Loads one row of the "LegendData" table by key and copies each column into a public field of the
/// same name with an m_ prefix, so callers can read a cell definition as typed fields. LoadData
/// throws when the key is absent and otherwise overwrites every field, so one instance holds only
/// the last row loaded.
/// </summary>
public class LegendDataGenerate : DataGenerateBase  
{ 
public string m_key; 
public string m_icon; 
public string m_des; 
/// <summary>
/// List columns such as coll, background, covers and upground are kept as string arrays here, while
/// Box reads covers as int arrays.
/// </summary>
public string[] m_coll; 
public string[] m_randomlist; 
public int m_type; 
public string[] m_eliminateWay; 
public int m_eliminateTeam; 
public int m_timeegg; 
public int m_movesegg; 
public int m_moneyegg; 
public int m_dragonsoul; 
public int m_evilmoves; 
public int m_relic; 
public int m_pumpkin; 
public int m_candy; 
public string[] m_infect; 
public int m_secondarytype; 
public int m_bombAndMagicBox; 
/// <summary>
/// Unlike the other list columns, eliminateFunc, infect and specialdieFx are not read by the other
/// code shown.
/// </summary>
public string[] m_eliminateFunc; 
public int m_changetoid; 
public bool m_canContainOthers; 
public bool m_canBecontain; 
public bool m_canFall; 
public int m_score; 
public string[] m_background; 
public string[] m_covers; 
public string[] m_upground; 
public string m_soundFx; 
public string m_beforsoundFx; 
public string m_showsoundFx; 
public bool m_isoneFx; 
public string m_beforFx; 
public float m_flyBezier; 
public string m_flyFx; 
public string m_flyFxflytime; 
public string m_hitFx; 
public string m_dieFx; 
public string[] m_specialdieFx; 
public string m_showFx; 
public string m_holdFx;
    public LegendDataGenerate()  
{  
}  

    public override void LoadData(string key)  
{  
DataTable table = DataManager.GetData("LegendData");
        // A missing key stops loading with an exception that names the key between the arrows, so
        // no field is changed.
        if (table.ContainsKey(key) == false)
        {
            throw new System.Exception("LegendDataGenerate LoadData Exception Not Fond key ->" + key + "<-");
        }
        SingleData data = table[key];
m_key=key;
m_icon = data.GetString("icon");
m_des = data.GetString("des");
m_coll = data.GetStringArray("coll");
m_randomlist = data.GetStringArray("randomlist");
m_type = data.GetInt("type");
m_eliminateWay = data.GetStringArray("eliminateWay");
m_eliminateTeam = data.GetInt("eliminateTeam");
m_timeegg = data.GetInt("timeegg");
m_movesegg = data.GetInt("movesegg");
m_moneyegg = data.GetInt("moneyegg");
m_dragonsoul = data.GetInt("dragonsoul");
m_evilmoves = data.GetInt("evilmoves");
m_relic = data.GetInt("relic");
m_pumpkin = data.GetInt("pumpkin");
m_candy = data.GetInt("candy");
m_infect = data.GetStringArray("infect");
m_secondarytype = data.GetInt("secondarytype");
m_bombAndMagicBox = data.GetInt("bombAndMagicBox");
m_eliminateFunc = data.GetStringArray("eliminateFunc");
m_changetoid = data.GetInt("changetoid");
// These columns are parsed as booleans by SingleData.GetBool.
m_canContainOthers = data.GetBool("canContainOthers");
m_canBecontain = data.GetBool("canBecontain");
m_canFall = data.GetBool("canFall");
m_score = data.GetInt("score");
m_background = data.GetStringArray("background");
m_covers = data.GetStringArray("covers");
m_upground = data.GetStringArray("upground");
m_soundFx = data.GetString("soundFx");
m_beforsoundFx = data.GetString("beforsoundFx");
m_showsoundFx = data.GetString("showsoundFx");
m_isoneFx = data.GetBool("isoneFx");
m_beforFx = data.GetString("beforFx");
// flyBezier is the only column read as a float.
m_flyBezier = data.GetFloat("flyBezier");
m_flyFx = data.GetString("flyFx");
m_flyFxflytime = data.GetString("flyFxflytime");
m_hitFx = data.GetString("hitFx");
m_dieFx = data.GetString("dieFx");
m_specialdieFx = data.GetStringArray("specialdieFx");
m_showFx = data.GetString("showFx");
m_holdFx = data.GetString("holdFx");
}
}
