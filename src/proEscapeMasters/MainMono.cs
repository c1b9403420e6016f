/*
 * Scene component that boots the game and relays Unity's frame callbacks to the managers. Start
 * sets the frame rate and runs SdkLoader.init. It then hands this component to MainManager and
 * UIManager, initialising each, enters the game and starts background track 0. Update fires
 * MainManager's per-frame callbacks before checking several mouse and key shortcuts, and
 * FixedUpdate forwards the physics step. The inspector fields supply the handlers' render
 * textures, audio sources, effect parent and brush material, and the picture methods load saved
 * house and win images into RawImages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
//承载所有Monobehavior脚本的管理类

namespace proEscapeMasters
{
public class MainMono : MonoBehaviour
{
    public Transform m_tranCanvas;
    public Material m_matBrush; //地面涂画材质
    public Texture m_texOrigin;
    public Texture m_texOffset;
    public Transform m_tranEffectGroup; //用于存放特效容器
    public RenderTexture m_renGet;
    public RenderTexture m_renWin;
    public AudioSource m_auBG; //背景声音源
    public AudioSource m_auFront; //前声音源
    public AudioSource m_auFront2;
    public AudioSource m_auFront3;
    public AudioSource m_auFrontLoop;//循环
    public Color[] defaultHouseBgColor;//摄影机颜色
    public void ReadPicture(int index,RawImage raw)
    {
        __ReadPicture(index,raw);
    }
    public void ReadWinPicture(RawImage raw)
    {
        __ReadWinPicture(raw);
    }
    #region 系统函数段
    void Start()
    {
        // At 24 frames per second, each Update, and so each delay tick, advances time by about
        // 0.042 seconds.
        Application.targetFrameRate = 24;
        // Starts the SDK: the main-thread dispatcher and its native side.
        welvabex.SdkLoader.init();
        // On each manager SetComponent must come before Init, since Init passes Com on to the
        // handlers. EnterGame waits until both managers are ready.
        MainManager.Instance.SetComponent(this);
        MainManager.Instance.Init();
        UIManager.Instance.SetComponent(this);
        UIManager.Instance.Init();
        MainManager.Instance.EnterGame();


        MainManager.Instance.PlayBgAudio(0);
    }

    void FixedUpdate()
    {
        MainManager.Instance.FixedUpdate();
    }
    void Update()
    {
        // Runs the registered per-frame callbacks, including DelayHandle's countdown, before the
        // input checks below.
        MainManager.Instance.InvokeUpdate();
        // Right-click resets the stored progress. Clothes, cars and heads lose their owned data
        // and current choice, money, keys and crowns drop to 0, the map returns to 1 and both
        // sound switches return to true. Only PlayerPrefs change here.
        if (Input.GetMouseButtonDown(1))
        {
            PlayerPrefs.SetString("ClothesData", "");
            PlayerPrefs.SetInt("ClothesCur", 0);
            PlayerPrefs.SetString("CarsData", "");
            PlayerPrefs.SetInt("CarsCur", 0);
            PlayerPrefs.SetString("HeadData", "");
            PlayerPrefs.SetInt("HeadCur", 0);
            PlayerPrefs.SetInt("MyMoney", 0);
            PlayerPrefs.SetInt("MyKey", 0);
            PlayerPrefs.SetInt("MyCrown", 0);
            PlayerPrefs.SetInt("MyMap", 1);
            PlayerPrefs.SetString("BGSoundSwitch", "true");
            PlayerPrefs.SetString("FMouseSwitch", "true");
        }
        if (Input.GetMouseButtonDown(2))
        {
            //重新开始
            MainManager.Instance.RestartGame();
        }
        // GetKey fires on every frame the key is held, so holding Q for one second at 24 fps adds
        // about 24 × 50 = 1200. W subtracts at the same rate.
        if (Input.GetKey(KeyCode.Q))
        {
            UIManager.Instance.IncomeExpensesMoney(50);
        }
        if (Input.GetKey(KeyCode.W))
        {
            UIManager.Instance.IncomeExpensesMoney(-50);
        }

        // GetKeyDown fires once per press, unlike the money keys above.
        if (Input.GetKeyDown(KeyCode.R))
        {
            UIManager.Instance.ShowPanel<PanelRaffle>(panelLevel.Normal);
        }
    }
    #endregion
    /// <summary>
    /// For index 36 or below, a bundled image takes priority, and the saved House file is read only
    /// when that image is missing. Index 40, for example, always loads House40.jpg, the file
    /// PictureHandle.__SavePicture writes.
    /// </summary>
    private void __ReadPicture(int index,RawImage raw)
    {
        if (!__GetHouseDefault(index, raw))
        {
            string filepath = "file:///" + Application.persistentDataPath + "/House" + index + ".jpg";
            StartCoroutine(LoadImage(filepath, raw));
        }
    }
    private bool __GetHouseDefault(int index, RawImage raw)
    {
        if (index <= 36)
        {
            Texture tex= Resources.Load("LobbyPicture/house" + index) as Texture;
            if(raw!=null)
            {
                // When the bundled image is missing, raw.texture is set to null here before the
                // saved file is tried.
                raw.texture = tex;
            }
            if(tex!=null)
            {
                return true;
            }
            return false;
        }
        return false;
    }
    private void __ReadWinPicture(RawImage raw)
    {
        // The file written by PictureHandle.__SaveWinPicture.
        string filepath = "file:///" + Application.persistentDataPath + "/Win.jpg";
        StartCoroutine(LoadImage(filepath, raw));
    }
    /// <summary>
    /// Waits for the WWW request inside the coroutine. On an error, such as a missing file, it
    /// shows a fixed default texture from Resources instead. With a null RawImage it only loads and
    /// assigns nothing. The using block disposes the request when the coroutine ends.
    /// </summary>
    public IEnumerator LoadImage(string path, RawImage callback)
    {
        using (WWW www = new WWW(path))
        {
            yield return www;
            //如果没有读取到文件，则从Resources目录读取默认的
            if (www.error != null)
            {
                if (callback != null)
                {
                    Texture tex = Resources.Load("Default/6666667") as Texture;
                    callback.texture = tex;
                }
            }
            else if (www.isDone)
            {
                if (callback != null)
                {
                    callback.texture = www.texture;
                }
            }
            else
            {
                if (callback != null)
                {
                    Texture tex = Resources.Load("Default/6666667") as Texture;
                    callback.texture = tex;
                }
            }
        }
    }
}
}
