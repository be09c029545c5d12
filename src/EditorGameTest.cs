/*
 * Drives an in-editor test harness for the game. On Awake it starts a coroutine that brings up the
 * logging, XML, UI and config managers in order and then logs in a test player. It also wires
 * buttons that start a test game. StartGame builds a GameIntent from the input fields or from
 * fixed presets, hands it to GameController and hides this panel; the panel comes back when
 * broadcast 2002 fires OnGameQuit. A separate DIY button feeds house, roof and decoration ids into
 * a CityLandItem preview.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MathWorld;
using UnityFramework;

public class EditorGameTest : MonoBehaviour
{
    private const string resPath = "Assets/ResourcesHot/";

    [SerializeField] private UIButton _btnStart;
    [SerializeField] private InputField _levelId;
    [SerializeField] private InputField _gameId;
    [SerializeField] private InputField _levelIndex;
    [SerializeField] private Toggle _needRookieGuide;
    
    [SerializeField] private UIButton _btn1;
    [SerializeField] private UIButton _btn2;
    [SerializeField] private UIButton _btn3;
    [SerializeField] private UIButton _btn4;

    private GameBase _currentGame;

    [SerializeField] private InputField _house;
    [SerializeField] private InputField _roof;
    [SerializeField] private InputField _decorate;

    [SerializeField] private Button _diy;
    [SerializeField] private CityLandItem landItem;

    private bool _isTVFitModuleLoadDone;
    
    private void Awake()
    {
        // The coroutine runs only up to its first yield here, so the buttons below are wired
        // before initialization has finished.
        StartCoroutine(IE_Init());
        _btnStart.SetClickCallback(OnBtnStartClick);
        _btn1.SetClickCallback(OnBtn1Click);
        _btn2.SetClickCallback(OnBtn2Click);
        _btn3.SetClickCallback(OnBtn3Click);
        _btn4.SetClickCallback(OnBtn4Click);
        // Registered in Awake rather than OnEnable, so the listener stays active after StartGame
        // deactivates this object; it is removed again in OnDestroy.
        BroadcastManager.AddListener(2002, OnGameQuit);
        DeviceEventHandle.Instance.CallFunction("HideSplash");
    }

    private System.Collections.IEnumerator IE_Init()
    {
        ULog.Instance.Init();
        // Each yield waits on the previous subsystem, so the loading UI and the test login only
        // happen once XML, UI and config are initialized.
        yield return XmlManager.Instance.WaitParseXml(OnXmlParseProgress);
        yield return UIManager.Instance.Init();
        yield return ConfigManager.Instance.Init();
        UIManager.Instance.LoadUI(EUITYPE.LoadingSimple);
        ProxyPlayer.Instance.TestLogin();
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
        _btnStart.RemoveClickCallback(OnBtnStartClick);
        BroadcastManager.RemoveListener(2002, OnGameQuit);
    }

    private void OnBtnStartClick()
    {
        StartGame(_levelId.text, _gameId.text, _levelIndex.text, _needRookieGuide.isOn);
    }

    private void StartGame(string levelID, string gameID, string levelIndex, bool needGuide)
    {
        GameIntent gameInten = new GameIntent();
        gameInten.Type = EGAME_TYPE.Test;
        // Empty fields fall back to fixed defaults: level id "1", game id "10004" and level index
        // 1. A non-numeric level index makes int.Parse throw before any game starts.
        gameInten.ID = string.IsNullOrEmpty(levelID) ? "1" : levelID;    //单关卡id
        gameInten.GameID = string.IsNullOrEmpty(gameID) ? "10004" : gameID;   //gameID
        gameInten.LevelIndex = string.IsNullOrEmpty(levelIndex) ? 1 : int.Parse(levelIndex);   //测试关卡第几关测，因为一个教学关卡要连续的从关卡一测试只显示第一关
        gameInten.NeedRookieGuide = needGuide;
        GameController.Instance.Begin(gameInten);

        // The panel stays hidden while the game runs; OnGameQuit reactivates it.
        this.gameObject.SetActive(false);
    }
    
    private void OnGameQuit()
    {
        UIManager.Instance.CloseUI(EUITYPE.GameCommon);
        UIManager.Instance.CloseUI(EUITYPE.ExerciseGame);
        this.gameObject.SetActive(true);
    }
    
    private void OnXmlParseProgress(float progress)
    {
        
    }

    void Start()
    {
        // The DIY click handler is attached only when the dress provider callback arrives,
        // whatever its bool result, so clicks before then do nothing.
        ProxyMathWorld.Instance.GetDressProvider(delegate(bool bo)
        {
            _diy.onClick.AddListener(OnDIYClick);
        });
    }

    private void OnDIYClick()
    {
        LandArchive archive = new LandArchive("1");
        string house = _house.text;
        string roof = _roof.text;
        // Decoration ids are pipe-separated and keyed by 1-based position: "a|b" gives
        // {"1":"a","2":"b"}. An empty field still yields one entry, "1", mapped to an empty
        // string.
        string[] arr = _decorate.text.Split('|');
        archive.HouseId = house;
        archive.RoofId = roof;
        if (arr != null)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                archive.DecorateDic[(i + 1).ToString()] = arr[i];
            }
        }

        landItem.UpdateView(archive);
    }
    #region---------快捷操作------------
    
    private void OnBtn1Click()
    {
        // Preset shortcuts each start with the default level id, level index 1 and the rookie
        // guide on; only the game id differs.
        StartGame("", "7", "1",true);
    }
    private void OnBtn2Click()
    {
        StartGame("", "35", "1",true);
    }
    private void OnBtn3Click()
    {
        StartGame("", "50", "1",true);
    }
    private void OnBtn4Click()
    {
        StartGame("", "8", "1",true);
    }
    #endregion

    #region------自学模组资源加载------
    private System.Collections.IEnumerator LoadTVFitModule()
    {
        // Reset so the wait loop below blocks until LoadTVFitModuleDone reports a successful load.
        _isTVFitModuleLoadDone = false;
        AssetItem tvFitItem = new AssetItem(
            "prefabs/tvfit", new string[] { "TVFit" })
            .SetHotUpdate(true)
            .SetFinishCallBack(LoadTVFitModuleDone);

        ResourcesManager.Instance.Load(tvFitItem);

        WaitForEndOfFrame wwf = new WaitForEndOfFrame();
        while (!_isTVFitModuleLoadDone)
        {
            yield return wwf;
        }
    }
    private void LoadTVFitModuleDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.LOADED)
        {
            // The prefab is looked up under the same name requested in the AssetItem, and the
            // loaded item is unloaded right after the instance is created.
            GameObject go = Instantiate((GameObject)loadItem.AssetObjectDic["TVFit"]);
            GameObjectTool.ReplaceNameWithoutClone(go);
            _isTVFitModuleLoadDone = true;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("Load TVFit Fail");
        }
    }
    #endregion------自学模组资源加载------
}
