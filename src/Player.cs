/*
 * Runs a swing-and-release character: pressing the mouse attaches the body to a hook's
 * HingeJoint2D, releasing lets it fly, and triggers end the run in a scene reload or a finish
 * sequence. Start caches components, stores the midpoints between neighbouring hooks and enables
 * input after 0.2 s. Each Update handles press and release, draws the rope and turns toward the
 * hook while rising, picks the hook to grab next from those midpoints, and swaps sprites. Static
 * helpers keep the chosen character and the highest level in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// 主角类
/// </summary>
public class Player : MonoBehaviour {

	//主角的实例化
	public static Player instance;
	
	public ParticleSystem finishEffects; //粒子流


	//获取挂钩的物体
	public GameObject[] hooks;

	/// <summary>
	/// The hook the next press attaches to; Update reassigns it every frame from the player's x
	/// position.
	/// </summary>
	[HideInInspector] public HingeJoint2D activeHook; // HingeJoint2D关联
	public PhysicsMaterial2D physicsMaterial;
	public Sprite activehookSprite;
	public Sprite deactivehookSprite;
	public Vector3 startPos;

	[HideInInspector]
	public GameObject currentHook;        // 当前使用的钩子
	private bool isMoving;                // 对象是否正在下落
	private bool gameOver;                // 游戏是否结束

	private Rigidbody2D rb2d;             // 刚体组件
	private LineRenderer line;            // 当前线条
	private TrailRenderer trail;
	private float rotationSpeed;          // 摆动的角速度
	private Animator animator;
	private SpriteRenderer playerSpriteRenderer;
	private Vector2 velocity;
	private Vector2 lastPos;
	private CanvasScript cScript; // canvasScript脚本
	/// <summary>
	/// Holds hooks.Length - 1 values, one midpoint per neighbouring pair, in hook order.
	/// </summary>
	private List<float> hooksCenterPoint;// 挂钩中心点列表
	

	// 图片动画数组
	public Sprite[] playerLeftSprite;
	public Sprite[] playerRightSprite;
	public Sprite[] playerBallSprite;
	public Sprite[] playerStartSprite;
	public Sprite[] playerEndSprite;

	/// <summary>
	/// 主要用来判断当前小球是否在挂钩动作还是自由落体动作
	/// </summary>
	private bool isHooked; // 用来判断改变的状态

	// 当前动作的挂钩
	private HingeJoint2D currentActiveHook;

	private int selection;  //选择的人物


	//游戏开始
	private bool isGameStart;

	private void Awake() {
		// A single static reference, so with several players the last one to wake wins.
		instance = this;
	}
	void Start () {
		gameOver = false;
		// Time.timeScale is global and survives scene loads, so a reload entered while paused
		// would otherwise stay frozen.
		Time.timeScale = 1;
		rotationSpeed = 1000f; // 设置速度
		// 线条初始化
		line = GetComponent<LineRenderer>();
		// 刚体初始化
		rb2d = GetComponent<Rigidbody2D>();
		// 小球图像初始化
		playerSpriteRenderer = GetComponent<SpriteRenderer>();
		// 动画组件初始化
		animator = GetComponent<Animator>();
		// trail初始化
		trail = GetComponent<TrailRenderer>();

		// canvasScript初始化
		cScript = FindObjectOfType<CanvasScript>();
		
		// 设置挂钩
		activeHook = hooks[0].GetComponent<HingeJoint2D>();
		// 选择角色
		selection = GetSelection();
		// 设置开始图片
		playerSpriteRenderer.sprite = playerStartSprite[selection];

		// 遍历数组
		hooksCenterPoint = new List<float>();
		// Example: hooks at x = 0 and x = 4 give a midpoint of 2; with only one hook the list
		// stays empty.
		for (int i = 0; i < hooks.Length - 1; i++) {
			float x = (hooks[i + 1].gameObject.transform.position.x - hooks[i].gameObject.transform.position.x) / 2 +
						hooks[i].gameObject.transform.position.x;
			hooksCenterPoint.Add(x);
		}

		// 延迟0.2执行, 防止跳到游玩页面直接死亡
		Invoke("setGameStart", 0.2f);
	}

	/// <summary>
	/// Enables input. Taps during the first 0.2 s after Start are ignored.
	/// </summary>
	private void setGameStart() {
		isGameStart = true;
	}


	/// <summary>
	/// 挂钩
	/// </summary>
	private void AttachingToHook() {
		// 改变状态
		isHooked = true;
		// 声音
		cScript.audioSource.PlayOneShot(cScript.swing);
		// 关闭轨迹图像
		trail.enabled = false;
		// Falls back to the last used hook when no joint was found for the selected one.
		if(activeHook != null) {
			// 有关联到下一个钩子,那么进行如下操作
			activeHook.connectedBody = rb2d;
			currentHook = activeHook.gameObject;
			activeHook.GetComponent<SpriteRenderer>().sprite = activehookSprite;
			// 改变状态
			isMoving = true;
			// 显示效果
			line.enabled = true;
			// 速度
			rb2d.velocity = new Vector2(rotationSpeed * Time.deltaTime, 0f);
		} else {
			activeHook = currentHook.GetComponent<HingeJoint2D>(); // 获取目标对象身上的组件
			activeHook.connectedBody = rb2d;
			activeHook.GetComponent<SpriteRenderer>().sprite = activehookSprite;
			isMoving = true;
			// 效果
			line.enabled = true;
			// 速度
			rb2d.velocity = new Vector2(rotationSpeed * Time.deltaTime, 0f);
		}
		// 最后的赋值
		currentActiveHook = activeHook;
	}


	/// <summary>
	/// 鼠标抬起后脱钩
	/// </summary>
	private void DetachingFromHook() {
		// Clearing isMoving stops the rope drawing and orbiting in Update.
		isHooked = false;
		isMoving = false;
		line.enabled = false;
		trail.enabled = true;
		// 遍历清空了当前钩子的物理关系
		foreach(HingeJoint2D hj in currentHook.GetComponents<HingeJoint2D>()) {
			Destroy(hj);
			
		}

		// The fresh joint added below is unconnected, so Update and AttachingToHook can find one
		// on this hook for the next grab.
		currentHook.GetComponent<SpriteRenderer>().sprite = deactivehookSprite;
		// 帧数切换
		playerSpriteRenderer.sprite = playerBallSprite[selection];

		// 鼠标松开之后会丢帧，所以要添加一个组件
		currentHook.gameObject.AddComponent<HingeJoint2D>();
	}

	// Update is called once per frame
	/// <summary>
	/// 主要方法：运动
	/// </summary>
	void Update () {
		// 如果游戏没有结束就执行该代码
		if(!gameOver && isGameStart) {
			if (Input.GetMouseButtonDown(0))
			{
				// Presses and releases over the pause or main button return early so the UI click
				// does not also grab or release a hook.
				if (EventSystem.current.currentSelectedGameObject != null)
				{
					Debug.Log(EventSystem.current.currentSelectedGameObject.name);
					
						if (EventSystem.current.currentSelectedGameObject.name == "StopButton" || EventSystem.current.currentSelectedGameObject.name == "MainButton")
					{
						Debug.Log("点击暂停 Down");
						return;
					}

				}				
				// While paused a press does nothing; the matching release below resumes the game
				// instead of releasing.
				if (Time.timeScale == 0)
				{
					return;
				}

				AttachingToHook();
			}

			if(Input.GetMouseButtonUp(0))
			{
				
				if (EventSystem.current.currentSelectedGameObject != null)
				{
					if (EventSystem.current.currentSelectedGameObject.name == "StopButton" || EventSystem.current.currentSelectedGameObject.name == "MainButton")
					{
						Debug.Log("点击暂停 UP");
						return;
					}
				}
				if (Time.timeScale == 0)
				{
					CanvasScript.instance.continueGame();
					return;
				}
				// Detaching only follows an attach, so currentHook is set when DetachingFromHook
				// runs.
				if(isHooked) {
					DetachingFromHook();
				}
			}

			if(isMoving) {
				line.SetPosition(0, transform.position);
				line.SetPosition(1, currentHook.transform.position);
				dir = rb2d.velocity;
				// Orbits only while moving upward, by dir.x × deltaTime degrees per frame, e.g. 16
				// × 0.016 ≈ 0.26°.
				if(dir.y > 0) {
					transform.RotateAround(currentHook.transform.position, Vector3.forward, dir.x * Time.deltaTime);
						// 角色旋转;
						Vector3 toHook = currentHook.transform.position - transform.position;
						toHook.Normalize();
						// The -90 aligns the sprite's up axis with the rope: a hook straight above
						// gives toHook (0,1), angle 90 and target rotation 0; the Slerp factor
						// eases toward it over several frames.
						angle = Mathf.Atan2(toHook.y, toHook.x) * Mathf.Rad2Deg;
						transform.rotation = Quaternion.Slerp(transform.rotation,
							Quaternion.Euler(0f, 0f, angle - 90f), Time.deltaTime * 10);
				}
			}
			// Takes the first midpoint right of the player: at x = 1 with midpoint 2, hooks[0] is
			// chosen.
			for(int i = 0; i < hooksCenterPoint.Count; i++) {
				if(gameObject.transform.position.x < hooksCenterPoint[i]) {
					activeHook = hooks[i].GetComponent<HingeJoint2D>();
					break;
				}
			}
			// 限定
			if(hooksCenterPoint.Count > 0) {
				// Past the last midpoint the loop finds nothing, so the last hook is chosen, e.g.
				// x = 5 with midpoint 2 selects hooks[1].
				if(gameObject.transform.position.x > hooksCenterPoint[hooksCenterPoint.Count - 1]) {
					activeHook = hooks[hooks.Length - 1].GetComponent<HingeJoint2D>();  //遍历中心结束，hooks就要切换最后
				}
			}

			// 切换图片
			if(isHooked) {
				// A hook to the right of the player shows the left sprite, otherwise the right
				// one.
				if(currentActiveHook.transform.position.x > gameObject.transform.position.x) {
					playerSpriteRenderer.sprite = playerLeftSprite[selection];
				} else {
					playerSpriteRenderer.sprite = playerRightSprite[selection];
				}
			}
		}

		if(gameOver) {
			// After the finish the body stops simulating and slides right 0.07 units each frame.
			rb2d.bodyType = RigidbodyType2D.Static;
			gameObject.transform.position = new Vector3(gameObject.transform.position.x + 0.07f, 
			gameObject.transform.position.y,gameObject.transform.position.z);
		}
	}



	 private Vector2 dir;   //速度方向
    //预旋转角度
    private float angle; //动态旋转



	void OnTriggerEnter2D (Collider2D collider) { // 撞击 GameOver 结算, Finish 庆祝

		// Any trigger shows the ball sprite unless swinging.
		if (!isHooked)
			playerSpriteRenderer.sprite = playerBallSprite[selection];
		if(cScript == null) {
			return;
		}
		// The levelCompleteGO check keeps a fall after the finish from also reloading the scene.
		if(collider.tag == "GameOver" && !cScript.levelCompleteGO.activeInHierarchy) {
			// 如果是着陆地
			cScript.audioSource.PlayOneShot(cScript.fail);
			// 调用一个延迟
			Invoke("ReloadScene", 2f);
		}

		if(collider.tag == "Finish" && !cScript.levelCompleteGO.activeInHierarchy) {
			Debug.Log("游戏结束");
			isHooked = false;
			trail.enabled = false;
			line.enabled = false;
			// Invoke runs on scaled time, so restoring a scale of 1 lets the delayed panel and
			// scale calls fire.
			Time.timeScale = 1f;
			for(int i = 0; i < hooks.Length; i++) {
				// 清空关联
				Destroy(hooks[i].GetComponent<HingeJoint2D>());
			}
			// 设置角色翻转
			transform.localEulerAngles = new Vector3(0, 0, 45);
			// 力推
			rb2d.AddForce(new Vector2(1, 0) * 0.001f);
			// 图片渲染
			playerSpriteRenderer.sprite = playerEndSprite[selection];
			// 预设
			Instantiate(finishEffects.gameObject, transform.position - new Vector3(
				1.0f, 0, 0), Quaternion.Euler(new Vector3(0, 90, 0)));
			rb2d.freezeRotation = true;

			// 结束
			gameOver = true;
			// Setting gameOver above stops all input handling in Update from this point on.
			cScript.Invoke( "LevelCompletePanel", 1.5f);
			Invoke("SetLocalScale", 0.03f);
		}
	}
	void SetLocalScale() {
		gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
	}

	void ReloadScene() {
		// 二次加载场景
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}


	/// <summary>
	/// 撞墙之后的角色图片显示
	/// </summary>
	private void OnCollisionEnter2D(Collision2D collision) {
		if(collision.gameObject.tag == "BouncyPlatfrom") {
			playerSpriteRenderer.sprite = playerBallSprite[selection];
		}
	}

	/// <summary>
	/// 设置选好的人物
	/// </summary>
	/// <param name="i"></param>
	public static void SetSelection(int i)
	{
		PlayerPrefs.SetInt("selection", i);
	}

	/// <summary>
	/// 获得选的人物
	/// </summary>
	/// <returns></returns>
	public static int GetSelection()
	{
		return PlayerPrefs.GetInt("selection", 0);
	}

	/// <summary>
	/// 设置关卡
	/// </summary>
	/// <param name="i"></param>
	public static void SetLevel(int i) {
		// Caps the stored level at 30, so SetLevel(35) stores 30; GetLevel defaults to 1 and
		// GetSelection to 0.
		if(i > 30) {
			i = 30;
		}
		PlayerPrefs.SetInt("maxLevel", i);
	}

	/// <summary>
	/// 获取关卡
	/// </summary>
	/// <returns></returns>
	public static int GetLevel() {
		return PlayerPrefs.GetInt("maxLevel", 1);
	}


}
