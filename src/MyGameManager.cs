/*
 * Holds player and match state, spawns a Blind or Deaf prefab from Resources depending on IsBlind,
 * reports messages through the event center and shows the ending screen.
 */
using Game;
using UnityEngine;

public class MyGameManager : UnitySingleton<MyGameManager>
{
    public bool IsBlind { get; set; }
    public int PlayerID = -1;
    public int matchId;
    public string who;
    public bool isSucc;

    // 游戏服务器地址: GAME_SERVER_URL, else this machine's server stand-in.
    public string ServerUrl
    {
        get { return System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:10015"; }
    }
    
    public void Start()
    {
        // Keeps this manager alive across scene loads so its fields persist.
        DontDestroyOnLoad(this.gameObject);
    }

    public GameObject CreateActor()
    {
        GameObject actor;
        if (IsBlind)
        {
            actor = Instantiate(Resources.Load<GameObject>("Blind")) ;
        } 
        else
            actor = Instantiate(Resources.Load<GameObject>("Deaf")) ;
        
        return actor;
    }

    public void MessageBox(string title, string content)
    {
        Debug.Log(title + "  " + content);
        EventCenter.Broadcast<string>(EGameEvent.ShowMessage, content);
    }

    public void GameOver()
    {
        // GameObject.Find only locates active objects, so "End" must be active; transform.Find
        // also reaches an inactive "Ending" child.
        GameObject.Find("End").transform.Find("Ending").gameObject.SetActive(true);
    }
}
