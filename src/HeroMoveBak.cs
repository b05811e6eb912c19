/*
 * Moves the locally owned hero on a 1-based grid and reacts to where it lands. Start places it at
 * the spawn cell, subscribes to input and remote-position events, and draws wood, holes, water and
 * fire for non-blind players. OnPlayerInput is throttled by _moveDur, which Update accumulates.
 * After each move it runs Monolog, CheckoutMonster, CheckFire, CheckDead and SyncPosition in that
 * order. SyncPosition comes back on other clients through HeroRpc.PunSyncPos as footprint or
 * foot-sound events, and a footprint can send the GameOver RPC. Fire1 acts on the clicked cell: it
 * picks up wood, fills a hole or feeds the fire.
 */
using Game;
using UnityEngine;

public class HeroMoveBak : Photon.PunBehaviour
{    
    // 玩家位置
    private Vector2 _pos = new Vector2(0, 0);

    // 脚印位置
    private Vector2 _footPos = new Vector2(0, 0);

    // 移动时间
    private float _moveDur;

    // 踩火步数
    private int _fireStep;

    // 火转向点
    private int _fireStepLimit = 20;

    // 死次数
    private int _deadTimes;

    // 小火
    private GameObject _lFire;

    // 大火
    private GameObject _bFire;

	// Use this for initialization
	private void Start () {

        // Only the owning client places the hero and subscribes, so remote copies of this object
        // never handle input or footprint events.
        if (!photonView.isMine)
        {
            return;
        }

	    // For blind players BornPos returns the last position stored through PrePos, so spawning
	    // and respawning share one rule.
	    _pos = PlayerManager.Instance.BornPos();
	    transform.position = MapManager.ToWorldPos(_pos);

        // event from input printer
        EventCenter.AddListener(EGameEvent.PlayerInput, OnPlayerInput);

        // event from footprint or songspot
	    EventCenter.AddListener<Vector2>(EGameEvent.ShowFootPrint, OnFootPrint);
        // These subscriptions are paired with the RemoveListener calls in OnDestroy; any listener
        // added here must also be removed there.
        EventCenter.AddListener<Vector2>(EGameEvent.ShowFootSound, OnFootSound);

	    // Publishes this transform as the hero through the PlayerManager singleton.
	    PlayerManager.Instance.Hero = transform;

        // Non-blind players get the drawn map and background music; blind players get only an
        // extra audio clip, so _lFire and _bFire stay unset for them.
        if (MyGameManager.Instance.IsBlind == false)    // normal and ghost
	    {
	        RenderDeafMap();

            AudioManager.Instance.PlayBgMusic();// 播放背景音乐
	    }
        else if (MyGameManager.Instance.IsBlind == true) // blind
        {
            AudioManager.Instance.AddAudioClip();// 获得耳聋背景音乐
        }
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener(EGameEvent.PlayerInput, OnPlayerInput);
        EventCenter.RemoveListener<Vector2>(EGameEvent.ShowFootPrint, OnFootPrint);
        EventCenter.RemoveListener<Vector2>(EGameEvent.ShowFootSound, OnFootSound);
    }
	
	// Update is called once per frame
	void Update () {

        if (!photonView.isMine)
        {
            return;
        }

	    // Seconds since the last move attempt; OnPlayerInput ignores input until this reaches 0.2
	    // and resets it on every attempt.
	    _moveDur += Time.deltaTime;
	}

    // 生成脚印
    private void OnFootPrint(Vector2 pos)
    {
        // The direction from the previous footprint cell to the new one is used as the z rotation
        // in degrees. _footPos starts at (0,0), so the first footprint's angle is measured from
        // that origin.
        int direct = MapManager.FootDirect(_footPos, pos);

        GameObject objPrints = Resources.Load<GameObject>("FootPrint");
        GameObject prints = Instantiate(objPrints);
        prints.transform.Rotate(new Vector3(0, 0, direct));

        prints.transform.position = MapManager.ToWorldPos(pos);

        _footPos = pos;

        // The game is won when both this hero's cell and the remote hero's reported cell pass
        // IsTypeAround for Fire. GameOver goes to all clients, including this one, and carries the
        // local position.
        if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.Fire) &&
            DataMapConfig.Instance.IsTypeAround(pos.x, pos.y, MapType.Fire))
        {
            Debug.Log("胜利！！！！！");
            photonView.RPC("GameOver", PhotonTargets.All, _pos);
        }
    }

    // 生成音效标记
    private void OnFootSound(Vector2 pos)
    {
        // The marker plays only the footstep sound: its sprite is hidden, and the object is
        // destroyed after 2 seconds.
        GameObject audioItem = Instantiate(Resources.Load<GameObject>("Prefab/PfbAudio"));
        audioItem.GetComponent<ClickAudio>().Init(MapType.FootStep);
        audioItem.transform.position = MapManager.ToWorldPos(pos);
        SpriteRenderer sprite = audioItem.GetComponentInChildren<SpriteRenderer>();
        if (sprite)
        {
            sprite.gameObject.SetActive(false);
        }
        audioItem.GetComponent<ClickAudio>().Play();

        DestroyObject(audioItem, 2f);
    }

    // 处理输入
    private void OnPlayerInput()
    {
        // Throttle: input arriving less than 0.2 s after the previous attempt is dropped. Blocked
        // attempts reset the timer too, so bumping a wall also costs 0.2 s.
        if (_moveDur < 0.2f)
        {
            return;
        }

        if (!photonView.isMine )
        {
            return;
        }

        // Records the cell before the move. When a blind hero dies on the step, BornPos returns
        // this cell. Example: at (5,5), pressing up onto a hole at (5,6) stores (5,5), and the
        // hero respawns at (5,5).
        PlayerManager.Instance.PrePos(_pos);

        bool isMove = false;

	    // Directions are tried in the order up, down, left, right, so two axes pressed together
	    // give two steps. A blocked direction returns at once, which skips later directions, the
	    // post-move checks and Fire1, even if an earlier direction already moved.
	    if (InputWrapper.Vertical > 0)
	    {
	        if (!DataMapConfig.Instance.IsPass(_pos.x, (_pos.y + 1)))
	        {
                Debug.Log("禁止移动");
                _moveDur = 0f;
                return;
	        }

            // Positive Vertical input raises the grid y; ToWorldPos converts the grid cell to a
            // world position.
            _pos.y++;
            transform.position = MapManager.ToWorldPos(_pos);
	        _moveDur = 0f;

	        isMove = true;
	    }

	    if (InputWrapper.Vertical < 0)
	    {
            if (!DataMapConfig.Instance.IsPass(_pos.x, (_pos.y - 1)))
            {
                Debug.Log("禁止移动");
                _moveDur = 0f;
                return;
            }

            _pos.y--;
            transform.position = MapManager.ToWorldPos(_pos);
            _moveDur = 0f;

            isMove = true;
        }

	    if (InputWrapper.Horizontal < 0)
	    {
            if (!DataMapConfig.Instance.IsPass((_pos.x - 1), _pos.y))
            {
                Debug.Log("禁止移动");
                _moveDur = 0f;
                return;
            }

            _pos.x--;
            transform.position = MapManager.ToWorldPos(_pos);
            _moveDur = 0f;

            isMove = true;
        }

	    if (InputWrapper.Horizontal > 0)
	    {
            if (!DataMapConfig.Instance.IsPass((_pos.x + 1), _pos.y))
            {
                Debug.Log("禁止移动");
                _moveDur = 0f;
                return;
            }

            _pos.x++;
            transform.position = MapManager.ToWorldPos(_pos);
            _moveDur = 0f;

            isMove = true;
        }

        // The order matters. Monolog and the monster and fire checks read the new cell, and
        // CheckDead may then reset _pos to the spawn cell. SyncPosition therefore sends the
        // position after any respawn.
        if (isMove)
        {
            Monolog();
            CheckoutMonster();
            CheckFire();
            CheckDead();
            SyncPosition();
        }

        // Fire1 is handled whether or not the hero moved, and it also restarts the 0.2 s throttle.
        if (InputWrapper.Fire1)
        {
            _moveDur = 0f;
            OnOperation();
        }
    }

    // 远程同步位置
    private void SyncPosition()
    {
        // Only other clients receive this; on their side PunSyncPos turns it into a footprint or a
        // foot-sound event.
        photonView.RPC("PunSyncPos", PhotonTargets.Others, _pos);
    }

    //火的检测
    private void CheckFire()
    {
        // Steps are counted only while the fire is upgraded. On the 20th step the counter resets,
        // the fire is downgraded, the shadow goes back from the 1.5 scale set in OnOperation to 1,
        // and the small fire object replaces the big one.
        if (!transform.GetComponent<HeroAttr>().IsFireBigger()) return;
        _fireStep++;
        if (_fireStep >= _fireStepLimit)
        {
            _fireStep = 0;
            transform.GetComponent<HeroAttr>().DowngradeFire();
            GameObject.Find("Canvas/PnlDeaf/ImgShadow").transform.localScale = new Vector3(1f, 1f);
            _lFire.SetActive(true);
            _bFire.SetActive(false);
        }
    }

    // 猛兽点检测
    private void CheckoutMonster()
    {
        // Only blind players calm monsters, and only while standing on an MAround cell.
        if (!MyGameManager.Instance.IsBlind) return;   // ghost

        if (DataMapConfig.Instance.GetGrid(_pos.x, _pos.y) != MapType.MAround )
        {
            return;
        }

        Vector2 monsterPos = DataMapConfig.Instance.GetAroundTypePos(_pos.x, _pos.y, MapType.Monster);
        // A result of (0,0) means no monster was found; the grid loops in RenderDeafMap start at
        // 1, so (0,0) is not a drawn cell.
        if (monsterPos.x == 0 && monsterPos.y == 0)
        {
            return;
        }

        AudioManager.Instance.PlaySong();

        // The grid is updated locally first, then PunFixBear applies the same change on every
        // other client.
        DataMapConfig.Instance.GraspMonster(monsterPos);// 修复野兽,设置为空地

        photonView.RPC("PunFixBear", PhotonTargets.Others, monsterPos);
    }

    private void CheckDead()
    {
        // On a deadly cell the hero plays a fall or hit sound by cell type, returns to BornPos,
        // adds one to _deadTimes and turns half transparent.
        if (DataMapConfig.Instance.IsDead(_pos.x, _pos.y))
        {
            // 坑 河 猛兽
            int grid = DataMapConfig.Instance.GetGrid(_pos.x, _pos.y);
            switch (grid)
            {
                case MapType.Hole:
                    AudioManager.Instance.PlayFallFx();
                    break;
                case MapType.Monster:
                    AudioManager.Instance.PlayHitFx();
                    break;
                default:
                    break;
            }

            Debug.Log("对不起我是警察");
            // A non-blind hero who is carrying wood loses one piece on death, and the sprite
            // switches to the empty-handed version.
            if ( MyGameManager.Instance.IsBlind == false && transform.GetComponent<HeroAttr>().CanUseWood() )
            {
                transform.GetComponent<HeroAttr>().TryUseWood();
                transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/deaf_nowood");
            }
            _pos = PlayerManager.Instance.BornPos();
            transform.position = MapManager.ToWorldPos(_pos);
            _deadTimes++;
            transform.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0.5f);
        }
    }

    // 玩家操作
    private void OnOperation()
    {
        // The mouse is converted to a grid cell. The 1.1 distance limit allows the hero's own cell
        // (0) and the four direct neighbours (1), but not diagonals (about 1.414).
        Vector3 mousePos = MapManager.ToMapPos(InputWrapper.MouseToWorld());
        int grid = DataMapConfig.Instance.GetGrid(mousePos.x, mousePos.y);

        float distance = Vector2.Distance(mousePos, _pos);
        if (distance > 1.1f) //操作过远
        {
            MyGameManager.Instance.MessageBox("提示", "距离太远");
            return;
        }
        // Blind players cannot pick up wood. On success the cell becomes Blank, and FlushMap
        // destroys the drawn wood object.
        if (grid == MapType.Wood)
        {
            if (MyGameManager.Instance.IsBlind) return;
            bool pickup = transform.GetComponent<HeroAttr>().TryPickupWood();
            if (!pickup)
            {
                MyGameManager.Instance.MessageBox("提示", "空间不够");
            }
            else
            {
                transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/deaf_withwood");
                DataMapConfig.Instance.UpdateGrid(mousePos.x, mousePos.y, MapType.Blank);
                FlushMap(mousePos, MapType.Wood);
            }

            return;
        }
        // Filling a hole spends one wood, blanks the cell, swaps the hole sprite through FlushMap,
        // and tells other clients through PunRepairHole.
        if (grid == MapType.Hole)
        {
            bool isFilled = transform.GetComponent<HeroAttr>().TryUseWood();
            if (!isFilled)
            {
                MyGameManager.Instance.MessageBox("提示", "木材不够");
            }
            else
            {
                DataMapConfig.Instance.UpdateGrid(mousePos.x, mousePos.y, MapType.Blank);
                FlushMap(mousePos, MapType.Hole);
                photonView.RPC("PunRepairHole", PhotonTargets.Others, new Vector2(mousePos.x, mousePos.y));
            }

            return;
        }
        // Feeding the fire needs both wood and HeroAttr's permission to upgrade. It enlarges the
        // shadow to 1.5 and shows the big fire until CheckFire downgrades it after 20 steps.
        if (grid == MapType.Fire)
        {
            bool fire = transform.GetComponent<HeroAttr>().CanUseWood() && transform.GetComponent<HeroAttr>().CanUpgradeFire();
            if (fire)
            {
                transform.GetComponent<HeroAttr>().TryUseWood();
                transform.GetComponent<HeroAttr>().TryUpgradeFire();
                GameObject.Find("Canvas/PnlDeaf/ImgShadow").transform.localScale = new Vector3(1.5f, 1.5f);
                transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/deaf_nowood");
                _bFire.SetActive(true);
                _lFire.SetActive(false);
            }
            else
            {
                MyGameManager.Instance.MessageBox("提示", "条件不足");
            }
        }
    }

    /// <summary>
    /// 系统自动
    /// </summary>
    private void Monolog()
    {
        // Calls HeroAttr hooks for the current cell and its surroundings, between
        // AddStepBlank/Step and MonologBlank. Non-blind players react to holes nearby, while blind
        // players react only to a hole under them, plus nearby filled holes and fire.
        transform.GetComponent<HeroAttr>().AddStepBlank();
        transform.GetComponent<HeroAttr>().Step();

        if (DataMapConfig.Instance.GetGrid(_pos.x, _pos.y) == MapType.MAround)// Monster
        {
            transform.GetComponent<HeroAttr>().EatByMonster();
        }
        if (DataMapConfig.Instance.GetGrid(_pos.x, _pos.y) == MapType.Water) // River
        {
            transform.GetComponent<HeroAttr>().FallInWater();
        }
        if (MyGameManager.Instance.IsBlind == false)// 非盲
        {
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.Hole))
            {
                transform.GetComponent<HeroAttr>().Hole();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.MonsterMark))
            {
                transform.GetComponent<HeroAttr>().MonsterMark();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.Fire))
            {
                transform.GetComponent<HeroAttr>().Fire();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.FootStep))
            {
                transform.GetComponent<HeroAttr>().FootStep();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.WAround))
            {
                transform.GetComponent<HeroAttr>().NearWater();
            }
        }
        if (MyGameManager.Instance.IsBlind == true)// 盲
        {
            if (DataMapConfig.Instance.GetGrid(_pos.x, _pos.y) == MapType.Hole)
            {
                transform.GetComponent<HeroAttr>().Hole();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.FixedHole))
            {
                transform.GetComponent<HeroAttr>().FixedHole();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.FootStep))
            {
                transform.GetComponent<HeroAttr>().FootStep();
            }//脚印是否触发
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.WAround))
            {
                transform.GetComponent<HeroAttr>().NearWater();
            }//是否靠近水流
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.Fire))
            {
                transform.GetComponent<HeroAttr>().AroundFire();
            }
        }

        transform.GetComponent<HeroAttr>().MonologBlank();
    }

    // 渲染地图
    private void RenderDeafMap()
    {
        // Both loops run from 1 through Width and Height inclusive, so grid coordinates are
        // 1-based. Wood, hole and water objects are registered in MapItems so that FlushMap can
        // find them later.
        for (int i = 1; i <= DataMapConfig.Instance.Width(); ++i)
        {
            for (int j = 1; j <= DataMapConfig.Instance.Height(); ++j)
            {
                int value = DataMapConfig.Instance.GetGrid(i, j);
                if (value == MapType.Wood)
                {
                    GameObject objWood = Resources.Load<GameObject>("Block");
                    GameObject block = Instantiate(objWood);

                    block.transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/wood");
                    block.transform.position = MapManager.ToWorldPos(new Vector2(i, j));

                    // The key includes the cell type as z, so FlushMap matches on both position
                    // and type.
                    MapManager.MapItems.Add(new Vector3(i, j, MapType.Wood), block.transform);
                }
                else if (value == MapType.Hole)
                {
                    GameObject holePrefab = Resources.Load<GameObject>("Block");
                    GameObject hole = Instantiate(holePrefab);

                    hole.transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/hole_01");
                    hole.transform.position = MapManager.ToWorldPos(new Vector2(i, j));

                    MapManager.MapItems.Add(new Vector3(i, j, MapType.Hole), hole.transform);
                }
                else if (value == MapType.Fire)
                {
                    // Fire is not registered in MapItems. If there are several fire cells, each
                    // one overwrites _lFire and _bFire, so the last cell scanned is the one that
                    // is kept.
                    GameObject lFirePrefab = Resources.Load<GameObject>("littleFire");
                    _lFire = Instantiate(lFirePrefab);
                    _lFire.transform.position = MapManager.ToWorldPos(new Vector2(i,j));

                    GameObject bFirePrefab = Resources.Load<GameObject>("bigFire");
                    _bFire = Instantiate(bFirePrefab);
                    _bFire.transform.position = MapManager.ToWorldPos(new Vector2(i, j));
                    // The big fire stays hidden until OnOperation upgrades the fire.
                    _bFire.SetActive(false);
                }
                else if(value==MapType.Water)
                {
                    GameObject riverPrefab = Resources.Load<GameObject>("Block");
                    GameObject river= Instantiate(riverPrefab);
                    river.transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/river");
                    river.transform.position = MapManager.ToWorldPos(new Vector2(i, j));
                
                    MapManager.MapItems.Add(new Vector3(i,j,MapType.Water), river.transform);
                }
            }
        }
    }

    // 刷新地图
    private void FlushMap(Vector2 pos, int type)
    {
        Vector3 key = new Vector3();
        Transform value = null;

        // Linear search over MapItems for the entry with this x, y and type; if none is found the
        // method does nothing.
        foreach (var item in MapManager.MapItems)
        {
            if (item.Key.x == pos.x && item.Key.y == pos.y && item.Key.z == type)
            {
                key = item.Key;
                value = item.Value;
                break;
            }
        }

        if (value == null)
        {
            return;
        }

        // Wood is removed from MapItems and destroyed. A hole keeps its object, which gets the
        // filled-hole sprite.
        if (type == MapType.Wood)
        {
            MapManager.MapItems.Remove(key);
            Destroy(value.gameObject);
        }
        else if (type == MapType.Hole)
        {
            key.z = MapType.FixedHole;
            value.transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/hole_02");
            // The hero sprite switches to the empty-handed version because filling the hole used
            // up the wood.
            transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/deaf_nowood");
        }
    }
}
