/*
 * Sets up the game scene when it starts. It builds the player through MyGameManager, registers it
 * as PlayerManager's Hero and points the virtual camera at it. The IsBlind flag set in the lobby
 * then decides which background sprites, chat panel and chat-box sprite are shown.
 */
using UnityEngine;

public class SceneGame : MonoBehaviour {
    public Cinemachine.CinemachineVirtualCamera _virCamera;
    // 光盲场景地图
    public SpriteRenderer SprBg;
    // 瞎子场景地图
    public SpriteRenderer SprBlindBg;
    // 聋子场景地图
    public SpriteRenderer SprBlindBg2;
    public SpriteRenderer SprDayBg;
    // 聋子的聊天记录放在这里
    public RectTransform PnlDeaf;
    // Start is called before the first frame update
    void Start() {
        GameObject Player = Game.UnitySingleton<MyGameManager>.Instance.CreateActor();
        Player.tag = "Player";
        Player.layer = LayerMask.NameToLayer("Default");
        // 添加音频
        Player.AddComponent<AudioListener>();
        Game.Singleton<PlayerManager>.Instance.Hero = Player.transform;
        // 让摄像机跟随角色
        _virCamera.Follow = Player.transform;
        // 如果是正常人，显示光盲场景
        SprBg.gameObject.SetActive(!Game.UnitySingleton<MyGameManager>.Instance.IsBlind);
        SprDayBg.gameObject.SetActive(!Game.UnitySingleton<MyGameManager>.Instance.IsBlind);
        PnlDeaf.gameObject.SetActive(!Game.UnitySingleton<MyGameManager>.Instance.IsBlind);
        // Blind players get SprBlindBg and SprBlindBg2; everyone else gets SprBg, SprDayBg and
        // PnlDeaf.
        SprBlindBg.gameObject.SetActive(Game.UnitySingleton<MyGameManager>.Instance.IsBlind);
        SprBlindBg2.gameObject.SetActive(Game.UnitySingleton<MyGameManager>.Instance.IsBlind);
        GameObject myCanvas = GameObject.Find("Canvas");
        // 切换不同角色的聊天框
        if (Game.UnitySingleton<MyGameManager>.Instance.IsBlind) {
            myCanvas.transform.Find("TextScrollView/Viewport").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("chutu/talk2");
        } else {
            myCanvas.transform.Find("TextScrollView/Viewport").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("chutu/talk1");
        }
    }
}
