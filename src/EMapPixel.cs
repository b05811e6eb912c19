// 地图格子类型, with MapType's values; HeroMove casts grid values to and from it.
public enum EMapPixel
{
    Road = 1033,
    Fire = 4,
    Hole = 1044,
    Wood = 1041,
    RiverCur = 1043,
    MonsterCur = 2,
    River = 3,
    Hole_Know = 1001,
    Step = 1002,
}
