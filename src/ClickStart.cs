/*
 * Drives the lobby screen, where a player either creates a room or joins one by number; both paths
 * end by loading the "game" scene. To create, the player picks a role with ClickDay or ClickNight,
 * ClickCreateRoom requests /ready, and ClickStartGame then loads the scene. To join, ClickJoinGame
 * requests /follow with the typed number and loads the scene when that succeeds. Both request
 * coroutines write IsBlind, matchId and who into the shared MyGameManager, which later scenes
 * read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
public class ClickStart : MonoBehaviour {
    public UnityEngine.UI.Text roomId;
    public UnityEngine.UI.Text inputRoomId;
    public GameObject BtnShowCreate;
    public GameObject BtnShowJoin;
    public GameObject PnlCreate;
    public GameObject PnlJoin;
    public GameObject BtnCreateRoom;
    public GameObject BtnStartGame;

    /// <summary>
    /// Role sent when a room is created; it stays "day" until ClickDay or ClickNight changes it.
    /// </summary>
    private string role = "day";

    /// <summary>
    /// 发送请求
    /// </summary>
    /// <param name="role">角色day night</param>
    /// <returns></returns>
    IEnumerator FetchRoomIdAndLogin(string role) {
        using UnityWebRequest request = UnityWebRequest.Get(Game.UnitySingleton<MyGameManager>.Instance.ServerUrl + "/ready?role=" + role);
        yield return request.SendWebRequest();
        // Turned back on as soon as any reply or network error arrives, so a failed or refused
        // request leaves the button usable for another try.
        BtnCreateRoom.GetComponent<UnityEngine.UI.Button>().interactable = true;
        // Only transport failures are logged here; a reply whose status is not 200 changes
        // nothing.
        if (request.isNetworkError) {
            Debug.Log(request.error);
        } else if (request.responseCode == 200) {
            Debug.Log(request.downloadHandler.text);
            JObject ret = JObject.Parse(request.downloadHandler.text);
            // A nonzero code means the server refused; returning here leaves MyGameManager and the
            // UI untouched.
            if ((int)ret["code"] != 0) {
                Debug.Log("创建房间失败");
                yield break;
            }
            // 接收信息
            JObject data = ret["data"] as JObject;
            // 我是盲人 ？
            Game.UnitySingleton<MyGameManager>.Instance.IsBlind = (string)data["role"] == "night";
            Debug.Log("roomId = " + data["room"]);
            // 赋值后端给好的房间id
            Game.UnitySingleton<MyGameManager>.Instance.matchId = (int)data["room"];
            // 是创建房间的
            Game.UnitySingleton<MyGameManager>.Instance.who = "create";
            roomId.text = (string)data["room"];
            BtnCreateRoom.SetActive(false);
            // 显示开始游戏按钮
            BtnStartGame.SetActive(true);
        }
    }
    /// <summary>
    /// 发送请求
    /// </summary>
    /// <returns></returns>
    IEnumerator FollowJoinRoom() {   
        using UnityWebRequest request = UnityWebRequest.Get(Game.UnitySingleton<MyGameManager>.Instance.ServerUrl + "/follow?matchId=" + inputRoomId.text.Trim());
        yield return request.SendWebRequest();
        if (request.isNetworkError) {
            Debug.Log(request.error);
        } else if (request.responseCode == 200) {
            Debug.Log(request.downloadHandler.text);
            JObject ret = JObject.Parse(request.downloadHandler.text);
            if ((int)ret["code"] != 0) {
                Debug.Log("创建房间失败");
                yield break;
            }
            // 接收信息
            JObject data = ret["data"] as JObject;
            // 我是盲人 ？
            Game.UnitySingleton<MyGameManager>.Instance.IsBlind = (string)data["role"] == "night";
            Debug.Log("roomId = " + data["room"]);
            // 赋值后端给好的房间id
            Game.UnitySingleton<MyGameManager>.Instance.matchId = int.Parse(inputRoomId.text.Trim());
            // 是加入房间的
            Game.UnitySingleton<MyGameManager>.Instance.who = "follow";
            // 加入游戏
            SceneManager.LoadScene("game");
        }
    }
    public void ClickStartGame() {
        // 还没有获取到房间号，不允许点击
        if (Game.UnitySingleton<MyGameManager>.Instance.matchId == 0) {
            return;
        }
        SceneManager.LoadScene("game");
    }
    public void ClickCreateRoom() {
        Debug.Log("role = " + role.Trim());
        // Any role other than "day" is sent as "night".
        StartCoroutine(FetchRoomIdAndLogin(role.Trim() == "day" ? "day" : "night"));
        // Blocks a second create request while this one is pending; the coroutine turns the button
        // back on.
        BtnCreateRoom.GetComponent<UnityEngine.UI.Button>().interactable = false;
    }

    public void ClickDay() {
        role = "day";
    }
    public void ClickNight() {
        role = "night";
    }

    // 点击创建房间
    public void ClickShowCreate() {
        // The create and join panels are shown one at a time.
        PnlCreate.SetActive(true);
        PnlJoin.SetActive(false);
    }
    // 点击加入房间
    public void ClickShowJoin() {
        PnlCreate.SetActive(false);
        PnlJoin.SetActive(true);
    }
    // 点击创建房间-遮罩
    public void ClickCreateMask() {
        PnlCreate.SetActive(false);
    }
    // 点击加入房间-遮罩
    public void ClickJoinMask() {
        PnlJoin.SetActive(false);
    }
    // 点击加入游戏
    public void ClickJoinGame() {
        StartCoroutine(FollowJoinRoom());
    }
}
