using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void NewGameGivesTerrainTilesAroundThePlayerWithHeightsFromTheSettings()
    {
        var map = sceneBuilder.Build(1, true);
        EngineLoop.Frames(120);
        Assert.Empty(EngineLoop.errors);
        Assert.NotNull(mainscript.s.player);
        Assert.Equal(1, NoiseS3D.seed);
        var gen = map.terrainGen[0];
        var tiles = gen.terrains.Values.Where(t => t != null).ToList();
        Assert.NotEmpty(tiles);
        Vector3d player = mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position);
        Assert.Contains(tiles, t => (mainscript.GlobalFromUnityPos(t.t.position) - player).magnitude < gen.tileSize * 1.5);
        foreach (var tile in tiles.Take(4))
        {
            Vector3d tpos = mainscript.GlobalFromUnityPos(tile.t.position);
            Assert.True((tpos - player).magnitude < gen.drawDistance + gen.tileSize * 2);
            var roads = mapSettingScript.RoadsNear(tpos);
            var pois = mapSettingScript.POIsNear(tpos, gen.tileSize);
            foreach (var v in tile.mf.sharedMesh.vertices.Where((v, i) => i % 37 == 0))
            {
                Vector3d g = tpos + new Vector3d(v.x, 0, v.z);
                Assert.Equal(gen.setting.Height(g, roads, pois), v.y, 2);
            }
        }
    }
}
