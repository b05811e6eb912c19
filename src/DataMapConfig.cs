/*
 * Holds the tile map, loaded once from the "Config/lx" resource, and answers grid questions about
 * it: which tile sits at a position, whether it can be walked on or kills the player, and whether
 * a given tile type lies next to a position. Positions are 1-based with y counting up from the
 * bottom, while the tile array stores rows from the top. For that reason every read and write goes
 * through GetGrid or UpdateGrid, which flip the row. GraspMonster and UpdateGrid change the loaded
 * data in place, so later checks see those changes.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Mirrors the JSON map file; Json.NET matches these fields to the file's keys without regard to
/// case.
/// </summary>
public class DataMap {
    public int Width; // 容器在横轴上的宽度
    public int Height;
    public int Tilewidth;
    public int Tileheight;
    public DataMapItem[] Layers;
}

public class DataMapItem {
    public int Width;
    public int Height;
    /// <summary>
    /// Row-major tile codes, Width entries per row, first row at the top.
    /// </summary>
    public int[] Data;
}

public class DataMapConfig {
    private DataMap _data;
    private DataMapConfig() {
        _data = GetConfig<DataMap>("lx");
    }
    /// <summary>
    /// Created on first access to Instance, which loads and parses the map at that moment.
    /// </summary>
    protected static DataMapConfig _instance = null;
    public static DataMapConfig Instance {
        get {
            if (_instance == null) {
                _instance = new DataMapConfig();
            }
            return _instance;
        }
    }
    // 补偿
    public Vector2 Bu() {
        // Gives 1 on each axis whose size is odd, so a 21 by 10 map yields (1, 0).
        return new Vector2(_data.Width % 2, _data.Height % 2);
    }
    public int Width() {
        return _data.Width;
    }
    public int Height() {
        return _data.Height;
    }
    // 获取图层 传入坐标获取地图块
    public int GetGrid(float x, float y) {
        int dataX = (int)x;
        // 大表的坐标系和实际游戏不一样，所以要翻转高度
        int dataY = _data.Height - (int)y;
        // Example on a 20 by 10 map: (3.7, 2) truncates to column 3 and row 10 - 2 = 8, giving
        // index 8 * 20 + 3 - 1 = 162. Only layer 0 is read.
        return _data.Layers[0].Data[dataY * _data.Width + dataX - 1];
    }
    // 地图改变，只有图块
    public void UpdateGrid(float x, float y, int type) {
        int dataX = (int)x;
        // 大表的坐标系和实际游戏不一样，所以要翻转高度
        int dataY = _data.Height - (int)y;
        _data.Layers[0].Data[dataY * _data.Width + dataX - 1] = type;
    }
    /// <summary>
    /// 判断当前坐标 是否可以通行
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public bool IsPass(float x, float y) {
        // Walls, monsters, marked monsters and fire block movement; every other code, holes and
        // water included, counts as passable.
        int type = GetGrid(x, y);
        // 这几种图块不可通行，其他的都可以
        // 雾灯 依旧不可通行
        return type != MapType.Wall && type != MapType.Monster && type != MapType.MonsterMark && type != MapType.Fire;
    }
    /// <summary>
    /// 是否是树洞/窟窿/pua鼠
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public bool IsDead(float x, float y) {
        int type = GetGrid(x, y);
        // 盲人可以跳过2，正常人遇到就完蛋
        // 去死掉
        if (Game.UnitySingleton<MyGameManager>.Instance.IsBlind) {
            // MAround tiles are not deadly for a blind player; for anyone else they are, along
            // with holes, monsters and water.
            return (type == MapType.Hole || type == MapType.Monster || type == MapType.Water);
        }
        return (type == MapType.Hole || type == MapType.Monster || type == MapType.Water || type == MapType.MAround);
    }
    // 震慑老鼠
    public void GraspMonster(Vector2 pos) {
        // Works on a live or an already marked monster. The tile becomes MonsterMark, which still
        // blocks passing but is not deadly in IsDead, and all eight neighbours are set to Blank.
        int type = GetGrid(pos.x, pos.y);
        // 必须是老鼠
        if (type != MapType.Monster && type != MapType.MonsterMark) {
            return;
        }
        float x = pos.x, y = pos.y;
        UpdateGrid(x, y, MapType.MonsterMark);
        // 周边8个
        UpdateGrid(x - 1, y + 1, MapType.Blank);
        UpdateGrid(x - 1, y, MapType.Blank);
        UpdateGrid(x - 1, y - 1, MapType.Blank);
        UpdateGrid(x, y + 1, MapType.Blank);
        UpdateGrid(x, y - 1, MapType.Blank);
        UpdateGrid(x + 1, y + 1, MapType.Blank);
        UpdateGrid(x + 1, y, MapType.Blank);
        UpdateGrid(x + 1, y - 1, MapType.Blank);
    }

    // 是否有某个东西在我的旁边
    public bool IsTypeAround(float x, float y, int type) {
        // Neighbours are checked in this order: the left column top to bottom, then above and
        // below, then the right column. Each bound test keeps lookups within 1..Width and
        // 1..Height.
        if (x - 1 > 0) {
            if (y + 1 <= _data.Height && GetGrid(x - 1, y + 1) == type) {
                return true;
            }
            if (GetGrid(x - 1, y) == type) {
                return true;
            }
            if (y - 1 > 0 && GetGrid(x - 1, y - 1) == type) {
                return true;
            }
        }
        if (y + 1 <= _data.Height && GetGrid(x, y + 1) == type) {
            return true;
        }
        if (y - 1 > 0 && GetGrid(x, y - 1) == type) {
            return true;
        }
        if (x + 1 <= _data.Width) {
            if (y + 1 <= _data.Height && GetGrid(x + 1, y + 1) == type) {
                return true;
            }
            if (GetGrid(x + 1, y) == type) {
                return true;
            }
            if (y - 1 > 0 && GetGrid(x + 1, y - 1) == type) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the same scan order as IsTypeAround and returns the first match; (0, 0) comes back when
    /// nothing matches.
    /// </summary>
    public Vector2 GetAroundTypePos(float x, float y, int type) {
        if (x - 1 > 0) {
            if (y + 1 <= _data.Height && GetGrid(x - 1, y + 1) == type) {
                return new Vector2(x - 1, y + 1);
            }
            if (GetGrid(x - 1, y) == type) {
                return new Vector2(x - 1, y);
            }
            if (y - 1 > 0 && GetGrid(x - 1, y - 1) == type) {
                return new Vector2(x - 1, y - 1);
            }
        }
        if (y + 1 <= _data.Height && GetGrid(x, y + 1) == type) {
            return new Vector2(x, y + 1);
        }
        if (y - 1 > 0 && GetGrid(x, y - 1) == type) {
            return new Vector2(x, y - 1);
        }
        if (x + 1 <= _data.Width) {
            if (y + 1 <= _data.Height && GetGrid(x + 1, y + 1) == type) {
                return new Vector2(x + 1, y + 1);
            }
            if (GetGrid(x + 1, y) == type) {
                return new Vector2(x + 1, y);
            }
            if (y - 1 > 0 && GetGrid(x + 1, y - 1) == type) {
                return new Vector2(x + 1, y - 1);
            }
        }
        return new Vector2(0, 0);
    }
    private T GetConfig<T>(string path) {
        // The text comes from Resources, so the map must sit at Resources/Config/<path> as a
        // TextAsset.
        string data = UnityRead(path);
        return JsonConvert.DeserializeObject<T>(data);
    }

    // unity建议从report下读取
    private static string Read(string path) {
        // 读取文件
        string _filePath = string.Format("{0}{1}.json", "Assets\\Res\\map\\", path);
        StreamReader reader = new StreamReader(_filePath);
        string json = reader.ReadToEnd();
        reader.Close();
        return json;
    }
    private static string UnityRead(string path) {
        // mac报错，暂时写成死的
        TextAsset binAsset = Resources.Load<TextAsset>("Config/" + path);
        return binAsset.text;
    }
}
