/*
 * Runs one player's hero on a grid map. It takes input as events, moves the hero one cell at a
 * time over passable cells, and reports to a game server over HTTP. Whenever HeartBeat runs, it
 * sends a GET request. Update starts one every half second, and more are sent after moves, filled
 * holes, calmed monsters and a win. The reply is applied by broadcasting footprint or foot-sound
 * events, updating map cells and ending the game. IsBlind picks between two modes: one renders map
 * items and footprints, the other plays sounds instead. The grid position _pos and the last
 * reported position _footPos are shared by the handlers and decide the win check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public class HeroMove : MonoBehaviour
{
    /// <summary>
    /// Seconds since the last accepted input. OnPlayerInput ignores input until it reaches 0.2, and
    /// each handled move, blocked move or Fire1 press resets it.
    /// </summary>
    private float _moveDur = 0;
    /// <summary>
    /// Accumulates frame time so that Update can start a plain heartbeat each time it passes 0.5
    /// seconds.
    /// </summary>
    private float _networkDur = 0;
    /// <summary>
    /// Counts moves made while the fire is bigger. At _fireStepLimit (20), CheckFire shrinks the
    /// fire and resets the count to zero.
    /// </summary>
    private int _fireStep = 0;
    /// <summary>
    /// Incremented on each death in CheckDead. Nothing in this class reads it.
    /// </summary>
    private int _deadTimes = 0;

    private Animator _animator;
    private SpriteRenderer _spriteRender;
    /// <summary>
    /// Both are created only by RenderDeafMap, for the map's Fire cell, so they exist only in the
    /// non-blind mode. If the map had several Fire cells, the last one scanned would own them.
    /// </summary>
    private GameObject _lFire;
    private GameObject _bFire;

    /// <summary>
    /// Grid coordinates of the hero. Valid cells run from 1 to Width and 1 to Height, as
    /// RenderDeafMap and TryParseGridPos show.
    /// </summary>
    private Vector2 _pos = new Vector2(0, 0);
    /// <summary>
    /// The last cell received from the server's pos list. It is the origin for the next footprint's
    /// direction and the second position in the win check.
    /// </summary>
    private Vector2 _footPos = new Vector2(0, 0);
    private int _fireStepLimit = 20;

    private void Start()
    {
        _pos = PlayerManager.Instance.BornPos();
        transform.position = MapManager.ToWorldPos(_pos);
        _animator = GetComponent<Animator>();
        _spriteRender = GetComponent<SpriteRenderer>();

        // Each listener added here is removed in OnDestroy with the same handler. This keeps
        // events from reaching a destroyed hero.
        EventCenter.AddListener(EGameEvent.PlayerInput, OnPlayerInput);
        EventCenter.AddListener<Vector2>(EGameEvent.ShowFootPrint, OnFootPrint);
        EventCenter.AddListener<Vector2>(EGameEvent.ShowFootSound, OnFootSound);

        PlayerManager.Instance.Hero = this.transform;

        if (!MyGameManager.Instance.IsBlind)
        {
            RenderDeafMap();
            AudioManager.Instance.PlayBgMusic();
        }
        else
        {
            AudioManager.Instance.AddAudioClip();
        }
    }

    private void Update()
    {
        _moveDur += Time.deltaTime;
        _networkDur += Time.deltaTime;
        // Each period starts a new coroutine without waiting for the previous request. Slow
        // replies can therefore overlap.
        if (this._networkDur >= 0.5f)
        {
            _networkDur = 0;
            StartCoroutine(HeartBeat());
        }
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener(EGameEvent.PlayerInput, OnPlayerInput);
        EventCenter.RemoveListener<Vector2>(EGameEvent.ShowFootPrint, OnFootPrint);
        EventCenter.RemoveListener<Vector2>(EGameEvent.ShowFootSound, OnFootSound);
    }

    private void OnFootPrint(Vector2 pos)
    {
        // The rotation comes from the previous reported cell to the new one, so each footprint
        // points along the path it continues.
        int direct = MapManager.FootDirect(_footPos, pos);
        GameObject goSrc = Resources.Load<GameObject>("FootPrint");
        GameObject go = GameObject.Instantiate(goSrc);
        go.transform.Rotate(new Vector3(0f, 0f, direct));
        go.transform.position = MapManager.ToWorldPos(pos);
        _footPos = pos;
        CheckSucc();
    }

    private void OnFootSound(Vector2 pos)
    {
        // The audio prefab is placed at the reported cell, and its icon is hidden so that only the
        // sound marks the step. It is destroyed after 2 seconds.
        GameObject audioPfb = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/PfbAudio"));
        audioPfb.GetComponent<ClickAudio>().Init(MapType.FootStep);
        audioPfb.transform.position = MapManager.ToWorldPos(pos);
        var audioImg = audioPfb.GetComponentInChildren<SpriteRenderer>();
        if (audioImg)
        {
            audioImg.gameObject.SetActive(false);
        }
        audioPfb.GetComponent<ClickAudio>().Play();
        GameObject.DestroyObject(audioPfb, 2);
        _footPos = pos;
        CheckSucc();
    }

    private void OnPlayerInput()
    {
        // Input arriving within 0.2 s of the last handled input is dropped whole, including Fire1.
        if( _moveDur < 0.2f )
        {
            return;
        }

        // The position is handed over before any change, so PlayerManager sees the cell the hero
        // is leaving.
        PlayerManager.Instance.PrePos(_pos);
        bool move = false;
        // Only one axis is taken per call, in a fixed priority: up, down, left, right. A blocked
        // move returns early, so a Fire1 press in the same call is skipped.
        if( InputWrapper.Vertical > 0)
        {
            if (!DataMapConfig.Instance.IsPass(_pos.x, _pos.y+1))
            {
                _moveDur = 0;
                return;
            }
            _pos.y++;
            _moveDur = 0;
            move = true;
        }
        else if( InputWrapper.Vertical < 0 )
        {
            if (!DataMapConfig.Instance.IsPass(_pos.x, _pos.y - 1))
            {
                _moveDur = 0;
                return;
            }
            _pos.y--;
            _moveDur = 0;
            move = true;
        }
        else if( InputWrapper.Horizontal < 0 )
        {
            if (!DataMapConfig.Instance.IsPass(_pos.x-1, _pos.y))
            {
                _moveDur = 0;
                return;
            }
            _pos.x--;
            // The sprite faces right only when flipX is true, and vertical moves keep the last
            // facing.
            _spriteRender.flipX = false;
            _moveDur = 0;
            move = true;
        }
        else if( InputWrapper.Horizontal > 0 )
        {
            if (!DataMapConfig.Instance.IsPass(_pos.x + 1, _pos.y))
            {
                _moveDur = 0;
                return;
            }
            _pos.x++;
            _spriteRender.flipX = true;
            _moveDur = 0;
            move = true;
        }

        // StartCoroutine runs HeartBeat up to its first yield, so the URL holds the cell just
        // entered. A later CheckDead reset to the spawn cannot change what is sent. CheckSucc then
        // runs on the post-death position.
        if (move)
        {
            ShowMoveAni();
            StartCoroutine(HeartBeat(true));
            Monolog();
            CheckoutMonster();
            CheckFire();
            CheckDead();
            CheckSucc();
        }

        // The action is handled even after a successful move in the same call. In that case it
        // uses the new _pos for the distance check.
        if( InputWrapper.Fire1 )
        {
            _moveDur = 0;
            OnOperation();
        }
    }

    private void ShowMoveAni()
    {
        // The tween takes 0.5 s while moves are accepted every 0.2 s. Idle is set only when a
        // tween completes, after Walk is triggered right away.
        transform.DOMove(MapManager.ToWorldPos(_pos), 0.5f).OnComplete(() =>
        {
            _animator.SetTrigger("Idle");
        });

        _animator.SetTrigger("Walk");
    }

    private void CheckFire()
    {
        // Steps taken with a small fire are not counted.
        if (!transform.GetComponent<HeroAttr>().IsFireBigger())
        {
            return;
        }

        // Example: after an upgrade with the counter at 0, the 20th move reaches the limit. The
        // fire is downgraded, the shadow scale returns to 1 and the small fire sprite replaces the
        // big one.
        _fireStep++;
        if (_fireStep < _fireStepLimit)
        {
            return;
        }
        _fireStep = 0;
        transform.GetComponent<HeroAttr>().DowngradeFire();

        GameObject.Find("Canvas/PnlDeaf/ImgShadow").transform.localScale = new Vector3(1f,1f);
        _lFire.SetActive(true);
        _bFire.SetActive(false);
    }

    private void CheckoutMonster()
    {
        // Only in the blind mode, and only when the hero stands on a MonsterCur cell.
        if (!MyGameManager.Instance.IsBlind)
        {
            return;
        }
        if( DataMapConfig.Instance.GetGrid(_pos.x,_pos.y) != (int)EMapPixel.MonsterCur)
        {
            return;
        }
        var pos = DataMapConfig.Instance.GetAroundTypePos(_pos.x, _pos.y, MapType.Monster);
        // A result of (0,0) lies outside the 1-based grid, so it means no adjacent Monster cell
        // was found.
        if (pos.x == 0 && pos.y == 0)
        {
            return;
        }
        AudioManager.Instance.PlaySong(); 
        DataMapConfig.Instance.GraspMonster(pos);
        // The calmed monster's cell is sent as fixbear in "x-y" form, the format TryParseGridPos
        // reads back.
        StartCoroutine(HeartBeat(false, "", $"{pos.x}-{pos.y}"));
    }

    private void CheckSucc()
    {
        // Both the hero's cell and the last reported cell must be next to Fire. Because _footPos
        // also changes through server replies, a reply can trigger this check.
        if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int) EMapPixel.Fire) &&
            DataMapConfig.Instance.IsTypeAround(_footPos.x, _footPos.y, (int) EMapPixel.Fire))
        {
            // isSucc guards the win so that music, GameOver and the succ=1 report happen once,
            // even if HeartBeat reports success too.
            if (!MyGameManager.Instance.isSucc)
            {
                if (!MyGameManager.Instance.IsBlind)
                {
                    GameObject.Find("Canvas/PnlDeaf/ImgShadow").SetActive(false);
                }
                MyGameManager.Instance.isSucc = true;
                Debug.Log("胜利！！！！！1111");
                AudioManager.Instance.PlayEndMusic();
                MyGameManager.Instance.GameOver();
                StartCoroutine(HeartBeat(false, "", "", true));
            }
        }
    }

    private void CheckDead()
    {
        if (DataMapConfig.Instance.IsDead(_pos.x, _pos.y))
        {
            // Only Hole and Monster cells pick a sound. Other deadly cells die silently.
            switch(DataMapConfig.Instance.GetGrid(_pos.x,_pos.y)) {
                case (int)EMapPixel.Hole:
                    AudioManager.Instance.PlayFallFx();
                    break;
                case MapType.Monster:
                    AudioManager.Instance.PlayHitFx();
                    break;
            }
            Debug.Log("对不起我是警察");
            if (!MyGameManager.Instance.IsBlind)
            {
                // Holding wood only consumes a piece and plays an animation. The death and the
                // return to spawn still follow.
                if (transform.GetComponent<HeroAttr>().CanUseWood())
                {
                    transform.GetComponent<HeroAttr>().TryUseWood();
                    _animator.SetTrigger("UseWood");
                }
            }

            // Death sends the hero back to the spawn without a tween (the step's tween is killed so
            // it does not carry the hero back); the sprite is made half transparent and the death
            // count rises.
            transform.DOKill();
            _pos = PlayerManager.Instance.BornPos();
            transform.position = MapManager.ToWorldPos(_pos);
            _deadTimes++;
            transform.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0.5f);
        }
    }

    //检查特殊地块
    private void OnOperation()
    {
        // The mouse position is turned into a grid cell so it can be compared with _pos.
        Vector3 mPos = MapManager.ToMapPos(InputWrapper.MouseToWorld());
        int grid = DataMapConfig.Instance.GetGrid(mPos.x,mPos.y);
        // A limit of 1.1 allows the hero's own cell and its four orthogonal neighbours. A diagonal
        // cell lies √2 ≈ 1.41 away and is rejected.
        if (Vector2.Distance(mPos, _pos) > 1.1)
        {
            MyGameManager.Instance.MessageBox("提示","距离太远");
            return;
        }
        if( grid == (int) EMapPixel.Wood)
        {
            // Wood cannot be picked up in the blind mode, and no message is shown.
            if (MyGameManager.Instance.IsBlind)
            {
                return;
            }
            bool succ = transform.GetComponent<HeroAttr>().TryPickupWood();
            if( !succ )
            {
                MyGameManager.Instance.MessageBox("提示","空间不够");
                return;
            }

            _animator.SetTrigger("GetWood");
 
            // The cell becomes Road before FlushMap, so the map data and the removed wood sprite
            // agree.
            DataMapConfig.Instance.UpdateGrid(mPos.x, mPos.y, (int)EMapPixel.Road);
            FlushMap(mPos, (int)EMapPixel.Wood);
        }
        else if(grid == (int)EMapPixel.Hole)
        {
            // Filling a hole costs one piece of wood, in either mode. The filled cell is then sent
            // to the server as fixhole.
            bool succ = transform.GetComponent<HeroAttr>().TryUseWood();
            if (!succ)
            {
                MyGameManager.Instance.MessageBox("提示", "木材不够");
                return;
            }

            DataMapConfig.Instance.UpdateGrid(mPos.x, mPos.y, (int)EMapPixel.Road);
            FlushMap(mPos, (int) EMapPixel.Hole);
            StartCoroutine(HeartBeat(false, $"{mPos.x}-{mPos.y}"));
        }
        else if(grid == (int)EMapPixel.Fire)
        {
            // Feeding the fire needs both a piece of wood and room to upgrade. The wood is spent
            // only when both checks pass.
            if (transform.GetComponent<HeroAttr>().CanUseWood() && transform.GetComponent<HeroAttr>().CanUpgradeFire())
            {
                transform.GetComponent<HeroAttr>().TryUseWood();
                transform.GetComponent<HeroAttr>().TryUpgradeFire();

                // The bigger fire widens the shadow to 1.5, and CheckFire later sets it back to 1.
                GameObject.Find("Canvas/PnlDeaf/ImgShadow").transform.localScale = new Vector3(1.5f, 1.5f);
                _animator.SetTrigger("UseWood");
                _bFire.SetActive(true);
                _lFire.SetActive(false);
            }
            else
            {
                MyGameManager.Instance.MessageBox("提示", "条件不足");
            }
        }
    }

    private void Monolog()
    {
        // AddStepBlank and Step come first and MonologBlank comes last. The HeroAttr messages for
        // this step sit between them.
        transform.GetComponent<HeroAttr>().AddStepBlank();
        transform.GetComponent<HeroAttr>().Step();
        // These cell checks run in both modes and test the cell the hero now stands on.
        if (DataMapConfig.Instance.GetGrid(_pos.x, _pos.y) == (int)EMapPixel.MonsterCur)
        {
            transform.GetComponent<HeroAttr>().EatByMonster();
        }
        if (DataMapConfig.Instance.GetGrid(_pos.x, _pos.y) == (int) EMapPixel.RiverCur)
        {
            transform.GetComponent<HeroAttr>().FallInWater();
        }

        if (!MyGameManager.Instance.IsBlind)
        {
            // In the non-blind mode only neighbouring cells are checked. Fire here calls Fire(),
            // where the blind branch calls AroundFire().
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.Hole))
            {
                transform.GetComponent<HeroAttr>().Hole();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, MapType.MonsterMark))
            {
                transform.GetComponent<HeroAttr>().MonsterMark();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.Fire))
            {
                transform.GetComponent<HeroAttr>().Fire();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.Step))
            {
                transform.GetComponent<HeroAttr>().FootStep();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.River))
            {
                transform.GetComponent<HeroAttr>().NearWater();
            }
        }
        if (MyGameManager.Instance.IsBlind)
        {
            // In the blind mode, standing on a Hole cell calls Hole(). A filled hole (Hole_Know)
            // nearby calls FixedHole().
            if (DataMapConfig.Instance.GetGrid(_pos.x, _pos.y) == (int)EMapPixel.Hole)
            {
                transform.GetComponent<HeroAttr>().Hole();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.Hole_Know))
            {
                transform.GetComponent<HeroAttr>().FixedHole();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.Step))
            {
                transform.GetComponent<HeroAttr>().FootStep();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.River))
            {
                transform.GetComponent<HeroAttr>().NearWater();
            }
            if (DataMapConfig.Instance.IsTypeAround(_pos.x, _pos.y, (int)EMapPixel.Fire))
            {
                transform.GetComponent<HeroAttr>().AroundFire();
            }
        }

        transform.GetComponent<HeroAttr>().MonologBlank();
    }

    private void RenderDeafMap()
    {
        // Both loops are inclusive from 1, matching the 1-based grid.
        for (int i = 1; i <= DataMapConfig.Instance.Width(); ++i)
        {
            for(int j=1;j<= DataMapConfig.Instance.Height(); ++j)
            {
                var type = DataMapConfig.Instance.GetGrid(i, j);
                if( (EMapPixel)type == EMapPixel.Wood)
                {
                    var prefab = Resources.Load<GameObject>("Block");
                    var go = GameObject.Instantiate(prefab);
                    go.transform.GetComponent <SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/wood");
                    go.transform.position = MapManager.ToWorldPos(new Vector2(i, j));
                    // The key packs the cell and its type as (x, y, type), so FlushMap can find a
                    // sprite by cell and kind.
                    MapManager.MapItems.Add(new Vector3(i,j, (int)EMapPixel.Wood), go.transform);
                }
                else if ((EMapPixel)type == EMapPixel.Hole)
                {
                    var prefab = Resources.Load<GameObject>("Block");
                    var go = GameObject.Instantiate(prefab);
                    go.transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/hole_01");
                    go.transform.position = MapManager.ToWorldPos(new Vector2(i, j));
                    MapManager.MapItems.Add(new Vector3(i, j, (int)EMapPixel.Hole), go.transform);
                }
                else if((EMapPixel)type == EMapPixel.Fire)
                {
                    // The fire is not added to MapItems. Instead, both fire objects are kept, with
                    // the big one hidden until OnOperation upgrades the fire.
                    var prefab1 = Resources.Load<GameObject>("littleFire");
                    _lFire = GameObject.Instantiate(prefab1);
                    _lFire.transform.position = MapManager.ToWorldPos(new Vector2(i, j));
                    var prefab2 = Resources.Load<GameObject>("bigFire");
                    _bFire = GameObject.Instantiate(prefab2);
                    _bFire.transform.position = MapManager.ToWorldPos(new Vector2(i, j));
                    _bFire.SetActive(false);
                }
                else if((EMapPixel)type == EMapPixel.RiverCur)
                {
                    var prefab = Resources.Load<GameObject>("Block");
                    var go = GameObject.Instantiate(prefab);
                    go.transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/river");
                    go.transform.position = MapManager.ToWorldPos(new Vector2(i, j));
                    MapManager.MapItems.Add(new Vector3(i, j, (int)EMapPixel.RiverCur), go.transform);
                }
            }
        }
    }

    private void FlushMap( Vector2 pos,int type)
    {
        Vector3 key = new Vector3();
        Transform val = null;
        // The match is by x, y and type. Removal waits until after the loop because the dictionary
        // cannot change while it is being enumerated.
        foreach (var item in MapManager.MapItems)
        {
            if(item.Key.x == pos.x)
            {
                if(item.Key.y == pos.y)
                {
                    if( (int)item.Key.z == type)
                    {
                        key = item.Key;
                        val = item.Value;
                        break;
                    }
                }
            }
        }
        if( val != null)
        {
            // Wood leaves the map entirely. A hole keeps its object but switches to the filled
            // sprite.
            if(type == (int)EMapPixel.Wood)
            {
                MapManager.MapItems.Remove(key);
                GameObject.Destroy(val.gameObject);
            }
            else if (type == (int)EMapPixel.Hole)
            {
                key.z = (int)EMapPixel.Hole_Know;
                val.transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/hole_02");
                _animator.SetTrigger("UseWood");
            }
        }
    }

    private static bool TryParseGridPos(string item, out Vector2 pos)
    {
        pos = Vector2.zero;
        // Example: "3-4" gives (3,4). "a-4" fails to parse, and "0-4" falls outside the grid.
        // "-3-4" splits into "", "3", "4" and fails on the empty first part. Parts after the
        // second are ignored.
        string[] strArr = item.Split('-');
        if (strArr.Length < 2)
        {
            return false;
        }
        float x;
        float y;
        if (!float.TryParse(strArr[0], out x) || !float.TryParse(strArr[1], out y))
        {
            return false;
        }
        // Out-of-grid cells are rejected, so the server reply cannot place items outside the map.
        if (x < 1 || y < 1 || x > DataMapConfig.Instance.Width() || y > DataMapConfig.Instance.Height())
        {
            return false;
        }
        pos = new Vector2(x, y);
        return true;
    }

    private IEnumerator HeartBeat(bool move = false, string fixHole = "",string fixBear = "",bool succ = false)
    {
        // Every request carries matchId and who. The other parameters are added only when set,
        // such as pos=3-4, fixhole=5-6 or succ=1.
        string url = MyGameManager.Instance.ServerUrl + "/heartbeat?";
        url += $"matchId={MyGameManager.Instance.matchId}";
        url += $"&who={MyGameManager.Instance.who}";
        if (move)
        {
            url += $"&pos={_pos.x}-{_pos.y}";
        }
        if(fixHole != string.Empty)
        {
            url += $"&fixhole={fixHole}";
        }
        if (fixBear != string.Empty)
        {
            url += $"&fixbear={fixBear}";
        }
        if (succ)
        {
            url += $"&succ=1";
        }


        using UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        // Network errors are only logged, and a non-200 response is ignored. Either way, the next
        // heartbeat simply tries again.
        if (request.isNetworkError)
        {
            Debug.Log(request.error);
        }
        else if (request.responseCode == 200)
        {
            var str = request.downloadHandler.text;
            var ret = JsonConvert.DeserializeObject<ReturnItem>(str);
            // Any code other than "0" drops the whole reply.
            if (ret.code != "0")
            {
                Debug.Log("拉取数据失败");
                yield break;
            }

            // A succ field of any value ends the game for this hero, even when the local win check
            // has not fired.
            if (ret.data.succ != null)
            {
                if (!MyGameManager.Instance.IsBlind)
                {
                    GameObject.Find("Canvas/PnlDeaf/ImgShadow").SetActive(false);
                }
                if (!MyGameManager.Instance.isSucc) {
                    MyGameManager.Instance.isSucc = true;                    
                    Debug.Log("胜利！！！！！1111");
                    AudioManager.Instance.PlayEndMusic();
                    MyGameManager.Instance.GameOver();
                }
                // Only this HeroMove is destroyed, not the hero GameObject, so the hero stops moving
                // and polling; the yield break then stops any further handling of this reply.
                Destroy(this);
                yield break;
            }

            // Positions arrive joined by '_', such as "3-4_3-5", and invalid entries are skipped.
            // The broadcast reaches OnFootPrint or OnFootSound, which update _footPos and check
            // for a win.
            if (ret.data.pos != null)
            {
                string[] items = ret.data.pos.Split('_');
                for (int i = 0; i < items.Length; ++i)
                {
                    Vector2 pos;
                    if (!TryParseGridPos(items[i], out pos))
                    {
                        continue;
                    }
                    if (!MyGameManager.Instance.IsBlind)
                    {
                        EventCenter.Broadcast<Vector2>(EGameEvent.ShowFootPrint, pos);
                    }
                    else
                    {
                        EventCenter.Broadcast<Vector2>(EGameEvent.ShowFootSound, pos);
                    }
                }
            }
            if (ret.data.fixhole != null)
            {
                // Each reported cell becomes Road, the player is told, and an audio marker with
                // the known-hole icon is placed there.
                string[] items = ret.data.fixhole.Split('_');
                for (int i = 0; i < items.Length; ++i)
                {
                    Vector2 pos;
                    if (!TryParseGridPos(items[i], out pos))
                    {
                        continue;
                    }
                    EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "远方有坑已经被填平");
                    DataMapConfig.Instance.UpdateGrid(pos.x, pos.y, (int)EMapPixel.Road);

                    GameObject audioPfb = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/PfbAudio"));
                    audioPfb.GetComponent<ClickAudio>().Init(MapType.FixedHole);
                    if (audioPfb.GetComponentInChildren<SpriteRenderer>())
                    {
                        audioPfb.GetComponentInChildren<SpriteRenderer>().sprite =
                            Resources.Load<Sprite>("chutu/icon_know");
                    }
                    audioPfb.transform.position = MapManager.ToWorldPos(pos);
                }
            }
            if (ret.data.fixbear != null)
            {
                // Each reported cell is passed to GraspMonster, and a marker sprite is left on it.
                string[] items = ret.data.fixbear.Split('_');
                for (int i = 0; i < items.Length; ++i)
                {
                    Vector2 pos;
                    if (!TryParseGridPos(items[i], out pos))
                    {
                        continue;
                    }
                    EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "远方野兽已经被安抚");
                    DataMapConfig.Instance.GraspMonster(pos);
                    var go = GameObject.Instantiate(Resources.Load<GameObject>("Block"));
                    go.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("chutu/animal_mark");
                    go.transform.position = MapManager.ToWorldPos(pos);
                }
            }
        }
    }

}
