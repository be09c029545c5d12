using System;
using UnityEngine;
using UnityFramework;

/// <summary>
/// The flow every game shares: topics, hearts and score, broadcast to the in-game overlay; the
/// overlay's quit request; and the end: the archive upload and the results screen.
/// </summary>
public class GameBase : MonoBehaviour
{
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
    /// lost when the hearts run out and won after the last topic.
    /// </summary>
    protected void Answer(bool isRight)
    {
        if (_isOver)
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
            ExerciseGameOver(_hp > 0);
            return;
        }
        _topicIndex++;
        BroadcastManager.Broadcast((ushort)UIEvent.ExerciseTopicSwitch, _topicIndex, _topicCount);
    }

    /// <summary>The round is dropped and the picker comes back.</summary>
    private void OnTryQuit()
    {
        GameController.Instance.Quit();
        UIManager.Instance.OpenUI(EUITYPE.ExerciseChoose);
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
