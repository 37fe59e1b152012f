/*
 * A Box is one grid cell shown in one of three layers: back (clickable background), active (the
 * playable item) or front (overlay). SetData builds the cell's sprites from rows of the legend
 * data table. Every SpriteRenderer it creates is kept in sps, so UpdateOrder can give them
 * consecutive sorting orders that start at the layer's value. The animations (Move, Die, Boom,
 * Merge, Show) find positions through BoxManager's all_back_box, all_box and all_front_box grids,
 * indexed [x, y]. R2Def resets the fields so the object can be reused. x and y must be set before
 * SetData, because the back-layer click argument and back style use them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Object = UnityEngine.Object;


public class Box : UIBase
{
    #region Enum
    /// <summary>
    /// Each value is also the first sortingOrder given to the cell's sprites, so front (12) draws
    /// above active (5), which draws above back (3).
    /// </summary>
    public enum Layer //层名
    {
        back =3,
        active = 5,
        front = 12,
        none = 1
    }
    #endregion

    public bool is_null;
    #region Param
    public int id = -1;
    public int x = -1;
    /// <summary>
    /// Backing field of the y property; write through y so the back-layer click binding follows.
    /// </summary>
    public int _y = -1;
    public int move_from_x;
    public int move_from_y;
    public int move_to_x;
    public int move_to_y;
    public int scroll_to_x;
    public int scroll_to_y;

    /// <summary>
    /// Set directly by SetData without reordering; the Order property reorders immediately.
    /// </summary>
    private Layer order;
    public Layer OldOrder;
    public Layer layer = Layer.active;

    public int link_index = -1;
    /// <summary>
    /// -4 marks "no target"; Merge reads target_x and target_y as an all_back_box index, so they
    /// must be valid before it runs.
    /// </summary>
    public int target_x = -4;
    public int target_y = -4;

    /// <summary>
    /// Passed to SetSizeDelta in SetData as the cell's UI size.
    /// </summary>
    private int width = 128;
    private int height = 128;
    //蛋的大小
    private int eggwidth = 120;
    private int eggheight = 120;
    //格子底的大小
    private int bgwidth = 120;
    private int bgheight = 120;
    DataTable boxdatas;
    SingleData data;
    //保存格子里上去里的所有child
    List<SpriteRenderer> sps = new List<SpriteRenderer>();
    /// <summary>
    /// The face icon from the previous Change call; it decides whether the new icon fades in or
    /// stays opaque.
    /// </summary>
    string lastFaceicon = string.Empty;
    #endregion
    #region 
    #region Properties
    public SingleData Data
    {
        get { return data; }
        set { data = value; }
    }
    public int Width
    {
        get { return width; }
        set {
            width = value;
        }
    }
    public int Height
    {
        get { return height; }
        set
        {
            height = value;
        }
    }
    public int Eggwidth
    {
        get { return eggwidth; }
        set
        {
            eggwidth = value;
        }
    }
    public int Eggheight
    {
        get { return eggheight; }
        set
        {
            eggheight = value;
        }
    }
    public int Bgwidth
    {
        get { return bgwidth; }
        set
        {
            bgwidth = value;
        }
    }
    public int Bgheight
    {
        get { return bgheight; }
        set
        {
            bgheight = value;
        }
    }
    // 层级
    public Layer Order
    {
        // Assigning Order restacks every collected sprite at once.
        get { return order; }
        set 
        {
            order = value;
            UpdateOrder();
        }
    }
    #endregion
    #endregion
    #region Unity Function
    protected override void OnUIDestroy()
    {
        // Returns the effect created by Show to the pool so it does not outlive the cell.
        if (holdFX != null)
        {
            GameObjectManager.DestroyGameObjectByPool(holdFX, true);
            holdFX = null;
        }
    }
    #endregion
    //计算格子的屏幕位置
    public int y
    {
        get { return _y; }
        set
        {
            _y = value;
            if (layer == Layer.back)
            {
                RemoveAllListener();
                AddOnClickListener("star_btn_click", Game.GetInstence().BoxClick, x + "|" + y);
            }
        }
    }
    //初始化
    public void R2Def()
    {
        sps = new List<SpriteRenderer>();
        boxdatas = null;
        Data = null;
        id = -1;
        CleanItem();
        x = -1;
        y = -1;
        link_index = -1;
        target_x = -4;
        target_y = -4;
        is_null = false;
        move_from_x = 0;
        move_from_y = 0;
        move_to_x = 0;
        move_to_y = 0;
        scroll_to_x = 0;
        scroll_to_y = 0;
    }
    //修改层级
    public void UpdateOrder()
    {
        int length = sps.Count;
        int orderTemp = (int)Order;
        for (int i = 0; i < length; i++)
        {
            sps[i].sortingOrder = orderTemp++;
        }
    }
    public void UpdateSortingLayer(string layer)
    {
        int length = sps.Count;
        for (int i = 0; i < length; i++)
        {
            sps[i].sortingLayerName=layer;
        }
    }
    //设置格子样式
    public void SetStyle(string color)
    {
        UIBase box = CreateItem("img_icon", "lay_icon");
        box.RectTransform.anchoredPosition3D = Vector3.zero;
        GameObject temp = box.GetGameObject("Sprite");
        SpriteRenderer sr = temp.GetComponent<SpriteRenderer>();
        sr.color = Color.white;
        UGUITool.set_SpriteRender(temp, color);
        sps.Add(sr);
        //背景的蛋进行缩放
        if (layer == Layer.active || layer == Layer.front)
        {
            temp.transform.localScale = new Vector3(Eggwidth, Eggheight, 1);
        }

        if (order == Layer.active)
        {
            GameObject headerImg = GetGameObject("img_Sprite");
            SpriteRenderer headerSr = headerImg.GetComponent<SpriteRenderer>();
            if (!sps.Contains(headerSr))
            {
                sps.Add(headerSr);
            }
        }
    }
    //备份方法，按格子的ID对格子进行赋值
    public void SetData(int id)
    {
        CleanItem();
        boxdatas = PlayerModel.GetInstence().GetLegenData(); //读取BoxData表
        SingleData data = boxdatas.GetLineFromKey(id.ToString());
        Data = data;
    }
    //按BOXdata表中的数据，对格子进行赋值
    public void SetData(SingleData sd, Layer l)
    {
        layer = l;
        order = l;
        //对背景格子进行点击控制
        if (l == Layer.back)
        {
            RemoveAllListener();
            AddOnClickListener("star_btn_click", Game.GetInstence().BoxClick, x + "|" + y);
		}
        //设置格子的大小
        SetSizeDelta(width, height);
        if (layer == Layer.back)
        {
            GameObject boderObj = GetGameObject("sprite_broder");
            boderObj.transform.localScale = new Vector3(Bgwidth, Bgheight, 1);
        }
        // CleanItem removes earlier icons and sps is replaced, so renderers from a previous
        // SetData are not restacked.
        CleanItem();
        //设置格子列表，存储格子上的所有物件
        sps = new List<SpriteRenderer>();
        Data = sd;
        boxdatas = PlayerModel.GetInstence().GetLegenData(); //读取BoxData表
        id = sd.GetInt("ID");//获取格子ID，对应BoxData表

        SingleData temData = null;
        int[] ids = new int[0];//Int型数组，存放的时用于记录格子物件的ID
        //格子的向上方向
        if (l == Layer.front)
        {
            ids = sd.GetIntArray("upground");//读取格子的上层物件
            int data_len = ids.Length;
            for (int i = 0; i < data_len; i++)
            {
                int dataId = ids[i];
                if (dataId == 0)
                {
                    continue;
                }
                temData = boxdatas.GetLineFromKey(dataId.ToString());//读取格子物件的BOXdata表中的内容
                SetStyle(temData.GetString("icon"));//创建格子物件
            }
            Data = temData;
        }
        //格子是背景层
        if (l == Layer.back)
        {
            // A style from BoxManager for this position is shown on the border sprite instead of
            // the background items. In that case temData stays null, so Data becomes null.
            string icon = BoxManager.GetInstance().GetBoxStyle4Back(x, y);
            bool hasIcon = !string.IsNullOrEmpty(icon);
            SetActive("sprite_broder", hasIcon);

            if (hasIcon)
            {
                GameObject boderObj = GetGameObject("sprite_broder");
                SpriteRenderer sr = boderObj.GetComponent<SpriteRenderer>();
                sr.color = Color.white;
                UGUITool.set_SpriteRender(boderObj, icon);
            }
            else
            {
                //获取格子中的背景物件
                ids = sd.GetIntArray("background");
                int dataLen = ids.Length;
                for (int i = 0; i < dataLen; i++)
                {
                    int dataId = ids[i];
                    if (dataId == 0)
                    {
                        continue;
                    }
                    temData = boxdatas.GetLineFromKey(dataId.ToString());
                    SetStyle(temData.GetString("icon"));
                }
            }

            Data = temData;
        }
        //格子是成物件层
        if (l == Layer.active)
        {
            SetActive("img_face_icon", false);
            ids = sd.GetIntArray("covers");//读取格子物件层的物件
            int length = ids.Length;
            int randId = 0;//用来记录随机物件的ID
            for (int i = 0; i < length; i++)
            {
                int dataId = ids[i];
                if (dataId == 0)
                {
                    continue;
                }
                //如果格子物件为P种子
                if (dataId == 30003)
                {
                    int oldType = sd.GetInt("type");
                    if (oldType == 66)//类型为66时从randomlist中随机选择物件
                    {
                        int[] idslist = sd.GetIntArray("randomlist");
                        int length2 = idslist.Length;
                        randId = idslist[UnityEngine.Random.Range(0, length2)];//随机从randomlist表中选择物件
                        //获取和ID相同的物件设置为生成的物件
                        SingleData temData2 = boxdatas.GetLineFromKey(randId.ToString());
                        int[] covers = temData2.GetIntArray("covers");
                        int length1 = covers.Length;
                        for (int j = 0; j < length1; j++)
                        {
                            int dataId2 = covers[j];
                            SingleData temData3 = boxdatas.GetLineFromKey(dataId2.ToString());
                            //创建生成的物件
                            SetStyle(temData3.GetString("icon"));
                        }
                        id = randId;
                        Data = temData2;
                    }
                    else
                    {
                        randId = BoxManager.GetInstance().GetRandBoxID();
                        temData = boxdatas.GetLineFromKey(randId.ToString());
                        SetStyle(temData.GetString("icon"));
                        id = randId;
                        Data = temData;
                    }
                }
                else
                {
                    // Draws the cover itself. With a single cover, id becomes that cover's id.
                    // With more than one, id and Data return to sd's own ID row, although every
                    // cover is still drawn.
                    temData = boxdatas.GetLineFromKey(dataId.ToString());
                    SetStyle(temData.GetString("icon"));
                    id = dataId;
                    if (length > 1)
                    {
                        id = sd.GetInt("ID");
                    }
                    dataId = id;
                    temData = boxdatas.GetLineFromKey(dataId.ToString());
                    Data = temData;
                }


                
            }
        }
        // Applies sorting orders to everything SetData collected above.
        UpdateOrder();
    }
    //改变格子状态，如几阶契约者
    public void Change(int faceid)
    {
        SetActive("img_face_icon", true);
        string icon = string.Empty;
        //成长阶段
        if (faceid == 5)
        {
            //已经变成成长状态
            icon = BoxManager.GetInstance().GetFaceStr(this.id, 2);
        }
        //健康阶段
        else if (faceid >= 6 && faceid < 9)
        {
            //已经变成健康状态
            icon = BoxManager.GetInstance().GetFaceStr(this.id, 3);
        }
        //成熟阶段
        else if (faceid >= 9)
        {
            //已经变成成熟
            icon = BoxManager.GetInstance().GetFaceStr(this.id, 1);
        }
        else if (faceid < 5 && BoxManager.GetInstance().GetFace(this.id))
        {
            //还为成长时候的匹配
            icon = BoxManager.GetInstance().GetFaceStr(this.id, 0);
        }
        else
        {
            SetActive("img_face_icon", false);
        }

        //设置物件渲染
        if (!string.IsNullOrEmpty(icon))
        {
            GameObject headerImg = GetGameObject("img_Sprite");
            UGUITool.set_SpriteRender(headerImg,icon);
            if (lastFaceicon == icon)
            {
                AnimSystem.AlphaTo(headerImg, 1, 1, 0.1f, 0f);
            }
            else
            {
                AnimSystem.AlphaTo(headerImg, 0, 1, 0.5f,0f);
            }
           
        }
        else
        {
            SetActive("img_face_icon",false);
        }

        // An empty icon is stored too, so the next non-empty icon always fades in.
        lastFaceicon = icon;
    }
    //被外围物件消灭
    public void Swing()
    {


        PlayAudio.PlayFX("hit"); // 暂时打击音效
        AnimSystem.Rotate(this.gameObject, new Vector3(0, 0, 20), new Vector3(0,0,0), 0.1f, 0,
                true, InterpType.Default, false,
                RepeatType.PingPang, 3, null, null);
    }
    //物件掉落动画
    public int Move()
    {
        InterpType move_type = InterpType.OutQuad;

        //表格层的总行数
        int maxLines = BoxManager.GetInstance().maph;
        //物件从掉落到目标位置的行数
        int movedLines = move_from_y - move_to_y;

        //由物件掉落行数计算出对应掉落时间
        float time = 0.5f * movedLines;
        time = time <= 0.3f ? 0.3f : time;
        time = time >= 0.8f ? 0.8f : time;
        time += 0.1f;
        time *= 0.5f;

        //每行掉落的延迟时间
        float appMoveOffset =  0.1f;

        //最终物件掉落目标位置
        Box to_box = BoxManager.GetInstance().all_back_box[move_to_x, move_to_y];
        // Start point for items entering from above the board: the target's x and z, at a height
        // that grows by 100 per row of move_from_y above maph.
        Vector3 posTo = new Vector3(to_box.transform.localPosition.x, 1200 + 100 * (move_from_y - maxLines), to_box.transform.localPosition.z);
        Vector3 posToTrue = to_box.transform.localPosition;

        // MoveDownPass2 reads this array by position: [0] interpolation, [1] final position, [2]
        // duration, [3] row used for its extra delay. [3] must stay a boxed int because it is cast
        // back with (int).
        object[] args = new object[]
        {
            move_type,
            to_box.transform.localPosition,
            time,
            move_from_y,
        };

        //当物件掉落时，停止掉落格子和目标掉落格子当前动画
        AnimSystem.StopAnim(to_box.gameObject, false);
        AnimSystem.StopAnim(gameObject, false);
        

        // Items from row maph or higher are new arrivals. They start 1800 above the target, tween
        // in after move_from_y × 0.1, and pass 2 runs after the same delay with its own delay set
        // to 0. Items already on the board first lift by c_upDistance over 0.15, then pass 2 runs.
        if (move_from_y >= maxLines)
        {

            transform.localPosition = to_box.transform.localPosition + new Vector3(0, 1800,0);
            AnimSystem.Move(this.gameObject, posTo, posToTrue, 0f, move_from_y * appMoveOffset, true, InterpType.OutQuad, 
                false, RepeatType.Once, -1, null, null);

            args[3] = 0;
            Timer.DelayCallBack(move_from_y * appMoveOffset, MoveDownPass2, args);
        }
        else
        {
            AnimSystem.Move(gameObject, default(Vector3?), transform.localPosition + c_upDistance, 0f, 0.15f, true,
                InterpType.OutQuad, false, RepeatType.Once, -1, null, MoveDownPass2, args);
        }

        return movedLines;
    }
    //掉落动画第二关
    void MoveDownPass2(params object[] arg)
    {
        Vector3 toPosTrue = (Vector3)arg[1];
        InterpType interpType = (InterpType)arg[0];
        float time = (float)arg[2];

        Timer.DelayCallBack((int) arg[3] * 0.02f,
            delegate(object[] args)
            {
                AnimSystem.Move(this.gameObject, 
                    default(Vector3?), 
                    toPosTrue, 
                    0f, 
                    time, 
                    true,
                    interpType,
                    false,
                    RepeatType.Once,
                    -1, 
                    null, 
                    null
                    );
            }
        );
    }
    /// <summary>
    /// Shared by all boxes, so consecutive egg breaks rise in pitch from 1.00 to 1.30 in 0.02 steps
    /// over 16 plays and then wrap back to 1.00.
    /// </summary>
    private static int m_dieIndex = 0;
    private const string c_eggSoundFX = "SE_017";
    private const int c_dieIndexMax = 15;
    //格子消灭动画
    public void Die(Game.BoxData fb = null)
    {
        AnimSystem.StopAnim(this.gameObject);
        // The hitter's hitFx is used when a hitter is given and has one; otherwise the cell's own
        // dieFx is used.
        string particalName = fb != null && fb.Data.GetString("hitFx") != null ? fb.Data.GetString("hitFx")  : Data.GetString("dieFx");
        string soundName = Data.GetString("soundFx");
        if (soundName == c_eggSoundFX)
        {
            PlayAudio.PlayFX(soundName, 0f, 1f + 0.02f * m_dieIndex);
            m_dieIndex++;
            if (m_dieIndex > c_dieIndexMax)
            {
                m_dieIndex = 0;
            }
        }
        else
        {
            PlayAudio.PlayFX(soundName);
        }
       
        // The pooled particle is returned after a delay of 2. It sits slightly above the back cell
        // at [x, y], or at the origin if that cell is null.
        if (particalName != null) {
            GameObject particalObj = GameObjectManager.CreateGameObjectByPool(particalName);
            GameObjectManager.DestroyGameObjectByPool(particalObj, 2);
            Box box = BoxManager.GetInstance().all_back_box[x, y];
            Vector3 pos = box == null ? Vector3.zero : box.transform.position;
            particalObj.transform.localScale = Vector3.one;
            particalObj.transform.position = pos + Vector3.up * 0.03f;
        }
    }
    //外圈物件靠近格子摩擦引爆
    public void Boom(Game.BoxData startbox)
    {
        // Clears the slot immediately, so board logic sees the cell as empty before the delayed
        // removal runs.
        BoxManager.GetInstance().all_box[x, y] = null;
        Vector2 start = new Vector2(startbox.X,startbox.Y);
        Vector2 end = new Vector2(x,y);
        float time =0;

        // Start items with ID 50000 or above use a fixed 0.05 delay. Others wait 0.05 per unit of
        // distance, so a start at (0,0) and a cell at (3,4) wait 5 × 0.05 = 0.25.
        if(startbox.Data.GetInt("ID") >= 50000)
        {
            time = 0.05f;
        }
        else{
            float dis = Vector2.Distance(start, end);
            time = dis * 0.05f;
        }
        Timer.DelayCallBack(time,
            delegate(object[] args) 
            {
                // Removes the item from lay_square and then plays its dieFx at the back cell's
                // position.
                BoxManager.GetInstance().lay_square.DestroyItem(this);
                string particalName = Data.GetString("dieFx");

		        if (particalName != null) {
                    GameObject particalObj = GameObjectManager.CreateGameObjectByPool(particalName);
                    GameObjectManager.DestroyGameObjectByPool(particalObj, 2);
                    Box box = BoxManager.GetInstance().all_back_box[x, y];
                    Vector3 pos = box == null ? Vector3.zero : box.transform.position;
                    particalObj.transform.localScale = Vector3.one;
                    particalObj.transform.position = pos + Vector3.up * 0.03f;
		        }
            }
        );
    }
    //格子出现动画
    public void Show(Game.BoxData boxdata = null)
    {
		// Both effects need boxdata. The effect parent comes from all_box for active cells and
		// from all_front_box for front cells.
		string particalName = boxdata != null ? boxdata.Data.GetString("showFx") : null;

		if (particalName != null) {
			Box box = null;
			if (this.layer == Layer.active)
			{
                box = BoxManager.GetInstance().all_box[x,y];
            }
			if (this.layer == Layer.front)
			{
                box = BoxManager.GetInstance().all_front_box[x,y];
			}
			GameObject particalObj = GameObjectManager.CreateGameObjectByPool(particalName, box.GetGameObject("lay_front_eff"));
            GameObjectManager.DestroyGameObjectByPool(particalObj, 2);
            particalObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
            particalObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            particalObj.transform.localScale = Vector3.one;
		}
        string holdFXStr = boxdata != null ? boxdata.Data.GetString("holdFx") : null;
        if (holdFXStr != null)
        {
            Box box = null;
            if (this.layer == Layer.active)
            {
                box = BoxManager.GetInstance().all_box[x, y];
            }
            if (this.layer == Layer.front)
            {
                box = BoxManager.GetInstance().all_front_box[x, y];
            }
            // Kept in holdFX until OnUIDestroy returns it to the pool.
            holdFX = GameObjectManager.CreateGameObjectByPool(holdFXStr, box.GetGameObject("lay_back_eff"));

            holdFX.GetComponent<RectTransform>().localPosition = Vector3.zero;
            holdFX.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            holdFX.transform.localScale = Vector3.one;
        }
    }
    //外圈物件靠近物件格子的摩擦碰撞动画
    public void Merge()
    {
        //需要消灭的格子
        Box to_box = BoxManager.GetInstance().all_back_box[target_x,target_y];

        // 特效
        string particalName = Data.GetString("dieFx");

		if (particalName != null) {
            GameObject particalObj = GameObjectManager.CreateGameObjectByPool(particalName);
            GameObjectManager.DestroyGameObjectByPool(particalObj, 2);
            Box box = BoxManager.GetInstance().all_back_box[x, y];
            Vector3 pos = box == null ? Vector3.zero : box.transform.position;
            particalObj.transform.localScale = Vector3.one;
            particalObj.transform.position = pos + Vector3.up * 0.03f;
		}

        // 移动动画
        AnimSystem.Move(this.gameObject, transform.localPosition, to_box.transform.localPosition, 0f, 0.3f, true, InterpType.InBack, false, RepeatType.Once, -1, null, null);
    }
    //设置格子上的数字
    public void SetNum(int num)
    {
        // Only active cells show a number, and it is hidden for 0 or less.
        if(layer == Layer.active)
        {
            SetActive("txt_num",num > 0);
            SetText("txt_num",num.ToString());
        }
    }
    //当多个物件组合成一个大型格子时，取消格子中的边框，更好的展示格子连接在一起的视觉效果
    public void SetBorder(List<Box> boxList)
    {
        SetActive("border_up", true);
        SetActive("border_down", true);
        SetActive("border_left", true);
        SetActive("border_right", true);
        for (int i = 0; i < boxList.Count; i++)
        {
            if(boxList[i].x == x-1 && boxList[i].y == y)
            {
                SetActive("border_left",false);
            }
            if(boxList[i].x == x+1 && boxList[i].y == y)
            {
                SetActive("border_right",false);
            }
            if(boxList[i].x == x && boxList[i].y == y-1)
            {
                SetActive("border_down",false);
            }
            if(boxList[i].x == x && boxList[i].y == y+1)
            {
                SetActive("border_up",false);
            }
         }
    }

    public void ClearBoder()
    {
        SetActive("border_up", false);
        SetActive("border_down", false);
        SetActive("border_left", false);
        SetActive("border_right", false);
    }
    #region 参数
    /// <summary>
    /// How far an on-board item lifts before Move drops it.
    /// </summary>
    readonly Vector3 c_upDistance = new Vector3(0, 30, 0);
    #endregion
    #region 特效

    GameObject holdFX;
    #endregion
}
