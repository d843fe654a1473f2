/*
 * Holds the layout numbers of the song frame. The constructor derives the column width, quarter
 * height, four column centres, three spawn rows and the lower bound from the width, height and
 * column count. It does not set scaleRateToReference, tran or MaxYInFrame.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DisplayFrame
{
    //仅在复合三种比例切换才重新计算    width和height将恒定不变
    public int width;
    public int height;
    //设计的比例和屏幕的比例差距
    public Vector2 scaleRateToReference;
    //仅在2~3种比例之间做一次计算
    //transform转像素的倍率
    public float[] RectToScreenScaleFactor;
    //这个Trasform的tran
    public Transform tran;
    //在SongManager中是固定的"上下文"
    public Vector3 screenBasePos;
    //SongManager中有和Song挂件根节点transform对应的frame  就是这里注释的值
    //在WorldSpace下frame的Y值等同于SongCTrans的Y值    3D下SongCTrans的LocalPosition
    public Vector3 frameBasePosRelativeLB;
    //window width均分几份 用于每一列的分割
    public int passCnt;
    //每列的宽度
    public int singleWidth;
    //视频画面分为4份 一份的高度
    public int singleHeight;
    //歌曲功能发生的范围  MaxY以上存在表现携带Y的延迟   在MinY和MaxY之间 区分移入和移出
    //FrameWindow的中点Y对应Frame的0点
    public int MaxYInFrame;
    public int MinYInFrame;

    public int[] BornInY;
    public float[] BornInX;


    /// <summary>
    /// 包装数据
    /// </summary>
    /// <param name="_wid"></param>
    /// <param name="_hei"></param>
    /// <param name="_pass"></param>
    /// <param name="_scrpos"></param>
    /// <param name="_sfactor"></param>
    public DisplayFrame(int _wid, int _hei, int _pass, Vector3 _scrpos, float[] _sfactor)
    {
        width = _wid;
        height = _hei;
        RectToScreenScaleFactor = _sfactor;
        screenBasePos = _scrpos;
        // Scales the screen base position by the x and y factors; z stays 0.
        frameBasePosRelativeLB = new Vector3(screenBasePos.x * RectToScreenScaleFactor[0], screenBasePos.y * RectToScreenScaleFactor[1]);
        passCnt = _pass;
        // The result is truncated; for example, a width of 800 and a passCnt of 3 give 266.
        singleWidth = (int)((float)width / passCnt);
        singleHeight = height / 4;

        BornInX = new float[4];
        // Four centres spaced by singleWidth and symmetric about zero. With a width of 800 and a
        // passCnt of 4, they are -300, -100, 100 and 300.
        BornInX[0] = -1.5f * singleWidth;
        BornInX[1] = -0.5f * singleWidth;
        BornInX[2] = 0.5f * singleWidth;
        BornInX[3] = 1.5f * singleWidth;

        BornInY = new int[3];
        // With a height of 1000, the rows are 1000, -500 and -1000.
        BornInY[0] = height;
        BornInY[1] = -(int)(height * 0.5f);
        BornInY[2] = -height;

        // With a height of 1000, singleHeight is 250, so MinYInFrame is -(500+250) = -750.
        MinYInFrame = -(int)(height * 0.5f + singleHeight);
    }
}
