/*
 * Counts frames in Update, converts them to a rate over each window of just over half a second,
 * and OnGUI draws the latest rate.
 */
using UnityEngine;


public class FPS : MonoBehaviour
{
    private float lastInterval;            //上次的时间
    private float frames;              //帧数
    private float fps;               //fps
    private float updateInterval = 0.5f;     //相隔0.5秒更新一次FPS
    GUIStyle style = new GUIStyle();

    //调用该函数的时候会从第一个参数创建一个矩形，
    //并且将当前fps的数值已文本格式，
    //使用style所设置的样式来显示该矩形里的内容。


    void Start()
    {
        style.normal.textColor = Color.green;   //将文本颜色设置成绿色  
        style.fontSize = 18;				     //设置文本字号  
        // Real time keeps the window independent of Time.timeScale.
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void OnGUI()
    {
        // Draws the unrounded float, and shows 0 until the first window closes.
        GUI.Label(new Rect(5, 5, 100, 50), string.Format("FPS:{0}", fps), style);
    }

    void Update()
    {
        ++frames;        //对帧数进行累加
        float timeNow = Time.realtimeSinceStartup;    //获取程序开始到现在所用的时间  
        if (timeNow > lastInterval + updateInterval) //当现在的时间大于“上次的时间+更新时间”时候  
        {
            // Example: 31 frames over 0.52 seconds gives about 59.6.
            fps = frames / (timeNow - lastInterval);  //计算这段时间内的FPS 
            frames = 0;       //将帧数清零     
            lastInterval = timeNow;    //改变“上次的时间”为“现在的时间”  
        }
    }
}
