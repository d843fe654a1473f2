/*
 * Singleton hub for end-of-round events: each round adds its game-over, confirm and continue
 * handlers, and each Broadcast method invokes every handler currently attached to its event.
 */
using UnityEngine;

public class SongRuntimeManager : SimpleSingleton<SongRuntimeManager>
{
    public bool Method_Mp3 = true;
    //结算返回冒泡
    private System.Action GameOverBroadCast;
    //结算页面返回冒泡
    private System.Action GameOverConfirmBroadCast;
    //继续本场游戏
    private System.Action GameContinueBroadCast;

    /// <summary>
    /// 每场戏开始的时候，监听gameover事件
    /// </summary>
    public void RegisterGameOverCB(System.Action _overCB, System.Action _confirmCB, System.Action _continueCB)
    {
        // Handlers are combined with +=, so adding the same one twice runs it twice per broadcast;
        // each call needs a matching UnRegisterGameOverCB with the same delegates.
        GameOverBroadCast += _overCB;
        GameOverConfirmBroadCast += _confirmCB;
        GameContinueBroadCast += _continueCB;
    }

    /// <summary>
    /// 每场戏结束的时候，卸载监听gameover事件
    /// </summary>
    public void UnRegisterGameOverCB(System.Action _overCB, System.Action _confirmCB, System.Action _continueCB)
    {
        GameOverBroadCast -= _overCB;
        GameOverConfirmBroadCast -= _confirmCB;
        GameContinueBroadCast -= _continueCB;
    }

    /// <summary>
    /// The callback is not stored, so this has no effect.
    /// </summary>
    public void RegisterBackGroundPressCB(System.Action<Vector2> _cb)
    {


    }

    /// <summary>
    /// 结束一局
    /// </summary>
    public void BroadCastGameOver()
    {
        // Invoked only when at least one handler is attached.
        if (GameOverBroadCast != null)
            GameOverBroadCast();
    }

    /// <summary>
    /// 结束一局后，确定回到首页的操作
    /// </summary>
    public void BroadCastConfirmGameOver()
    {
        if (GameOverConfirmBroadCast != null)
            GameOverConfirmBroadCast();
    }
    /// <summary>
    /// 结束一局后，跳转至继续游戏
    /// </summary>
    public void BroadCastContinueGame()
    {
        if (GameContinueBroadCast != null)
            GameContinueBroadCast();
    }
}
