using UnityEngine;
/// <summary>
/// 接口返回的json解析结果
/// </summary>
public class ReturnItem {
    // 返回的码
    public string code;
    // 提示信息
    public string msg;
    // 数据
    public NetItem data;
}
