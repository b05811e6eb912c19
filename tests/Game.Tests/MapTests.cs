/*
 * Checks DataMapConfig's cell queries against the shipped map, and MapManager's conversion between
 * cells and world positions. Each test opens a TestWorld, which nulls DataMapConfig's cached
 * instance, so the map loads fresh and no GraspMonster rewrite carries over to a later test.
 */
using UnityEngine;
using Xunit;

// DataMapConfig and MapManager on the shipped map (Resources/Config/lx.json).
public class MapTests
{
    [Fact]
    public void WallsFireAndBeastBlockWhileWoodAndGroundPass()
    {
        using (new TestWorld())
        {
            var map = DataMapConfig.Instance;
            Assert.False(map.IsPass(1, 1));
            Assert.False(map.IsPass(16, 10));
            Assert.False(map.IsPass(17, 5));
            Assert.True(map.IsPass(15, 18));
            Assert.True(map.IsPass(15, 16));
        }
    }

    [Fact]
    public void TheBeastsRingKillsTheSightedAndNotTheBlind()
    {
        using (new TestWorld())
        {
            var map = DataMapConfig.Instance;
            // IsDead reads the global IsBlind flag, so one cell can answer differently: (16,4) is
            // deadly with sight and not without, while (15,13) is deadly either way.
            Game.UnitySingleton<MyGameManager>.Instance.IsBlind = false;
            Assert.True(map.IsDead(16, 4));
            Assert.True(map.IsDead(15, 13));
            Assert.True(map.IsDead(19, 12));
            Assert.False(map.IsDead(15, 16));
            Game.UnitySingleton<MyGameManager>.Instance.IsBlind = true;
            Assert.False(map.IsDead(16, 4));
            Assert.True(map.IsDead(15, 13));
            Assert.True(map.IsDead(20, 12));
        }
    }

    [Fact]
    public void GraspMonsterRewritesTheBeastAndItsRingOnly()
    {
        using (new TestWorld())
        {
            var map = DataMapConfig.Instance;
            // Aimed at (17,4), beside the beast's cell, the call leaves that cell reading 2.
            map.GraspMonster(new Vector2(17, 4));
            Assert.Equal(2, map.GetGrid(17, 4));
            // Calming at (17,5) rewrites a 3 by 3 block: the centre becomes MonsterMark, ring
            // cells such as (16,6) and (18,4) become Blank, (19,5) two columns out keeps 0, and
            // the centre still blocks.
            map.GraspMonster(new Vector2(17, 5));
            Assert.Equal(MapType.MonsterMark, map.GetGrid(17, 5));
            Assert.Equal(MapType.Blank, map.GetGrid(16, 6));
            Assert.Equal(MapType.Blank, map.GetGrid(18, 4));
            Assert.Equal(0, map.GetGrid(19, 5));
            Assert.False(map.IsPass(17, 5));
        }
    }

    [Fact]
    public void NeighbourSearchStaysInsideTheMapAndReportsNothingFound()
    {
        using (new TestWorld())
        {
            var map = DataMapConfig.Instance;
            Assert.True(map.IsTypeAround(1, 1, MapType.Wall));
            Assert.False(map.IsTypeAround(30, 30, MapType.Fire));
            Assert.Equal(new Vector2(30, 16), map.GetAroundTypePos(30, 15, MapType.Wall));
            Assert.Equal(new Vector2(17, 5), map.GetAroundTypePos(16, 4, MapType.Monster));
            // Nothing near (1,30) is fire, so the search answers (0,0).
            Assert.Equal(new Vector2(0, 0), map.GetAroundTypePos(1, 30, MapType.Fire));
            // The search includes diagonals but reaches only one cell: (15,11) touches the fire at
            // (16,10) diagonally, and (16,12) is two rows away.
            Assert.True(map.IsTypeAround(15, 11, MapType.Fire));
            Assert.False(map.IsTypeAround(16, 12, MapType.Fire));
        }
    }

    [Fact]
    public void CellToWorldToCellRoundTrips()
    {
        using (new TestWorld())
        {
            Assert.Equal(new Vector3(-0.72f, 2.16f, 0), MapManager.ToWorldPos(new Vector2(15, 17)));
            for (int x = 1; x <= 30; x++)
            {
                for (int y = 1; y <= 30; y++)
                {
                    // Every cell from 1 to 30 on both axes must come back unchanged, so rounding
                    // in ToMapPos never shifts a cell.
                    Assert.Equal(new Vector2(x, y), MapManager.ToMapPos(MapManager.ToWorldPos(new Vector2(x, y))));
                }
            }
        }
    }
}
