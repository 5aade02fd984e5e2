using UnityEngine;

/// <summary>
/// 设定了每一个手势的行为
/// 正常情况下需要根据难度手势的难度修改对应的触控范围
/// 难度为1的手势默认范围为 40%屏幕高度
/// 难度为2的手势默认范围为 50%屏幕高度
/// 难度为3的手势默认范围为 60%屏幕高度
/// 难度为4的手势默认范围为 70%屏幕高度
/// 难度为5的手势默认范围为 80%屏幕高度
/// 如果手机的屏幕范围小于150px 这个手势也会被禁用
/// (手势不允许跨越上下边界，纯粹方框处理时候需要注意)
/// </summary>
[System.Serializable]
public class RefGesture : RawData
{
    /// <summary>
    /// 手势难度(越高越难)
    /// 值范围域[1 - 5] 包含
    /// </summary>
    public int gestureDifficulty;
    /// <summary>
    /// 手势ID
    /// 值范围域[0-5] 包含
    /// </summary>
    public int gestureIndex;
    /// <summary>
    /// 手势权重(抽取的时候使用)
    /// 值范围域[0-100] 包含
    /// </summary>
    public int gestureWeight;
    /// <summary>
    /// 做手势时操作的z轴 最小值
    /// </summary>
    public int minLine;
    /// <summary>
    /// 做手势时操作的z轴 最大值
    /// </summary>
    public int maxLine;
    /// <summary>
    /// 键盘调试快捷方式
    /// </summary>
    public KeyCode keyboradMap;
    
    public RefGesture(int gestureDifficulty, int gestureIndex, int gestureWeight, int minLine, int maxLine, string keyboradMap)
    {
        this.gestureDifficulty = gestureDifficulty;
        this.gestureIndex = gestureIndex;
        this.gestureWeight = gestureWeight;
        this.minLine = minLine;
        this.maxLine = maxLine;
        this.keyboradMap = ClientUtil.ParseEnum<KeyCode>(keyboradMap);
    }
    
    public override string GetId()
    {
        return $"{this.gestureDifficulty}-{this.gestureIndex}";
    }

    public string RefKey { get { return $"{this.gestureDifficulty}-{this.gestureIndex}"; } }
}
