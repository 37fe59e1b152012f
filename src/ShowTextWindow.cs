/*
 * Plays short in-game feedback effects in a transient UI window. One is a score number that pops
 * up, drifts through three fixed points, fades and then closes the window. The others fly a sprite
 * or pooled effect from a board box to a target point, where an achievement effect spawns and a
 * throttled sound plays. OnOpen must run first, because it finds the NumPos, ShowNum and
 * TexturePos nodes that every play method uses. Each animation stage starts the next from its
 * completion callback, and Update counts down the sound throttle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏中效果过渡窗口
/// </summary>
public class ShowTextWindow : UIWindowBase
{
    //成就点亮时的目标位置
    private static Vector3 c_dragonSoulPos = new Vector3(0.486f, 0.7438f, 0.26f);
	/// <summary>
	/// Default targets that the gather methods pass to PlayDragonSoulAnim as the flight end point.
	/// </summary>
	private static Vector3 c_gatherTimePos = new Vector3(-0.387f, 0.878f, 0.26f);
	private static Vector3 c_gatherDiamondPos = new Vector3(0.3481f, 0.8746f, 0.459f);
    private Vector3 c_dragonPowerPos = new Vector3(0.523f, 0.668f, 0.26f);

    private const string c_constShowTextureName = "ShowTexture";

	//1d159267－4a59－4a9b－aa72－f5f6a26a7c77龙魂飞行
	private const string c_soulFlyFXName = "Effect_longhunfeixing";
	private const string c_powerFxName = "Effect_Loongshouji";
	private const string c_timeFxName = "Effect_naozhong";
	private const string c_diamondFxName = "Effect_zuanshi";
	private const string c_pumpkinFxName = "Effect_nanguafeixing";
	private const string c_candyFxName = "Effect_tangguofeixing";
	/// <summary>
	/// Base sorting order. The icon sprite draws at 12 and its "_0" overlay at 13, so the overlay
	/// stays on top.
	/// </summary>
	private const int c_gameUIWindowOrder = 11;

    //数字特效的脚本和其父物体
    private GameObject go_posShowNum;
    private GameObject go_showNum;
    private Text t_showNum;
    private Color numColor = new Color();

    //成就达成特效
    private GameObject go_showTexturePos;
    private const string c_AchievedGoalsFXName = "Effect_shoujilongdan";
	private static string c_targetSound = "gettg";
	/// <summary>
	/// Minimum gap in seconds between target sounds. Arrivals during the lock play no sound.
	/// </summary>
	private float c_targetSoundLocktimer = 0.5f;
	private float n_targetSoundLocktimer = 0f;

    #region MoveNum
    /// <summary>
    /// The three waypoints of the score number animation, visited in order by PlayShowNumAnim,
    /// Pass2 and Pass3.
    /// </summary>
    private Vector3 moveToPos1 = new Vector3(48f, 187f, 0f);
    private Vector3 moveToPos2 = new Vector3(60f, 226f, 0f);
    private Vector3 moveToPos3 = new Vector3(55f, 290f, 0f);
    #endregion


    public override void OnOpen()
    {
        FindShowNumNode();
        FindShowTextureNode();
    }

    public override void OnRefresh()
    {
    }

    #region Move Num
    private void FindShowNumNode()
    {
        go_posShowNum = GetGameObject("NumPos");
        go_posShowNum.transform.localPosition = Vector3.zero;
        go_showNum = GetGameObject("ShowNum");
        go_showNum.transform.localPosition = Vector3.zero;
        // Scale zero keeps the number hidden until PlayShowNumAnim grows it to full size.
        go_showNum.transform.localScale = Vector3.zero;
        t_showNum = go_showNum.GetComponent<Text>();
    }

    public void PlayShowNumAnim(int score, Vector3 position, Vector3 FontColor)
    {
        t_showNum.text = score.ToString();
        // The Vector3 is read as RGB in the 0–1 range, and alpha is always forced to 1.
        numColor.r = FontColor.x;
        numColor.g = FontColor.y;
        numColor.b = FontColor.z;
        numColor.a = 1f;

        go_posShowNum.transform.position = position;
        t_showNum.color = numColor;

        // Stage one of three (0.3 s each): move to point 1 while growing to full scale and fading
        // in. Pass2 starts when the move ends.
        AnimSystem.Move(go_showNum, null, moveToPos1, 0f, 0.3f, true, InterpType.OutCubic, passAfter: Pass2);
        AnimSystem.Scale(go_showNum, null, Vector3.one, 0.3f, InterpType.OutCubic);
        AnimSystem.UguiAlpha(go_showNum, null, 1f, 0.3f);
    }

    public void Pass2(params object[] arg)
    {
        AnimSystem.Move(go_showNum, null, moveToPos2, 0f, 0.3f, true, passAfter: Pass3);
    }

    public void Pass3(params object[] arg)
    {
        AnimSystem.Move(go_showNum, null, moveToPos3, 0f, 0.3f, true, passAfter: null);
        AnimSystem.Scale(go_showNum, null, Vector3.one * 0.9f, 0.3f);
        // The fade-out ends the sequence. AnimEnd then stops any remaining animation and closes
        // this window, about 0.9 s after the start.
        AnimSystem.UguiAlpha(go_showNum, 1, 0f, 0.3f, passAfter: AnimEnd);
    }

    public void AnimEnd(params object[] arg)
    {
        AnimSystem.StopAnim(go_showNum,false);
        UIManager.CloseUIWindow(this, false);
    }
    #endregion

    #region Texture
    private void FindShowTextureNode()
    {
        go_showTexturePos = GetGameObject("TexturePos");
        go_showTexturePos.transform.localPosition = Vector3.zero;
    }

    public void PlayAchievedGoalsAnim(string ID, Game.BoxData boxDatas, float time)
    {
        // The box's "coll" value selects the legend data. Its icon name gives the texture, and its
        // key, parsed as an int, gives the flight target.
        LegendDataGenerate legendData = DataGenerateManager<LegendDataGenerate>.GetData(boxDatas.Data.GetString("coll"));

        //创建实例并理解播放动作
        Texture2D setTexture = ResourceManager.Load(legendData.m_icon) as Texture2D;
        // The pivot at 0.5, 0.5 centres the sprite on the pooled object's position.
        Sprite sprite = Sprite.Create(setTexture, new Rect(0, 0, setTexture.width, setTexture.height), Vector2.one * 0.5f);

        Box box = BoxManager.GetInstance().all_back_box[boxDatas.X, boxDatas.Y];
        Vector3 fromPos = box.transform.position;
        Vector3 toPos = BoxManager.GetInstance().GetCubsPos(int.Parse(legendData.m_key));

        GameObject go = GameObjectManager.CreateGameObjectByPool(c_constShowTextureName, go_showTexturePos);
        go.transform.localScale = Vector3.one;
        SpriteRenderer gosp = go.GetComponentInChildren<SpriteRenderer>();
        gosp.sprite = sprite;
        gosp.sortingOrder = c_gameUIWindowOrder + 1;

        //播放动作
        PlayShowTextureAnim(go, fromPos, toPos, time);

		// m_icon must parse as an integer or this throws. Icons 10000 to 10006 also get a "_0"
		// overlay that flies the same path, one sorting step higher.
		int i = int.Parse(legendData.m_icon);
		if (i > 9999 && i < 10007)
		{
			//设置贴图 	
			Texture2D setTexture_0 = ResourceManager.Load(legendData.m_icon + "_0") as Texture2D;
			Sprite sprite_0 = Sprite.Create(setTexture_0, new Rect(0, 0, setTexture.width, setTexture.height), Vector2.one * 0.5f);

			GameObject go_0 = GameObjectManager.CreateGameObjectByPool(c_constShowTextureName, go_showTexturePos);
			go_0.transform.localScale = Vector3.one;
			SpriteRenderer gosp_0 = go_0.GetComponentInChildren<SpriteRenderer>();
			gosp_0.sprite = sprite_0;
			gosp_0.sortingOrder = c_gameUIWindowOrder + 2;

			//播放动作
			PlayShowTextureAnim(go_0, fromPos, toPos, time);
		}
    }


	public void PlayDragonSoulAnim(Game.BoxData boxDatas, float time, Vector3 toPos = default(Vector3), string fxName = c_soulFlyFXName)
    {
		// Vector3.zero equals default(Vector3), so passing zero explicitly also falls back to the
		// dragon soul target.
		if (toPos == default(Vector3))
		{
			toPos = c_dragonSoulPos;
		}
        //获取目标，开始播放
        Box box = BoxManager.GetInstance().all_back_box[boxDatas.X, boxDatas.Y];
        Vector3 fromPos = box.transform.position;

		GameObject go = GameObjectManager.CreateGameObjectByPool(fxName, go_showTexturePos);
        go.transform.localScale = Vector3.one;

        PlayShowTextureAnim(go, fromPos, toPos, time);
    }

	public void PlayDragonPowerAnim(Game.BoxData boxDatas, float time)
	{
		PlayDragonSoulAnim(boxDatas, time, c_dragonPowerPos, c_powerFxName);
	}
	public void PlayGatherTimeAnim(Game.BoxData boxDatas, float time)
	{
		PlayDragonSoulAnim(boxDatas, time, c_gatherTimePos, c_timeFxName);
	}

	public void PlayGatherDiamondAnim(Game.BoxData boxDatas, float time)
	{
		PlayDragonSoulAnim(boxDatas, time, c_gatherDiamondPos, c_diamondFxName);
	}

	public void PlayGatherpumpkinAnim(Game.BoxData boxDatas, float time)
	{
		// Pumpkin and candy effects reuse the dragon power target and differ only in the effect
		// spawned.
		PlayDragonSoulAnim(boxDatas, time, c_dragonPowerPos, c_pumpkinFxName);
	}

	public void PlayGatherCandyAnim(Game.BoxData boxDatas, float time)
	{
		PlayDragonSoulAnim(boxDatas, time, c_dragonPowerPos, c_candyFxName);
	}

    private void PlayShowTextureAnim(GameObject animObject, Vector3 fromPos, Vector3 toPos, float time)
    {
		// Packs the object and its target so TexturePass2 can read them back from the callback
		// arguments.
		object[] obj = {animObject, toPos};

        //爆炸
		AnimSystem.Move(animObject, fromPos, fromPos + new Vector3(0.1f, -0.05f, 0f), 0f, 0.4f, false, InterpType.InCubic, passAfter: TexturePass2, passBeforObjs: obj);
		AnimSystem.Scale(animObject, Vector3.one, Vector3.one * 1.1f, 0.4f, InterpType.OutCubic);
    }

	public void TexturePass2(params object[] arg)
	{
		GameObject animObject = arg[0] as GameObject;
		// toPos arrives boxed, and if it is not a Vector3 the flight goes to the origin instead.
		Vector3? toPos = arg[1] as Vector3?;
		Vector3 toPos_1 = (toPos != null) ? (Vector3)toPos : Vector3.zero;
		//从中间朝目标位置飞行
		AnimSystem.BezierMove(animObject, animObject.transform.position, toPos_1, 0.5f, new float[]{ 0.4f, 0f}, 0, InterpType.InOutExpo,  false, PathType.Bezier2, TexturePass3, arg);
		AnimSystem.Move(animObject, animObject.transform.position, toPos_1, 0f, 0.5f, false,  passAfter: TexturePass3, passBeforObjs: arg);
		AnimSystem.Scale(animObject, Vector3.one*1.1f, Vector3.one*1.1f, 1.5f, InterpType.InoutCubic);

	}

	public void TexturePass3(params object[] arg)
	{
		GameObject animObject = arg[0] as GameObject;
        AnimSystem.StopAnim(animObject,false);
		//停止动画，播放成就特效，取消图标精灵，
        GameObject fx = GameObjectManager.CreateGameObjectByPool(c_AchievedGoalsFXName);
        fx.transform.position = animObject.transform.position;
		
		object[] objs = new object[1];
		objs[0] = fx;
		GameObjectManager.DestroyGameObjectByPool(animObject);
		PlayTargetAudio(animObject);
		// The effect is returned to the pool one second later by DestroyFX.
		Timer.DelayCallBack(1f, DestroyFX, objs);
	}

	void DestroyFX(params object[] arg)
	{
		GameObject fx = (GameObject)arg[0];
		GameObjectManager.DestroyGameObjectByPool(fx);
	}

	void PlayTargetAudio(GameObject go)
	{
		// Objects named like the power effect never trigger the target sound.
		if (go.name == c_powerFxName)
		{
			return;
		}
		if (n_targetSoundLocktimer <= 0f)
		{
			PlayAudio.PlayFX(c_targetSound);
			n_targetSoundLocktimer = c_targetSoundLocktimer;
		}
	}

	void Update()
	{
		if (n_targetSoundLocktimer > 0f)
		{
			// Counts the sound lock down by frame time. Once it reaches zero or below, the next
			// arrival may play the sound again.
			n_targetSoundLocktimer -= Time.deltaTime;
		}
	}
    #endregion



}
