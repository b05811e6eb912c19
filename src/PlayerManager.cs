/*
 * Singleton holding the hero transform and the spawn rule: non-blind players always spawn at
 * (15,17), and blind players spawn at the last pre-move cell, which starts at (17,2).
 */
using Game;
using UnityEngine;

public class PlayerManager : Singleton<PlayerManager>
{
    // 玩家节点
    public Transform Hero { get; set; }

    // 玩家先前的位置
    private Vector2 _prePos = new Vector2(17f, 2f);

    public void PrePos(Vector2 pos)
    {
        _prePos = pos;
    }

    public Vector2 BornPos()
    {
        if (MyGameManager.Instance.IsBlind == false) // 非失明
        {
            return new Vector2(15f, 17f);
        }
        else    // 失明
        {
            return _prePos;
        }
    }
}
