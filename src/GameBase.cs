using System;
using UnityEngine;
using UnityFramework;

/// <summary>
/// The flow every game shares: topics, hearts and score, broadcast to the in-game overlay; the
/// overlay's quit request; and the end: the archive upload and the results screen.
/// </summary>
public class GameBase : MonoBehaviour
{
    // A lesson's result screen stays up this long (its gains fly in, then the guide's voice).
    private const float TEACH_GAME_OVER_TIME = 5f;
    // What a guest earns for a lesson level's first pass: these coins and an experience point a topic.
    private const int TEACH_FIRST_PASS_COINS = 5;

    [SerializeField]
    private int _topicCount = 5;
    [SerializeField]
    private int _maxHP = 3;
    [SerializeField]    //每题得分
    private int _topicScore = 10;

    private GameIntent _intent;
    private int _topicIndex;
    private int _hp;
    private int _score;
    private bool _isOver;

    public void Begin(GameIntent intent)
    {
        _intent = intent;
        // The placeholder stands for the game of every GameID, so it says which one it plays.
        Debug.Log("Game " + intent.GameID + " begins: " + intent.Type + " " + intent.ID + ", level " + intent.LevelIndex + ", guide " + intent.NeedRookieGuide);
        _topicIndex = 1;
        _hp = _maxHP;
        _score = 0;
        BroadcastManager.AddListener((ushort)UIEvent.CommonGameTryQuitGame, OnTryQuit);
        BroadcastManager.Broadcast((ushort)UIEvent.ExerciseHPChange, _hp);
        BroadcastManager.Broadcast((ushort)UIEvent.ExerciseScoreChange, _score, false);
        BroadcastManager.Broadcast((ushort)UIEvent.ExerciseTopicSwitch, _topicIndex, _topicCount);
    }

    private void OnDestroy()
    {
        BroadcastManager.RemoveListener((ushort)UIEvent.CommonGameTryQuitGame, OnTryQuit);
    }

    /// <summary>
    /// The answer to the current topic: a right one scores, a wrong one costs a heart. The game is
    /// lost when the hearts run out and won after the last topic. A lesson's topic is tried
    /// again until it is right.
    /// </summary>
    protected void Answer(bool isRight)
    {
        if (_isOver || (!isRight && _intent.Type == EGAME_TYPE.Lesson))
        {
            return;
        }
        if (isRight)
        {
            _score += _topicScore;
            BroadcastManager.Broadcast((ushort)UIEvent.ExerciseScoreChange, _score, _score > _intent.HistoryScore);
        }
        else
        {
            _hp--;
            BroadcastManager.Broadcast((ushort)UIEvent.ExerciseHPChange, _hp);
        }
        if (_hp == 0 || _topicIndex == _topicCount)
        {
            _isOver = true;
            if (_intent.Type == EGAME_TYPE.Lesson)
            {
                LessonGameOver();
            }
            else if (_intent.Type == EGAME_TYPE.Test)
            {
                GameController.Instance.Quit();
            }
            else
            {
                ExerciseGameOver(_hp > 0);
            }
            return;
        }
        _topicIndex++;
        BroadcastManager.Broadcast((ushort)UIEvent.ExerciseTopicSwitch, _topicIndex, _topicCount);
    }

    /// <summary>The round is dropped and the picker comes back (none after a developer's try).</summary>
    private void OnTryQuit()
    {
        if (_intent.Type == EGAME_TYPE.Lesson)
        {
            BackToTeachLevelChoose();
            return;
        }
        GameController.Instance.Quit();
        if (_intent.Type == EGAME_TYPE.Exercise)
        {
            UIManager.Instance.OpenUI(EUITYPE.ExerciseChoose);
        }
    }

    /// <summary>The lesson picker comes back with the window of the lesson chosen last.</summary>
    private void BackToTeachLevelChoose()
    {
        GameController.Instance.Quit();
        UIIntent intent = new UIIntent(EUITYPE.TeachLevelChoose);
        intent.PutExtra("isBackFromGame", true);
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// A lesson level is passed: it counts as today's lesson and its archive is uploaded (the
    /// server gives the first pass's gains); a guest's gains are counted here. TeachGameOver then
    /// shows them, and after the guide level the lesson guide is done.
    /// </summary>
    private void LessonGameOver()
    {
        ProxyPlayer.Instance.AddTodayLearnPlayTimes();
        var gameInfo = ProxyPlayer.Instance.CurrentUserInfo.GameInfo;
        int coinBefore = gameInfo.CoinTotal;
        int expBefore = gameInfo.EXP;
        LevelInfo level = ProxyGame.Instance.GetLevelInfo(_intent.ID, _intent.Index);
        LevelArchiveData archive = new LevelArchiveData(level.Type, level.LevelID, level.ModuleID, level.LessonID, level.IndexInLesson);
        archive.TopicCount = _topicCount;
        archive.UpdateTime = TimeUtility.GetTimeStamp(DateTime.Now);
        if (!ProxyPlayer.Instance.IsLogin)
        {
            if (ProxyGame.Instance.TeachArchive.GetLevelArchive(level.LevelID) == null)
            {
                gameInfo.CoinTotal += TEACH_FIRST_PASS_COINS;
                gameInfo.EXP += _topicCount;
            }
            ShowTeachGameOver(archive, coinBefore, expBefore);
            return;
        }
        ProxyNetData.Instance.UploadSingleTeachArchive(ProxyPlayer.Instance.CurrentUserInfo.PAuth, archive.ModuleID, archive.LessonID, archive.IndexInLesson,
            archive.LevelID, archive.TopicCount, archive.UpdateTime, (int)archive.Type, handle =>
        {
            // A failed upload earns nothing.
            NetResultData result = CmdRequestData.GetResultData(handle, false);
            if (result.ErrorCode == EERRORCODE.RequestSuccess)
            {
                gameInfo.CoinTotal = Convert.ToInt32(result.ResultData["coin_total"]);
                gameInfo.EXP = Convert.ToInt32(result.ResultData["exp"]);
            }
            ShowTeachGameOver(archive, coinBefore, expBefore);
        });
    }

    private void ShowTeachGameOver(LevelArchiveData archive, int coinBefore, int expBefore)
    {
        var gameInfo = ProxyPlayer.Instance.CurrentUserInfo.GameInfo;
        ProxyGame.Instance.TeachArchive.SaveLevelArchive(archive);
        ProxyPlayer.Instance.SaveLocalUserInfo();
        UIIntent intent = new UIIntent(EUITYPE.TeachGameOver);
        intent.PutExtra("needPlayGuideAudio", _intent.IsGuideLevel);
        intent.PutExtra("needShowAdd", gameInfo.CoinTotal > coinBefore || gameInfo.EXP > expBefore);
        intent.PutExtra("addCoinCnt", gameInfo.CoinTotal - coinBefore);
        intent.PutExtra("addEXPCnt", gameInfo.EXP - expBefore);
        intent.PutExtra("initCoinCnt", coinBefore);
        intent.PutExtra("initGrade", gameInfo.UserLevel);
        intent.PutExtra("initEXPValue", expBefore);
        intent.PutExtra("nextEXPValue", XmlManager.Instance.UserLevelData.GetLevelExp(gameInfo.UserLevel + 1));
        UIManager.Instance.OpenUI(intent);
        Delay.DelayInvoke(this, () =>
        {
            UIManager.Instance.CloseUI(EUITYPE.TeachGameOver);
            if (_intent.IsGuideLevel)
            {
                PlayerPrefs.SetInt(UITeachLevelChoose.SAVEKEY_GUIDE_SHOWED, 1);
                PlayerPrefs.Save();
            }
            BackToTeachLevelChoose();
        }, TEACH_GAME_OVER_TIME);
    }

    /// <summary>
    /// Keeps the best score and uploads the round, then opens the results. A win earns a coin for
    /// every 10 points; a guest's coins are only counted here.
    /// </summary>
    private void ExerciseGameOver(bool isWin)
    {
        var gameInfo = ProxyPlayer.Instance.CurrentUserInfo.GameInfo;
        int coinBefore = gameInfo.CoinTotal;
        int addCoin = isWin ? _score / 10 : 0;
        ProxyGame.Instance.SaveExerciseScore(_intent.ID, _score);
        if (!ProxyPlayer.Instance.IsLogin)
        {
            gameInfo.CoinTotal += addCoin;
            ShowExerciseGameOver(isWin, coinBefore);
            return;
        }
        ProxyNetData.Instance.UploadSingleExerciseArchive(ProxyPlayer.Instance.CurrentUserInfo.PAuth, _intent.ID, addCoin, false, _score, TimeUtility.GetTimeStamp(DateTime.Now), handle =>
        {
            // A failed upload earns nothing.
            NetResultData result = CmdRequestData.GetResultData(handle, false);
            if (result.ErrorCode == EERRORCODE.RequestSuccess)
            {
                gameInfo.CoinTotal = Convert.ToInt32(result.ResultData["coin_total"]);
            }
            ShowExerciseGameOver(isWin, coinBefore);
        });
    }

    private void ShowExerciseGameOver(bool isWin, int coinBefore)
    {
        UIIntent intent = new UIIntent(EUITYPE.ExerciseGameOver);
        intent.PutExtra("isWin", isWin);
        intent.PutExtra("currentScore", _score);
        intent.PutExtra("historyScore", _intent.HistoryScore);
        intent.PutExtra("addCoinCnt", ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal - coinBefore);
        intent.PutExtra("showCoinCnt", coinBefore);
        intent.PutExtra("id", _intent.ID);
        intent.PutExtra("isGuide", _intent.IsGuideLevel);
        UIManager.Instance.OpenUI(intent);
    }
}
