/*
 * Drives a character shop where characters unlock after a number of rewarded videos. Each
 * character index keeps its remaining count in PlayerPrefs under "AdSurplusNumber" plus the index,
 * defaulting to its adInitNumber entry; a count of zero or less means unlocked, which shows the
 * green frame and lets the choice be saved through Player.SetSelection. SetCharacter highlights
 * the chosen slot and shows the watch or greyed ad button from the ad system's video flag, and
 * VideoCallback lowers the chosen slot's count after a successful video. A coroutine started on
 * each enable flips the preview between two frames of the selected character.
 */
using Ad;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Shop : MonoBehaviour
{
    //图片素材
    public Sprite[] defaultImg;
    public Sprite[] selectionImg;
    public Sprite[] animationSpr;

    //图片UI
    public GameObject[] selectionBG;
    public GameObject[] character;

    //动画
    public GameObject animationImg;

    //观看视频按钮
    public GameObject watchAd;

    public GameObject grayAd;

    private int selectionIndex;

    //初始化广告数量
    private int[] adInitNumber = new int[] { 0, 2, 3, 4, 5, 6 };


    private void Awake()
    {

    }
    //被激活的时候执行
    private void OnEnable()
    {
        StartCoroutine(SetAnimation());
    }

    private void OnDisable()
    {

    }
    void Start()
    {
        //获取用户选择的人物
        selectionIndex = Player.GetSelection();

        SetCharacter(selectionIndex);

        //如果广告为0就触发
        for (int i = 0; i < adInitNumber.Length; i++)
        {
            // Each character's remaining ad count defaults to its adInitNumber entry, so character
            // 0 starts unlocked. The loop assumes a character for each entry.
            if (GetAdSurplusNumber(i, adInitNumber[i]) > 0)
            {
                character[i].transform.Find("greenFrame").gameObject.SetActive(false);
                character[i].transform.Find("AdNumber").GetComponent<Text>().text = GetAdSurplusNumber(i, adInitNumber[i]) + "";
            }
            else
            {
                character[i].transform.Find("greenFrame").gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// 设置角色选择框和名图片
    /// </summary>
    /// <param name="index"></param>
    public void SetCharacter(int index)
    {
        selectionIndex = index;
        for (int i = 0; i < character.Length; i++)
        {
            character[i].transform.Find("Character").GetComponent<Image>().sprite = defaultImg[i];
            selectionBG[i].SetActive(false);
        }
        //给选择的加上显示
        character[index].transform.Find("Character").GetComponent<Image>().sprite = selectionImg[index];
        selectionBG[index].SetActive(true);

        //设置视屏是否播放

        if (AdsSystem.GetInstance().IsVideoFlag) //返回true播放视频，反之
        {
            watchAd.SetActive(true);
            grayAd.SetActive(false);
        }
        else
        {
            watchAd.SetActive(false);
            grayAd.SetActive(true);
        }


        // Choosing a locked character highlights it but does not save it, so Player keeps the
        // previous choice.
        if (GetAdSurplusNumber(selectionIndex, adInitNumber[selectionIndex]) <= 0)
        {
            Player.SetSelection(selectionIndex);
        }

    }

    /// <summary>
    /// 播放角色移动动画  不断0.2播放
    /// </summary>
    /// <returns></returns>
    IEnumerator SetAnimation()
    {
        yield return new WaitForSeconds(0.2f);
        // Two frames per character: index 2 alternates frames 4 and 5.
        animationImg.GetComponent<Image>().sprite = animationSpr[selectionIndex * 2];
        yield return new WaitForSeconds(0.2f);
        animationImg.GetComponent<Image>().sprite = animationSpr[selectionIndex * 2 + 1];
        // Restarts itself, so the frames keep alternating every 0.2 s.
        StartCoroutine(SetAnimation());
    }

    /// <summary>
    /// 观看视频来得到兑换人物的权利
    /// </summary>
    public void WatchVideo()
    {
        AdsSystem.GetInstance().ShowVideo(VideoCallback);
    }

    public void VideoCallback(string str)
    {
        // Only the exact "SUCCEED" string counts. Example: a count of 1 drops to 0, shows the
        // frame and saves the selection; a count of 3 drops to 2 and the label shows 2.
        if (str == "SUCCEED")
        {
            SetAdSurplusNumber(selectionIndex, GetAdSurplusNumber(selectionIndex, adInitNumber[selectionIndex]) - 1);
            if (GetAdSurplusNumber(selectionIndex, adInitNumber[selectionIndex]) > 0)
            {
                character[selectionIndex].transform.Find("greenFrame").gameObject.SetActive(false);
                character[selectionIndex].transform.Find("AdNumber").GetComponent<Text>().text = GetAdSurplusNumber(selectionIndex, adInitNumber[selectionIndex]) + "";
            }
            else
            {
                character[selectionIndex].transform.Find("greenFrame").gameObject.SetActive(true);
                Player.SetSelection(selectionIndex);
            }
        }
    }
    /// <summary>
    /// 设置剩余广告数量
    /// </summary>
    public void SetAdSurplusNumber(int index, int i)
    {
        // Example key for index 3: "AdSurplusNumber3".
        PlayerPrefs.SetInt("AdSurplusNumber" + index, i);
    }
    /// <summary>
    /// 获得剩余广告数量
    /// </summary>
    public int GetAdSurplusNumber(int index, int i)
    {
        return PlayerPrefs.GetInt("AdSurplusNumber" + index, i);
    }

}
