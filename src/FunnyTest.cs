/*
 * Provides a manual test panel for shared UI. Buttons open a toast, a configurable tip window, and
 * several loading and result screens through UIManager, each built with a UIIntent carrying named
 * extras. Escape closes those screens, and U writes analytics level ids for every teaching level
 * and exercise to the log. A further button uploads a single exercise archive built from a typed
 * number and logs the HTTP result. Callbacks registered in Awake are removed one by one in
 * OnDestroy, so adding a button means adding both.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityFramework;

public class FunnyTest : MonoBehaviour
{
    [SerializeField] private InputField _title;
    [SerializeField] private InputField _content;
    [SerializeField] private InputField _ok;
    [SerializeField] private InputField _cancel;
    [SerializeField] private UIButton _btnToast;
    [SerializeField] private UIButton _btnWindow;
    [SerializeField] private UIButton _btnUpdateRes;
    [SerializeField] private UIButton _btnLoading;
    [SerializeField] private UIButton _btnLoadingSimple;
    [SerializeField] private UIButton _btnLoadingGame;
	[SerializeField] private UnityEngine.UI.Button _btnTest;
	[SerializeField] private UnityEngine.UI.InputField _text;
	[SerializeField] private NumberAudioPlayer _numberAudioPlayer;

    private void Awake()
    {
        _btnToast.SetClickCallback(OnBtnToastClick);
        _btnWindow.SetClickCallback(OnBtnWindowClick);
        _btnUpdateRes.SetClickCallback(OnBtnLoading1Click);
        _btnLoading.SetClickCallback(OnBtnLoading2Click);
        _btnLoadingSimple.SetClickCallback(OnBtnLoading3Click);
        _btnLoadingGame.SetClickCallback(OnBtnLoading4Click);
		_btnTest.onClick.AddListener(OnBtnTestClick);
        
    }

    private void OnDestroy()
    {
        _btnToast.RemoveClickCallback(OnBtnToastClick);
        _btnWindow.RemoveClickCallback(OnBtnWindowClick);
        _btnUpdateRes.RemoveClickCallback(OnBtnLoading1Click);
        _btnLoading.RemoveClickCallback(OnBtnLoading2Click);
        _btnLoadingSimple.RemoveClickCallback(OnBtnLoading3Click);
        _btnLoadingGame.RemoveClickCallback(OnBtnLoading4Click);
		_btnTest.onClick.RemoveListener(OnBtnTestClick);
		
    }

    private void Update()
    {
        // Closes every screen the loading buttons can open, so Escape resets the panel whichever
        // one is showing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            UIManager.Instance.CloseUI(EUITYPE.UpdateRes);
            UIManager.Instance.CloseUI(EUITYPE.TeachGameOver);
            UIManager.Instance.CloseUI(EUITYPE.LoadingGame);
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            PrintUmengLevelID();
        }
    }

    private void OnBtnToastClick()
    {
        // Falls back to a fixed test message when the content field is empty.
        CommonUtil.ShowToast(string.IsNullOrEmpty(_content.text) ? "通用Toast测试" : _content.text);
    }
    
    private void OnBtnWindowClick()
    {
        string title = _title.text;
        // Turns a typed backslash-n, which the field holds as two characters, into a real line
        // break.
        string content = string.IsNullOrEmpty(_content.text) ? "通用弹窗测试" : _content.text.Replace("\\n", "\n");
        string okName = string.IsNullOrEmpty(_ok.text) ? "确定" : _ok.text;
        string cancelName = _cancel.text;

        UIIntent uiIntent = new UIIntent(EUITYPE.TipWindow);
        uiIntent.PutExtra("tipWindowType", TipWindowType.Normal);
        uiIntent.PutExtra("title", title);
        uiIntent.PutExtra("content", content);
        // The same close action backs the window's close button and, when a cancel label is given,
        // its cancel button as well.
        Callback cancelCallback = () => { UIManager.Instance.CloseUI(EUITYPE.TipWindow); };
        uiIntent.PutExtra("btnCloseCallback", cancelCallback);
        // The cancel button is configured only when a cancel label was typed; otherwise the window
        // gets just OK and close.
        if (!string.IsNullOrEmpty(cancelName))
        {
            uiIntent.PutExtra("btnCancelName", cancelName);
            uiIntent.PutExtra("btnCancelCallback", cancelCallback);
        }
        uiIntent.PutExtra("btnOkName", okName);
        Callback okCallback = () => { UIManager.Instance.CloseUI(EUITYPE.TipWindow); };
        uiIntent.PutExtra("btnOkCallback", okCallback);
        UIManager.Instance.OpenUI(uiIntent);
    }

    private void OnBtnLoading1Click()
    {
        UIManager.Instance.OpenUI(EUITYPE.UpdateRes);
    }

    private void OnBtnLoading2Click()
    {
        // Fixed sample values let the result screen be checked without playing a level.
        UIIntent uiIntent = new UIIntent(EUITYPE.TeachGameOver);
        uiIntent.PutExtra("needShowAdd", true);
        uiIntent.PutExtra("initCoinCnt", 3);
        uiIntent.PutExtra("addCoinCnt", 15);
        uiIntent.PutExtra("initGrade", 1);
        uiIntent.PutExtra("initEXPValue", 5);
        uiIntent.PutExtra("nextEXPValue", 15);
        uiIntent.PutExtra("addEXPCnt", 15);
        UIManager.Instance.OpenUI(uiIntent);
    }

    private void OnBtnLoading3Click()
    {
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple);
    }

    private void OnBtnLoading4Click()
    {
        UIIntent uiIntent = new UIIntent(EUITYPE.LoadingGame);
        uiIntent.PutExtra("name", "数数");
        uiIntent.PutExtra("id", "2");
        UIManager.Instance.OpenUI(uiIntent);
    }

	private void OnBtnTestClick()
	{
		string encryptStr = "USER_ID||mobile|new_user|TIMESTAMP|SIGNATURE_PLACEHOLDER";
		string excType = "1";
		// The field must hold an integer or int.Parse throws. The grade is the count divided by
		// ten with truncation, so 25 gives 2.
		int circulationCount = int.Parse(_text.text);

		int fullCountGrade = circulationCount / 10;
		bool isRandom = true;

		string timestamp = TimeUtility.GetTimeStamp(DateTime.Now);

		ProxyNetData.Instance.UploadSingleExerciseArchive(encryptStr, excType, fullCountGrade, isRandom, circulationCount, timestamp, OnRequestCallback);
	}

	private void OnRequestCallback(HttpHandle handle)
	{
		// Logs the handle's Result when a handle arrives; a null handle is logged as it is.
		if (handle != null)
		{
			Debug.Log("接口回调：" + handle.Result);
		}
		else 
		{
			Debug.Log("接口回调：" + handle);
		}
	}

    private void PrintUmengLevelID()
    {
        string idStr = "";
        // Builds one line per teaching level in the form id,label. The id is
        // teach-module-lesson-level, where level is IndexInLesson plus one, so the first level of
        // a lesson prints as 1.
        TeachModuleInfo[] teachGames = ProxyGame.Instance.GetAllTeachModuleInfo();
        for (int i = 0; i < teachGames.Length; i++)
        {
            string moduleId = teachGames[i].Data.Id;
            string moduleName = teachGames[i].Data.Name;
            for (int j = 0; j < teachGames[i].Lessons.Length; j++)
            {
                string lessonId = teachGames[i].Lessons[j].Data.Id;
                string lessonName = teachGames[i].Lessons[j].Data.Name;
                for (int k = 0; k < teachGames[i].Lessons[j].Levels.Length; k++)
                {
                    string levelId = (teachGames[i].Lessons[j].Levels[k].IndexInLesson + 1).ToString();
                    idStr += "teach-" + moduleId + "-" + lessonId + "-" + levelId + "," + "核心教学-" + moduleName + "-" + lessonName + "-第" + levelId + "关" + "\n";
                }
            }
        }

        ExerciseInfo[] exerciseInfos = ProxyGame.Instance.GetAllExerciseInfo();
        for (int i = 0; i < exerciseInfos.Length; i++)
        {
            // Exercises without game data are left out of the listing.
            if (exerciseInfos[i].GameData != null)
            {
                idStr += "exercise-" + exerciseInfos[i].ID + "," + "挑战练习" + "-" + exerciseInfos[i].Data.Name + "\n";
            }
        }
        // The whole listing goes out as a single log message once all lines are concatenated.
        Debug.Log(idStr);
    }

    private void PrintVideoLevelID()
    {
        // Uses the same format as the teaching listing but walks each lesson's VideoLevels. The
        // module and lesson ids come from the level info itself, and the result is logged as an
        // error.
        string idStr = "umeng视频关卡";
        TeachModuleInfo[] teachGames = ProxyGame.Instance.GetAllTeachModuleInfo();
        for (int i = 0; i < teachGames.Length; i++)
        {
            for (int j = 0; j < teachGames[i].Lessons.Length; j++)
            {
                for (int k = 0; k < teachGames[i].Lessons[j].VideoLevels.Length; k++)
                {
                    LevelInfo info = teachGames[i].Lessons[j].VideoLevels[k];
                    idStr += "\nteachVideo-" + info.ModuleID + "-" + info.LessonID + "-" + (info.IndexInLesson + 1) + "," + "核心教学视频-" + teachGames[i].Data.Name + "-" + teachGames[i].Lessons[j].Data.Name + "-" + (info.IndexInLesson + 1);
                }
            }
        }
        Debug.LogError(idStr);
    }
}
