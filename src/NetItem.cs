using UnityEngine;

/// <summary>
/// 接收的data部分
/// </summary>
public class NetItem {
    // 角色位置
    public string pos;
    /// <summary>
    /// Every field stays a string; callers parse numbers and flags.
    /// </summary>
    public string fixhole;
    public string fixbear;
    public string succ;
}
