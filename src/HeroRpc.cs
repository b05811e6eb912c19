/*
 * Receives the RPCs sent by HeroMoveBak. Each handler reapplies the sender's grid change locally,
 * shows a marker or a monologue, or turns a remote position into a footprint or foot-sound event.
 */
using Game;
using UnityEngine;

public class HeroRpc : Photon.PunBehaviour
{
    // 修复位置
    [PunRPC]
    public void PunRepairHole(Vector2 pos)
    {
        // Unlike the sender, the receiver gets a sound marker with a hint icon, and no destroy
        // time is set for it.
        EventCenter.Broadcast(EGameEvent.ShowMonologue, "远方有坑已经被填平");

        DataMapConfig.Instance.UpdateGrid(pos.x, pos.y, MapType.Blank);

        GameObject objAudio = Resources.Load<GameObject>("Prefab/PfbAudio");
        GameObject audioItem = Instantiate(objAudio);

        audioItem.GetComponent<ClickAudio>().Init(MapType.FixedHole);
        audioItem.GetComponentInChildren<SpriteRenderer>(true).sprite = Resources.Load<Sprite>("chutu/icon_know");
        audioItem.transform.position = MapManager.ToWorldPos(pos);
    }

    // 远程同步位置
    [PunRPC]
    public void PunSyncPos(Vector2 pos)
    {
        // Blind players hear the other hero and everyone else sees footprints. Only the owning
        // HeroMoveBak subscribed to these events.
        if (!MyGameManager.Instance.IsBlind) // 正常或鬼
        {
            EventCenter.Broadcast(EGameEvent.ShowFootPrint, pos);
        }
        else  // 耳聋
        {
            EventCenter.Broadcast(EGameEvent.ShowFootSound, pos);
        }
    }

    // 安抚野兽
    [PunRPC]
    public void PunFixBear(Vector2 pos)
    {
        EventCenter.Broadcast(EGameEvent.ShowMonologue, "远方野兽已经被安抚");

        Debug.Log("monster fix x = " + pos.x + ", y = " + pos.y);
        // This is the same grid change the sender made in CheckoutMonster, which keeps both
        // clients' maps in agreement.
        DataMapConfig.Instance.GraspMonster(pos);// 修复野兽,设置为空地

        GameObject block = Instantiate(Resources.Load<GameObject>("Block"));
        block.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/animal_mark");
        block.transform.position = MapManager.ToWorldPos(pos);
    }

    // 游戏结束
    [PunRPC]
    public void GameOver(Vector2 pos)
    {
        if (!MyGameManager.Instance.IsBlind)
        {
            // Only non-blind players hide the shadow; HeroMoveBak's fire code also works on this
            // UI path.
            GameObject.Find("Canvas/PnlDeaf/ImgShadow").SetActive(false);
        }
        Debug.Log("胜利！！！！！1111");
        AudioManager.Instance.PlayEndMusic();
        MyGameManager.Instance.GameOver();
    }
}
