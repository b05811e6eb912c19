// 地图格子类型
public static class MapType
{
    /// <summary>
    /// Grid codes compared with GetGrid results and stored as z in MapItems keys. CheckDead
    /// switches on Hole and Monster, so those two must stay distinct.
    /// </summary>
    public const int Blank = 1033;
    public const int Fire = 4;
    public const int Wall = 5;
    public const int Hole = 1044;
    public const int Wood = 1041;
    public const int Water = 1043;
    public const int Monster = 1042;
    public const int MAround = 2;
    public const int WAround = 3;
    public const int MonsterMark = 1000;
    public const int FixedHole = 1001;
    public const int FootStep = 1002;
}
